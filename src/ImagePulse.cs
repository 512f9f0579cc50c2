using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Pulses the colour of the graphic on this object (an Image, or another Graphic such as the
/// Clothes line): it blends to the pulse colour over pulseTime, then back to the base colour over
/// fadeTime. Only r, g and b are driven; the alpha stays with whoever owns it (e.g. the mood
/// overlays' alpha comes from SelfCareUtil.DoMoodFeedback). While no pulse runs the graphic keeps
/// the base colour, which starts as the graphic's own colour.
/// </summary>
public class ImagePulse : MonoBehaviour
{
    private enum PulseState
    {
        Idle,
        PulseIn,
        Hold,
        FadeOut
    }

    private Graphic graphic;

    private PulseState state = PulseState.Idle;
    private Color baseColor = Color.white;
    private Color pulseColor = Color.white;
    private Color startColor = Color.white;
    private float pulseTime = 0.0f;
    private float fadeTime = 0.0f;
    private float timer = 0.0f;

    #region Unity Interface

    void Awake()
    {
        FindGraphic();
    }

    void Update()
    {
        float deltaTime = Time.deltaTime;

        switch (state)
        {
            case PulseState.PulseIn:
                UpdatePulseIn(deltaTime);
                break;
            case PulseState.Hold:
                ApplyColor(pulseColor);
                break;
            case PulseState.FadeOut:
                UpdateFadeOut(deltaTime);
                break;
            default:
                ApplyColor(baseColor);
                break;
        }
    }

    #endregion

    #region Pulse

    /// <summary>
    /// The colour the graphic returns to after a pulse. It does not interrupt a running pulse.
    /// </summary>
    public void SetBaseColor(Color color)
    {
        FindGraphic();
        baseColor = color;
    }

    /// <summary>
    /// Blends from the current colour to color over pulseTime seconds, then back to the base colour
    /// over fadeTime seconds. A negative fadeTime holds the pulse colour until the next pulse. A
    /// new pulse restarts from wherever the previous one had got to.
    /// </summary>
    public void PulseColor(Color color, float pulseTime, float fadeTime)
    {
        startColor = FindGraphic().color;
        pulseColor = color;
        this.pulseTime = pulseTime;
        this.fadeTime = fadeTime;
        timer = 0.0f;
        state = PulseState.PulseIn;
    }

    private void UpdatePulseIn(float deltaTime)
    {
        timer += deltaTime;

        if (timer < pulseTime)
        {
            ApplyColor(Color.Lerp(startColor, pulseColor, timer / pulseTime));
            return;
        }

        ApplyColor(pulseColor);
        timer = 0.0f;
        state = fadeTime < 0.0f ? PulseState.Hold : PulseState.FadeOut;
    }

    private void UpdateFadeOut(float deltaTime)
    {
        timer += deltaTime;

        if (timer < fadeTime)
        {
            ApplyColor(Color.Lerp(pulseColor, baseColor, timer / fadeTime));
            return;
        }

        ApplyColor(baseColor);
        timer = 0.0f;
        state = PulseState.Idle;
    }

    /// <summary>
    /// Sets r, g and b, keeping the graphic's current alpha.
    /// </summary>
    private void ApplyColor(Color color)
    {
        Color current = graphic.color;
        Color next = new Color(color.r, color.g, color.b, current.a);

        if (next != current)
        {
            graphic.color = next;
        }
    }

    /// <summary>
    /// Caches the graphic; the base colour starts as its colour the first time it is found.
    /// </summary>
    private Graphic FindGraphic()
    {
        if (graphic == null)
        {
            graphic = GetComponent<Graphic>();

            if (graphic != null && state == PulseState.Idle)
            {
                baseColor = graphic.color;
            }
        }

        return graphic;
    }

    #endregion
}
