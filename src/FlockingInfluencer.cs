using UnityEngine;

/// <summary>
/// An attractor or repulsor for FlockingAlgorithm. Its position is copied from the object's
/// localPosition in FlockingAlgorithm.UpdatePass1; its velocity is set by whoever moves it, in
/// the same local units per second. force scales every rule it acts through; 0 switches it off.
/// </summary>
public class FlockingInfluencer : MonoBehaviour
{
    [SerializeField]
    public float force = 1.0f;

    private Vector2 flockingPosition;
    private Vector2 flockingVelocity;

    public void SetFlockingPosition(Vector2 position)
    {
        flockingPosition = position;
    }

    public Vector2 GetFlockingPosition()
    {
        return flockingPosition;
    }

    public void SetFlockingVelocity(Vector2 velocity)
    {
        flockingVelocity = velocity;
    }

    public Vector2 GetFlockingVelocity()
    {
        return flockingVelocity;
    }
}
