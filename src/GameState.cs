/*
 * Root of the saved game: it owns every sub-state and is reached through the lazily created static
 * Instance. Load chooses between two paths. A hard reset builds a fresh state and runs FirstInit.
 * Otherwise OnLoad repairs each sub-state, decays mood by the time since the last play and flags
 * objects for fresh random picks. OnSave stamps the current version and the last played time, and
 * a save whose version is older than GetCurrentVersion is treated as invalid and replaced.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class GameState : SelfCareVersionedData
{
    public static GameState _instance = null;

    public static GameState Instance
    {
        get
        {
            if (_instance == null)
                _instance = new GameState();

            return _instance;
        }

        set
        {
            _instance = value;
        }
    }

    public SelfCareState state = new SelfCareState();

    public List<SelfCareObjectState> objectStates = new List<SelfCareObjectState>();

    public ProgressionState progressionState = new ProgressionState();

    public TutorialState tutorialState = new TutorialState();

    public OptionsState optionsState = new OptionsState();

    public PurchaseState purchaseState = new PurchaseState();
    
    public CustomizationState customizationState = new CustomizationState();

    public override uint GetCurrentVersion()
    {
        // Raising this makes IsDataValid reject every save written with a lower version, forcing a
        // hard reset on the next load.
        return 13;
    }

    public void FirstInit()
    {
        // Progression is initialized first because SelfCareState.FirstInit receives it.
        progressionState.FirstInit();      
        state.FirstInit(progressionState);
    }

    public void OnStart()
    {
        progressionState.OnStart(state.GetMood());
        customizationState.OnStart();
    }

    // We're inside OnApplicationPause(false).
    // Returns true if the app resumed quickly. This is used to determine whether certain events should fire.
    public bool OnApplicationResumed()
    {
        //Get time since last played
        DateTime lastTimePlayedUtc = SelfCareUtil.ToUtcDate(state.lastTimePlayedUtc);

        TimeSpan timeSinceLastPlayed = SelfCareUtil.CalcTimeDifference(lastTimePlayedUtc);

        //Calculate mood aftermath
        SimulateMood(lastTimePlayedUtc);

        // True when less than one minute has passed since the last play; mood is decayed either
        // way.
        return timeSinceLastPlayed < quickTimeDifference;
    }

    public void OnSave()
    {
        ver = GetCurrentVersion();
        
        state.SetLastTimePlayed();
    }

    public static void Save(GameState gameState)
    {
        gameState.OnSave();
    }

    public bool IsDataValid()
    {
        bool isValid = true;

        if (ver < GetCurrentVersion())
        {
            isValid = false;
        }

        return isValid;
    }
    
    public void OnLoad()
    {
        state.EnforceIntegrity();

        foreach (SelfCareObjectState objState in objectStates)
        {
            objState.EnforceIntegrity();
        }

        progressionState.EnforceIntegrity();
        optionsState.EnforceIntegrity();
        purchaseState.EnforceIntegrity();
        customizationState.EnforceIntegrity();

        // Updates the current mood
        DateTime lastTimePlayedUtc = SelfCareUtil.ToUtcDate(state.lastTimePlayedUtc);
        SimulateMood(lastTimePlayedUtc);

        ResetSelection();

        foreach (SelfCareObjectState objState in objectStates)
        {
            objState.DoScheduledResets();
        }
    }

    public static void Load(ref GameState gameState, GameStateDeserializeResult deserializeResult)
    {
        // Instance is set before validation so it matches the argument, then replaced if a hard
        // reset follows.
        Instance = gameState;

        // Any deserialization result other than Success forces a hard reset, as do a null state
        // and an outdated version.
        bool hardReset = deserializeResult != GameStateDeserializeResult.Success;

        // A first launch has no state at all yet.
        if (gameState == null || !gameState.IsDataValid())
        {
            hardReset = true;
        }

        if (hardReset)
        {
            DebugUI.Log("GameState.hardReset");

            gameState = new GameState();
            Instance = gameState;
            gameState.FirstInit();
        }
        else
        {
            gameState.OnLoad();
        }
    }

    public SelfCareObjectState RegisterSelfCareObject(string definitionID)
    {
        // Matches existing entries by the hash code of definitionID and adds a new state only when
        // none matches, so repeated registration returns the same object.
        SelfCareObjectState result = FindSelfCareObjectState(definitionID.GetHashCode());

        if (result == null)
        {
            result = new SelfCareObjectState(definitionID);
            objectStates.Add(result);
        }

        return result;
    }

    public SelfCareObjectState FindSelfCareObjectState(int definitionID)
    {
        return objectStates.Find(x => (x.definitionID.GetHashCode() == definitionID));
    }

    private static readonly TimeSpan quickTimeDifference = new TimeSpan(0, 1, 0);

    public void SimulateMood(DateTime lastTimePlayed)
    {
        TimeSpan timeSinceLastPlayed = SelfCareUtil.CalcTimeDifference(lastTimePlayed);

        // Absences of more than an hour pick a fresh random mood instead of decaying the old one.
        if (timeSinceLastPlayed.TotalHours > 1.0)
        {
            ResetMood();
        }
        else
        {
            // Decay grows with the square of the Minutes component: 12 minutes subtracts 144/36 =
            // 4, and 30 minutes subtracts 25. A result below zero also triggers a random reset.
            float mod = (timeSinceLastPlayed.Minutes * timeSinceLastPlayed.Minutes) / 36f;
            float newMood = state.GetMood() - mod;
            if (newMood < 0.0f)
            {
                ResetMood();
            }
            else
            {
                state.SetMood(newMood);
            }
        }

        // Set Random Dirty for remaining Self Care Objects
        foreach (SelfCareObjectState objState in objectStates)
        {
            // Random Takes Precedence over Manual
            objState.randomCountDirty = true;
        }
    }

    /// <summary>
    /// Sets mood to a random float from 1 to 10 inclusive and flags every object's random count for
    /// recomputation.
    /// </summary>
    public void ResetMood()
    {
        // Reset to a random mood value between highest and lowest threshold values
        state.SetMood(UnityEngine.Random.Range(1.0f, 10.0f));

        // Set Random Dirty for remaining Self Care Objects
        foreach (SelfCareObjectState objState in objectStates)
        {
            // Random Takes Precedence over Manual
            objState.randomCountDirty = true;
        }
    }
    
    /// <summary>
    /// Flags each object to pick a new random effect index.
    /// </summary>
    public void ResetSelection()
    {
        foreach (SelfCareObjectState objState in objectStates)
        {
            // Random Takes Precedence over Manual
            objState.randomEffectIndexDirty = true;
        }
    }

    public void ResetSelfCareObjects()
    {
        foreach (SelfCareObjectState objState in objectStates)
        {
            objState.Reset();
        }
    }
}
