/*
 * Fades a tile background by tweening its Image's renderer alpha and, each frame, copying that
 * alpha times the Image color alpha into the CanvasGroup, so any child graphics fade along with
 * it.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(UnityEngine.UI.Image))]
public class ClothesTileBackgroundController : MonoBehaviour
{
    private float                              fadeTimeLeft                    = 0f;
    private float                              targetAlpha                     = 1f;


    /// <summary>
    /// Stores the target and duration so another tile can read them and continue the same fade
    /// partway through.
    /// </summary>
    public void                                SetTargetAlpha                  (float alpha, float fadeTime)
    {
        targetAlpha = alpha;
        fadeTimeLeft = fadeTime;
        GetComponent<Image>().CrossFadeAlpha(alpha, fadeTime, false);
    }
    public float                               GetTargetAlpha                  ()
    {
        return targetAlpha;
    }
    public float                               GetFadeTimeLeft                 ()
    {
        return fadeTimeLeft;
    }


    private void                               Update                          ()
    {
        fadeTimeLeft -= Time.deltaTime;
        // Clamped at zero so a fade time copied from here is never negative.
        if (fadeTimeLeft < 0f) fadeTimeLeft = 0f; 

        GetComponent<CanvasGroup>().alpha = GetComponent<Image>().canvasRenderer.GetAlpha() * GetComponent<Image>().color.a;
    }
}
