using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform), typeof(Collider2D))]
public class Collider2DRaycastFilter : MonoBehaviour, ICanvasRaycastFilter
{
    /// <summary>
    /// Accepts a click only inside the Collider2D shape, after projecting it onto the rect's plane.
    /// </summary>
    public bool IsRaycastLocationValid (Vector2 screenPos, Camera eventCamera)
    {
        Vector3 worldPos = Vector3.zero;
        if (!RectTransformUtility.ScreenPointToWorldPointInRectangle(transform as RectTransform, screenPos, eventCamera,
                out worldPos))
        {
            return false;
        }
        
        // This only checks if overlap.
        // Usually you'd want to find all hits so you can disable blocking from behind objects.
        if (!GetComponent<Collider2D>().OverlapPoint(worldPos))
        {
            return false;
        }
        
        return true;
    }
}
