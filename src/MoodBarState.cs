/*
 * Serializable pairing of a sprite with a 2D polygon collider, set in the inspector.
 */
using UnityEngine;

[System.Serializable]
public class MoodBarState
{
    public Sprite sprite;
    public PolygonCollider2D collider;
}
