/*
 * Turns the game state's mood into presentation. Each unpaused frame it reads the mood level and
 * the mood divided by MAX_MOOD. It then eases the dust alpha, bloom settings, mood bar and music
 * volumes toward targets for that mood, each at its own rate. Poses come from one list per mood
 * level: ChangePose cross-fades to a random new pose, and UpdatePoseChange deactivates the old one
 * when the shared changePoseTimer runs out. Other code reaches it through Instance, raises
 * OnMoodLevelChange through OnUpdateMoodLevel, and clears Pause to start updates.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

public class MoodManager : MonoBehaviour
{

    private static MoodManager instance;
    /// <summary>
    /// Finds the scene's MoodManager on first access and caches it; if none exists it returns null
    /// and searches again on the next access.
    /// </summary>
    public static MoodManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(MoodManager)) as MoodManager;
            }
            return instance;
        }
    }

    public delegate void MoodLevelChangeEvent(SelfCareState.MoodLevel moodLevel, SelfCareState.MoodLevel oldMoodLevel);

    public event MoodLevelChangeEvent OnMoodLevelChange;

    private static readonly float CHANGE_POSE_FADE_TIME_GRUMPY = 0.5f;

    private static readonly float CHANGE_POSE_FADE_TIME = 1.0f;

    [Header("Bloom")]
    [SerializeField] private GameObject dust;

    [SerializeField] private BloomOptimized bloom;

    [SerializeField] private float bloomThresholdVeryGood = 0.333f;

    [SerializeField] private float bloomThresholdVeryBad = 1.5f;

    [SerializeField] private float bloomIntensityVeryGood = 0.5f;

    [SerializeField] private float bloomIntensityVeryBad = 0.0f;

    [Header("Character Pose")]
    [SerializeField] private List<GameObject> veryGoodMoodCharacterPoses;

    [SerializeField] private List<GameObject> goodMoodCharacterPoses;

    [SerializeField] private List<GameObject> neutralMoodCharacterPoses;

    [SerializeField] private List<GameObject> badMoodCharacterPoses;

    [SerializeField] private List<GameObject> veryBadMoodCharacterPoses;

    [Header("UI")]
    [SerializeField] private GameObject moodBar;
    
    [Header("Music")]
    [SerializeField] [Range(0.0f, 1.0f)] private float maxMusicVolume = 1.0f;

    [SerializeField] private AudioClip badMoodMusicSyncA;

    [SerializeField] private AudioClip goodMoodMusicSyncA;

    /// <summary>
    /// Starts true, so Update does nothing until other code sets Pause to false.
    /// </summary>
    private bool pause = true;

    public bool Pause
    {
        get { return pause; }
        set { pause = value; }
    }

    private GameObject currentPose;

    private GameObject lastPose;

    /// <summary>
    /// Seconds left in the running pose cross-fade. While above zero, ChangePose ignores calls;
    /// reaching zero hides the previous pose.
    /// </summary>
    private float changePoseTimer;

    public Color GetCurrentMoodBarColor()
    {
        return moodBar.GetComponent<Button>().colors.normalColor;
    }

    /* 
    * this method may change the character's pose;
    * the probability to change the character's pose is higher
    * with grumpy and ugly mood
    * and lower with better mood.
    */
    public void UpdatePose()
    {
        float moodRatio = GameState.Instance.state.GetMood() / DefinitionManager.MAX_MOOD;
        // The chance of a pose change is 1 minus the squared mood ratio: ratio 0.5 gives 0.75,
        // ratio 1 gives 0, ratio 0 gives 1.
        float randomLimit = 1 - (moodRatio * moodRatio);

        float randomValue = UnityEngine.Random.Range(0f, 1f);

        if (randomValue > randomLimit)
        {
            return;
        }

        ChangePose(GameState.Instance.state.CalculateCurrentMoodLevel());
    }

    public void OnUpdateMoodLevel(SelfCareState.MoodLevel moodLevel, SelfCareState.MoodLevel oldMoodLevel)
    {
        // A level change is forwarded only if the level really differs and something is
        // subscribed.
        if(oldMoodLevel == moodLevel)
        {
            return;
        }

        if(OnMoodLevelChange != null)
        {
            OnMoodLevelChange(moodLevel, oldMoodLevel);
        }
    }

    void Start()
    {
        // Shows an initial pose and pushes every effect toward the full-mood state. The delta of
        // 100 far exceeds the per-frame deltas, so the bar index reaches its target in this one
        // call.
        pause = true;
        currentPose = null;
        ChangePose(GameState.Instance.state.CalculateCurrentMoodLevel());

        InitializeInteractionFeedback();

        var moodRatio = 1f;

        UpdateDust(moodRatio, 100f);

        UpdateBloom(moodRatio, 100f);

        moodBar.GetComponent<MoodBarController>().UpdateMoodBar(SelfCareState.MoodLevel.VeryGoodMood, moodRatio, 100f);

        UpdateMusic(SelfCareState.MoodLevel.VeryGoodMood, moodRatio, 100f);

    }

    void Update()
    {
        if(pause)
        {
            return;
        }

        UpdatePoseChange(Time.deltaTime);

        var moodLevel = GameState.Instance.state.CalculateCurrentMoodLevel();

        var moodRatio = GameState.Instance.state.GetMood() / DefinitionManager.MAX_MOOD;

        UpdateDust(moodRatio, Time.deltaTime);

        UpdateBloom(moodRatio, Time.deltaTime / 3f);

        // The bar index moves up to 15 entries per second. Bloom gets a third of the frame time
        // and music a thirtieth.
        moodBar.GetComponent<MoodBarController>().UpdateMoodBar(moodLevel, moodRatio, 15f * Time.deltaTime);

        UpdateMusic(moodLevel, moodRatio, Time.deltaTime / 30f);

    }

    private void InitializeInteractionFeedback()
    {
       
    }

    private Texture2D CreateInteractionFeedbackTexture(Color background, Color color)
    {
        // Builds a 1×4 texture with color in the two middle pixels and background at each end;
        // Apply uploads the pixels.
        Texture2D texture2d = new Texture2D(1, 4, TextureFormat.ARGB32, false);
        texture2d.SetPixel(0, 0, background);
        texture2d.SetPixel(0, 1, color);
        texture2d.SetPixel(0, 2, color);
        texture2d.SetPixel(0, 3, background);
        texture2d.Apply();
        return texture2d;
    }

    private void UpdatePoseChange(float deltaTime)
    {
        // A value of zero or less means no fade is running.
        if (changePoseTimer <= 0.0f)
        {
            return;
        }

        changePoseTimer -= deltaTime;
        if (changePoseTimer > 0.0f)
        {
            return;
        }

        // Hides the previous pose once its fade ends, unless it was picked again.
        if (lastPose != null && lastPose != currentPose)
        {
            lastPose.SetActive(false);
        }
    }

    private void ChangePose(SelfCareState.MoodLevel moodLevel)
    {
        // While a fade is running, UpdatePose calls do nothing.
        if(changePoseTimer > 0.0f)
        {
            return;
        }

        // Neutral poses are the fallback for a level the switch does not handle.
        List<GameObject> list = neutralMoodCharacterPoses;
        switch (moodLevel)
        {
            case SelfCareState.MoodLevel.VeryGoodMood:
                list = veryGoodMoodCharacterPoses;

                break;
            case SelfCareState.MoodLevel.GoodMood:
                list = goodMoodCharacterPoses;

                break;
            case SelfCareState.MoodLevel.NeutralMood:
                list = neutralMoodCharacterPoses;

                break;
            case SelfCareState.MoodLevel.BadMood:
                list = badMoodCharacterPoses;

                break;
            case SelfCareState.MoodLevel.VeryBadMood:
                list = veryBadMoodCharacterPoses;

                break;
        }

        lastPose = currentPose;
        // Integer Random.Range excludes the upper bound, so every pose in the list can be picked.
        // The list must not be empty.
        currentPose = list[UnityEngine.Random.Range(0, list.Count)];
        // Picking the pose already shown changes nothing and starts no timer.
        if (lastPose == currentPose)
        {
            return;
        }

        // The fade length grows with mood: 0.5 s at mood 0, 0.75 s at mood 50, 1.0 s at mood 100.
        changePoseTimer = CHANGE_POSE_FADE_TIME_GRUMPY + (GameState.Instance.state.GetMood() / 100f) * (CHANGE_POSE_FADE_TIME - CHANGE_POSE_FADE_TIME_GRUMPY);
        if (lastPose != null)
        {
            foreach (var img in lastPose.GetComponentsInChildren<Image>())
            {
                // The old pose fades only to 0.1 and stays active until UpdatePoseChange hides it.
                img.CrossFadeAlpha(0.1f, changePoseTimer, false);
            }
        }

        if (currentPose != null)
        {
            currentPose.SetActive(true);
            foreach (var img in currentPose.GetComponentsInChildren<Image>())
            {

                // New pose images start at 0.1 alpha, so each cross-fade begins from the same
                // faint level.
                img.canvasRenderer.SetAlpha(0.1f);
                img.CrossFadeAlpha(1.0f, changePoseTimer, false);
            }
        }
    }

    private void UpdateDust(float moodRatio, float delta)
    {
        // Dust does not change while the game flow is in Interaction.
        if(GameFlowManager.Instance.state == GameFlowManager.GameFlowState.Interaction)
        {
            return;
        }

        ParticleSystem dustParticles = dust.GetComponent<ParticleSystem>();

        if (dustParticles == null)
        {
            return;
        }

        var dustColor = dustParticles.main.startColor.color;

        // The target alpha comes from AsinFeedbackCurve applied to the mood as a percentage.
        var normalizedMood = SelfCareUtil.AsinFeedbackCurve(moodRatio * 100f);

        dustColor.a = SelfCareUtil.CalculateParameter(normalizedMood, dustColor.a, delta, delta);

        // MainModule is a struct view of the particle system, so it is held in a local before
        // startColor is assigned.
        var particleSystemMain = dustParticles.main;
        particleSystemMain.startColor = dustColor;

    }

    private void UpdateBloom(float moodRatio, float delta)
    {
        if(bloom == null)
        {
            return;
        }

        // Outside Interaction the targets stay at the very-bad values. During Interaction they
        // interpolate by mood: with the defaults, ratio 0.5 gives a threshold of about 0.92 and an
        // intensity of 0.25, while ratio 1 gives the very-good values.
        float threshold = bloomThresholdVeryBad;
        float intensity = bloomIntensityVeryBad;

        var gameFlowState = GameFlowManager.Instance.state;
        if (gameFlowState == GameFlowManager.GameFlowState.Interaction)
        {
            threshold = ((1.0f - moodRatio) * (bloomThresholdVeryBad - bloomThresholdVeryGood)) + bloomThresholdVeryGood;

            intensity = ((1.0f - moodRatio) * (bloomIntensityVeryBad - bloomIntensityVeryGood)) + bloomIntensityVeryGood;
        }

        bloom.threshold = SelfCareUtil.CalculateParameter(threshold, bloom.threshold, delta, delta);

        bloom.intensity = SelfCareUtil.CalculateParameter(intensity, bloom.intensity, delta, delta);
    }

    private void UpdateMusic(SelfCareState.MoodLevel moodLevel, float moodRatio, float delta)
    {
        var audioManager = AudioManager.Instance;

        // The main volume is set directly every call; only the three sync layers ease toward
        // targets.
        audioManager.SetMusicMainVolume(maxMusicVolume);

        switch (moodLevel)
        {
            // Thunder passes delta / 2 where waves and chimes pass delta. With maxMusicVolume 1,
            // VeryGoodMood aims waves at about 1.33 and chimes at 1, while VeryBadMood aims
            // thunder at 0.5 and silences waves and chimes.
            case SelfCareState.MoodLevel.VeryGoodMood:
            
                audioManager.SetMusicSyncThunderVolume(SelfCareUtil.CalculateParameter(0.0f, audioManager.GetMusicSyncThunderVolume(), delta/2.0f, delta));

                audioManager.SetMusicSyncWavesVolume(SelfCareUtil.CalculateParameter( 4.0f * maxMusicVolume / 3.0f, audioManager.GetMusicSyncWavesVolume(), delta, delta));

                audioManager.SetMusicSyncChimesVolume(SelfCareUtil.CalculateParameter(maxMusicVolume, audioManager.GetMusicSyncChimesVolume(), delta, delta));
            
                break;
            case SelfCareState.MoodLevel.GoodMood:

                audioManager.SetMusicSyncThunderVolume(SelfCareUtil.CalculateParameter(0.0f, audioManager.GetMusicSyncThunderVolume(), delta/2.0f, delta));

                audioManager.SetMusicSyncWavesVolume(SelfCareUtil.CalculateParameter(2.0f * maxMusicVolume / 3.0f, audioManager.GetMusicSyncWavesVolume(), delta, delta));

                audioManager.SetMusicSyncChimesVolume(SelfCareUtil.CalculateParameter(3.0f * maxMusicVolume / 4.0f, audioManager.GetMusicSyncChimesVolume(), delta, delta));

                break;
            case SelfCareState.MoodLevel.NeutralMood:

                audioManager.SetMusicSyncThunderVolume(SelfCareUtil.CalculateParameter(0.0f, audioManager.GetMusicSyncThunderVolume(), delta/2.0f, delta));

                audioManager.SetMusicSyncWavesVolume(SelfCareUtil.CalculateParameter(0.0f, audioManager.GetMusicSyncWavesVolume(), delta, delta));

                audioManager.SetMusicSyncChimesVolume(SelfCareUtil.CalculateParameter(maxMusicVolume / 2.0f, audioManager.GetMusicSyncChimesVolume(), delta, delta));

                break;
            case SelfCareState.MoodLevel.BadMood:
                
                audioManager.SetMusicSyncThunderVolume(SelfCareUtil.CalculateParameter(maxMusicVolume / 4.0f, audioManager.GetMusicSyncThunderVolume(), delta/2.0f, delta));

                audioManager.SetMusicSyncWavesVolume(SelfCareUtil.CalculateParameter(0.0f, audioManager.GetMusicSyncWavesVolume(), delta, delta));

                audioManager.SetMusicSyncChimesVolume(SelfCareUtil.CalculateParameter(maxMusicVolume / 4.0f, audioManager.GetMusicSyncChimesVolume(), delta, delta));

                break;
            case SelfCareState.MoodLevel.VeryBadMood:

                audioManager.SetMusicSyncThunderVolume(SelfCareUtil.CalculateParameter(maxMusicVolume / 2.0f, audioManager.GetMusicSyncThunderVolume(), delta/2.0f, delta));

                audioManager.SetMusicSyncWavesVolume(SelfCareUtil.CalculateParameter(0.0f, audioManager.GetMusicSyncWavesVolume(), delta, delta));

                audioManager.SetMusicSyncChimesVolume(SelfCareUtil.CalculateParameter(0.0f, audioManager.GetMusicSyncChimesVolume(), delta, delta));
                break;
        }

    }

}
