using System;

using UnityEngine;

/// <summary>
/// A repeating 0..1 phase whose period is drawn anew for every loop, so looping animations (the
/// moon glow's turn, size and alpha) do not repeat exactly. The period is picked on the first Step
/// and again each time the phase wraps.
/// </summary>
[Serializable]
public class LoopTimer
{
    // Seconds into the current loop, and that loop's length (0 until the first Step).
    private float elapsed = 0.0f;
    private float period = 0.0f;

    /// <summary>
    /// The phase of the current loop, from 0 at its start toward 1 at its end.
    /// </summary>
    public float GetT()
    {
        if (period <= 0.0f)
        {
            return 0.0f;
        }

        return Mathf.Clamp01(elapsed / period);
    }

    /// <summary>
    /// Advances the timer by dt seconds. Each new loop lasts a random time between minPeriod and
    /// maxPeriod; time past the end of a loop carries into the next one.
    /// </summary>
    public void Step(float minPeriod, float maxPeriod, float dt)
    {
        if (period <= 0.0f)
        {
            period = ChoosePeriod(minPeriod, maxPeriod);
        }

        elapsed += dt;

        while (elapsed >= period)
        {
            elapsed -= period;
            period = ChoosePeriod(minPeriod, maxPeriod);
        }
    }

    private static float ChoosePeriod(float minPeriod, float maxPeriod)
    {
        return UnityEngine.Random.Range(minPeriod, maxPeriod);
    }
}
