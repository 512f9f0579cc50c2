/*
 * Runs the heartbeat clock. Each beat reads the heart rate from WatchManager, falling back to a
 * mood-based default when it is 0 or less. It then advances a four-step breath cycle, raises
 * OnHeartBeat, and reschedules itself with Invoke after 60/rate seconds. Start fires the first
 * beat.
 */
using UnityEngine;

public class HeartManager : MonoBehaviour
{
    public delegate void HeartBeatEvent(float heartRate, BreathState breathState);

    // Singleton Instance
    private static HeartManager instance = null;

    /// <summary>
    /// Returns null when no HeartManager exists, which the subscribers' teardown checks rely on.
    /// </summary>
    public static HeartManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = (HeartManager)GameObject.FindObjectOfType(typeof(HeartManager));
            }

            return instance;
        }
    }
    // ~Singleton Instance

    public event HeartBeatEvent OnHeartBeat;

    // Heart Beat
    [Header("Heart Beat")]
    [SerializeField]
    private MoodValue defaultHeartRates;

    [SerializeField]
    private float heartRate;
    [SerializeField]
    private BreathState breathState = BreathState.BreathingOut;

    void Start()
    {
        // Default to breathing out from the get go.
        this.breathState = BreathState.BreathingOut;
        DoHeartBeat();
    }

    #region Heart
    private void DoHeartBeat()
    {
        this.heartRate = WatchManager.Instance.heartRate;
        // The state moves one step per beat, so a full breath spans four beats.
        IncrementBreathState();

        // If we're not connected to a watch, use the state's default heart rate.
        if (this.heartRate <= 0.0f)
        {
            var moodLevel = GameState.Instance.state.CalculateCurrentMoodLevel();
            this.heartRate = this.defaultHeartRates.GetValue(moodLevel);
        }

        // The event is null while nothing is subscribed.
        if (OnHeartBeat != null)
        {
            OnHeartBeat(this.heartRate, this.breathState);
        }

        // At 75 bpm the next beat is due 0.8 s later. Invoke runs on scaled time and stops while
        // this component is disabled or destroyed.
        Invoke("DoHeartBeat", 60.0f / this.heartRate);
    }

    /// <summary>
    /// Cycles BreathIn to BreathingIn to BreathOut to BreathingOut and back to BreathIn.
    /// </summary>
    private void IncrementBreathState()
    {
        switch (this.breathState)
        {
            case BreathState.BreathIn:
                {
                    breathState = BreathState.BreathingIn;
                }
                break;
            case BreathState.BreathingIn:
                {
                    breathState = BreathState.BreathOut;
                }
                break;
            case BreathState.BreathOut:
                {
                    breathState = BreathState.BreathingOut;
                }
                break;
            case BreathState.BreathingOut:
                {
                    breathState = BreathState.BreathIn;
                }
                break;
        }
    }
    #endregion
}
