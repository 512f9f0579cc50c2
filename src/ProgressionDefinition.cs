/*
 * Serializable progression data: one altar entry; one calendar entry with two fixed day items plus
 * an item list; and lists of object-collection and object-mess entries. Each entry carries a
 * string ID and a feedback flag that defaults to true. Each item pairs an ID with a GameObject.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ProgressionDefinition
{
    [System.Serializable]
    public class CalendarProgression
    {
        [System.Serializable]
        public class Item
        {
            public string ID;
            public GameObject selfCareObject;
        }

        public string ID;
        /// <summary>
        /// day1 and day2 are kept apart from the items list and are created with the instance, so a
        /// new calendar entry never holds null for them.
        /// </summary>
        public Item day1 = new Item();
        public Item day2 = new Item();
        public List<Item> items = new List<Item>();
        public bool feedback = true;
    }

    [System.Serializable]
    public class ObjectCollectionProgression
    {
        [System.Serializable]
        public class Item
        {
            public string ID;
            public GameObject selfCareObject;
        }

        public string ID;
        public int uses = 0;
        /// <summary>
        /// Holds both a plain GameObject list and an ID-keyed item list. uses defaults to 0 and
        /// exclusive to false.
        /// </summary>
        public List<GameObject> selfCareObjects = new List<GameObject>();
        public List<Item> items = new List<Item>();
        public bool exclusive = false;
        public bool feedback = true;
    }

    [System.Serializable]
    public class ObjectMessProgression
    {
        [System.Serializable]
        public class Item
        {
            public string ID;
            public GameObject selfCareObject;
        }

        public string ID;
        public GameObject selfCareObject;
        public List<Item> items = new List<Item>();
        public bool feedback = true;
    }

    [System.Serializable]
    public class AltarProgression
    {
        public string ID;
        public GameObject altarObject;
        public bool feedback = true;
    }


    public AltarProgression altarProgression;
    public CalendarProgression calendarProgression;

    public List<ObjectCollectionProgression> objectCollectionProgression = new List<ObjectCollectionProgression>();
    public List<ObjectMessProgression> objectMessProgression = new List<ObjectMessProgression>();
}
