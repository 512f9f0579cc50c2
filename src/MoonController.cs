/*
 * Holds the moon's UI parts and per-session values that MoonGame reads and writes while zooming
 * and animating the glow; this class has no logic of its own.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class MoonController : MonoBehaviour {

    [Header("Moon Base")]
    [SerializeField] public UnityEngine.UI.Button moon;

    [Header("Moon Overlay")]
    [SerializeField] public UnityEngine.UI.Image overlay;

    [Header("Moon Glow")]
    [SerializeField] public UnityEngine.UI.Image glow;
    [SerializeField] public UnityEngine.UI.Image bloom;

    [Header("Runtime")]
    public string phaseDefinitionID;
    public string imageDefinitionID;

    /// <summary>
    /// Seconds since the zoom began; MoonGame advances it and finishes the zoom at ZOOM_TIME.
    /// </summary>
    public float moonTimer;

    public Vector3 fullScale = new Vector3(1,1,1);

    public LoopTimer glowRotationTimer = new LoopTimer();
    public LoopTimer glowSizeTimer     = new LoopTimer();
    public LoopTimer glowAlphaTimer    = new LoopTimer();

    /// <summary>
    /// The glow is fully hidden once zoom progress reaches this fraction.
    /// </summary>
    public readonly float GLOW_FADE_OUT_POINT            = 0.6f;
    public readonly float GLOW_FADE_OUT_POINT_RECIPROCAL = 1.0f/0.6f;

    public readonly float ZOOM_TIME                  = 4.5f;
    public readonly float ZOOM_TIME_RECIPROCAL       = 1.0f/4.5f;
}
