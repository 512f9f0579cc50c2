/*
 * On every heartbeat, sets the speed of each active Animator and particle system under this object
 * to the heart rate times a multiplier. It caches the last beat so ForceHeartBeat can reapply it
 * between beats. Components are looked up again on each beat, so children added later are picked
 * up.
 */
using UnityEngine;

public class HeartBeatSyncController : MonoBehaviour
{
    #region Condition Methods

    void Start()
    {
        // Subscribes in Start and unsubscribes in OnDestroy, so beats still arrive while the
        // object is disabled.
        HeartManager.Instance.OnHeartBeat += OnHeartBeat;
    }

    void OnDestroy()
    {
        // The heart manager may already be gone when the scene is torn down.
        if (HeartManager.Instance != null)
        {
            HeartManager.Instance.OnHeartBeat -= OnHeartBeat;
        }
    }

    #endregion

    #region Settings
    /// <summary>
    /// Before the first beat, ForceHeartBeat uses 60, which with the default multiplier gives speed
    /// 1.0.
    /// </summary>
    private float cachedHeartRate = 60;
    private BreathState cachedState;

    [SerializeField]
    public float animationMultiplier = 0.0166666675f;
    #endregion

    #region Heart
    private void OnHeartBeat(float heartRate, BreathState breathState)
    {
        cachedHeartRate = heartRate;
        cachedState = breathState;

        // Inactive children are skipped, since includeInactive defaults to false.
        Animator[] anims = GetComponentsInChildren<Animator>();
        for (int i = 0; i < anims.GetLength(0); ++i)
        {
            anims[i].speed = animationMultiplier * heartRate;
        }

        ParticleSystem[] particles = GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < particles.GetLength(0); ++i)
        {
            // MainModule is a struct that forwards to the particle system, so assigning through
            // this copy still changes it.
            ParticleSystem.MainModule main = particles[i].main;
            main.simulationSpeed = animationMultiplier * heartRate;
        }
    }

    public void ForceHeartBeat()
    {
        OnHeartBeat(this.cachedHeartRate, this.cachedState);
    }
    #endregion
}
