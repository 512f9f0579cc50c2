/*
 * Plays a one-shot flash on a CanvasGroup. PlayMassagerCompletionEffect starts a coroutine that
 * lowers the group's alpha from maxOpacityCompletionOverlay to zero over
 * fadeOutTimeCompletionOverlay seconds, eased by Smooth0to1.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OverlayEffects : MonoBehaviour
{
    [Header("Massager Completion")]
    [SerializeField] CanvasGroup massagerCompletionCanvasGroup;
    [SerializeField] float maxOpacityCompletionOverlay = 0.3f;
    [SerializeField] float fadeOutTimeCompletionOverlay = 1.65f;
    [SerializeField] SmoothType flashSmoothingType = SmoothType.easeOut;

    public void PlayMassagerCompletionEffect()
    {
        StartCoroutine(PulseCanvasGroup(massagerCompletionCanvasGroup, maxOpacityCompletionOverlay, 0.0f, fadeOutTimeCompletionOverlay, flashSmoothingType));
    }

    private IEnumerator PulseCanvasGroup(CanvasGroup canvasGroup, float startAlpha, float endAlpha, float duration, SmoothType smoothingType)
    {
        float currentFadeTime = 0.0f;
        while(currentFadeTime < duration)
        {
            currentFadeTime += Time.deltaTime;
            // Clamping makes the last frame feed exactly 1 to Smooth0to1. With 1.65 s, the frame
            // at 0.825 s feeds 0.5.
            if(currentFadeTime > duration)
            {
                currentFadeTime = duration;
            }

            float percentage = SelfCareUtil.Smooth0to1(currentFadeTime / duration, smoothingType);
            float newAlpha = Mathf.Lerp(startAlpha, endAlpha, percentage);
            canvasGroup.alpha = newAlpha;

            yield return null;
        }

        // Also sets the final alpha for a duration of zero or less, where the loop never runs.
        canvasGroup.alpha = endAlpha;
    }
}
