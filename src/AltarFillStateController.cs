/*
 * On enable, hides every fill object and then switches on a random subset of them. The subset size
 * is the number of altar things divided by altarObjectsPerFillObject, capped at the size of the
 * list.
 */
using System.Collections.Generic;
using UnityEngine;

public class AltarFillStateController : MonoBehaviour
{
    [Header("UI")]
    [SerializeField]
    private List<GameObject> fillObjects = new List<GameObject>();

    [Header("Fill States")]
    [SerializeField]
    private int altarObjectsPerFillObject = 3;

    // Unity Methods
    void OnEnable()
    {
        AltarState altarState = GameState.Instance.state.altarState;

        // Integer division drops the remainder, so 7 things at 3 per object gives 2 objects. A
        // divisor of zero throws.
        int numFilledObjects = altarState.altarThings.Count / this.altarObjectsPerFillObject;

        for (int i = 0; i < this.fillObjects.Count; ++i)
        {
            this.fillObjects[i].SetActive(false);
        }

        // Picks come from a copy, so removing chosen entries leaves the serialized list intact and
        // no object is chosen twice.
        List<GameObject> candidates = new List<GameObject>();
        candidates.AddRange(this.fillObjects);
        while ((numFilledObjects > 0) && (candidates.Count > 0))
        {
            int index = UnityEngine.Random.Range(0, candidates.Count);
            candidates[index].SetActive(true);

            candidates.RemoveAt(index);
            numFilledObjects--;
        }
    }
    // ~Unity Methods
}
