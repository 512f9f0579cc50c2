/*
 * Lets a UI Image accept pointer raycasts only where its sprite's texture has a non-zero alpha
 * under the pointer, and lets every raycast through while the image has no sprite.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform), typeof(Image))]
public class AlphaRaycastFilter : MonoBehaviour, ICanvasRaycastFilter
{
    private RectTransform rectTransform;
    private Image image;

    private void Awake ()
    {
        rectTransform = transform as RectTransform;
        image = GetComponent<Image>();
    }

    public bool IsRaycastLocationValid (Vector2 screenPoint, Camera eventCamera)
    {
        if (image.sprite == null)
        {
            // Image is empty, don't block raycast
            return false;
        }

        Vector2 localPoint;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, screenPoint, eventCamera, out localPoint);

        // Shifts the point so the rect's lower-left corner is the origin, then divides by the rect
        // size to get 0..1. For example, 50 units right of min on a 200-wide rect gives x 0.25.
        Vector2 normalizedPoint = localPoint - rectTransform.rect.min;
        normalizedPoint.x /= rectTransform.rect.width;
        normalizedPoint.y /= rectTransform.rect.height;

        Texture2D texture = image.sprite.texture;
        // Scales to the whole texture's pixel size and truncates, so x 0.25 on a 256-wide texture
        // reads column 64.
        Color c = texture.GetPixel(
            (int) (normalizedPoint.x * texture.width), 
            (int) (normalizedPoint.y * texture.height)
        );

        if (c.a > 0)
        {
            Debug.Log( "RaycastLocationValid" );
        }
        else
        {
            Debug.Log( "RaycastLocationNotValid" );
        }
        
        return c.a > 0;
    }
}
