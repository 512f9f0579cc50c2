/*
 * Turns the stored candle duration label into seconds, using 60 when no option is saved or the
 * label matches no case.
 */
using UnityEngine;

public class CandleUtil {
    public static float GetCurrentDuration() {
        OptionsItemState state = GameState.Instance.optionsState.options.Find(x => x.type == OptionsItemType.CandleDuration);
        string option = state != null? state.option : "1 Minute";

        switch (option) {
            case "1 Minute":
            return 60;

            case "2 Minutes":
            return 120;

            case "5 Minutes":
            return 300;

            default:
            return 60;
         }
    }
}
