/*
 * Holds one massage point's settings: Initialize stores the feedback flag, pitch and particle
 * system, moves the particles onto this point when one is given, and puts the point back in Idle.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

public class MassagerPointController : MonoBehaviour
{
    [System.Serializable]
    public enum State
    {
        Idle,
        WaitingForMassage,
        Massaged
    }
    public bool feedback;
    public float pitch = 1f;
    public ParticleSystem particles;

    public State state;
    public void Initialize(bool feedback, float pitch, ParticleSystem particles)
    {
        this.feedback = feedback;
        this.pitch = pitch;
        this.particles = particles;
        if (particles != null) {
            // Copies the local position, so the particles land on this point when both objects
            // share a parent.
            particles.transform.localPosition = gameObject.transform.localPosition;
        }
        
        this.state = State.Idle;
    }
}
