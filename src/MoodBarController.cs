/*
 * Drives the mood bar's look on each UpdateMoodBar call. The mood ratio picks a target entry in
 * the states list, and a fractional index steps toward it by at most delta per call. The rounded
 * index, bent through a quadratic curve, chooses both the Image sprite and the collider outline.
 * The colour pulse runs only when the ratio differs from the previous call's, so UpdateParameters
 * must run first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image), typeof(PolygonCollider2D))]
public class MoodBarController : MonoBehaviour
{

    [Header("Pulse")]
    [SerializeField] private float timePulse;

    [SerializeField] private float timeFade;

    private SelfCareState.MoodLevel currentMoodLevel;

    private float lastMoodRatio;

    /// <summary>
    /// Fractional, so the bar can drift across entries over several calls instead of jumping; it
    /// starts at 0.
    /// </summary>
    private float currentSpriteIndex;

    [Header("State")]
    [SerializeField] private List<MoodBarState> states = new List<MoodBarState>();

    /// <summary>
    /// Starting at 1 means a first call with a ratio of 1 triggers no colour pulse.
    /// </summary>
    private float currentMoodRatio = 1.0f;

    public void UpdateMoodBar(SelfCareState.MoodLevel moodLevel, float moodRatio, float delta)
    {
        UpdateParameters(moodLevel, moodRatio, delta);
        UpdateImageSprite();

        UpdateCollider();

        UpdateColor();
    }

    private void UpdateParameters(SelfCareState.MoodLevel moodLevel, float moodRatio, float delta)
    {
        currentMoodLevel = moodLevel;

        lastMoodRatio = currentMoodRatio;
        currentMoodRatio = moodRatio;
        
        // With 11 states and a ratio of 0.46, 0.46 × 10 = 4.6 rounds to a target of 5.
        int newSpriteIndex = Mathf.RoundToInt(currentMoodRatio * (states.Count - 1));

        // Steps toward the target without overshooting: from 2.0 with target 5 and delta 0.25 the
        // index becomes 2.25.
        if (newSpriteIndex < currentSpriteIndex)
        {
            currentSpriteIndex = Mathf.Max(newSpriteIndex, currentSpriteIndex - delta);
        }
        else if (newSpriteIndex > currentSpriteIndex)
        {
            currentSpriteIndex = Mathf.Min(newSpriteIndex, currentSpriteIndex + delta);
        }
    }

    private void UpdateImageSprite()
    {

        int spriteIndex = Mathf.RoundToInt(currentSpriteIndex);

        // An out-of-range index leaves the current sprite unchanged.
        if(spriteIndex < 0 || spriteIndex >= states.Count)
        {
            Debug.Log("Mood bar sprite index out of range for moodRatio "+ currentMoodRatio);
            return;
        }

        var temp = (float)spriteIndex;
        // Truncated curve 4x²/441 + 13x/21: index 0 stays 0, index 10 gives about 7.1 and becomes
        // 7, and index 21 gives 17.
        temp = (4.0f * temp * temp) / (21.0f * 21.0f) + (13.0f * temp) / 21.0f;
        spriteIndex = (int) temp;

        Image moodBarImage = gameObject.GetComponent<Image>();
        
        moodBarImage.sprite = states[(int)spriteIndex].sprite;

    }

    private void UpdateCollider()
    {
        
        PolygonCollider2D collider = gameObject.GetComponent<PolygonCollider2D>();
        
        int spriteIndex = Mathf.RoundToInt(currentSpriteIndex);

        if (spriteIndex >= states.Count)
        {
            spriteIndex = states.Count;
        }

        // The same curve as the sprite, so the shape matches the drawn bar.
        var temp = (float)spriteIndex;
        temp = (4.0f * temp * temp) / (21.0f * 21.0f) + (13.0f * temp) / 21.0f;
        spriteIndex = (int) temp;
        
        PolygonCollider2D newCollider = states[(int)spriteIndex].collider;

        // Any existing paths are replaced by the single outline from the chosen state's collider.
        collider.pathCount = 1;

        collider.SetPath(0, newCollider.GetPath(0));

    }

    private void UpdateColor()
    {
        // An unchanged ratio skips the pulse, so a steady mood does not restart ImagePulse every
        // frame.
        if (currentMoodRatio == lastMoodRatio)
        {
            return;
        }

        var moodParameterSet = MoodStateUtil.GetCurrentMoodParameterSet();
        var moodBarColor = moodParameterSet.mood.GetColor(currentMoodLevel);

        var imagePulse = gameObject.GetComponent<ImagePulse>();
        imagePulse.PulseColor(moodBarColor, timePulse, timeFade);

    }

}
