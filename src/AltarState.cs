/*
 * Holds the collected altar things and creates new ones from the altar game definition.
 * InstantiateThing picks a definition, either at random among those marked canBeFoundRandomly or
 * by exact ID. It then builds an AltarThing with the next sequential ID, places it at a random
 * altar position and appends it to altarThings, and only then notifies progression and analytics.
 * nextThingID is a serialized field alongside the list, so IDs keep counting up across saves.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class AltarState
{
    [Serializable]
    public class AltarThing
    {
        public int thingID = 0;
        public float x = 0.0f;
        public float y = 0.0f;
        public bool isFlipped = false;
        public int prompt = 0;
        /// <summary>
        /// Stamped when the object is constructed, so a newly found thing records the time it was
        /// created.
        /// </summary>
        public long timeUtc = SelfCareUtil.UtcTimeNow();
        public string definitionID = string.Empty;
        public string memory = string.Empty;
        public bool onAltar = true;
        public SerializableIntStringDictionary personalNotes = new SerializableIntStringDictionary();
    }

    [SerializeField]
    int nextThingID;

    public List<AltarThing> altarThings = new List<AltarThing>();

    public void FirstInit()
    {
    }

    public AltarThing InstantiateThing(GameObject selfCareObject, string specificThingId = "")
    {
        AltarGameDefinition gameDef = DefinitionManager.Instance.interactionDefinitions.altarGameDefinition;

        AltarThingDefinition thingDef;
        // An empty ID means a random pick. Any other value must match a thingDefinitionID exactly,
        // and an ID that matches nothing also yields null below.
        if (specificThingId == string.Empty)
        {
            thingDef = PickRandomThing(gameDef);
        }
        else
        {
            thingDef = PickSpecificThing(gameDef, specificThingId);
        }

        if (thingDef == null)
        {
            Debug.LogWarning("AltarState tried finding a random thing, and only found ones that can't be randomly collected. Is the config alright? Not awarding a thing for now.");
            return null; // If the config is set up correctly, this will never happen
        }

        AltarThing thing = new AltarThing();
        thing.thingID = nextThingID++;
        thing.isFlipped = thingDef.flip;
        thing.definitionID = thingDef.thingDefinitionID;

        // Placing first means the thing is already in altarThings when progression is notified.
        PlaceThingOnAltar(gameDef, thing);

        GameState.Instance.progressionState.OnFindAltarThing(selfCareObject, thing);

        SelfCareAnalytics.AltarThingFound(thingDef.thingDefinitionID, thingDef.type.ToString());

        return thing;
    }

    static AltarThingDefinition PickRandomThing(AltarGameDefinition gameDef)
    {
        AltarThingDefinition result = null;
        int count = 0;
        // Makes at most ten random draws. If every draw lands on a definition that cannot be found
        // randomly, this returns null even when eligible definitions exist.
        while (result == null && count++ < 10)
        {
            result = gameDef.thingDefinitions[UnityEngine.Random.Range(0, gameDef.thingDefinitions.Count)];
            if (!result.canBeFoundRandomly)
            {
                result = null;
            }
        }

        return result;
    }

    AltarThingDefinition PickSpecificThing(AltarGameDefinition gameDef, string specificThingId)
    {
        return gameDef.thingDefinitions.Find(x => (x.thingDefinitionID == specificThingId));
    }

    void PlaceThingOnAltar(AltarGameDefinition gameDef, AltarThing thing)
    {
        thing.onAltar = true;
        thing.x = UnityEngine.Random.Range((-1.0f * gameDef.maxX), gameDef.maxX);
        // x is symmetric around zero, while y stays in the top third of its range: with maxY 3, y
        // falls between 2.01 and 3.
        thing.y = UnityEngine.Random.Range(0.67f * gameDef.maxY, gameDef.maxY);
        altarThings.Add(thing);
    }
}
