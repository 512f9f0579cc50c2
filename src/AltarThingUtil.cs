/*
 * Decides whether a moon is shown flipped from the player's hemisphere option, treating a missing
 * option as Southern.
 */
using UnityEngine;

public class AltarThingUtil
{
    public static bool IsMoonFlipped(bool isFlipped)
    {
        string hemisphere = "Southern";
        OptionsItemState hemisphereOption = GameState.Instance.optionsState.options.Find(x => x.type == OptionsItemType.MoonHemisphere);
        if (hemisphereOption != null)
        {
            hemisphere = hemisphereOption.option;
        }

        // Southern returns the flag unchanged; any other option value inverts it.
        if (hemisphere == "Southern")
        {
            return isFlipped;
        }
        return !isFlipped;
    }
}
