// Stand-in for Unity's canvas and screen geometry: Canvas (a root canvas sits at the world origin, one world unit
// per 100 screen pixels, sized to the screen, as a screen-space camera canvas does), CanvasGroup, CanvasRenderer,
// Camera, and RectTransformUtility's screen-to-rectangle conversions.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public const float PixelsPerUnit = 100f;
        public int sortingOrder;
        public float referencePixelsPerUnit = PixelsPerUnit;
        public Camera worldCamera;

        public static void ForceUpdateCanvases() { }

        public bool isRootCanvas
        {
            get
            {
                for (Transform t = transform.parent; t != null; t = t.parent) if (t.GetComponent<Canvas>() != null) return false;
                return true;
            }
        }

        /// <summary>What a root canvas does to its own RectTransform each frame in Unity: fill the screen.</summary>
        internal void FitScreen()
        {
            if (!isRootCanvas || transform.parent != null) return;
            transform.localPosition = Vector3.zero;
            transform.localScale = new Vector3(1f / PixelsPerUnit, 1f / PixelsPerUnit, 1f / PixelsPerUnit);
            RectTransform rect = transform as RectTransform;
            if (rect != null) rect.sizeDelta = new Vector2(Screen.width, Screen.height);
        }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }

    public class CanvasRenderer : Component
    {
        float renderAlpha = 1f;
        public float GetAlpha() { return renderAlpha; }
        public void SetAlpha(float alpha) { renderAlpha = alpha; }
    }

    public class Camera : Behaviour
    {
        public static Camera main { get { return Object.FindObjectOfType<Camera>(); } }
    }

    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }

    public static class RectTransformUtility
    {
        /// <summary>The world point under a screen point: the screen's centre is the origin, 100 pixels a unit.</summary>
        public static Vector3 ScreenToWorld(Vector2 screenPoint, float z)
        {
            return new Vector3((screenPoint.x - Screen.width / 2f) / Canvas.PixelsPerUnit, (screenPoint.y - Screen.height / 2f) / Canvas.PixelsPerUnit, z);
        }

        public static Vector2 WorldToScreen(Vector3 world)
        {
            return new Vector2(world.x * Canvas.PixelsPerUnit + Screen.width / 2f, world.y * Canvas.PixelsPerUnit + Screen.height / 2f);
        }

        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = ScreenToWorld(screenPoint, rect.position.z);
            return true;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = rect.InverseTransformPoint(ScreenToWorld(screenPoint, rect.position.z));
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            Vector2 local;
            ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out local);
            return rect.rect.Contains(local);
        }
    }
}
