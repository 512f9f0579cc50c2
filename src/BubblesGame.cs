/*
 * Runs a touch-driven bubble mini game as a kaleidoscope: one source particle system is simulated
 * inside a single angular wedge, and every synced particle system draws a rotated copy of it. Each
 * cycle lasts one particle start lifetime. StartActive picks a particle cap and a flock from the
 * current mood, then UpdateActive emits, folds, flocks and mirrors every frame. The arrays
 * sourceParticles, sourceParticleColors, sourceParticleRotationSteps and syncParticles are shared
 * by particle index across these steps, so EmitParticles must run before folding and mirroring. A
 * cycle in which the player touched ends in success; otherwise a new cycle starts.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

public class BubblesGame : MonoBehaviour
{
    [Header("Particles")]

    [SerializeField]
    float emitRate;

    [SerializeField]
    ParticleSystem sourcePetal;

    [SerializeField]
    List<ParticleSystem> syncPetals = new List<ParticleSystem>();

    /// <summary>
    /// Maps a mood level to the most particles one cycle may hold.
    /// </summary>
    [SerializeField]
    MoodValueInt petalResolutions = new MoodValueInt();
    ParticleSystem.Particle[] sourceParticles;
    /// <summary>
    /// Per-particle colour that persists between frames and eases toward the draw or base colour;
    /// sized to the mood cap.
    /// </summary>
    Color[] sourceParticleColors;
    /// <summary>
    /// How many whole wedges each particle has been folded back through; MirrorParticles adds this
    /// to each copy's rotation.
    /// </summary>
    int[] sourceParticleRotationSteps;

    /// <summary>
    /// One particle buffer per sync petal, in the same order as syncPetals, rebuilt on each emit.
    /// </summary>
    List<ParticleSystem.Particle[]> syncParticles = new List<ParticleSystem.Particle[]>();

    [Header("Flocking")]

    [SerializeField]
    FlockingAlgorithm flocking_VeryGoodMood;

    [SerializeField]
    FlockingAlgorithm flocking_GoodMood;

    [SerializeField]
    FlockingAlgorithm flocking_NeutralMood;

    [SerializeField]
    FlockingAlgorithm flocking_BadMood;

    [SerializeField]
    FlockingAlgorithm flocking_VeryBadMood;

    [Header("Interaction")]
    
    [SerializeField]
    GameObject attractor;

    [Header("Audio")]

    [SerializeField]
    AudioClip startClip;

    [SerializeField]
    float startVolume = 1;

    [Header("Debug")]
    [SerializeField]
    State state = State.Wait;

    /// <summary>
    /// Only Initialize and Active do work in Update; Success, Cancel and Wait leave the game idle.
    /// </summary>
    public enum State
    {
        Initialize,
        Active,
        Success,
        Cancel,
        Wait
    };

    [SerializeField]
    Color baseColor = new Color(1.0f, 1.0f, 1.0f, 0.5f);

    [SerializeField]
    Color drawColor = new Color(1.0f, 1.0f, 1.0f, 0.5f);

    [SerializeField]
    float deltaColor = 0.025f;

    [SerializeField]
    float maxAlpha = 0.25f;

    /// <summary>
    /// Factor applied to the flock's gravity force in frames where the screen is touched.
    /// </summary>
    [SerializeField]
    float attractorGravityMultiplier = 10.0f;

    int customizationIndex;

    /// <summary>
    /// Seconds remaining in the current cycle, counted down from the source's constant start
    /// lifetime.
    /// </summary>
    float timeLeft;

    int currentResolution;

    int maxResolution;

    FlockingAlgorithm flockingAlgorithm;

    /// <summary>
    /// Set by any touch during a cycle; decides between success and a new cycle when time runs out.
    /// </summary>
    bool touched;

    /// <summary>
    /// Makes the start clip play on the first active frame of each cycle.
    /// </summary>
    bool needsSound;

    /// <summary>
    /// Picks the flock tuned for the current mood; any mood value not listed falls through to the
    /// very-bad-mood flock.
    /// </summary>
    FlockingAlgorithm ChooseFlockingAlgorithm()
    {
        SelfCareState.MoodLevel moodState = GameState.Instance.state.CalculateCurrentMoodLevel();
        switch (moodState)
        {
            case SelfCareState.MoodLevel.VeryGoodMood:
                return flocking_VeryGoodMood;
            case SelfCareState.MoodLevel.GoodMood:
                return flocking_GoodMood;
            case SelfCareState.MoodLevel.NeutralMood:
                return flocking_NeutralMood;
            case SelfCareState.MoodLevel.BadMood:
                return flocking_BadMood;
            default:
            case SelfCareState.MoodLevel.VeryBadMood:
                return flocking_VeryBadMood;

        }
    }

    /// <summary>
    /// Each frame passes the interaction canvas alpha to every sync material, pauses all particle
    /// systems while the mini game is paused (except during Initialize), resumes them once
    /// unpaused, then advances the state.
    /// </summary>
    void Update()
    {
        SelfCareMiniGame minigame = gameObject.GetComponent<SelfCareMiniGame>();

        float alpha = minigame.interactionCanvas.alpha;

        for (var i = 0; i < syncPetals.Count; ++i)
        {
            var syncPetal = syncPetals[i];
            Material material = syncPetal.GetComponent<ParticleSystemRenderer>().material;
            material.SetFloat("_CanvasAlpha", alpha);
        }

        if (minigame._pauseMiniGame && (state != State.Initialize))
        {
            sourcePetal.Pause();
            for (var i = 0; i < syncPetals.Count; ++i)
            {
                syncPetals[i].Pause();
            }
            return;
        }

        // Only the source is checked; the sync petals are paused and resumed together with it.
        if (sourcePetal.isPaused)
        {
            sourcePetal.Play();
            for (var i = 0; i < syncPetals.Count; ++i)
            {
                syncPetals[i].Play();
            }
        }

        switch (state)
        {
            case State.Initialize:
                StartInitialize();
                break;
            case State.Active:
                UpdateActive();
                break;
            default:
                {
                    break;
                }
        }
    }

    /// <summary>
    /// Emits any particles newly allowed since the last call, gives them flock members and starting
    /// colours, then refetches every sync petal's particles into fresh buffers.
    /// </summary>
    void EmitParticles()
    {
        // Elapsed cycle time; it is zero right after StartActive, so the first call there emits
        // nothing.
        float time = sourcePetal.main.startLifetime.constant - timeLeft;
        int lastResolution = currentResolution;
        // Particle count grows as emitRate × elapsed time, capped by the resolution of the mood
        // the cycle started in. With emitRate 20 and 1.5 s that is 30 unless the mood allows fewer.
        currentResolution = Mathf.Min((int)(emitRate * time), maxResolution);
        // Only new particles from lastResolution upward get their starting force and colour.
        int deltaResolution = currentResolution - lastResolution;
        sourcePetal.Emit(deltaResolution);

        // The buffer is reallocated to the current count on each call; the loops below and
        // MirrorParticles index only below currentResolution.
        sourceParticles = new ParticleSystem.Particle[currentResolution];
        sourcePetal.GetParticles(sourceParticles);

        for (int i = lastResolution; i < currentResolution; ++i)
        {
            var particle = sourceParticles[i];
            Vector2 visualPos = particle.position;
            Vector2 targetPos = particle.position;
            Vector2 visualVel = particle.velocity;
            // Each new particle gets a flock member in emission order, which UpdateFlocking later
            // fetches by the same index.
            FlockingIndividual individual = flockingAlgorithm.CreateIndividual(visualPos, targetPos, visualVel);

            // Starting forces are applied for one frame's worth of time, scaled by Time.deltaTime.
            for (var j = 0; j < individual.GetForces().Count; ++j)
            {
                Vector2 force = individual.GetForces()[j];
                sourceParticles[i].velocity =
                    new Vector3(
                        sourceParticles[i].velocity.x + (force.x * Time.deltaTime),
                        sourceParticles[i].velocity.y + (force.y * Time.deltaTime),
                        0
                        );
            }

            sourceParticles[i].startColor = baseColor;
            sourceParticleColors[i] = baseColor;
            // New particles start fully transparent in the colour array, so they fade in as
            // UpdateFlocking eases them toward the target colour.
            sourceParticleColors[i].a = 0;
            // Freshly emitted particles have not been folded through any wedge yet.
            sourceParticleRotationSteps[i] = 0;
        }

        syncParticles.Clear();

        foreach (var syncPetal in syncPetals)
        {
            // Each sync petal emits the same number so its particle count matches the source and
            // MirrorParticles can pair them by index.
            syncPetal.Emit(deltaResolution);
            ParticleSystem.Particle[] particles = new ParticleSystem.Particle[currentResolution];
            syncPetal.GetParticles(particles);
            syncParticles.Add(particles);
        }
    }

    /// <summary>
    /// Applies the stored bubble shape customization, assigns its materials to the sync petals,
    /// resets the attractor and the touch flag, and starts the first cycle.
    /// </summary>
    void StartInitialize()
    {
        SelfCareMiniGame minigame = gameObject.GetComponent<SelfCareMiniGame>();
        string bubblesDefinitionID = minigame.definitionID;
        BubblesGameDefinition bubblesGameDefinition = DefinitionManager.Instance.interactionDefinitions.bubblesGameDefinition;

        SelfCareObjectState minigameObjectState = GameState.Instance.FindSelfCareObjectState(bubblesDefinitionID.GetHashCode());
        SelfCareObjectState.CurrentCustomization shapeCustomization = minigameObjectState.customizations.Find(x => x.type == CustomizationItemType.BubblesShape);
        string customizationID = (shapeCustomization != null) ? shapeCustomization.customizationID : string.Empty;
        // When no stored shape matches a definition entry, the first customization is used.
        customizationIndex = bubblesGameDefinition.customization.FindIndex(x => x.customizationID == customizationID);
        if (customizationIndex == -1)
        {
            customizationIndex = 0;
        }

        // Materials are handed out round-robin: with 3 materials and 5 petals, the petals get 0,
        // 1, 2, 0, 1.
        int matIndex = 0;
        for (var i = 0; i < syncPetals.Count; ++i)
        {
            if (matIndex >= bubblesGameDefinition.customization[customizationIndex].materials.Count)
            {
                matIndex = 0;
            }

            syncPetals[i].GetComponent<ParticleSystemRenderer>().material = bubblesGameDefinition.customization[customizationIndex].materials[matIndex];
            ++matIndex;
        }

        attractor.transform.localPosition = new Vector2(0, 0);
        touched = false;

        StartActive();
    }

    /// <summary>
    /// Begins a cycle: resets the timer and particle count, sizes the per-particle arrays to the
    /// mood cap, and limits every particle system to that cap.
    /// </summary>
    void StartActive()
    {
        timeLeft = sourcePetal.main.startLifetime.constant;

        currentResolution = 0;

        // The mood at the start of the cycle picks its resolution and flock for the whole cycle.
        SelfCareState.MoodLevel moodState = GameState.Instance.state.CalculateCurrentMoodLevel();
        maxResolution = petalResolutions.GetValue(moodState);
        flockingAlgorithm = ChooseFlockingAlgorithm();
        flockingAlgorithm.Clear();

        sourceParticleColors = new Color[maxResolution];
        sourceParticleRotationSteps = new int[maxResolution];

        ParticleSystem.MainModule main = sourcePetal.main;
        // Capping maxParticles keeps each system from holding more particles than the per-particle
        // arrays have room for.
        main.maxParticles = maxResolution;
        foreach (var syncPetal in syncPetals)
        {
            ParticleSystem.MainModule syncMain = syncPetal.main;
            syncMain.maxParticles = maxResolution;
        }

        // Runs with zero elapsed time, so this writes an empty set and clears the sync buffers
        // before the first update.
        EmitParticles();

        TeleportSourceParticles();
        sourcePetal.SetParticles(sourceParticles, currentResolution);
        MirrorParticles();

        needsSound = true;
        state = State.Active;
    }

    /// <summary>
    /// Per-frame cycle step: advance time, emit, apply touch input to the attractor, fold source
    /// particles and attractor into the first wedge, run the flock, then write the source and
    /// mirror it to the sync petals.
    /// </summary>
    void UpdateActive()
    {
        timeLeft -= Time.deltaTime;

        // Keep emitting.
        EmitParticles();

        if (needsSound)
        {
            AudioManager.Instance.PlayInteractionSoundsA(startClip, startVolume, 1.0f);
            needsSound = false;
        }

        // Modifiers are cleared every frame, and gravityForce is scaled only in frames with a
        // touch.
        flockingAlgorithm.modifiers.Clear();
        var influencer = attractor.GetComponent<FlockingInfluencer>();
        if (SelfCareUtil.IsTouching(false))
        {
            touched = true;

            attractor.transform.position = SelfCareUtil.CalcTouchPositionForObject(attractor);
            influencer.SetFlockingVelocity(SelfCareUtil.CalcTouchVelocity());
            // The force is the fourth power of the attractor's distance from the world origin: at
            // (2, 0) the squared length is 4 and the force 16.
            influencer.force = attractor.transform.position.sqrMagnitude * attractor.transform.position.sqrMagnitude;

            flockingAlgorithm.modifiers.gravityForce *= attractorGravityMultiplier;
        }
        else
        {
            influencer.force = 0;
        }

        // Folding happens before flocking, so the flock works on positions inside the first wedge.
        TeleportSourceParticles();
        TeleportAttractor();

        UpdateFlocking(flockingAlgorithm);

        sourcePetal.SetParticles(sourceParticles, currentResolution);
        MirrorParticles();

        // When the cycle ends, all particles are cleared; a touch anywhere in the cycle finishes
        // the game, otherwise a new cycle starts with a freshly read mood.
        if (timeLeft < 0)
        {
            StopActive();
            if (touched)
            {
                StartSuccess();
            }
            else
            {
                StartActive();
            }
        }
    }

    void StopActive()
    {
        sourcePetal.Clear();
        foreach (var syncPetal in syncPetals)
        {
            syncPetal.Clear();
        }
    }

    /// <summary>
    /// Moves each source particle that has left the first wedge back into it at the same radius,
    /// turns its velocity by the same angle, and records how many wedges it was moved back.
    /// </summary>
    void TeleportSourceParticles()
    {
        float rad = (Mathf.PI * 2.0f) / syncPetals.Count;

        Vector2 edge = new Vector2(1.0f, 0.0f); // along positive X axis

        for (int i = 0; i < currentResolution; ++i)
        {
            // sourcePetal is rad=0 of the syncPetals
            Vector2 pos = sourceParticles[i].position;

            float finalRotationDeltaParticle;
            int stepsParticle;
            CalcTeleportKaleideoscopePositionAngle(pos, rad, edge, out finalRotationDeltaParticle, out stepsParticle);

            // A zero angle means the particle is at the origin, inside the first wedge, or exactly
            // on a wedge boundary, so it stays where it is.
            if (finalRotationDeltaParticle == 0.0f)
            {
                continue;
            }

            Vector2 vel = sourceParticles[i].velocity;
            // The velocity is turned by rotating the point one velocity ahead, then subtracting
            // the new position.
            Vector2 velPos = pos + vel;

            // Teleport to one of the other rad angles...

            sourceParticles[i].position = SelfCareUtil.RotateAroundOrigin(edge * pos.magnitude, finalRotationDeltaParticle);

            float finalRotationVelocity = SelfCareUtil.AngleInRad(sourceParticles[i].position, pos);
            sourceParticles[i].velocity = SelfCareUtil.RotateAroundOrigin(velPos, finalRotationVelocity) - sourceParticles[i].position;

            sourceParticleRotationSteps[i] += stepsParticle;
        }
    }

    /// <summary>
    /// Applies the same wedge folding to the attractor's local position and flocking velocity;
    /// unlike particles, its wedge steps are not kept.
    /// </summary>
    void TeleportAttractor()
    {
        // Calculate Y line for opposite or closest edge.
        float rad = (Mathf.PI * 2.0f) / syncPetals.Count;

        Vector2 edge = new Vector2(1.0f, 0.0f); // along positive X axis

        var influencer = attractor.GetComponent<FlockingInfluencer>();

        Vector2 pos = new Vector2(attractor.transform.localPosition.x, attractor.transform.localPosition.y);
        Vector2 velPos = pos + influencer.GetFlockingVelocity();

        float newEdge = CalcTeleportKaleideoscopePositionAngle(pos, rad, edge);
        if (newEdge != 0.0f)
        {
            attractor.transform.localPosition = SelfCareUtil.RotateAroundOrigin(edge * pos.magnitude, newEdge);

            float finalRotationVelocity = SelfCareUtil.AngleInRad(attractor.transform.localPosition, pos);

            velPos = SelfCareUtil.RotateAroundOrigin(velPos, finalRotationVelocity);

            pos = attractor.transform.localPosition;
            influencer.SetFlockingVelocity(velPos - pos);
        }
    }

	/// <summary>
	/// Returns the position folded into the first wedge, or the input unchanged when no fold
	/// applies.
	/// </summary>
	Vector2 TeleportKaleideoscopePosition(Vector2 pos, float rad, Vector2 edge)
	{
		float newRad = CalcTeleportKaleideoscopePositionAngle(pos, rad, edge);
        if (newRad == 0.0f)
        {
			return pos;
        }
        return SelfCareUtil.RotateAroundOrigin(edge * pos.magnitude, newRad);
	}

    /// <summary>
    /// Convenience form that drops the wedge step count.
    /// </summary>
    float CalcTeleportKaleideoscopePositionAngle(Vector2 pos, float rad, Vector2 edge)
    {
        float rot;
        int _;
        CalcTeleportKaleideoscopePositionAngle(pos, rad, edge, out rot, out _);
        return rot;
    }

    /// <summary>
    /// Splits the angle of pos, measured by SelfCareUtil.AngleInRad against edge and wrapped into 0
    /// to 2π, into whole wedges and a remainder. With 4 petals the wedge is π/2, so an angle of 2.0
    /// gives 1 step and a remainder of about 0.429. The origin and angles below one wedge report 0
    /// and 0.
    /// </summary>
    void CalcTeleportKaleideoscopePositionAngle(Vector2 pos, float rad, Vector2 edge, out float outAngle, out int outSteps)
    {
        if (pos == Vector2.zero)
        {
            outAngle = 0.0f;
            outSteps = 0;
            return;
		}

		float myRad = SelfCareUtil.AngleInRad(pos, edge);
		if (myRad < 0.0f)
		{
			myRad += (Mathf.PI * 2.0f);
		}
		if (myRad < rad)
        {
            outAngle = 0.0f;
            outSteps = 0;
            return;
        }

        float times = myRad / rad;
        int steps = (int)times;
        float finalRotationDelta = myRad - (steps * rad);
        outAngle = finalRotationDelta;
        outSteps = steps;
    }

    /// <summary>
    /// Writes every sync petal: copy k of particle i sits at the source position rotated by (k plus
    /// the particle's recorded steps) times the wedge angle, and takes the source's rotation and
    /// its current size and colour as start values.
    /// </summary>
    void MirrorParticles()
    {
        float rad = (Mathf.PI * 2.0f) / syncPetals.Count;

        for (int k = 0; k < syncPetals.Count; ++k)
        {
            for (int i = 0; i < currentResolution; ++i)
            {
                syncParticles[k][i].position = SelfCareUtil.RotateAroundOrigin(sourceParticles[i].position, (k + sourceParticleRotationSteps[i]) * rad);
                syncParticles[k][i].rotation = sourceParticles[i].rotation;
                syncParticles[k][i].startSize = sourceParticles[i].GetCurrentSize(sourcePetal);
                syncParticles[k][i].startColor = sourceParticles[i].GetCurrentColor(sourcePetal);
            }

            // Relies on syncParticles having been rebuilt by EmitParticles this frame with
            // currentResolution entries per petal.
            syncPetals[k].SetParticles(syncParticles[k], currentResolution);
        }
    }

    /// <summary>
    /// Runs the three flock passes over the first currentResolution particles, adds the resulting
    /// forces to particle velocities, and eases each particle's colour.
    /// </summary>
    void UpdateFlocking(FlockingAlgorithm flockingAlgorithm)
    {
        // Pass 1: Target get inputs.
        flockingAlgorithm.UpdatePass1();

        // Pass 2: Visual get inputs and update actual.
        for (int i = 0; i < currentResolution; ++i)
        {
            ParticleSystem.Particle particle = sourceParticles[i];
            FlockingIndividual individual = flockingAlgorithm.GetIndividual(i);
            Vector2 visualPos = particle.position;
            // Visual and target positions both take the current particle position.
            Vector2 targetPos = particle.position;
            Vector2 visualVel = particle.velocity;
            flockingAlgorithm.UpdatePass2(individual, visualPos, targetPos, visualVel);
        }

        // Computed once per frame and written into both target colours' alpha below.
        float alpha = CalculateAlpha();

        // Pass 3: Actual update actual.
        for (int i = 0; i < currentResolution; ++i)
        {
            FlockingIndividual individual = flockingAlgorithm.GetIndividual(i);
            flockingAlgorithm.UpdatePass3(individual);

            foreach (Vector2 force in individual.GetForces())
            {
                sourceParticles[i].velocity =
                    new Vector3(
                        sourceParticles[i].velocity.x + (force.x * Time.deltaTime),
                        sourceParticles[i].velocity.y + (force.y * Time.deltaTime),
                        0
                    );
            }

		    drawColor.a = alpha;
		    baseColor.a = alpha;

            // Particles under the attractor's separation or alignment influence ease toward
            // drawColor, all others toward baseColor, at deltaColor per second.
            if (individual.HasAttractorSeparation() || individual.HasAttractorAlignment())
            {
                sourceParticleColors[i] = SelfCareUtil.CalculateColor(
                    drawColor,
                    sourceParticleColors[i],
                    deltaColor * Time.deltaTime
                );
            }
            else
            {
                sourceParticleColors[i] = SelfCareUtil.CalculateColor(
                    baseColor,
                    sourceParticleColors[i],
                    deltaColor * Time.deltaTime
                );
            }

            sourceParticles[i].startColor = sourceParticleColors[i];
        }
    }

    /// <summary>
    /// Fades in over the first third of the cycle and out over the rest. With a 3 s lifetime and
    /// maxAlpha 0.25, at 0.5 s in the result is 0.25 × 0.5 / 1 = 0.125, and with 1 s left it is
    /// 0.25 × 1 / 2 = 0.125.
    /// </summary>
    float CalculateAlpha()
    {
        float totalTime = sourcePetal.main.startLifetime.constant;
        float lifeTime = totalTime - timeLeft;
        float interpolateTime = totalTime / 3.0f;
        if (lifeTime < interpolateTime)
        {
            return maxAlpha * lifeTime / interpolateTime;
        }
        else
        {
            return maxAlpha * timeLeft / (totalTime - interpolateTime);
        }
    }

    /// <summary>
    /// Cancels only from Active, and also tells the mini game not to restart and to exit.
    /// </summary>
    public void OnCloseButton()
    {
        if (state != State.Active)
        {
            // Too late...
            return;
        }
        state = State.Cancel;
        gameObject.GetComponent<SelfCareMiniGame>()._shouldRestart = false;
        gameObject.GetComponent<SelfCareMiniGame>()._shouldExit = true;
        UpdateCancel();
    }

    void UpdateCancel()
    {
        state = State.Cancel;
        SelfCareMiniGame minigame = gameObject.GetComponent<SelfCareMiniGame>();
        minigame.CancelMiniGame();
    }

    void StartSuccess()
    {
        state = State.Success;
        SelfCareMiniGame minigame = gameObject.GetComponent<SelfCareMiniGame>();
        minigame.FinishMiniGame(true, minigame._firstRound, 1.0f);
    }

    /// <summary>
    /// Each time the component is enabled it keeps the screen awake, subscribes to the close and
    /// interaction-menu events, sets up the customization entry and starts the game.
    /// </summary>
    void OnEnable()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        GameFlowManager.Instance.ClearCurrentInteraction();

        GameFlowManager.Instance.OnCloseInteraction += OnCloseButton;

        var interactionMenu = GameFlowManager.Instance.interactionMenuCanvas.GetComponentInChildren<InteractionMenu>();
        interactionMenu.Clear();
        interactionMenu.OnInteractionCustomization += OnCustomizationButton;
        interactionMenu.OnInteractionTutorial += gameObject.GetComponent<SelfCareMiniGame>().ShowTutorial;

        interactionMenu.SetCustomization(0, "Bubbles");
        
        StartInitialize();
    }

    void OnDisable()
    {
        // Restores the system sleep timeout that OnEnable overrode.
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
    }

    void Start()
    {
        SelfCareMiniGame minigame = gameObject.GetComponent<SelfCareMiniGame>();
        // Lets the mini game query the chosen bubble shape through GetCustomizationSettings.
        minigame.GetCustomizationSettings += GetCustomizationSettings;
    }

    /// <summary>
    /// Only menu index 0, the bubble shape, opens customization options; other indices are ignored.
    /// </summary>
    public void OnCustomizationButton(int index)
    {
        switch(index)
        {
            case 0:
                GameFlowManager.Instance.StartInteractionCustomizationOptions(CustomizationItemType.BubblesShape, "Bubbles");
                break;
            default:
                {
                    break;
                }
        }
    }

    /// <summary>
    /// Reports the shape customization ID under the key bubblesShape; customizationIndex is set in
    /// StartInitialize.
    /// </summary>
    public Dictionary<string, object> GetCustomizationSettings()
    {
        BubblesGameDefinition bubblesGameDefinition = DefinitionManager.Instance.interactionDefinitions.bubblesGameDefinition;
        BubblesGameDefinition.CustomizationDefinition customizationDef = bubblesGameDefinition.customization[customizationIndex];

        Dictionary<string, object> settings = new Dictionary<string, object>();
        settings.Add("bubblesShape", customizationDef.customizationID);
        return settings;
    }
}
