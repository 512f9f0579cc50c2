using System;

/// <summary>
/// Per-frame multipliers on top of FlockingParameters. The owner calls Clear() at the start of a
/// frame and then scales what it needs, e.g. gravityForce *= 10 while the screen is touched.
/// </summary>
[Serializable]
public class FlockingModifiers
{
    const float BASE_GRAVITY_FORCE = 1.0f;

    /// <summary>
    /// Multiplies FlockingParameters.gravity; 1 leaves gravity as configured.
    /// </summary>
    public float gravityForce = BASE_GRAVITY_FORCE;

    /// <summary>
    /// Resets every modifier to its neutral value.
    /// </summary>
    public void Clear()
    {
        gravityForce = BASE_GRAVITY_FORCE;
    }
}
