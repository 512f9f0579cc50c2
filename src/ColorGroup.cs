/*
 * Serializable named color set: a string ID and its colors.
 */
using System;
using UnityEngine;


[Serializable]
public class                                   ColorGroup
{
    public string                              ID;
    public Color[]                             colors;
}
