/*
 * Plays a crystal's success, fail and glow feedback. Each Start method fades the glow image up
 * from 0.1 alpha in a given color, sets a timer and picks a state. Update counts that timer down
 * in the chosen state, then fades the glow out over FADE_IN_TIME and returns to Idle.
 * StartPlaySuccess and StartPlayFail also play a clip through AudioManager at a pitch chosen by
 * the caller and return the clip length, so callers can wait for the sound to end. Enabling fades
 * the crystal image itself in and hides the glow.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class                                   CrystalController : MonoBehaviour
{
    /* Crystal Game Object */
    [Header("Game")]
    public GameObject                          crystalGameObject                   = null;

    /* Glow effects */
    [Header("Glow")]
    public GameObject                          background                          = null;
    public GameObject                          glow                                = null;
    [SerializeField] private Color             glowColor;

    /* Audio */
    [Header("Audio")]
    [SerializeField] private AudioClip         successClip                         = null;
    [SerializeField] private float             successVolume;
    [SerializeField] private AudioClip         failClip                            = null;
    [SerializeField] private float             failVolume;

    /* Debug */
    [Header("Debug")]
    public State                               state                               = State.Idle;

    public enum State
    {
        Idle,
        PlaySuccess,
        PlayFail,
        Glow
    }


    /// <summary>
    /// Used both to fade the glow in and, once the timer runs out, to fade it out.
    /// </summary>
    private static float                       FADE_IN_TIME                        = 0.5f;
    private float                              playTimer                           = 0f;


    public Color                               GetGlowColor                        ()
    {
        return glowColor;
    }


    /// <summary>
    /// Calling this while another play is running overwrites the timer and the state.
    /// </summary>
    public float                               StartPlaySuccess                    (float pitch)
    {
        /* Play sound */
        AudioManager.Instance.PlayInteractionSoundsA(successClip, successVolume, pitch);

        // Starting at 0.1 rather than the current alpha restarts the fade even if a glow is
        // already showing.
        glow.GetComponent<Image>().canvasRenderer.SetAlpha(0.1f);
        glow.GetComponent<Image>().color = glowColor;
        glow.GetComponent<Image>().CrossFadeAlpha(1f, FADE_IN_TIME, false);
        // The glow stays up for the clip's length, for example fading out after 1.5 s for a 1.5 s
        // clip; the pitch does not change this timer.
        playTimer = successClip.length;

        state = CrystalController.State.PlaySuccess;

        // Return play time
        return playTimer;
    }

    public float                               StartPlayFail                       (float pitch, Color failColor)
    {
        /* Play sound */
        AudioManager.Instance.PlayInteractionSoundsA(failClip, failVolume, pitch);

        glow.GetComponent<Image>().canvasRenderer.SetAlpha(0.1f);
        // The fail glow uses the caller's color instead of glowColor.
        glow.GetComponent<Image>().color = failColor;
        glow.GetComponent<Image>().CrossFadeAlpha(1f, FADE_IN_TIME, false);
        playTimer = failClip.length;

        state = CrystalController.State.PlayFail;

        // Return play time
        return playTimer;
    }

    /* Glow Controller */
    public void                                StartGlow                           (float glowTime)
    {
        glow.GetComponent<Image>().canvasRenderer.SetAlpha(0.1f);
        glow.GetComponent<Image>().color = glowColor;
        // Fades in over half of glowTime, holds, then fades out once glowTime runs out.
        glow.GetComponent<Image>().CrossFadeAlpha(1f, glowTime / 2f, false);
        playTimer = glowTime;

        state = CrystalController.State.Glow;
    }



    private void                               OnEnable                            ()
    {
        gameObject.GetComponent<Image>().canvasRenderer.SetAlpha(0.1f);
        gameObject.GetComponent<Image>().CrossFadeAlpha(1f, FADE_IN_TIME, false);
        // The glow starts hidden; because OnDisable resets to Idle, a crystal disabled mid-play
        // drops its pending fade-out.
        glow.GetComponent<Image>().canvasRenderer.SetAlpha(0f);
        state = CrystalController.State.Idle;
    }
    private void                               OnDisable                           ()
    {
        state = CrystalController.State.Idle;
    }

    private void                               Update                              ()
    {
        switch (state)
        {
            case State.Idle:
                UpdateIdle();
                break;
            case State.PlaySuccess:
                UpdatePlaySuccess();
                break;
            case State.PlayFail:
                UpdatePlayFail();
                break;
            case State.Glow:
                UpdateGlow();
                break;
        }
    }
    private void                               UpdateIdle                          ()
    {
    }
    /// <summary>
    /// The three timed states end the same way and differ only in which state they leave.
    /// </summary>
    private void                               UpdatePlaySuccess                   ()
    {
        playTimer -= Time.deltaTime;
        if (playTimer <= 0)
        {
            glow.GetComponent<Image>().CrossFadeAlpha(0f, FADE_IN_TIME, false);
            state = CrystalController.State.Idle;
        }
    }
    private void                               UpdatePlayFail                      ()
    {
        playTimer -= Time.deltaTime;
        if (playTimer <= 0)
        {
            glow.GetComponent<Image>().CrossFadeAlpha(0f, FADE_IN_TIME, false);
            state = CrystalController.State.Idle;
        }
    }
    private void                               UpdateGlow                          ()
    {
        playTimer -= Time.deltaTime;
        if (playTimer <= 0)
        {
            glow.GetComponent<Image>().CrossFadeAlpha(0f, FADE_IN_TIME, false);
            state = CrystalController.State.Idle;
        }
    }
}
