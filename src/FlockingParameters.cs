using System;
using UnityEngine;

/// <summary>
/// Rule weights and radii for one flock, set per mood in the inspector. Distances are in the
/// local space of the flock's parent (canvas pixels), speeds in pixels per second and forces in
/// pixels per second squared. A rule steers toward a desired velocity with a force of
/// (desired - velocity) * weight, so weights are per second: weight 2 closes a 100 px/s gap
/// with 200 px/s^2 at first.
/// </summary>
[Serializable]
public class FlockingParameters
{
    [Header("Limits")]

    /// <summary>
    /// Speed the rules steer toward, and above which the speed limit brakes.
    /// </summary>
    public float maxSpeed = 250.0f;

    /// <summary>
    /// Cap on each neighbour, rotation-centre and speed-limit force.
    /// </summary>
    public float maxForce = 500.0f;

    public float speedLimitWeight = 2.0f;

    [Header("Neighbours")]

    public float separationRadius = 60.0f;
    public float separationWeight = 2.0f;

    public float alignmentRadius = 120.0f;
    public float alignmentWeight = 1.0f;

    public float cohesionRadius = 180.0f;
    public float cohesionWeight = 0.5f;

    [Header("Rotation centres")]

    /// <summary>
    /// Orbit radius around the nearest rotation centre: individuals further out are pulled in,
    /// closer ones pushed out.
    /// </summary>
    public float rotationCentreRadius = 300.0f;

    /// <summary>
    /// Speed along the orbit; positive turns anticlockwise, negative clockwise.
    /// </summary>
    public float rotationCentreSpeed = 100.0f;

    /// <summary>
    /// Radial speed toward the orbit, reached at a full orbit radius away from it.
    /// </summary>
    public float rotationCentrePullSpeed = 80.0f;

    public float rotationCentreWeight = 0.5f;

    [Header("Gravity")]

    /// <summary>
    /// Point the flock falls toward, in local space. The default is the origin, which is the
    /// kaleidoscope centre every wedge is rotated around, so the pull looks the same in every
    /// wedge where a fixed "down" would not.
    /// </summary>
    public Vector2 gravityCentre = Vector2.zero;

    /// <summary>
    /// Pull toward gravityCentre per pixel of distance (per second squared), multiplied by
    /// FlockingModifiers.gravityForce: 0.05 gives 20 px/s^2 at 400 px, and 200 px/s^2 with a
    /// gravityForce of 10.
    /// </summary>
    public float gravity = 0.05f;

    [Header("Attractors")]

    /// <summary>
    /// Inside this radius individuals are pushed away from the attractor, so they gather around
    /// it instead of on it.
    /// </summary>
    public float attractorSeparationRadius = 80.0f;
    public float attractorSeparationWeight = 1.0f;

    /// <summary>
    /// Inside this radius individuals match the attractor's velocity.
    /// </summary>
    public float attractorAlignmentRadius = 200.0f;
    public float attractorAlignmentWeight = 0.5f;

    /// <summary>
    /// Inside this radius individuals are pulled toward the attractor.
    /// </summary>
    public float attractorRadius = 500.0f;
    public float attractorWeight = 0.25f;

    [Header("Repulsors")]

    public float repulsorRadius = 200.0f;
    public float repulsorWeight = 1.0f;

    /// <summary>
    /// Cap on each attractor and repulsor force. Influencer forces are multiplied by
    /// FlockingInfluencer.force, which has no upper bound.
    /// </summary>
    public float maxInfluencerForce = 2000.0f;
}
