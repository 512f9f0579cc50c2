// Stand-ins for the plug-ins and Standard Assets the scripts call: the BloomOptimized image effect (its two
// values; nothing is rendered), the native share sheet (records what it was asked to share), and two UI widgets,
// UILineRenderer (its points) and ScrollRectPinchAndZoom (AutoScrollTo moves the content).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UnityStandardAssets.ImageEffects
{
    public class BloomOptimized : MonoBehaviour
    {
        public float threshold = 0.25f;
        public float intensity = 0.75f;
    }
}

namespace PartaGames.Social
{
    public static class NativeShare
    {
        /// <summary>Each share sheet opened: title, text, file path, MIME type.</summary>
        public static readonly List<string[]> shared = new List<string[]>();

        public static void Share(string title, string text, string path, string mimeType)
        {
            shared.Add(new[] { title, text, path, mimeType });
            System.Console.WriteLine("[share] " + title + " | " + path);
        }
    }
}

namespace UnityEngine.UI
{
    public class UILineRenderer : MaskableGraphic
    {
        public Vector2[] points;
    }
}

/// <summary>A scroll view that can be zoomed; AutoScrollTo brings a content point to the view's centre.</summary>
public class ScrollRectPinchAndZoom : ScrollRect
{
    public void AutoScrollTo(Vector2 targetPosition)
    {
        if (content != null) content.anchoredPosition = -targetPosition;
    }
}
