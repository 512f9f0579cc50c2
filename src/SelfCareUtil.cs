using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shared helpers for the whole game: the saved-time clock, easing and geometry maths, text
/// picking, touch input, canvas and audio fades, and the mini-games' mood overlays.
/// </summary>
public static class SelfCareUtil
{
    #region Time

    // Saved times are whole seconds since the Unix epoch, in UTC. 0 is 1970-01-01, so a time
    // that was never set reads as long ago.
    private static readonly DateTime UNIX_EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    /// <summary>
    /// The current time as whole UTC seconds since 1970, the unit of every saved *Utc field.
    /// </summary>
    public static long UtcTimeNow()
    {
        return (long)(DateTime.UtcNow - UNIX_EPOCH).TotalSeconds;
    }

    /// <summary>
    /// The inverse of UtcTimeNow, as a UTC DateTime. 0 gives 1970-01-01.
    /// </summary>
    public static DateTime ToUtcDate(long utcSeconds)
    {
        return UNIX_EPOCH.AddSeconds(utcSeconds);
    }

    /// <summary>
    /// The same moment as ToUtcDate, in the device's local time, for comparing with DateTime.Now.
    /// </summary>
    public static DateTime ToLocalDate(long utcSeconds)
    {
        return ToUtcDate(utcSeconds).ToLocalTime();
    }

    /// <summary>
    /// How long ago then was: now minus then, measured in UTC. A local time is converted first;
    /// an unspecified kind counts as UTC. A time in the future gives a negative span.
    /// </summary>
    public static TimeSpan CalcTimeDifference(DateTime then)
    {
        return DateTime.UtcNow - AsUtc(then);
    }

    /// <summary>
    /// True when the date falls on an earlier local calendar day than today, so the day rolls over
    /// at the player's midnight. A UTC (or unspecified) date is converted to local time first.
    /// </summary>
    public static bool WasBeforeToday(DateTime date)
    {
        DateTime localDate = (date.Kind == DateTimeKind.Local) ? date : AsUtc(date).ToLocalTime();

        return localDate.Date < DateTime.Now.Date;
    }

    private static DateTime AsUtc(DateTime date)
    {
        switch (date.Kind)
        {
            case DateTimeKind.Local:
                return date.ToUniversalTime();
            case DateTimeKind.Unspecified:
                return DateTime.SpecifyKind(date, DateTimeKind.Utc);
        }

        return date;
    }

    #endregion

    #region Maths

    /// <summary>
    /// Maps value linearly from [inMin, inMax] to [outMin, outMax], without clamping; e.g. 0.5 in
    /// 0..1 remapped to -1..+1 gives 0. An empty input range gives outMin.
    /// </summary>
    public static float Remap(float value, float inMin, float inMax, float outMin, float outMax)
    {
        float inRange = inMax - inMin;
        if (inRange == 0.0f)
        {
            return outMin;
        }

        return outMin + ((value - inMin) * (outMax - outMin) / inRange);
    }

    /// <summary>
    /// Eases t (clamped to 0..1) with the given curve. Every curve gives 0 at 0 and 1 at 1.
    /// </summary>
    public static float Smooth0to1(float t, SmoothType smoothType)
    {
        float x = Mathf.Clamp01(t);

        switch (smoothType)
        {
            case SmoothType.smoothstep:
                return x * x * (3.0f - (2.0f * x));
            case SmoothType.smootherstep:
                return x * x * x * ((x * ((x * 6.0f) - 15.0f)) + 10.0f);
            case SmoothType.exponential:
                // 2^(10x), shifted and scaled so that it starts at exactly 0 and ends at exactly 1.
                return (Mathf.Pow(2.0f, 10.0f * x) - 1.0f) / 1023.0f;
            case SmoothType.easeIn:
                return x * x;
            case SmoothType.easeOut:
                return x * (2.0f - x);
        }

        // SmoothType.none: linear.
        return x;
    }

    /// <summary>
    /// The signed angle in radians that turns direction 'from' onto direction 'to',
    /// counter-clockwise positive, in -PI..PI. BubblesGame calls it as AngleInRad(pos, edge) to get
    /// the angle of pos measured from edge. A zero vector gives 0.
    /// </summary>
    public static float AngleInRad(Vector2 to, Vector2 from)
    {
        float cross = (from.x * to.y) - (from.y * to.x);
        float dot = (from.x * to.x) + (from.y * to.y);

        return (float)Math.Atan2(cross, dot);
    }

    /// <summary>
    /// Rotates p counter-clockwise about the z axis through the origin by rad radians; z is kept.
    /// </summary>
    public static Vector3 RotateAroundOrigin(Vector3 p, float rad)
    {
        float cos = (float)Math.Cos(rad);
        float sin = (float)Math.Sin(rad);

        return new Vector3((p.x * cos) - (p.y * sin), (p.x * sin) + (p.y * cos), p.z);
    }

    /// <summary>
    /// Moves current toward target by at most maxIncrease when it has to rise and at most
    /// maxDecrease when it has to fall, never past the target. The steps are per call: callers
    /// scale them by the frame time (MoodManager passes a delta of 100 to snap at start).
    /// </summary>
    public static float CalculateParameter(float target, float current, float maxIncrease, float maxDecrease)
    {
        if (current < target)
        {
            return Mathf.Min(target, current + Mathf.Abs(maxIncrease));
        }
        if (current > target)
        {
            return Mathf.Max(target, current - Mathf.Abs(maxDecrease));
        }

        return target;
    }

    /// <summary>
    /// Moves each channel (r, g, b, a) of current toward target by at most maxDelta. The step is
    /// per call; callers pass their per-second rate times Time.deltaTime.
    /// </summary>
    public static Color CalculateColor(Color target, Color current, float maxDelta)
    {
        return new Color(
            StepTowards(current.r, target.r, maxDelta),
            StepTowards(current.g, target.g, maxDelta),
            StepTowards(current.b, target.b, maxDelta),
            StepTowards(current.a, target.a, maxDelta));
    }

    /// <summary>
    /// Feedback curve from a 0..100 value to a 0..1 alpha: asin(2x - 1) / PI + 0.5. It is steep at
    /// both ends and flat in the middle, so small changes near empty or full still show: 50 gives
    /// 0.5, 10 about 0.2 and 90 about 0.8. Values outside 0..100 are clamped.
    /// </summary>
    public static float AsinFeedbackCurve(float value)
    {
        double x = Mathf.Clamp01(value / 100.0f);
        double curve = (Math.Asin((2.0 * x) - 1.0) / Math.PI) + 0.5;

        return Mathf.Clamp01((float)curve);
    }

    // About four heartbeats per breath, so 60 bpm gives a 4 second breath and 80 bpm 3 seconds.
    private static readonly float HEARTBEATS_PER_BREATH = 4.0f;
    private static readonly float DEFAULT_HEART_RATE = 60.0f;

    /// <summary>
    /// Seconds per breath (in and out) for a heart rate in beats per minute. A rate of 0 or less,
    /// e.g. no watch reading, uses 60 bpm.
    /// </summary>
    public static float CalcBreathRate(float heartRate)
    {
        float bpm = heartRate > 0.0f ? heartRate : DEFAULT_HEART_RATE;

        return 60.0f * HEARTBEATS_PER_BREATH / bpm;
    }

    private static float StepTowards(float current, float target, float maxStep)
    {
        float step = Mathf.Abs(maxStep);
        if (current < target)
        {
            return Mathf.Min(target, current + step);
        }
        if (current > target)
        {
            return Mathf.Max(target, current - step);
        }

        return target;
    }

    #endregion

    #region Text and Random

    /// <summary>
    /// A random line from the list for the current mood level, or string.Empty when there is none.
    /// </summary>
    public static string ChooseText(MoodText moodText)
    {
        SelfCareState.MoodLevel moodLevel = GameState.Instance.state.CalculateCurrentMoodLevel();

        return ChooseText(moodText.GetText(moodLevel));
    }

    /// <summary>
    /// A random line of the list; string.Empty (never null) for an empty list, because callers
    /// compare the result with string.Empty.
    /// </summary>
    public static string ChooseText(List<string> textList)
    {
        if (textList.Count == 0)
        {
            return string.Empty;
        }

        string text = textList[UnityEngine.Random.Range(0, textList.Count)];

        return text ?? string.Empty;
    }

    /// <summary>
    /// A random line of the list with every [name] replaced by its variable's value.
    /// </summary>
    public static string ChooseText(List<string> textList, List<StringVariable> variables)
    {
        string text = ChooseText(textList);

        if (text == string.Empty || variables == null)
        {
            return text;
        }

        return StringVariable.FormatText(text, variables);
    }

    /// <summary>
    /// A random index in 0..count-1 where lower indices are likelier: index i has weight count - i,
    /// so with 3 entries the chances are 3/6, 2/6 and 1/6. Shuffle the list first to vary which
    /// entry is favoured. A count of 1 or less gives 0.
    /// </summary>
    public static int ChooseWeightedIndex(int count)
    {
        if (count <= 1)
        {
            return 0;
        }

        int totalWeight = count * (count + 1) / 2;
        int pick = UnityEngine.Random.Range(0, totalWeight);

        for (int i = 0; i < count; i++)
        {
            int weight = count - i;
            if (pick < weight)
            {
                return i;
            }
            pick -= weight;
        }

        return count - 1;
    }

    /// <summary>
    /// Shuffles the list in place (Fisher-Yates), using Unity's random generator.
    /// </summary>
    public static void ShuffleList<T>(List<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            T temp = list[i];
            list[i] = list[j];
            list[j] = temp;
        }
    }

    #endregion

    #region Touch

    /// <summary>
    /// True while a finger (the first touch) is down. With
    /// includePressFrame false, the frame of the press itself does not count yet, so the first
    /// frame that counts already has a movement delta for CalcTouchVelocity.
    /// </summary>
    public static bool IsTouching(bool includePressFrame = true)
    {
        SelfCareTouchInfo touchInfo = GetTouchInfo();

        if (!touchInfo.held)
        {
            return false;
        }
        if (!includePressFrame && touchInfo.pressed)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// The screen position of the first touch, whether it began this frame (pressed) and whether
    /// it is down now (held). held is also true on the frame pressed is; with no touch, neither.
    /// </summary>
    public static SelfCareTouchInfo GetTouchInfo()
    {
        SelfCareTouchInfo touchInfo = new SelfCareTouchInfo();

        if (Input.touchCount > 0)
        {
            Touch touch = Input.GetTouch(0);
            touchInfo.pos = touch.position;
            touchInfo.pressed = touch.phase == TouchPhase.Began;
            touchInfo.held = touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled;
        }

        return touchInfo;
    }

    /// <summary>
    /// The touch's world point on the object's plane, in world units (the space of
    /// transform.position). For an object at the world origin, callers multiply by
    /// Canvas.referencePixelsPerUnit to get the touch in its canvas pixels. Zero when the point
    /// cannot be found.
    /// </summary>
    public static Vector3 CalcTouchPositionForObject(GameObject obj)
    {
        Vector3 touchWorldPosition;
        if (!TryScreenToWorldOnObjectPlane(GetTouchInfo().pos, obj, out touchWorldPosition))
        {
            return Vector3.zero;
        }

        return touchWorldPosition;
    }

    /// <summary>
    /// The touch's movement in screen pixels per second over the last frame; zero on the frame of
    /// a press, with no touch and while time stands still.
    /// </summary>
    public static Vector2 CalcTouchVelocity()
    {
        float deltaTime = Time.deltaTime;
        if (deltaTime <= 0.0f || Input.touchCount == 0)
        {
            return Vector2.zero;
        }

        return Input.GetTouch(0).deltaPosition / deltaTime;
    }

    /// <summary>
    /// The world position (the space of transform.position) of a screen point on the object's
    /// plane, e.g. to drag the object under the pointer. Falls back to the object's own position
    /// when the point cannot be found.
    /// </summary>
    public static Vector3 CalcScreenPositionForObject(Vector2 screenPos, GameObject obj)
    {
        Vector3 worldPosition;
        if (TryScreenToWorldOnObjectPlane(screenPos, obj, out worldPosition))
        {
            return worldPosition;
        }

        return obj.transform.position;
    }

    /// <summary>
    /// Projects the screen point onto the plane of the object's RectTransform (or of its nearest
    /// RectTransform parent), seen through the main camera that the game's canvases use.
    /// </summary>
    private static bool TryScreenToWorldOnObjectPlane(Vector2 screenPos, GameObject obj, out Vector3 worldPosition)
    {
        RectTransform rectTransform = obj.transform as RectTransform;
        if (rectTransform == null)
        {
            rectTransform = obj.transform.GetComponentInParent<RectTransform>();
        }

        return RectTransformUtility.ScreenPointToWorldPointInRectangle(rectTransform, screenPos, Camera.main, out worldPosition);
    }

    #endregion

    #region Fades

    /// <summary>
    /// Fades the group's alpha from 'from' to 'to' over duration seconds; pass it to
    /// StartCoroutine. The start alpha is set at once. With deactivateAtEnd the group's GameObject
    /// is deactivated when the fade finishes. A group faded out to 0 stops blocking raycasts, so an
    /// invisible canvas left active does not swallow taps; fading it in again restores that.
    /// Interactable is left to the caller.
    /// </summary>
    public static IEnumerator FadeCanvas(CanvasGroup canvasGroup, float from, float to, float duration, bool deactivateAtEnd = false)
    {
        List<CanvasGroup> canvasGroups = new List<CanvasGroup>();
        canvasGroups.Add(canvasGroup);

        return FadeCanvasGroups(canvasGroups, from, to, duration, deactivateAtEnd);
    }

    /// <summary>
    /// FadeCanvas for several groups at once; the coroutine ends when they all have finished.
    /// </summary>
    public static IEnumerator FadeCanvases(List<CanvasGroup> canvasGroups, float from, float to, float duration)
    {
        return FadeCanvasGroups(canvasGroups, from, to, duration, false);
    }

    /// <summary>
    /// Fades the source's volume from its current value to 0 over duration seconds, then stops
    /// it. AudioManager keeps the handle so that a new sound can cancel the fade.
    /// </summary>
    public static IEnumerator FadeAudio(AudioSource audioSource, float duration)
    {
        float startVolume = audioSource.volume;
        float elapsed = 0.0f;

        while (elapsed < duration)
        {
            yield return null;

            elapsed += Time.deltaTime;
            audioSource.volume = Mathf.Lerp(startVolume, 0.0f, elapsed / duration);
        }

        audioSource.volume = 0.0f;
        audioSource.Stop();
    }

    /// <summary>
    /// Stops the coroutine on its owner; does nothing when it is null (none was started).
    /// </summary>
    public static void TryStopCoroutine(MonoBehaviour owner, Coroutine coroutine)
    {
        if (coroutine == null)
        {
            return;
        }

        owner.StopCoroutine(coroutine);
    }

    private static IEnumerator FadeCanvasGroups(List<CanvasGroup> canvasGroups, float from, float to, float duration, bool deactivateAtEnd)
    {
        // A copy, because owners may clear their lists while the fade runs.
        List<CanvasGroup> groups = new List<CanvasGroup>(canvasGroups);

        foreach (CanvasGroup canvasGroup in groups)
        {
            if (to > 0.0f)
            {
                canvasGroup.blocksRaycasts = true;
            }
            canvasGroup.alpha = from;
        }

        float elapsed = 0.0f;

        while (elapsed < duration)
        {
            yield return null;

            elapsed += Time.deltaTime;
            float alpha = Mathf.Lerp(from, to, elapsed / duration);

            foreach (CanvasGroup canvasGroup in groups)
            {
                canvasGroup.alpha = alpha;
            }
        }

        foreach (CanvasGroup canvasGroup in groups)
        {
            canvasGroup.alpha = to;

            if (to <= 0.0f)
            {
                canvasGroup.blocksRaycasts = false;
            }

            if (deactivateAtEnd)
            {
                canvasGroup.gameObject.SetActive(false);
            }
        }
    }

    #endregion

    #region Mood Feedback

    /// <summary>
    /// How long, in seconds, a mini-game shows a boosted (or lowered) mood value after a player
    /// action before its overlay goes back to the real mood.
    /// </summary>
    public static readonly float MOOD_FEEDBACK_TIME = 1.5f;

    // Alpha per second at which the overlays follow their targets unless told to snap.
    private static readonly float MOOD_FEEDBACK_FADE_SPEED = 2.0f;

    /// <summary>
    /// Sets the alpha of a mini-game's two mood overlays from the mood value it shows (0..100,
    /// the real mood or a temporarily boosted or lowered one). moodFeedback shows the value itself
    /// through AsinFeedbackCurve. boostMoodFeedback shows how far the value is above the real mood:
    /// a boost of maxFeedbackSingleBoost (a share of the whole mood range) or more gives it
    /// feedbackBoostAlpha times boostAlphaMult, the per-mood-level multiplier. Colours are left
    /// alone (ImagePulse may drive them). The alphas ease toward their targets, or are set at once
    /// when instant is true. Either image may be null.
    /// </summary>
    public static void DoMoodFeedback(Image moodFeedback, Image boostMoodFeedback, float value, float boostAlphaMult, float maxFeedbackSingleBoost = 1f, float feedbackBoostAlpha = 0.25f, bool instant = false)
    {
        float moodAlpha;
        float boostAlpha;
        CalcMoodFeedbackAlphas(value, boostAlphaMult, maxFeedbackSingleBoost, feedbackBoostAlpha, out moodAlpha, out boostAlpha);

        if (moodFeedback != null)
        {
            Color color = moodFeedback.color;
            color.a = StepFeedbackAlpha(color.a, moodAlpha, instant);
            moodFeedback.color = color;
        }

        if (boostMoodFeedback != null)
        {
            Color color = boostMoodFeedback.color;
            color.a = StepFeedbackAlpha(color.a, boostAlpha, instant);
            boostMoodFeedback.color = color;
        }
    }

    /// <summary>
    /// DoMoodFeedback for overlays that are canvas groups (CrystalGame).
    /// </summary>
    public static void DoMoodFeedback(CanvasGroup moodFeedback, CanvasGroup boostMoodFeedback, float value, float boostAlphaMult, float maxFeedbackSingleBoost = 1f, float feedbackBoostAlpha = 0.25f, bool instant = false)
    {
        float moodAlpha;
        float boostAlpha;
        CalcMoodFeedbackAlphas(value, boostAlphaMult, maxFeedbackSingleBoost, feedbackBoostAlpha, out moodAlpha, out boostAlpha);

        if (moodFeedback != null)
        {
            moodFeedback.alpha = StepFeedbackAlpha(moodFeedback.alpha, moodAlpha, instant);
        }

        if (boostMoodFeedback != null)
        {
            boostMoodFeedback.alpha = StepFeedbackAlpha(boostMoodFeedback.alpha, boostAlpha, instant);
        }
    }

    private static void CalcMoodFeedbackAlphas(float value, float boostAlphaMult, float maxFeedbackSingleBoost, float feedbackBoostAlpha, out float moodAlpha, out float boostAlpha)
    {
        float maxMood = DefinitionManager.MAX_MOOD > 0.0f ? DefinitionManager.MAX_MOOD : 100.0f;

        // The shown value as a percentage of the mood range; a boost may take it past 100.
        moodAlpha = AsinFeedbackCurve(value / maxMood * 100.0f);

        // The boost as a share of the mood range; a value at or below the real mood has none.
        float boost = (value - GameState.Instance.state.GetMood()) / maxMood;
        float boostShare = 0.0f;
        if (boost > 0.0f && maxFeedbackSingleBoost > 0.0f)
        {
            boostShare = Mathf.Clamp01(boost / maxFeedbackSingleBoost);
        }

        boostAlpha = Mathf.Clamp01(AsinFeedbackCurve(boostShare * 100.0f) * feedbackBoostAlpha * boostAlphaMult);
    }

    private static float StepFeedbackAlpha(float current, float target, bool instant)
    {
        if (instant)
        {
            return target;
        }

        return StepTowards(current, target, MOOD_FEEDBACK_FADE_SPEED * Time.deltaTime);
    }

    #endregion
}
