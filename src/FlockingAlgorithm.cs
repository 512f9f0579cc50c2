/*
 * Keeps the flock's member list and per-frame snapshots of rotation-centre and influencer
 * positions, and passes them to each member's update. A caller runs each frame in order:
 * UpdatePass1 reads positions from the transforms, UpdatePass2 gives each member its new position
 * and velocity, and UpdatePass3 lets each member update against the shared parameters, influencers
 * and full member list.
 */
using System.Collections.Generic;
using UnityEngine;

public class FlockingAlgorithm : MonoBehaviour
{
    [SerializeField]
    public FlockingParameters parameters = new FlockingParameters();
    [SerializeField]
    public FlockingModifiers modifiers = new FlockingModifiers();
    [SerializeField]
    public List<Transform> rotationCentres = new List<Transform>();
    [SerializeField]
    public List<FlockingInfluencer> attractors = new List<FlockingInfluencer>();
    [SerializeField]
    public List<FlockingInfluencer> repulsors = new List<FlockingInfluencer>();

    private List<FlockingIndividual> individuals = new List<FlockingIndividual>();
    private List<Vector2> rotationCentrePoints = new List<Vector2>();

    public void UpdatePass1()
    {
        // Refilled in place rather than replaced, so the list object handed to members at creation
        // stays the same; only local x and y are kept, z is dropped.
        rotationCentrePoints.Clear();
        foreach (Transform rotationCentre in rotationCentres)
        {
            Vector2 rotationCentrePoint = new Vector2(rotationCentre.localPosition.x, rotationCentre.localPosition.y);
            rotationCentrePoints.Add(rotationCentrePoint);
        }

        foreach (FlockingInfluencer attractor in attractors)
        {
            Vector2 pos = new Vector2(attractor.gameObject.transform.localPosition.x, attractor.gameObject.transform.localPosition.y);
            attractor.SetFlockingPosition(pos);
        }

        foreach (FlockingInfluencer repulsor in repulsors)
        {
            Vector2 pos = new Vector2(repulsor.gameObject.transform.localPosition.x, repulsor.gameObject.transform.localPosition.y);
            repulsor.SetFlockingPosition(pos);
        }
    }

    public void UpdatePass2(FlockingIndividual individual, Vector2 localPosition, Vector2 position, Vector2 velocity)
    {
        individual.UpdatePass2(localPosition, position, velocity);
    }

    public void UpdatePass3(FlockingIndividual individual)
    {
        individual.UpdatePass3(parameters, modifiers, rotationCentrePoints, attractors, repulsors, individuals);
    }

    public void Initialize()
    {
        Clear();
    }

    public FlockingIndividual CreateIndividual(Vector2 localPosition, Vector2 position, Vector2 velocity)
    {
        FlockingIndividual individual = new FlockingIndividual(localPosition, position, velocity, parameters, modifiers, rotationCentrePoints);

        // Members are stored in creation order, which is the index GetIndividual uses.
        individuals.Add(individual);

        return individual;
    }

    public FlockingIndividual GetIndividual(int i)
    {
        // Throws if i is outside 0 to count minus one.
        return individuals[i];
    }

    public void Clear()
    {
        individuals.Clear();
        // Centre points stay empty until the next UpdatePass1.
        rotationCentrePoints.Clear();
    }
}
