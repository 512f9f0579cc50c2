/*
 * Restarts each listed animator at the start of its named state on the first Update after every
 * enable. While enabled, it also rescales those animators' speed on each HeartManager beat.
 */
using System.Collections.Generic;

using UnityEngine;

public class AnimationSyncController : MonoBehaviour
{
    [System.Serializable]
    public class AnimatorState
    {
        public Animator animator;
        public string state = string.Empty;
    }

    [SerializeField]
    private List<AnimatorState> animatorStates = new List<AnimatorState>();

    [SerializeField]
    public float heartBeatMultiplier = 0.0166666675f;
    
    private bool startAnim;

    // Unity Methods
    private void OnEnable()
    {
        // The restart is deferred to Update; OnHeartBeat only changes speed.
        this.startAnim = true;

        // Subscribes on every enable; OnDisable removes the handler again.
        HeartManager.Instance.OnHeartBeat += OnHeartBeat;
    }

    private void OnDisable()
    {
        // The heart manager may already be gone when the scene is torn down.
        if (HeartManager.Instance != null)
        {
            HeartManager.Instance.OnHeartBeat -= OnHeartBeat;
        }
    }

	private void Update()
    {
        if (this.startAnim == true)
        {
            for (int i = 0; i < this.animatorStates.Count; ++i)
            {
                // Layer -1 lets Unity find the layer holding the named state, and a normalized
                // time of 0 starts every animator from the beginning together.
                this.animatorStates[i].animator.Play(this.animatorStates[i].state, -1, 0.0f);
            }

            this.startAnim = false;
        }
	}
    // ~Unity Methods
    
    private void OnHeartBeat(float heartRate, BreathState breathState)
    {
        for (int i = 0; i < this.animatorStates.Count; ++i)
        {
            this.animatorStates[i].animator.speed = this.heartBeatMultiplier * heartRate;
        }
    }
}
