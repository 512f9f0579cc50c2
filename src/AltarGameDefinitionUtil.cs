/*
 * Finds the altar thing whose ID string hashes to the given int, or null when none matches.
 */
using UnityEngine;

public class AltarGameDefinitionUtil
{
    public static AltarThingDefinition FindThingDefinition(int thingDefinitionID)
    {
        return DefinitionManager.Instance.interactionDefinitions.altarGameDefinition.thingDefinitions.Find(
            x => x.thingDefinitionID.GetHashCode() == thingDefinitionID
            );
    }
}
