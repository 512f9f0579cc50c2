using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;


// Implements the Massage mini-game behavior.
public class MassagerGame: MonoBehaviour {
    public bool log = false;


    public enum State {
        WaitToInitialize, Initialize, Active, ActiveWait, Success, Cancel, Wait
    }

	// Allow the designer to set these variables.
    [Header("Game Parameters")]
    [SerializeField]
	private float requiredToFinish = 0.99f;

    [Header("Mood Feedback")]
    [SerializeField]  
    private Image moodFeedback;
    [SerializeField]  
    private Image boostMoodFeedback;
    [SerializeField]
     private float activeVolume = 1f;
    [SerializeField]
     private float successVolume = 1f;

    [Header("Audio")]
    [SerializeField]
    private AudioClip activeClip;
    [SerializeField]
    private AudioClip successClip;

    [Header("Game References")]  
    [SerializeField]
    private GameObject touchReceiver;
    [SerializeField]
    private GameObject touchBlocker;
    [SerializeField]
    private Texture2D brushTexture;
    [SerializeField]
    private ParticleSystem touchParticles;
    [SerializeField]
    private Texture2D[] receiverShapes;
    [SerializeField]
    private MoodValue brushFactors;
    [SerializeField]
    private MoodValue particleSizes;
    [SerializeField]
    private MoodValueInt particleRates;

    [Header("Debug")]
    [SerializeField]
    private int customizationIndex = 0;



    // For tracking where we are in the update from start to finish.
    private State state = State.Wait;

    // The shape of the touchable area.
    private Texture2D shapeStencil;

    // Variables for handling the screen images.
    // Cache the Material used for the receiver (the large gradient image).
    private Material receiverMaterial;
    // The texture2d we'll use that will from the receiver's image but the pixels that get rubbed off go transparent.
    private Texture2D receiverTexture;

    // Similar to the receiver.
    private Material blockerMaterial;

    // Cache width and height of the brush.
    private int brushWidth;
    private int brushHeight;

    private readonly float FEEDBACK_BOOST = 15f;
    // How much bigger the brush texture is than the displayed size.
    private float brushFactor = 1f;
    // The mood specific variables.
    private float particleSize = 0.5f;
    private int particleRate = 1;

    // Count how many pixels we expect for the texture.
    [SerializeField]
    private float pixelsInTexture;
    // Count how many pixels we have cleared.
    [SerializeField]
    private int clearPixels;

    // Parameters for the materal that cause the colors to move up and down pointing at floating point
    //   percentages of height (0 = 0%, 1 = 100%).
    // In the shader, the 1st color from A to B represents the background color, from B to C represents the
    //   foreground color.
    private float materialLineGoalB = 0.5f;
    private float materialLineGoalC = 0.5f;
    private float materialMovementRate = 0.001f;
    // The direction object is moving.
    private bool materialLineMovingDown = false;

    // The mood value shown as feedback.
    [Header("Feedback")]
    public float currentMoodFeedback;
    public float feedbackTimer = 0.0f;

    // The timer for playing the active sound effect.
    private float activeAudioTimer = 0.0f;

    // Keeps track of when the object is no longer being rubbed.
    private bool justCleared = false;

    // The timer used to play a little animation before the transition.
    private float activeWaitTimer = 0.0f;

    // Used to play the completion effect when the game is finished.
    private GameObject overlayEffects;
    private readonly float ACTIVE_WAIT_TIME = 1f;
    private SelfCareState.MoodLevel lastMoodLevel = SelfCareState.MoodLevel.Unset;

    public void OnCloseButton() {
        // Cancel only applies during play, so closing after success does nothing here.
        if (state == State.Active || state == State.ActiveWait) {
            state = State.Cancel;

            SelfCareMiniGame minigame = GetComponent<SelfCareMiniGame>();
            minigame.CancelMiniGame();
        }
    }


    public void OnCustomizationButton(int index) {
        switch (index) {
        case 0:
            GameFlowManager.Instance.StartInteractionCustomizationOptions(CustomizationItemType.MassagerScene, "Scenes");
            break;
        }
    }

    // Collects the customization options we want to save. Called when we're creating the save file.
	public Dictionary<string, object> GetCustomizationSettings() {
        // Contains the values for the structure we'll be saving.
        MassagerGameDefinition definition = DefinitionManager.Instance.interactionDefinitions.massagerGameDefinition;
        
        // Get the currently chosen customization index.
        MassagerGameDefinition.CustomizationDefinition customization = definition.customization[customizationIndex];

        Dictionary<string, object> settings = new Dictionary<string, object> ();
		settings.Add ("massagerScene", customization.customizationID);
		return settings;
	}

    private void Start() {
		SelfCareMiniGame minigame = GetComponent<SelfCareMiniGame>();
		minigame.GetCustomizationSettings += GetCustomizationSettings;

        // Layout is forced before initialization so rect sizes are current.
        Canvas.ForceUpdateCanvases();
		state = State.Initialize;
        UpdateInitialize();            

        overlayEffects = GameObject.Find("Overlay Effect Canvas");
    }

    private void Update() {
        SelfCareMiniGame minigame = gameObject.GetComponent<SelfCareMiniGame>();
        // Pausing freezes play but still lets initialization finish.
        if (minigame._pauseMiniGame && this.state != State.WaitToInitialize && this.state != State.Initialize) {
            return;
        }

        DoMoodFeedback();
        switch(state) {
        case State.WaitToInitialize:
            UpdateWaitToInitialize();
            break;
        case State.Initialize:
            UpdateInitialize();
            break;
        case State.Active:
            UpdateActive();
            break;
        case State.ActiveWait:
            UpdateActiveWait();
            break;
        }
 
        if (receiverMaterial != null) {
            MoveGradientLines();
        }
    }

	void OnEnable() {
		GameFlowManager.Instance.ClearCurrentInteraction ();

		// Set up the close and customization buttons.
		GameFlowManager.Instance.OnCloseInteraction += OnCloseButton;

		InteractionMenu menu = GameFlowManager.Instance.interactionMenuCanvas.GetComponentInChildren<InteractionMenu> ();
		menu.Clear ();

		menu.OnInteractionCustomization += OnCustomizationButton;
		menu.OnInteractionTutorial += this.gameObject.GetComponent<SelfCareMiniGame>().ShowTutorial;
		menu.SetCustomization (0, "Scenes");

        // Reinitialization happens on the next Update, so re-enabling restarts the round.
        state = State.WaitToInitialize;
	}

    private int currentGradient = 0;

    void DoMoodFeedback() {
        feedbackTimer -= Time.deltaTime;
        float feedback = feedbackTimer > 0f ? currentMoodFeedback : GameState.Instance.state.GetMood();

        SelfCareState.MoodLevel moodLevel = GameState.Instance.state.CalculateCurrentMoodLevel();
        float boostMuliplier = DefinitionManager.Instance.moodDefinition.boostAlphaMultiplier.GetValue(moodLevel);
        SelfCareUtil.DoMoodFeedback(moodFeedback, boostMoodFeedback, feedback, boostMuliplier);
    }

    // For creating a shifting 3-color gradient.
    void MoveGradientLines() {
        float heightC = materialLineGoalC - materialLineGoalB;
        // Two-color gradients keep both lines fixed at the bottom and skip the animation.
        if (materialLineGoalB == 0) {
            receiverMaterial.SetFloat("_HeightB", 0);
            receiverMaterial.SetFloat("_HeightC", heightC);

            blockerMaterial.SetFloat("_HeightB", 0);
            blockerMaterial.SetFloat("_HeightC", heightC);

            return;
        }

        float inB = receiverMaterial.GetFloat("_HeightB");
        float movingB = blockerMaterial.GetFloat("_HeightB");
        // The receiver line moves up until it passes 0.05 above its goal, then steps down; it
        // oscillates around the goal.
        materialLineMovingDown = (inB + materialMovementRate) > materialLineGoalB + 0.05f;
        if (!materialLineMovingDown) {
            receiverMaterial.SetFloat("_HeightB", inB + materialMovementRate);
            receiverMaterial.SetFloat("_HeightC", (inB + materialMovementRate) + heightC);

            // The blocker line moves half as fast in the opposite direction.
            blockerMaterial.SetFloat("_HeightB", movingB - materialMovementRate / 2);
            blockerMaterial.SetFloat("_HeightC", (movingB - materialMovementRate / 2) + heightC);
        } else {
            receiverMaterial.SetFloat("_HeightB", inB - materialMovementRate);
            receiverMaterial.SetFloat("_HeightC", (inB - materialMovementRate) + heightC);

            blockerMaterial.SetFloat("_HeightB", movingB + materialMovementRate / 2);
            blockerMaterial.SetFloat("_HeightC", (movingB + materialMovementRate / 2) + heightC);
        }
    }

    void UpdateWaitToInitialize() {
        state = State.Initialize;
    }

    void UpdateInitialize() {
        // Mood has changed or is initializing, so set up the brush and particles to accommodate.
        ChooseBrushAndParticles();

        touchReceiver.gameObject.SetActive(true);
        touchBlocker.gameObject.SetActive(true);

        InitOrResetMaterials();

        feedbackTimer = 0.0f;
        justCleared = false;

        state = State.Active;
    }

    void ChooseBrushAndParticles() {
        SelfCareState.MoodLevel moodLevel = GameState.Instance.state.CalculateCurrentMoodLevel();
        shapeStencil = receiverShapes[(int) moodLevel];
        brushFactor = brushFactors.GetValue(moodLevel);
        particleSize = particleSizes.GetValue(moodLevel);
        particleRate = particleRates.GetValue(moodLevel);

        // Sets the size of brush to be used as the rubbing object.
        brushWidth = (int) System.Math.Floor(brushTexture.width / brushFactor);
        brushHeight = (int) System.Math.Floor(brushTexture.height / brushFactor);
    }

    // Creates the materials if they don't exist and resets both materials back to how they should start.
    void InitOrResetMaterials() {
		SelfCareMiniGame minigame = GetComponent<SelfCareMiniGame>();
		string definitionID = minigame.definitionID;
		MassagerGameDefinition interaction = DefinitionManager.Instance.interactionDefinitions.massagerGameDefinition;
		SelfCareObjectState objState = GameState.Instance.FindSelfCareObjectState (definitionID.GetHashCode ());

		SelfCareObjectState.CurrentCustomization customization = objState.customizations.Find (x => x.type == CustomizationItemType.MassagerScene);
		string customizationID = (customization != null) ? customization.customizationID : string.Empty;

		// Take the customization ID and find the index that we saved.
		customizationIndex = interaction.customization.FindIndex (x => x.customizationID == customizationID);

		// The index wasn't found so reset to the zero'th index.
		if (customizationIndex == -1) {
			customizationIndex = 0;
		}

 
        Image receiverImage = touchReceiver.GetComponent<Image>();
        SelfCareState.MoodLevel moodLevel = GameState.Instance.state.CalculateCurrentMoodLevel();
        // Materials and textures are rebuilt only when mood level changes, since the shape stencil
        // depends on mood; otherwise they are reset in place.
        if (receiverMaterial == null || lastMoodLevel == SelfCareState.MoodLevel.Unset || lastMoodLevel != moodLevel) {
            lastMoodLevel = moodLevel;
            currentGradient = 0;
            receiverImage.sprite = null;
            // The last level's copies are released; Destroy waits for the end of the frame, so the
            // new material can still be copied from the old one.
            if (receiverMaterial != null) {
                Destroy(receiverTexture);
                Destroy(receiverMaterial);
            }
            receiverMaterial = CreateAndPaintMaterial(receiverImage.material, interaction.customization[customizationIndex].palette.GetPalette(lastMoodLevel).gradients[currentGradient]);
            receiverTexture = receiverMaterial.GetTexture("_MainTex") as Texture2D;

            receiverImage.material = receiverMaterial;
        } else {
            // The receiver restarts at the blocker's current line height so both gradients stay
            // aligned.
            ResetMaterial(receiverMaterial,  blockerMaterial.GetFloat("_HeightB"));
        }

        clearPixels = 0;
        // The count is taken before ChooseGradient, so it follows the mood level rather than the
        // gradient.
        pixelsInTexture = CalculatePixelsInTexture(receiverTexture.width, receiverTexture.height, receiverTexture);
        ChooseGradient(interaction.customization[customizationIndex].palette);

        Image notifierImage = touchBlocker.GetComponent<Image>();
        // The blocker is created once and reused; it also picks up currentGradient before
        // ChooseGradient runs on this pass only when newly created.
        if (blockerMaterial == null) {
            blockerMaterial = CreateAndPaintMaterial(notifierImage.material, interaction.customization[customizationIndex].palette.GetPalette(lastMoodLevel).gradients[currentGradient]);
            notifierImage.material = blockerMaterial;
        } else {
            ResetMaterial(blockerMaterial, 0.5f);
        }
    
        // Size the texture to be as big as the source image.
        receiverImage.rectTransform.sizeDelta = new Vector2(shapeStencil.width, shapeStencil.height);
        notifierImage.rectTransform.sizeDelta = receiverImage.rectTransform.sizeDelta;

        moodFeedback.sprite = interaction.customization[customizationIndex].background;
        boostMoodFeedback.sprite = interaction.customization[customizationIndex].background;
    }

    void ChooseGradient(MoodPalette palette) {
        // Count of the array of categories of gradients we've pulled this one from.
        int categoryCount = palette.GetPalette(lastMoodLevel).gradients.Count;
        int indexInCategory = 0;
        int tryCount = 10;

        // Up to 10 random picks avoid repeating the previous gradient; a single-gradient palette
        // always returns 0.
        do {
            indexInCategory = UnityEngine.Random.Range(0, categoryCount);
            tryCount--;
        } while (indexInCategory == currentGradient && tryCount > 0);

        currentGradient = indexInCategory;
    }

    // Reset a gradient material.
    void ResetMaterial(Material mat, float middleLinePos = 0.5f) {
		SelfCareMiniGame minigame = GetComponent<SelfCareMiniGame>();
		string definitionID = minigame.definitionID;
		MassagerGameDefinition interaction = DefinitionManager.Instance.interactionDefinitions.massagerGameDefinition;
		SelfCareObjectState objState = GameState.Instance.FindSelfCareObjectState (definitionID.GetHashCode ());

		SelfCareObjectState.CurrentCustomization customization = objState.customizations.Find (x => x.type == CustomizationItemType.MassagerScene);
		string customizationID = (customization != null) ? customization.customizationID : string.Empty;

		// Take the customization ID and find the index that we saved.
		customizationIndex = interaction.customization.FindIndex (x => x.customizationID == customizationID);
        
		// The index wasn't found so reset to the zero'th index.
		if (customizationIndex == -1) {
			customizationIndex = 0;
		}

        Gradient gd = interaction.customization[customizationIndex].palette.GetPalette(lastMoodLevel).gradients[currentGradient];

		ResetTexture(mat.mainTexture as Texture2D, shapeStencil);
        PaintMaterial(mat, gd);
        mat.SetFloat("_HeightB", middleLinePos);
    }

    /// <summary>
    /// Returns fixed per-mood counts rather than scanning the texture, so these must match the
    /// opaque pixel counts of the receiverShapes stencils; width, height and texture are not read.
    /// </summary>
    int CalculatePixelsInTexture(int width, int height, Texture2D texture) {
        switch (GameState.Instance.state.CalculateCurrentMoodLevel()) {
            case SelfCareState.MoodLevel.VeryGoodMood:
                return 206519;
            case SelfCareState.MoodLevel.GoodMood:
                return 116402;
            case SelfCareState.MoodLevel.NeutralMood:
                return 51857;
            case SelfCareState.MoodLevel.BadMood:
                return 29258;
            case SelfCareState.MoodLevel.VeryBadMood:
                return 13053;
            default:
                return 0;
        }
    }

    // Copy the contents of one texture to another.
    Texture2D ResetTexture(Texture2D destTex, Texture2D origTex) {
        // The destination is resized to the stencil first so SetPixels receives a matching pixel
        // count.
        destTex.Resize(origTex.width, origTex.height);
        destTex.SetPixels(origTex.GetPixels());
        destTex.Apply();

        return destTex;
    }

    // Create a material and paint it the colors we're using for the gradient.
    Material CreateAndPaintMaterial(Material original, Gradient clrs) {
        // Copy the stencil texture and the material, then paint the new material.
        Texture2D destTexture = Instantiate(shapeStencil);
        destTexture.Apply();

        Material material = Instantiate(original);
        material.SetTexture("_MainTex", destTexture);
        PaintMaterial(material, clrs);

        return material;
    }

    // Set the colors for a material.
    void PaintMaterial(Material mat, Gradient clrs) {
        mat.SetColor("_ColorA", clrs.A);
        mat.SetColor("_ColorB", clrs.B);
        mat.SetColor("_ColorC", clrs.C);
        mat.SetColor("_ColorD", clrs.D);

        // Adjust the two lines in the gradient for the appropriate number of colors.
        switch(clrs.count) {
            case 2:
                materialLineGoalB = 0f;
                materialLineGoalC = 0f;
                mat.SetFloat("_HeightB", 0);
                mat.SetFloat("_HeightC", 0);
                mat.SetColor("_ColorC", clrs.B);
                mat.SetColor("_ColorD", clrs.B);
                break;
            case 3:
                materialLineGoalB = 0.5f;
                materialLineGoalC = 0.5f;
                mat.SetFloat("_HeightB", 0.5f);
                mat.SetFloat("_HeightC", 0.5f);
                mat.SetColor("_ColorC", clrs.B);
                mat.SetColor("_ColorD", clrs.C);
                break;
            case 4:
                materialLineGoalB = 0.667f;
                materialLineGoalC = 0.333f;
                mat.SetFloat("_HeightB", 0.667f);
                mat.SetFloat("_HeightC", 0.333f);
                break;
        }
    }

    // Main body of work of MassagerGame is performed here.
    void UpdateActive() {
        activeAudioTimer -= Time.deltaTime;

		SelfCareMiniGame minigame = gameObject.GetComponent<SelfCareMiniGame>();
		if (minigame._pauseMiniGame) {
			return;
		}

        // Only rub while the screen is being touched.
        if (!SelfCareUtil.IsTouching()) {
            return;
        }

        // The boost term reaches FEEDBACK_BOOST (15) above the stored mood when the shape is fully
        // cleared; e.g. 25929 of 51857 pixels adds about 7.5.
        currentMoodFeedback = GameState.Instance.state.GetMood() + (clearPixels * FEEDBACK_BOOST / pixelsInTexture);

        Vector2 position = SelfCareUtil.CalcTouchPositionForObject(touchReceiver);
        // CalcTouchPositionForObject is scaled by the canvas reference pixels per unit so the
        // offset lands in texture pixels.
        position *= GetComponentInParent<Canvas>().referencePixelsPerUnit;

        // Subtracting half the size of the brush so that the touch is considered to be pointing at the
        // middle of the brush rather than at its corner.
        int startx = (int) System.Math.Round((receiverTexture.width / 2 + position.x) -
            (brushWidth / 2));
        int starty = (int) System.Math.Round((receiverTexture.height / 2 + position.y) -
            (brushHeight / 2));

        // Count the number of pixels cleared this round. If this is 0, then skip making the particles.
        int startClear = clearPixels;
        for (int x = 0; x < brushWidth; x++) {
            for (int y = 0; y < brushHeight; y++)
            {
                // Limit the calculated value to the size of the textures.
                int valx = System.Math.Min(System.Math.Max(startx + x, 0), receiverTexture.width - 1);
                int valy = System.Math.Min(System.Math.Max(starty + y, 0), receiverTexture.height - 1);
                
                // Get the alpha of the receiver and your brush.
                Color receiverColor = receiverTexture.GetPixel(valx, valy);
                // brushFactor is the difference between the brush and the receiver sizes.
                float newAlpha = System.Math.Max(receiverColor.a -
                brushTexture.GetPixel((int) System.Math.Round(x * brushFactor), 
                    (int) System.Math.Round(y * brushFactor)).a,
                    0.0f);

                // Count any pixel that had an alpha of at least 20% and is now below 20%.
                if (newAlpha < 0.2f && receiverColor.a >= 0.2f) {
                    clearPixels++;
                }

                // Paint the transparency where we rubbed the receiver.
                receiverColor = new Color(receiverColor.r, receiverColor.g, receiverColor.b, newAlpha);
                receiverTexture.SetPixel(valx, valy, receiverColor);
            }
        }
           
        // Apply uploads the edited pixels once per frame instead of per pixel.
        receiverTexture.Apply();

        // If any of the pixels is cleared, put out some particles to indicate that and do a little feedback. Also play a similar sound.
        if (startClear != clearPixels) {
            ParticleSystem.EmitParams ep;
            ep = new ParticleSystem.EmitParams();

            ep.applyShapeToPosition = true;
            ep.position = new Vector3(position.x, position.y, -100);
            // The vertical touch offset is mapped to 0..1 of texture height to pick the gradient
            // color under the finger.
            ep.startColor = CalculatePixelColor(0.5f + position.y / receiverTexture.height, receiverMaterial);
            ep.startSize = particleSize;

            touchParticles.Emit(ep, particleRate);
            feedbackTimer = SelfCareUtil.MOOD_FEEDBACK_TIME;

            // The loop clip restarts only after its full length has played, so continuous rubbing
            // does not retrigger it every frame.
            if (activeAudioTimer <= 0.0f) {
                AudioManager.Instance.PlayInteractionSoundsA(activeClip, activeVolume);
                activeAudioTimer = activeClip.length;
            }

            justCleared = true;
        } else {
            // The sound fades once on the first frame without a cleared pixel after a clearing
            // frame.
            if (justCleared) {
                AudioManager.Instance.FadeInteractionSoundsA(0.3f);
                activeAudioTimer = 0.3f;
            }
            justCleared = false;
        }

        // Float division because pixelsInTexture is a float; with requiredToFinish 0.99 and 13053
        // expected pixels, more than about 12922 must be cleared. A zero count from an unset mood
        // gives infinity or NaN here.
        if ((clearPixels) / pixelsInTexture > requiredToFinish) {
            if (justCleared) {
                AudioManager.Instance.FadeInteractionSoundsA(0.3f);
                activeAudioTimer = 0.3f;
            }
            justCleared = false;

            overlayEffects.SendMessage("PlayMassagerCompletionEffect");
            StartActiveWait();
            return;
        }
    }

    // Find the color to use for the particles.
    Color32 CalculatePixelColor(float y, Material mat) {
        // This is simplified from the gradient. Y is in the direction from ColorB to ColorA in the shader.
        Color clrA = mat.GetColor("_ColorA");
        Color clrB = mat.GetColor("_ColorB");
        Color clrC = mat.GetColor("_ColorC");
        Color clrD = mat.GetColor("_ColorD");
        float heightB = mat.GetFloat("_HeightB");
        float heightC = mat.GetFloat("_HeightC");

        // Assumes heightC is positive and below heightB; equal heights skip the middle band.
        if (y < heightC) {
            // Lerp from D to C
            return new Color32((byte) (Mathf.Lerp(clrD.r, clrC.r, (y / heightC)) * 255), (byte)(Mathf.Lerp(clrD.g, clrC.g, (y / heightC)) * 255), (byte)(Mathf.Lerp(clrD.b, clrC.b, (y / heightC)) * 255), 255);
        } else if (y >= heightC && y < heightB) {
            // Lerp from C to B
            return new Color32((byte) (Mathf.Lerp(clrC.r, clrB.r, ((y - heightC) / (heightB - heightC))) * 255), (byte)(Mathf.Lerp(clrC.g, clrB.g, ((y - heightC) / (heightB - heightC))) * 255), (byte)(Mathf.Lerp(clrC.b, clrB.b, ((y - heightC) / (heightB - heightC))) * 255), 255);
        } else {
            // Lerp from B to A
            return new Color32((byte) (Mathf.Lerp(clrB.r, clrA.r, ((y - heightB) / (1f - heightB))) * 255), (byte)(Mathf.Lerp(clrB.g, clrA.g, ((y - heightB) / (1f - heightB))) * 255), (byte)(Mathf.Lerp(clrB.b, clrA.b, ((y - heightB) / (1f - heightB))) * 255), 255);
        }
    }
 

    // Cause the texture to clear with some active feedback for about a second.
    void StartActiveWait() {
        AudioManager.Instance.PlayInteractionSoundsB(successClip, successVolume);

        ClearTexture();
        activeWaitTimer = ACTIVE_WAIT_TIME;
        state = State.ActiveWait;
    }

    
    // Clear the texture (NOTE: Only at alphas of 20% and greater. Before it clears it has to rub off everything less than that anyway).
    void ClearTexture() {
        for (int x = 0; x < receiverTexture.width; x++) {
            for (int y = 0; y < receiverTexture.height; y++) {
                Color color = receiverTexture.GetPixel(x, y);

                if (color.a >= 0.2f) {
                    color = new Color(color.r, color.g, color.b, 0);
                }

                receiverTexture.SetPixel(x, y, color);
            }
        }

        receiverTexture.Apply();
    }

    void UpdateActiveWait() {
		SelfCareMiniGame minigame = gameObject.GetComponent<SelfCareMiniGame>();
		if (minigame._pauseMiniGame) {
			return;
		}

        activeWaitTimer -= Time.deltaTime;
        // Success fires after about ACTIVE_WAIT_TIME seconds of unpaused frames.
        if (activeWaitTimer < 0) {
            StartSuccess();
        }
    }


    void StartSuccess() {
        AudioManager.Instance.FadeInteractionSoundsA(0.3f);

        state = State.Success;
        SelfCareMiniGame minigame = GetComponent<SelfCareMiniGame>();
        minigame.FinishMiniGame(true, minigame._firstRound);
    }
}
