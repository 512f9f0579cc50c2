/*
 * Holds all of the game's definition data as inspector-set fields on a single scene object and
 * gives the rest of the code access through a lazily found static Instance. Initialize prepares
 * the data in a fixed order: self-care, each self-care object, melodies, then the interaction
 * definitions. The interaction step initializes the books, tarot, moon, altar and plant-reading
 * definitions. The two context-menu methods reorder serialized lists in the editor, using sortIdx
 * and sortForwards.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DefinitionManager : MonoBehaviour
{
    public static float MAX_MOOD = 100;

    [System.Serializable]
    public class InteractionDefinitions
    {
        public PlantBreatheGameDefinition plantBreatheGameDefinition = new PlantBreatheGameDefinition();
        public BubblesGameDefinition bubblesGameDefinition = new BubblesGameDefinition();
        public BooksGameDefinition booksGameDefinition = new BooksGameDefinition();
        public CandleGameDefinition candleGameDefinition = new CandleGameDefinition();
        public MassagerGameDefinition massagerGameDefinition = new MassagerGameDefinition();
        public CrystalsGameDefinition crystalsGameDefinition = new CrystalsGameDefinition();
        public ClothesGameDefinition clothesGameDefinition = new ClothesGameDefinition();
        public CatGameDefinition catGameDefinition = new CatGameDefinition();
        public PaintingGameDefinition paintingGameDefinition = new PaintingGameDefinition();
        public TarotGameDefinition tarotGameDefinition = new TarotGameDefinition();
        public MoonGameDefinition moonGameDefinition = new MoonGameDefinition();
        public AltarGameDefinition altarGameDefinition = new AltarGameDefinition();
        public PlantReadingGameDefinition plantReadingGameDefinition = new PlantReadingGameDefinition();

        /// <summary>
        /// Only these five get an Initialize call; the other interaction definitions are used as
        /// serialized.
        /// </summary>
        public void Initialize()
        {
            booksGameDefinition.Initialize();
            tarotGameDefinition.Initialize();
            moonGameDefinition.Initialize();
            altarGameDefinition.Initialize();
            plantReadingGameDefinition.Initialize();
        }
    }

    private static DefinitionManager instance;

    /// <summary>
    /// The first access searches the scene with FindObjectOfType and caches the result; if none
    /// exists it returns null, and the search runs again on the next access.
    /// </summary>
    public static DefinitionManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = (DefinitionManager)FindObjectOfType(typeof(DefinitionManager));
            }

            return instance;
        }
    }
    
    public int sortIdx = 0;
    public bool sortForwards = true;


    public MoodDefinition moodDefinition = new MoodDefinition();
    public SelfCareDefinition selfCareDefinition = new SelfCareDefinition();
    public List<SelfCareObjectDefinition> selfCareObjects = new List<SelfCareObjectDefinition>();
    public ProgressionDefinition progressionDefinition = new ProgressionDefinition();
    public MelodyDefinition melodyDefinition = new MelodyDefinition();
    public PurchaseDefinition purchaseDefinition = new PurchaseDefinition();
    public InteractionDefinitions interactionDefinitions = new InteractionDefinitions();

    public void Initialize()
    {
        selfCareDefinition.Initialize();
        foreach (SelfCareObjectDefinition definition in selfCareObjects)
        {
            definition.Initialize();
        }
        // MelodyDefinition.Initialize sorts through DefinitionManager.Instance, so this object
        // must be findable in the scene by then.
        melodyDefinition.Initialize();
        interactionDefinitions.Initialize();
    }

    /// <summary>
    /// Matches on the hash of each object's ID string, the same hash callers pass in; returns null
    /// when nothing matches and the first entry when two IDs share a hash.
    /// </summary>
    public SelfCareObjectDefinition FindSelfCareObjectDefinition(int definitionID)
    {
        return selfCareObjects.Find(
            x => x.ID.GetHashCode() == definitionID
            );
    }

    [ContextMenu("Sort Plant Breathe Interaction Sprites by Name")]
    private void SortPlantBreatheInteractionSpritesByName()
    {
        // sortIdx selects which plant-breathe customization's sprites are sorted; an index outside
        // the list throws.
        PlantBreatheGameDefinition.CustomizationDefinition customization = interactionDefinitions.plantBreatheGameDefinition.customization[sortIdx];
        customization.sprites.Sort(
            delegate (Sprite x, Sprite y)
        {
            if (sortForwards)
            {
                return x.name.CompareTo(y.name);
            }
            // Negating the comparison reverses the order when sortForwards is false.
            return -1 * x.name.CompareTo(y.name);
        });
    }

    [ContextMenu("Sort Altar Objects by Name")]
    private void SortAltarObjectsByName()
    {
        AltarGameDefinition altarDef = interactionDefinitions.altarGameDefinition;

        // Orders by thingDefinitionID, the same string FindThingDefinition hashes, so lookups by
        // hash still find their things after the reorder.
        altarDef.thingDefinitions.Sort(
            delegate (AltarThingDefinition x, AltarThingDefinition y)
            {
                if (sortForwards)
                {
                    return x.thingDefinitionID.CompareTo(y.thingDefinitionID);
                }
                return -1 * x.thingDefinitionID.CompareTo(y.thingDefinitionID);
            });
    }
}
