/*
 * Holds a minimum and maximum float pair with no checks between them.
 */
using UnityEngine;

[System.Serializable]
public class MoodCondition
{
    public float minValue;
    public float maxValue;
}
