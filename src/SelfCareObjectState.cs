/*
 * Holds the saved per-object state of a self-care object: the active effect, recent uses, random
 * draws and text variables. It also runs one use from start to finish. TryStartSelfCare checks the
 * cooldown with CanDoSelfCare. When a use is allowed, StartSelfCare calls LazyUpdate, which
 * settles the effect index, prunes old uses and refreshes variables, and then computes nextEffect.
 * The use then either hands off to a mini-game in the MiniGame state or goes straight to
 * FinishSelfCare. FinishSelfCare applies the effect, records the use, may advance progression,
 * returns to Idle and picks a voice line through StartVoice's fallback chain. The definition is
 * looked up each time from the hash code of definitionID.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class SelfCareObjectState : SelfCareVersionedData
{
    /// <summary>
    /// MiniGame is set while this object's mini-game runs; FinishSelfCare, CancelSelfCare, Reset
    /// and EnforceIntegrity put it back to Idle.
    /// </summary>
    public enum State
    {
        Idle,
        MiniGame
    }

    [Serializable]
    public class RecentUse
    {
        /// <summary>
        /// Written from SelfCareUtil.UtcTimeNow and turned back into a DateTime with
        /// SelfCareUtil.ToUtcDate for the cooldown and expiry checks.
        /// </summary>
        public long timeUsedUtc;
    }
    
    [Serializable]
    public class CurrentCustomization
    {
        public CustomizationItemType type = CustomizationItemType.Undefined;
        public string customizationID = string.Empty;
    }
    
    public string definitionID;
    public State currentState;
    /// <summary>
    /// Holds only the uses that RemoveExpiredUses has kept, and its count feeds
    /// CalculateBaseEffect; totalUses keeps counting every finished use.
    /// </summary>
    public List<RecentUse> uses = new List<RecentUse>();
    public int totalUses;
    /// <summary>
    /// Cleared when a use starts, and set again only by Reset within this class.
    /// </summary>
    public bool needsHighlight = true;
    public int currentEffectIndex;
    /// <summary>
    /// While true, the next LazyUpdate with the Random chooser draws a fresh effect index; within
    /// this class, only Reset sets it again.
    /// </summary>
    public bool randomEffectIndexDirty = true;
    /// <summary>
    /// Number of uses drawn at random in 0 to twice numEffectiveUses, kept until randomCountDirty
    /// is set again, and blended in by randomFactor.
    /// </summary>
    public float randomCount;
    public bool randomCountDirty = true;
    /// <summary>
    /// Used directly as the effect index when the chooser is Progression; LazyUpdate falls back to
    /// 0 if it is out of range.
    /// </summary>
    public int progressionIndex;
    public int progressionUses;
    /// <summary>
    /// Receives the previous nextBaseEffect each time a use starts or a mini-game restarts.
    /// </summary>
    public float prevBaseEffect;
    public float nextBaseEffect;
    /// <summary>
    /// The effect's strength times nextBaseEffect; ApplySelfCare and FinishSelfCare pass it, times
    /// their factor, to SelfCareManager.
    /// </summary>
    public float nextEffect;
    public List<CurrentCustomization> customizations = new List<CurrentCustomization>();
    public List<StringVariable> currentVariables = new List<StringVariable>();
    /// <summary>
    /// Mood level captured when a use starts and compared with the level after the effect to choose
    /// the voice line; it is private without SerializeField, so Unity does not save it.
    /// </summary>
    private SelfCareState.MoodLevel startMoodLevel = SelfCareState.MoodLevel.NeutralMood;

    /// <summary>
    /// Counts consecutive finishes that ended with an empty voice line; any spoken line resets it
    /// to 0.
    /// </summary>
    private int voiceAttemptCount = 0;
    private static readonly int VOICE_REPEAT = 6;

    /// <summary>
    /// Moment the current variables were chosen; ResetVariables sets it back to 0, and CheckNewWeek
    /// measures elapsed days from it.
    /// </summary>
    public long variableSetTimeUtc = 0;

    /// <summary>
    /// Stores the ID even when no definition matches; the lookup here only logs, and later methods
    /// dereference the definition without a check.
    /// </summary>
    public SelfCareObjectState(string definitionID)
    {
        this.definitionID = definitionID;
        SelfCareObjectDefinition def =
            DefinitionManager.Instance.FindSelfCareObjectDefinition(definitionID.GetHashCode());
        if ( def == null )
        {
            Debug.Log("Creating SelfCareObjectState with invalid definition " + definitionID + ".");
        }
    }

    public override uint GetCurrentVersion()
    {
        return 1;
    }
    
    /// <summary>
    /// Returns the object to a first-use state and marks both random draws dirty, so the next start
    /// draws them again.
    /// </summary>
    public void Reset()
    {
        currentState = State.Idle;
        uses.Clear();
        totalUses = 0;
        needsHighlight = true;
        
        currentEffectIndex = 0;
        randomEffectIndexDirty = true;
        
        randomCount = 0.0f;
        randomCountDirty = true;
        
        nextBaseEffect = 0.0f;
        nextEffect = 0.0f;
        
        progressionIndex = 0;
        progressionUses = 0;
        
        customizations.Clear();
            
        ResetVariables();
    }

    /// <summary>
    /// Clears the variables once more than seven whole days have passed since they were chosen; the
    /// next LazyUpdate sees an empty list and draws new ones.
    /// </summary>
    public void DoScheduledResets()
    {
        if ( CheckNewWeek() )
        {
            ResetVariables();
        }
    }
    
    /// <summary>
    /// Logs when called during a mini-game, but clears anyway.
    /// </summary>
    private void ResetVariables()
    {
        if (currentState == State.MiniGame)
        {
            Debug.Log("Updating Variables in MiniGame state. This is bad.");
        }
        variableSetTimeUtc = 0;
        
        currentVariables.Clear();
    }
    
    /// <summary>
    /// Forces Idle so a saved mid-mini-game state cannot block later uses, and replaces null lists
    /// with empty ones so later loops and Adds work.
    /// </summary>
    public void EnforceIntegrity()
    {
        // try to reset a stuck state
        currentState = State.Idle;

        if ( uses == null )
        {
            uses = new List<RecentUse>();
        }
        if ( currentVariables == null )
        {
            currentVariables = new List<StringVariable>();
        }
        if ( customizations == null )
        {
            customizations = new List<CurrentCustomization>();
        }
    }

    /// <summary>
    /// Passes this object's variables, so placeholders in the chosen text resolve to its own
    /// values.
    /// </summary>
    public string ChooseText(List<string> textList)
    {
        return SelfCareUtil.ChooseText( textList, currentVariables );
    }

    /// <summary>
    /// Draws a uniform value in [0,1] and picks a story only when it is at or below chance, so 0.25
    /// hits about one time in four. An empty list returns null. The int Range overload excludes its
    /// upper bound, so the index stays valid.
    /// </summary>
    public Tutorial TryChooseStory(float chance, List<Tutorial> storyTutorials)
    {
        if ( storyTutorials.Count == 0 )
        {
            return null;
        }

        float rv = UnityEngine.Random.Range(0.0f,1.0f);
        if ( rv > chance )
        {
            return null;
        }
        
        return storyTutorials[UnityEngine.Random.Range(0, storyTutorials.Count)];
    }

    /// <summary>
    /// Entry point for using the object: either a full use, a queued story, or a mood-based waiting
    /// line when the cooldown blocks it.
    /// </summary>
    public void TryStartSelfCare(GameObject selfCareObject)
    {
        SelfCareObjectDefinition def =
            DefinitionManager.Instance.FindSelfCareObjectDefinition(definitionID.GetHashCode());
        if (CanDoSelfCare())
        {
            StartSelfCare(def);

            if ( def.miniGame != null )
            {
                currentState = State.MiniGame;

                // StartSelfCare just settled currentEffectIndex, so the mini-game receives the
                // same effect that nextEffect was computed from.
                SelfCareObjectEffectDefinition currentEffect = def.configValues.effects[currentEffectIndex];
                def.miniGame.GetComponentInChildren<SelfCareMiniGame>(true).OnStartMiniGame(selfCareObject, definitionID, currentEffect);

                GameFlowManager.Instance.StartInteraction(def.miniGame, def.configValues.interactionTutorial, def.configValues.midInteractionTutorial, def.configValues.postInteractionTutorial);
            }
            else
            {
                // Without a mini-game, the effect is applied and the use recorded right away, with
                // firstRound false.
                FinishSelfCare(selfCareObject, false);
            }
            
        }
        else
        {
            SelfCareState.MoodLevel finalMoodLevel = GameState.Instance.state.CalculateCurrentMoodLevel();
                
            // The story chance depends on the current mood through GetValue.
            Tutorial storyOption = TryChooseStory(def.configValues.waitStoryChance.GetValue(finalMoodLevel), def.configValues.storyTutorials);
            if ( storyOption != null )
            {
                // StartSelfCare runs here too, so the effect, variables and highlight are updated,
                // but no use is recorded on this path.
                StartSelfCare(def);

                GameFlowManager.Instance.TryQueueStory(selfCareObject, storyOption);
            }
            else
            {
                string voiceText = string.Empty;
                // A mood level not listed here leaves voiceText empty, and StartVoice then
                // receives an empty string.
                switch(finalMoodLevel)
                {
                    case SelfCareState.MoodLevel.VeryGoodMood:
                        voiceText = ChooseText(def.configValues.waitText.veryGoodMoodText);
                        break;
                    case SelfCareState.MoodLevel.GoodMood:
                        voiceText = ChooseText(def.configValues.waitText.goodMoodText);
                        break;
                    case SelfCareState.MoodLevel.NeutralMood:
                        voiceText = ChooseText(def.configValues.waitText.neutralMoodText);
                        break;
                    case SelfCareState.MoodLevel.BadMood:
                        voiceText = ChooseText(def.configValues.waitText.badMoodText);
                        break;
                    case SelfCareState.MoodLevel.VeryBadMood:
                        voiceText = ChooseText(def.configValues.waitText.veryBadMoodText);
                        break;
                }

                GameFlowManager.Instance.StartVoice(voiceText);
            }
        }
    }
    
    /// <summary>
    /// LazyUpdate must run first: it fixes currentEffectIndex and prunes uses before
    /// CalculateBaseEffect reads uses.Count.
    /// </summary>
    private void StartSelfCare(SelfCareObjectDefinition definition)
    {
        LazyUpdate(definition);
        SelfCareObjectEffectDefinition currentEffect = definition.configValues.effects[currentEffectIndex];

        needsHighlight = false;
        startMoodLevel = GameState.Instance.state.CalculateCurrentMoodLevel();

        prevBaseEffect = nextBaseEffect;
        nextBaseEffect = CalculateBaseEffect(currentEffect);
        nextEffect = currentEffect.strength * nextBaseEffect;
    }

    /// <summary>
    /// Repeats StartSelfCare's effect recalculation for another mini-game round, without a cooldown
    /// check and without touching needsHighlight, then sets MiniGame and restarts the game.
    /// </summary>
    public void OnRestartMiniGame()
    {
        SelfCareObjectDefinition definition =
            DefinitionManager.Instance.FindSelfCareObjectDefinition(definitionID.GetHashCode());

        LazyUpdate(definition);
        
        SelfCareObjectEffectDefinition currentEffect = definition.configValues.effects[currentEffectIndex];

        startMoodLevel = GameState.Instance.state.CalculateCurrentMoodLevel();

        prevBaseEffect = nextBaseEffect;
        nextBaseEffect = CalculateBaseEffect(currentEffect);
        nextEffect = currentEffect.strength * nextBaseEffect;
        
        currentState = State.MiniGame;
        definition.miniGame.GetComponentInChildren<SelfCareMiniGame>(true).OnRestartMiniGame(currentEffect);
    }

    /// <summary>
    /// Applies factor times nextEffect without recording a use or changing state; factor 0.5 with
    /// nextEffect 0.8 applies 0.4.
    /// </summary>
    public void ApplySelfCare(GameObject selfCareObject, bool firstRound, float factor = 1.0f)
    {
        SelfCareObjectDefinition definition =
            DefinitionManager.Instance.FindSelfCareObjectDefinition(definitionID.GetHashCode());

        SelfCareObjectEffectDefinition currentEffect = definition.configValues.effects[currentEffectIndex];
        
        SelfCareManager.Instance.DoSelfCare(factor * nextEffect);

        SelfCareState.MoodLevel finalMoodLevel = GameState.Instance.state.CalculateCurrentMoodLevel();
    }
    
    /// <summary>
    /// Applies the effect, records one use, and then picks the closing voice line.
    /// </summary>
    public void FinishSelfCare(GameObject selfCareObject, bool firstRound, float factor = 1.0f)
    {
        SelfCareObjectDefinition definition =
            DefinitionManager.Instance.FindSelfCareObjectDefinition(definitionID.GetHashCode());

        SelfCareObjectEffectDefinition currentEffect = definition.configValues.effects[currentEffectIndex];
        
        SelfCareManager.Instance.DoSelfCare(factor * nextEffect);

        SelfCareState.MoodLevel finalMoodLevel = GameState.Instance.state.CalculateCurrentMoodLevel();
        
        // Update uses
        SelfCareObjectState.RecentUse use = new SelfCareObjectState.RecentUse();
        use.timeUsedUtc = SelfCareUtil.UtcTimeNow();

        // Update use
        this.uses.Add(use);
        this.totalUses++;

        bool progressed = false;
        // Progression is asked only when the base effect is positive. If it reports progress, the
        // effect is read again at currentEffectIndex, so the voice line comes from the newly
        // selected effect.
        if (nextBaseEffect > 0.0f)
        {
            progressed = GameState.Instance.progressionState.OnUseObject(this);
        }
        if ( progressed )
        {
            currentEffect = definition.configValues.effects[currentEffectIndex];
        }
        
        // Always here, because we need to update the effect values and indices!
        this.currentState = State.Idle;

        // Repeat mode needs both a mini-game and an effect that allows repeats.
        StartVoice( currentEffect, startMoodLevel, finalMoodLevel, selfCareObject, (definition.miniGame != null) && currentEffect.canRepeat, firstRound);
    }
    
    /// <summary>
    /// Ends a use without applying an effect or recording a use; it closes any open voice line,
    /// then starts an empty one.
    /// </summary>
    public void CancelSelfCare()
    {
        SelfCareObjectDefinition definition =
            DefinitionManager.Instance.FindSelfCareObjectDefinition(definitionID.GetHashCode());
        
        SelfCareObjectEffectDefinition currentEffect = definition.configValues.effects[currentEffectIndex];

        this.currentState = State.Idle;
        GameFlowManager.Instance.TryCloseVoice();

        StartCancelledVoice( currentEffect );
    }

    /// <summary>
    /// Blocks while the definition is waiting, or while any kept use's time difference is under
    /// waitTimeBetweenUses seconds. With a wait of 3600, a use 1800 seconds old returns false.
    /// </summary>
    private bool CanDoSelfCare()
    {
        SelfCareObjectDefinition def =
            DefinitionManager.Instance.FindSelfCareObjectDefinition(definitionID.GetHashCode());
        if (def.configValues.isWaiting)
        {
            return false;
        }

        foreach (var use in uses)
        {
            DateTime timeUsed = SelfCareUtil.ToUtcDate(use.timeUsedUtc);
            if (SelfCareUtil.CalcTimeDifference(timeUsed).TotalSeconds < def.configValues.waitTimeBetweenUses)
            {
                return false;
            }
        }

        return true;
    }
    
    /// <summary>
    /// Prepares state for a use: chooses the effect index per chooser, then prunes uses and
    /// refreshes variables.
    /// </summary>
    private void LazyUpdate(SelfCareObjectDefinition definition)
    {
        switch (definition.configValues.chooser)
        {
            case SelfCareObjectDefinition.Chooser.Random:
            {
                UpdateRandomEffectIndex(definition);
                break;
            }
            case SelfCareObjectDefinition.Chooser.Progression:
            {
                currentEffectIndex = progressionIndex;
                break;
            }
            case SelfCareObjectDefinition.Chooser.Zero:
            {
                currentEffectIndex = 0;
                break;
            }
        }

        // Must come before RemoveExpiredUses, which indexes effects with this value; with 3
        // effects and progressionIndex 3, the index becomes 0.
        if ( currentEffectIndex >= definition.configValues.effects.Count )
        {
            Debug.Log("SelfCareObjectState: Invalid effect, setting to 0.");
            currentEffectIndex = 0;
        }
        
        RemoveExpiredUses(definition);

        UpdateVariables(definition);
    }

    private void UpdateRandomEffectIndex(SelfCareObjectDefinition definition)
    {
        if (!randomEffectIndexDirty)
        {
            return;
        }

        // The int overload draws from 0 to Count minus one.
        currentEffectIndex = UnityEngine.Random.Range(0, definition.configValues.effects.Count);

        randomEffectIndexDirty = false;
    }
    
    /// <summary>
    /// Drops uses older than twice the current effect's timeEffectiveUses seconds; with 600,
    /// anything over 1200 seconds is removed.
    /// </summary>
    private void RemoveExpiredUses(SelfCareObjectDefinition definition)
    {
        SelfCareObjectEffectDefinition currentEffect = definition.configValues.effects[currentEffectIndex];
        
        // The index advances only when an item is kept, because RemoveAt shifts the next item into
        // slot i.
        for ( int i = 0; i < uses.Count; )
        {
            DateTime timeUsed = SelfCareUtil.ToUtcDate(uses[i].timeUsedUtc);
            if (SelfCareUtil.CalcTimeDifference(timeUsed).TotalSeconds > 2 * currentEffect.timeEffectiveUses)
            {
                uses.RemoveAt(i);
            }
            else
            {
                ++i;
            }
        }
    }
    
    private void UpdateVariables(SelfCareObjectDefinition definition)
    {
        // Keeps existing values unless the list is empty or more than a week has passed.
        if ( currentVariables.Count > 0 &&
             (CheckNewWeek() == false) )
        {
            return;
        }
        
        if (currentState == State.MiniGame)
        {
            Debug.Log("Updating Variables in MiniGame state. This is bad.");
        }

        variableSetTimeUtc = SelfCareUtil.UtcTimeNow();
        currentVariables.Clear();
        
        foreach ( VariableDefinition varDefinition in definition.configValues.variables )
        {
            StringVariable cur = new StringVariable();
            cur.name = varDefinition.name;
            
            bool newValue = true;
            // Redraws until the value differs from every variable already chosen, so the object's
            // variables get distinct values.
            do
            {
                newValue = true;
            
                cur.value = varDefinition.possibleValues[UnityEngine.Random.Range(0, varDefinition.possibleValues.Count)];

                foreach ( StringVariable s in currentVariables )
                {
                    if ( s.value == cur.value )
                    {
                        newValue = false;
                        break;
                    }
                }
            }
            while (newValue == false );
            
            currentVariables.Add(cur);
        }
    }

    /// <summary>
    /// Maps the use count to a 0..1 multiplier that falls along a cosine. With numEffectiveUses 4,
    /// 2 uses and randomFactor 0, cos(10/(π·4)) ≈ 0.70. With no uses it is 1, and it reaches 0 near
    /// numEffectiveUses uses.
    /// </summary>
    private float CalculateBaseEffect(SelfCareObjectEffectDefinition currentEffect)
    {
        // Values below 1 are raised to 1, keeping the divisor below non-zero.
        float realEffectiveUses = Math.Max(1, currentEffect.numEffectiveUses);   // Cannot use 0
        
        // Slowly rising or falling effects
        float effectiveUsesToUse =
            Math.Min((float) uses.Count, 2.0f * realEffectiveUses);              // More than enough to use

        // Random factors
        if (randomCountDirty)
        {
            randomCount = UnityEngine.Random.Range(0.0f, 2.0f * realEffectiveUses);
            randomCountDirty = false;
        }

        // Blend with random factor
        effectiveUsesToUse =
            ((1.0f - currentEffect.randomFactor) * effectiveUsesToUse) +
            (currentEffect.randomFactor * randomCount);
            
        // Get value between -1 and 1
        float finalBaseEffect =
            (float) Math.Cos((5.0f * effectiveUsesToUse) / (Mathf.PI * realEffectiveUses));
        // Negative cosine values become 0, so heavy use gives no base effect rather than a
        // negative one.
        finalBaseEffect = Mathf.Clamp01(finalBaseEffect);

        return finalBaseEffect;
    }

    /// <summary>
    /// Tries the voice sources in priority order: altar event, first-round line, mood-change line,
    /// then plain mood line. The first that succeeds resets the silent counter; if none does, the
    /// counter grows and an empty line is started.
    /// </summary>
    private void StartVoice( SelfCareObjectEffectDefinition currentEffect, SelfCareState.MoodLevel previousMoodLevel, SelfCareState.MoodLevel currentMoodLevel, GameObject selfCareObject, bool canRepeat, bool firstRound )
    {
        if ( TryStartVoice_AltarThing(previousMoodLevel, currentMoodLevel, selfCareObject) )
        {
            voiceAttemptCount = 0;
            return;
        }
        if ( TryStartVoice_FirstRound(currentEffect, currentMoodLevel, firstRound) )
        {
            voiceAttemptCount = 0;
            return;
        }
        if ( TryStartVoice_MoodChange(currentEffect, previousMoodLevel, currentMoodLevel, selfCareObject) )
        {
            voiceAttemptCount = 0;
            return;
        }
        if ( TryStartVoice_Mood(currentEffect, currentMoodLevel, canRepeat, voiceAttemptCount) )
        {
            voiceAttemptCount = 0;
            return;
        }

        voiceAttemptCount += 1;
        GameFlowManager.Instance.StartVoice( string.Empty );
    }

    /// <summary>
    /// Fires only when the mood has just changed into VeryGoodMood; the result is whatever
    /// StartFoundRandomThing reports.
    /// </summary>
    private bool TryStartVoice_AltarThing( SelfCareState.MoodLevel previousMoodLevel, SelfCareState.MoodLevel currentMoodLevel, GameObject selfCareObject )
    {
        if ( currentMoodLevel == previousMoodLevel)
        {
            return false;
        }
        if ( currentMoodLevel != SelfCareState.MoodLevel.VeryGoodMood)
        {
            return false;
        }
        
        return GameFlowManager.Instance.StartFoundRandomThing( selfCareObject );
    }
    
    private bool TryStartVoice_FirstRound( SelfCareObjectEffectDefinition currentEffect, SelfCareState.MoodLevel currentMoodLevel , bool firstRound)
    {
        if ( firstRound == false )
        {
            return false;
        }

        string voiceText = string.Empty;
        switch ( currentMoodLevel )
        {
            case SelfCareState.MoodLevel.VeryGoodMood:
                voiceText = ChooseText(currentEffect.veryGoodMoodText);
                break;
            case SelfCareState.MoodLevel.GoodMood:
                voiceText = ChooseText(currentEffect.goodMoodText);
                break;
            case SelfCareState.MoodLevel.NeutralMood:
                voiceText = ChooseText(currentEffect.neutralMoodText);
                break;
            case SelfCareState.MoodLevel.BadMood:
                voiceText = ChooseText(currentEffect.badMoodText);
                break;
            case SelfCareState.MoodLevel.VeryBadMood:
                voiceText = ChooseText(currentEffect.veryBadMoodText);
                break;
        }

        // An empty choice counts as no line, so the next source in StartVoice gets a turn.
        if ( voiceText == string.Empty )
        {
            return false;
        }

        GameFlowManager.Instance.StartVoice( voiceText );
        return true;
    }
    
    /// <summary>
    /// There is no VeryGoodMood case, so a change into very good mood yields no text here.
    /// </summary>
    private bool TryStartVoice_MoodChange( SelfCareObjectEffectDefinition currentEffect, SelfCareState.MoodLevel previousMoodLevel, SelfCareState.MoodLevel currentMoodLevel, GameObject selfCareObject)
    {
        if ( currentMoodLevel == previousMoodLevel)
        {
            return false;
        }
        
        string voiceText = string.Empty;
        switch ( currentMoodLevel )
        {
            case SelfCareState.MoodLevel.GoodMood:
                voiceText = ChooseText(currentEffect.goodMoodText);
                break;
            case SelfCareState.MoodLevel.NeutralMood:
                voiceText = ChooseText(currentEffect.neutralMoodText);
                break;
            case SelfCareState.MoodLevel.BadMood:
                voiceText = ChooseText(currentEffect.badMoodText);
                break;
            case SelfCareState.MoodLevel.VeryBadMood:
                voiceText = ChooseText(currentEffect.veryBadMoodText);
                break;
        }

        if ( voiceText == string.Empty )
        {
            return false;
        }

        GameFlowManager.Instance.StartVoice( voiceText );
        return true;
    }
    
    /// <summary>
    /// In repeat mode, it speaks only in VeryGoodMood after at least VOICE_REPEAT silent finishes;
    /// with 5 misses it stays silent. Outside repeat mode, it speaks for any level that has text.
    /// </summary>
    private bool TryStartVoice_Mood( SelfCareObjectEffectDefinition currentEffect, SelfCareState.MoodLevel currentMoodLevel, bool canRepeat, int repeatAttempts )
    {
        if ( canRepeat )
        {
            if ( currentMoodLevel != SelfCareState.MoodLevel.VeryGoodMood )
            {
                return false;
            }
            if ( repeatAttempts < VOICE_REPEAT )
            {
                return false;
            }
        }
        
        string voiceText = string.Empty;
        switch ( currentMoodLevel )
        {
            case SelfCareState.MoodLevel.VeryGoodMood:
                voiceText = ChooseText(currentEffect.veryGoodMoodText);
                break;
            case SelfCareState.MoodLevel.GoodMood:
                voiceText = ChooseText(currentEffect.goodMoodText);
                break;
            case SelfCareState.MoodLevel.NeutralMood:
                voiceText = ChooseText(currentEffect.neutralMoodText);
                break;
            case SelfCareState.MoodLevel.BadMood:
                voiceText = ChooseText(currentEffect.badMoodText);
                break;
            case SelfCareState.MoodLevel.VeryBadMood:
                voiceText = ChooseText(currentEffect.veryBadMoodText);
                break;
        }

        if ( voiceText == string.Empty )
        {
            return false;
        }

        GameFlowManager.Instance.StartVoice( voiceText );
        return true;
    }

    private void StartCancelledVoice(SelfCareObjectEffectDefinition currentEffect)
    {
        GameFlowManager.Instance.StartVoice( string.Empty );
    }
    
    /// <summary>
    /// TimeSpan.Days counts whole days, so more than 7 means at least 8 full days since the
    /// variables were set, in local time.
    /// </summary>
    private bool CheckNewWeek()
    {
        DateTime variablesSetDate = SelfCareUtil.ToLocalDate(variableSetTimeUtc);
        return ( (DateTime.Now.Subtract(variablesSetDate).Days) > 7 );
    }
}
