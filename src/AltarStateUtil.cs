/// <summary>
/// Looks up altar things in the global game state, by numeric thingID or by definitionID, returning
/// the first match or null.
/// </summary>
public class AltarStateUtil
{
    public static AltarState.AltarThing FindThing(int thingID)
    {
        return GameState.Instance.state.altarState.altarThings.Find(x => (x.thingID == thingID));
    }

    public static AltarState.AltarThing FindUniqueThing(string definitionID)
    {
        return GameState.Instance.state.altarState.altarThings.Find(x => (x.definitionID == definitionID));
    }
}
