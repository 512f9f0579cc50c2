using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One member of a flock. Pass 2 stores this frame's state; pass 3 reads the stored state of
/// every member and turns the rules into forces in pixels per second squared, one list entry per
/// rule, which the owner adds to the velocity scaled by the frame time. All positions are in the
/// local space the rotation centres and influencers are read in.
/// </summary>
public class FlockingIndividual
{
    private Vector2 localPosition;
    private Vector2 velocity;

    private bool attractorSeparation;
    private bool attractorAlignment;

    private List<Vector2> forces = new List<Vector2>();

    /// <summary>
    /// Neighbours and influencers are not known yet, so the starting forces are only the
    /// rotation-centre force and gravity. The centre list may still hold last frame's points, or
    /// none right after a Clear.
    /// </summary>
    public FlockingIndividual(Vector2 localPos, Vector2 pos, Vector2 vel, FlockingParameters parameters, FlockingModifiers modifiers, List<Vector2> rotationCentrePoints)
    {
        UpdatePass2(localPos, pos, vel);

        forces.Add(CalcRotationCentreForce(parameters, rotationCentrePoints));
        forces.Add(CalcGravityForce(parameters, modifiers));
    }

    /// <summary>
    /// pos (the world position) is not kept: every rule works in local space.
    /// </summary>
    public void UpdatePass2(Vector2 localPos, Vector2 pos, Vector2 vel)
    {
        localPosition = localPos;
        velocity = vel;
    }

    /// <summary>
    /// Replaces the forces with, in order: separation, alignment, cohesion, rotation centre,
    /// gravity, speed limit, attractors, repulsors. all may contain this individual; it is
    /// skipped.
    /// </summary>
    public void UpdatePass3(FlockingParameters parameters, FlockingModifiers modifiers, List<Vector2> rotationCentrePoints, List<FlockingInfluencer> attractors, List<FlockingInfluencer> repulsors, List<FlockingIndividual> all)
    {
        forces.Clear();
        attractorSeparation = false;
        attractorAlignment = false;

        CalcNeighbourForces(parameters, all);
        forces.Add(CalcRotationCentreForce(parameters, rotationCentrePoints));
        forces.Add(CalcGravityForce(parameters, modifiers));
        forces.Add(CalcSpeedLimitForce(parameters));
        forces.Add(CalcAttractorForce(parameters, attractors));
        forces.Add(CalcRepulsorForce(parameters, repulsors));
    }

    public List<Vector2> GetForces()
    {
        return forces;
    }

    /// <summary>
    /// True when an attractor with a force above zero was inside its separation radius on the
    /// last pass 3.
    /// </summary>
    public bool HasAttractorSeparation()
    {
        return attractorSeparation;
    }

    /// <summary>
    /// True when an attractor with a force above zero was inside its alignment radius on the last
    /// pass 3.
    /// </summary>
    public bool HasAttractorAlignment()
    {
        return attractorAlignment;
    }

    /// <summary>
    /// Adds the separation, alignment and cohesion forces. Separation pushes away from
    /// neighbours in range, closer ones harder (full weight at contact, none at the radius);
    /// alignment steers toward their mean velocity and cohesion toward their mean position.
    /// Neighbours at exactly the same position give no separation direction and are left out of
    /// it.
    /// </summary>
    private void CalcNeighbourForces(FlockingParameters parameters, List<FlockingIndividual> all)
    {
        Vector2 separation = Vector2.zero;
        Vector2 alignmentVelocity = Vector2.zero;
        int alignmentCount = 0;
        Vector2 cohesionPosition = Vector2.zero;
        int cohesionCount = 0;

        float maxRadius = Mathf.Max(parameters.separationRadius, Mathf.Max(parameters.alignmentRadius, parameters.cohesionRadius));
        float maxRadiusSqr = maxRadius * maxRadius;

        foreach (FlockingIndividual other in all)
        {
            if (other == this)
            {
                continue;
            }

            Vector2 away = localPosition - other.localPosition;
            float distanceSqr = away.sqrMagnitude;
            if (distanceSqr >= maxRadiusSqr)
            {
                continue;
            }

            float distance = Mathf.Sqrt(distanceSqr);

            if (distance < parameters.separationRadius && distance > 0.0f)
            {
                separation += (away / distance) * (1.0f - distance / parameters.separationRadius);
            }

            if (distance < parameters.alignmentRadius)
            {
                alignmentVelocity += other.velocity;
                ++alignmentCount;
            }

            if (distance < parameters.cohesionRadius)
            {
                cohesionPosition += other.localPosition;
                ++cohesionCount;
            }
        }

        Vector2 separationForce = Vector2.zero;
        if (separation != Vector2.zero)
        {
            separationForce = Steer(separation.normalized * parameters.maxSpeed, parameters.separationWeight, parameters.maxForce);
        }

        Vector2 alignmentForce = Vector2.zero;
        if (alignmentCount > 0)
        {
            Vector2 meanVelocity = ClampMagnitude(alignmentVelocity / alignmentCount, parameters.maxSpeed);
            alignmentForce = Steer(meanVelocity, parameters.alignmentWeight, parameters.maxForce);
        }

        Vector2 cohesionForce = Vector2.zero;
        if (cohesionCount > 0)
        {
            Vector2 toCentre = (cohesionPosition / cohesionCount) - localPosition;
            cohesionForce = Steer(toCentre.normalized * parameters.maxSpeed, parameters.cohesionWeight, parameters.maxForce);
        }

        forces.Add(separationForce);
        forces.Add(alignmentForce);
        forces.Add(cohesionForce);
    }

    /// <summary>
    /// Orbits the nearest rotation centre: the desired velocity runs along the circle of
    /// rotationCentreRadius at rotationCentreSpeed, plus a radial part toward that circle that
    /// reaches rotationCentrePullSpeed a full radius away from it. With radius 300, an individual
    /// 450 from the centre is pulled inward at half the pull speed. No centres, no force.
    /// </summary>
    private Vector2 CalcRotationCentreForce(FlockingParameters parameters, List<Vector2> rotationCentrePoints)
    {
        if (rotationCentrePoints.Count == 0)
        {
            return Vector2.zero;
        }

        Vector2 nearest = rotationCentrePoints[0];
        float nearestDistanceSqr = (localPosition - nearest).sqrMagnitude;
        foreach (Vector2 centre in rotationCentrePoints)
        {
            float distanceSqr = (localPosition - centre).sqrMagnitude;
            if (distanceSqr < nearestDistanceSqr)
            {
                nearest = centre;
                nearestDistanceSqr = distanceSqr;
            }
        }

        Vector2 fromCentre = localPosition - nearest;
        float distance = fromCentre.magnitude;
        Vector2 outward = fromCentre.normalized;
        // Outward turned a quarter anticlockwise.
        Vector2 tangent = new Vector2(-outward.y, outward.x);

        float radius = Mathf.Max(parameters.rotationCentreRadius, 1.0f);
        float pull = Mathf.Clamp((distance - radius) / radius, -1.0f, 1.0f);

        Vector2 desired = (tangent * parameters.rotationCentreSpeed) - (outward * (parameters.rotationCentrePullSpeed * pull));
        return Steer(desired, parameters.rotationCentreWeight, parameters.maxForce);
    }

    /// <summary>
    /// Grows with the distance from gravityCentre, like a spring, so it fades out smoothly at the
    /// centre instead of flipping direction across it.
    /// </summary>
    private Vector2 CalcGravityForce(FlockingParameters parameters, FlockingModifiers modifiers)
    {
        return (parameters.gravityCentre - localPosition) * (parameters.gravity * modifiers.gravityForce);
    }

    /// <summary>
    /// Brakes toward maxSpeed when faster, since gravity and influencers can push past it.
    /// </summary>
    private Vector2 CalcSpeedLimitForce(FlockingParameters parameters)
    {
        if (velocity.sqrMagnitude <= parameters.maxSpeed * parameters.maxSpeed)
        {
            return Vector2.zero;
        }

        return Steer(velocity.normalized * parameters.maxSpeed, parameters.speedLimitWeight, parameters.maxForce);
    }

    /// <summary>
    /// Each attractor acts like a strong neighbour through three rules, each fading linearly to
    /// nothing at its radius and scaled by the attractor's force: separation (flee it up close),
    /// alignment (match its velocity) and a pull toward it. Attractors with no force are skipped
    /// and do not set the flags.
    /// </summary>
    private Vector2 CalcAttractorForce(FlockingParameters parameters, List<FlockingInfluencer> attractors)
    {
        Vector2 total = Vector2.zero;

        foreach (FlockingInfluencer attractor in attractors)
        {
            if (attractor.force <= 0.0f)
            {
                continue;
            }

            Vector2 toAttractor = attractor.GetFlockingPosition() - localPosition;
            float distance = toAttractor.magnitude;
            Vector2 direction = toAttractor.normalized;

            if (distance < parameters.attractorSeparationRadius)
            {
                float closeness = 1.0f - distance / parameters.attractorSeparationRadius;
                float weight = parameters.attractorSeparationWeight * closeness * attractor.force;
                total += Steer(-direction * parameters.maxSpeed, weight, parameters.maxInfluencerForce);
                attractorSeparation = true;
            }

            if (distance < parameters.attractorAlignmentRadius)
            {
                float closeness = 1.0f - distance / parameters.attractorAlignmentRadius;
                float weight = parameters.attractorAlignmentWeight * closeness * attractor.force;
                Vector2 desired = ClampMagnitude(attractor.GetFlockingVelocity(), parameters.maxSpeed);
                total += Steer(desired, weight, parameters.maxInfluencerForce);
                attractorAlignment = true;
            }

            if (distance < parameters.attractorRadius)
            {
                float closeness = 1.0f - distance / parameters.attractorRadius;
                float weight = parameters.attractorWeight * closeness * attractor.force;
                total += Steer(direction * parameters.maxSpeed, weight, parameters.maxInfluencerForce);
            }
        }

        return total;
    }

    /// <summary>
    /// Each repulsor in range steers away from itself at maxSpeed, fading linearly to nothing at
    /// repulsorRadius and scaled by its force.
    /// </summary>
    private Vector2 CalcRepulsorForce(FlockingParameters parameters, List<FlockingInfluencer> repulsors)
    {
        Vector2 total = Vector2.zero;

        foreach (FlockingInfluencer repulsor in repulsors)
        {
            if (repulsor.force <= 0.0f)
            {
                continue;
            }

            Vector2 away = localPosition - repulsor.GetFlockingPosition();
            float distance = away.magnitude;
            if (distance >= parameters.repulsorRadius)
            {
                continue;
            }

            float closeness = 1.0f - distance / parameters.repulsorRadius;
            float weight = parameters.repulsorWeight * closeness * repulsor.force;
            total += Steer(away.normalized * parameters.maxSpeed, weight, parameters.maxInfluencerForce);
        }

        return total;
    }

    /// <summary>
    /// Force toward a desired velocity: the difference times weight (per second), capped at
    /// maxForce.
    /// </summary>
    private Vector2 Steer(Vector2 desiredVelocity, float weight, float maxForce)
    {
        return ClampMagnitude((desiredVelocity - velocity) * weight, maxForce);
    }

    private static Vector2 ClampMagnitude(Vector2 vector, float maxLength)
    {
        if (vector.sqrMagnitude > maxLength * maxLength)
        {
            return vector.normalized * maxLength;
        }
        return vector;
    }
}
