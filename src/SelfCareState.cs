/*
 * Holds the player's saved overall state: a private mood value, play-time totals, skin color,
 * global text variables, and the nested sub-states. Mood changes go through SetMood, which clamps
 * the value and tells MoodManager the old and new levels. CalculateMoodLevel sorts mood into five
 * bands by its fraction of DefinitionManager.MAX_MOOD.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

[Serializable]
public class SelfCareState : SelfCareVersionedData
{
    /// <summary>
    /// Private but marked SerializeField, so it is saved while only SetMood can change it.
    /// </summary>
    [SerializeField]
    private float mood;
    public long lastTimePlayedUtc;
    public float totalPlayTime;
    public float playTimeOffset;
    public bool clothesTraced = false;

    /// <summary>
    /// Overwritten by every CalculateCurrentMoodLevel call.
    /// </summary>
    public MoodLevel DEBUG_lastMoodLevel = MoodLevel.VeryBadMood;
    
    // 0.3490196f, 0.172549f, 0.1176471f
    public float skinColorR = 89.0f / 255.0f;
    public float skinColorG = 44.0f / 255.0f;
    public float skinColorB = 30.0f / 255.0f;

    public List<StringVariable> currentVariables = new List<StringVariable>();

    public MoodState moodState = new MoodState();
    public JournalState journalState = new JournalState();
    public TarotState tarotState = new TarotState();
    public AltarState altarState = new AltarState();
    public MoonState moonState = new MoonState();
    public PlantReadingState plantReadingState = new PlantReadingState();
    
    public SelfCareState()
    {

    }

    public override uint GetCurrentVersion()
    {
        return 2;
    }
    
    public void FirstInit(ProgressionState progressionState)
    {
        // Starting mood is drawn between 5 and 10.
        mood = UnityEngine.Random.Range(5.0f, 10.0f);
        lastTimePlayedUtc = SelfCareUtil.UtcTimeNow();

        journalState.FirstInit();
        tarotState.FirstInit();
        altarState.FirstInit();
    }

    /// <summary>
    /// Replaces null sub-states and lists. It zeroes playTimeOffset because realtimeSinceStartup
    /// counts from the start of each run.
    /// </summary>
    public void EnforceIntegrity()
    {
        if ( currentVariables == null )
        {
            currentVariables = new List<StringVariable>();
        }
        if ( journalState == null )
        {
            journalState = new JournalState();
        }
        if ( tarotState == null )
        {
            tarotState = new TarotState();
        }
        if ( altarState == null )
        {
            altarState = new AltarState();
        }
        
        playTimeOffset = 0;
    }
    
    public enum MoodLevel
    {
        VeryGoodMood,
        GoodMood,
        NeutralMood,
        BadMood,
        VeryBadMood,
        Unset
    }

    /// <summary>
    /// Counts the five real levels, leaving out Unset.
    /// </summary>
    public static readonly int MOODLEVEL_COUNT = 5;

    /// <summary>
    /// Adds the time since the last call to totalPlayTime; with an offset of 100 and the clock at
    /// 160, it adds 60 and moves the offset to 160.
    /// </summary>
    public void SetLastTimePlayed()
    {
        lastTimePlayedUtc = SelfCareUtil.UtcTimeNow();
        totalPlayTime += Time.realtimeSinceStartup - playTimeOffset;
        playTimeOffset = Time.realtimeSinceStartup;

    }
    
    public void SetMood(float newMood)
    {
        float oldMood = mood;
        mood = Mathf.Clamp(newMood, 0.0f, DefinitionManager.MAX_MOOD);
        
        MoodLevel oldMoodLevel = CalculateMoodLevel( oldMood );
        MoodLevel newMoodLevel = CalculateMoodLevel( mood );
        MoodManager.Instance.OnUpdateMoodLevel(newMoodLevel, oldMoodLevel);
    }

    public float GetMood()
    {
        return mood;
    }
    
    public void ResetSkinColor()
    {
        skinColorR = 89.0f / 255.0f;
        skinColorG = 44.0f / 255.0f;
        skinColorB = 30.0f / 255.0f;
    }

    public MoodLevel CalculateCurrentMoodLevel()
    {
        DEBUG_lastMoodLevel = CalculateMoodLevel(mood);
        return DEBUG_lastMoodLevel;
    }
    
    /// <summary>
    /// Bounds are strict: with MAX_MOOD 10, mood 7.5 is GoodMood, while exactly 8.0 is also
    /// GoodMood, not VeryGoodMood.
    /// </summary>
    private MoodLevel CalculateMoodLevel(float m)
    {
        float normalmood = m / DefinitionManager.MAX_MOOD;
        if (normalmood > 0.8f) return MoodLevel.VeryGoodMood;
        if (normalmood > 0.7f) return MoodLevel.GoodMood;
        if (normalmood > 0.52f) return MoodLevel.NeutralMood;
        if (normalmood > 0.3f) return MoodLevel.BadMood;
        return MoodLevel.VeryBadMood;
    }
    
    /// <summary>
    /// Each variable is drawn independently, so two variables may get the same value.
    /// </summary>
    public void UpdateVariables(SelfCareDefinition definition)
    {
        currentVariables.Clear();
        
        foreach ( VariableDefinition varDefinition in definition.variables )
        {
            StringVariable cur = new StringVariable();
            cur.name = varDefinition.name;
            cur.value = varDefinition.possibleValues[UnityEngine.Random.Range(0, varDefinition.possibleValues.Count)];
            
            currentVariables.Add(cur);
        }
    }
    
}
