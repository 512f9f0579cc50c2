/*
 * Holds inspector references to one main object and a list of mess objects.
 */
using System.Collections.Generic;

using UnityEngine;

public class MessController : MonoBehaviour
{
    [SerializeField]
    private GameObject main;

    [SerializeField]
    private List<GameObject> mess;

    // Unity Methods
    void OnEnable()
    {
        
    }
}
