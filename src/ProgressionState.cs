/*
 * Tracks what the room has unlocked: the altar object, calendar rewards given day by day, objects
 * collected by use, and mess objects shown or hidden. Unlocked objects are recorded by GameObject
 * name so OnStart can reactivate them under the game root and queue feedback for those still
 * flagged. OnReturnToRoom advances the calendar and the mess when a new day is detected, then
 * syncs mess visibility; OnUseObject and OnFindAltarThing unlock things in response to play.
 * ResetProgression deactivates what is recorded and clears the lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ProgressionState
: SelfCareVersionedData
{
	#region Versioning

	public override uint GetCurrentVersion()
	{
		return 1;
	}

	#endregion


    [Serializable]
    public class ProgressionObjectState
    {
        /// <summary>
        /// Identifies an unlocked object by its GameObject name; needsFeedback makes OnStart queue
        /// progression feedback for the object's group.
        /// </summary>
        public string selfCareObject = string.Empty;
        public bool needsFeedback = true;
    }

    [Serializable]
    public class ProgressionItemState
    {
        /// <summary>
        /// Matches a definition ID; the FindOrCreate lookups compare it through GetHashCode.
        /// </summary>
        public string ID = string.Empty;
        public List<ProgressionObjectState> selfCareObjects = new List<ProgressionObjectState>();
    }

	[Serializable]
	public class AltarProgressionState
    : ProgressionItemState
	{
	}

    [Serializable]
    public class CalendarProgressionState
    : ProgressionItemState
    {
        /// <summary>
        /// Calendar steps used by DoCalendarProgression: the day1 item, then the day2 item, then
        /// one skipped day, then a random item on each later new day.
        /// </summary>
        public bool day1 = false;
        public bool day2 = false;
        public bool skipDay = true;
    }

    [Serializable]
    public class ObjectCollectionProgressionState
    : ProgressionItemState
    {
    }

    [Serializable]
    public class ObjectMessProgressionState
    :ProgressionItemState
    {
        /// <summary>
        /// OnReturnToRoom shows this group's mess items when true and hides them when false.
        /// </summary>
        public bool showMess = false;
    }

    public AltarProgressionState altarState = new AltarProgressionState();
    /// <summary>
    /// UTC time of the last calendar step, set to now at construction and again in FirstInit;
    /// OnReturnToRoom tests it with WasBeforeToday.
    /// </summary>
    public long lastCalendarTimeUtc = SelfCareUtil.UtcTimeNow();
	public CalendarProgressionState calendarState = new CalendarProgressionState();
	public List<ObjectCollectionProgressionState> objectCollectionStates = new List<ObjectCollectionProgressionState>();
	public List<ObjectMessProgressionState> objectMessStates = new List<ObjectMessProgressionState>();

    public void FirstInit()
    {
        // Binds the altar state to the altar definition's ID and restarts the calendar clock.
        this.altarState.ID = DefinitionManager.Instance.progressionDefinition.altarProgression.ID;
        this.lastCalendarTimeUtc = SelfCareUtil.UtcTimeNow();
    }

	public void ResetProgression(float mood)
	{
		GameFlowManager.Instance.ClearProgressionFeedbackQueue();

		altarState.ID = ""; //The empty string is the safest bet for a "blank" value, as neither a null nor blank string will work with the Find function. 
		foreach (ProgressionObjectState progressionObject in this.altarState.selfCareObjects)
		{
			// GameObject.Find returns only active objects, so recorded objects that are already
			// inactive or missing are skipped.
			GameObject go = GameObject.Find(progressionObject.selfCareObject);

			if (go)
			{
				go.SetActive(false);
			}
		}
		altarState.selfCareObjects.Clear();

		foreach (ProgressionObjectState progressionObject in calendarState.selfCareObjects)
		{
			GameObject go = GameObject.Find(progressionObject.selfCareObject);
			
			if (go)
			{
				go.SetActive(false);
			}
		}
		calendarState.selfCareObjects.Clear();
		calendarState.day1 = false;
		calendarState.day2 = false;
		// skipDay goes back to true, its field default, together with the cleared day flags.
		calendarState.skipDay = true;

		foreach (ObjectCollectionProgressionState progressionState in this.objectCollectionStates)
        {
            foreach (var progressionObject in progressionState.selfCareObjects)
            {
				GameObject go = GameObject.Find(progressionObject.selfCareObject);
				
				if (go)
				{
					go.SetActive(false);
				}
			}
        }
        this.objectCollectionStates.Clear();

        foreach (var progressionState in this.objectMessStates)
        {
            // Mess states are flagged hidden, their objects deactivated and the list cleared;
            // FindOrCreateObjectMessState rebuilds entries from the definitions later.
            progressionState.showMess = false;

            foreach (var progressionObject in progressionState.selfCareObjects)
            {
				GameObject go = GameObject.Find(progressionObject.selfCareObject);
				
				if (go)
				{
					go.SetActive(false);
				}
			}
        }
        this.objectMessStates.Clear();

		GameFlowManager.Instance.ClearProgressionFeedbackQueue();
    }

	public void EnforceIntegrity()
	{
		// Each null member is replaced with an empty one, so that group starts over while the
		// others keep their data.
		if (altarState == null) 
		{
			altarState = new AltarProgressionState();
		}

		if (calendarState == null)
		{
			calendarState = new CalendarProgressionState();
		}

		if (objectCollectionStates == null)
		{
			objectCollectionStates = new List<ObjectCollectionProgressionState>();
		}

		if (objectMessStates == null)
		{
			objectMessStates = new List<ObjectMessProgressionState>();
		}
	}

	public void OnStart(float mood)
	{
		GameObject gameRoot = GameStateManager.Instance.GetGameRoot();

		foreach (var progressionObject in altarState.selfCareObjects)
		{
			// Transform.Find looks below the game root by name or path and, unlike
			// GameObject.Find, also finds inactive children, which is what reactivation needs.
			Transform transform = gameRoot.GetComponent<Transform>().Find(progressionObject.selfCareObject);
			if (transform != null && transform.gameObject != null)
			{
				transform.gameObject.SetActive(true);
			}
			else
			{
				Debug.Log("Progression Init: Cannot find object " + progressionObject.selfCareObject + ".");
			}

			// Feedback is queued once per flagged object, so a group with two flagged objects is
			// queued twice.
			if (progressionObject.needsFeedback)
			{
				GameFlowManager.Instance.QueueProgressionFeedback(altarState);
			}
		}

		foreach (var progressionObject in calendarState.selfCareObjects)
		{
			Transform transform = gameRoot.GetComponent<Transform>().Find(progressionObject.selfCareObject);
			if (transform != null && transform.gameObject != null)
			{
				transform.gameObject.SetActive(true);
			}
			else
			{
				Debug.Log("Progression Init: Cannot find object " + progressionObject.selfCareObject + ".");
			}

			if (progressionObject.needsFeedback)
			{
				GameFlowManager.Instance.QueueProgressionFeedback(calendarState);
			}
		}

        foreach (var progressionState in this.objectCollectionStates)
        {
            foreach (var progressionObject in progressionState.selfCareObjects)
            {
                Transform transform = gameRoot.GetComponent<Transform>().Find(progressionObject.selfCareObject);
                if (transform != null && transform.gameObject != null)
                {
                    transform.gameObject.SetActive(true);
                }
                else
                {
                    Debug.Log("Progression Init: Cannot find object " + progressionObject.selfCareObject + ".");
                }

				if (progressionObject.needsFeedback)
				{
					GameFlowManager.Instance.QueueProgressionFeedback(progressionState);
				}
            }
        }

        foreach (var progressionState in this.objectMessStates)
        {
            foreach (var progressionObject in progressionState.selfCareObjects)
            {
                Transform transform = gameRoot.GetComponent<Transform>().Find(progressionObject.selfCareObject);
                if (transform != null && transform.gameObject != null)
                {
                    // Mess objects take the saved showMess value instead of being forced active.
                    transform.gameObject.SetActive(progressionState.showMess);
                }
                else
                {
                    Debug.Log("Progression Init: Cannot find object " + progressionObject.selfCareObject + ".");
                }

				if (progressionObject.needsFeedback)
				{
					GameFlowManager.Instance.QueueProgressionFeedback(progressionState);
				}
            }
        }

        // Afterwards, a possible new-day advance is applied and mess visibility resynced.
        OnReturnToRoom();
	}

	public void DEBUG_AdvanceCalendar()
	{
		// Zeroing the stored calendar time and then running the room-return path lets
		// WasBeforeToday decide on a much older time.
		lastCalendarTimeUtc = 0;
		OnReturnToRoom();
	}

	public void OnFindAltarThing(GameObject selfCareObject, AltarState.AltarThing thing)
    {
        var definitionState = DefinitionManager.Instance.progressionDefinition;
        var alarProgressionDef = DefinitionManager.Instance.progressionDefinition.altarProgression;

        // Without an altar object in the definition, nothing is unlocked and no mess is cleared.
        if (alarProgressionDef.altarObject == null)
        {
            return;
        }

        // The altar object unlocks only once; if already active nothing is recorded or queued. Its
        // own flag is read, since the room is hidden while a mini-game runs.
        if (alarProgressionDef.altarObject.activeSelf)
        {
            return;
        }

        alarProgressionDef.altarObject.SetActive(true);

        // The altar state takes the definition ID and records the object by name, flagged for
        // feedback on the next OnStart.
        this.altarState.ID = alarProgressionDef.ID;
		ProgressionObjectState objectState = new ProgressionObjectState();
		objectState.selfCareObject = alarProgressionDef.altarObject.name;
		objectState.needsFeedback = true;
		this.altarState.selfCareObjects.Add (objectState);

		if (alarProgressionDef.feedback)
        {
            GameFlowManager.Instance.QueueProgressionFeedback(altarState);
        }

        foreach (var progressionDef in definitionState.objectMessProgression)
        {
            // Only the mess entry of the object the thing was found in is cleared.
            if (progressionDef.selfCareObject != selfCareObject)
            {
                continue;
            }
            // The mess state is created if it is missing, so hiding works even before any new day
            // has flagged it.
            var progressionState = this.FindOrCreateObjectMessState(progressionDef.ID, progressionDef.items);
            progressionState.showMess = false;
        }
    }

    /// <summary>
    /// Each call counts one use of the object, and the returned value is false on every path.
    /// </summary>
    public bool OnUseObject(SelfCareObjectState objectState)
    {
        bool ret = false;

        ProgressionDefinition progressionDef = DefinitionManager.Instance.progressionDefinition;
        ++objectState.progressionUses;

        foreach (var objectCollectionDef in progressionDef.objectCollectionProgression)
        {
            // The state is found or created before the membership check, so a collection state
            // exists for every collection definition even when the object is not in it.
            var progressionState = this.FindOrCreateObjectCollectionState(objectCollectionDef.ID);

            // Use the same GameObject as the def.  Should be able to just use this "parent" state object.
            GameObject selfCareObject = null;
            foreach (var dObject in objectCollectionDef.selfCareObjects)
            {
                // An object is matched to the collection through its SelfCareObjectController's
                // definitionID.
                if (dObject.GetComponent<SelfCareObjectController>().definitionID == objectState.definitionID)
                {
                    selfCareObject = dObject;
                    break;
                }
            }

            if (selfCareObject == null)
            {
                continue;
            }

            // Example: with uses set to 3, the use counts 3, 6 and 9 unlock something, while 1, 2
            // and 4 skip.
            if (objectState.progressionUses == 0 || (objectState.progressionUses % objectCollectionDef.uses != 0))
            {
                continue;
            }

            List<ProgressionDefinition.ObjectCollectionProgression.Item> items = new List<ProgressionDefinition.ObjectCollectionProgression.Item>();
            items.AddRange(objectCollectionDef.items);

            // Items are drawn at random without replacement until an inactive one is found; if all
            // of them are already active, nothing unlocks.
            while (items.Count > 0)
            {
                int index = UnityEngine.Random.Range(0, items.Count);
                ProgressionDefinition.ObjectCollectionProgression.Item item = items[index];
                items.RemoveAt(index);

                if (item.selfCareObject.activeSelf)
                {
                    continue;
                }

                item.selfCareObject.SetActive(true);

				ProgressionObjectState progressObjectState = new ProgressionObjectState();
                progressObjectState.selfCareObject = item.selfCareObject.name;
				progressObjectState.needsFeedback = true;
                // The unlocked item is recorded in this collection's state by name and flagged for
                // feedback.
                progressionState.selfCareObjects.Add (progressObjectState);

                if (objectCollectionDef.feedback)
                {
                    GameFlowManager.Instance.QueueProgressionFeedback(progressionState);
                }

                break;
            }
        }

        return ret;
    }
    
    public void OnReturnToRoom()
	{
		// The daily step runs only when WasBeforeToday reports the stored time; that step stamps
		// the time to now, so a second return on the same day does not repeat it.
		DateTime lastTime = SelfCareUtil.ToUtcDate (this.lastCalendarTimeUtc);
		if (SelfCareUtil.WasBeforeToday(lastTime))
		{
			OnReturnToRoomDateAdvance();
		}

		ProgressionDefinition progressionDef = DefinitionManager.Instance.progressionDefinition;

		foreach (var progressDef in progressionDef.objectMessProgression)
        {
            var progressState = this.FindOrCreateObjectMessState(progressDef.ID, progressDef.items);

            for (int i = 0; i < progressDef.items.Count; i++)
            {
                var item = progressDef.items[i];

                // Only mismatched items are toggled; activeInHierarchy is false under an inactive
                // parent, so such items get SetActive again on every return.
                if (item.selfCareObject.activeInHierarchy == progressState.showMess)
                {
                    continue;
                }
                item.selfCareObject.SetActive(progressState.showMess);
            }

            // Feedback for each mess group is queued on every return when its definition asks for
            // it, whether or not anything changed.
            if (progressDef.feedback)
            {
                GameFlowManager.Instance.QueueProgressionFeedback(progressState);
            }
        }
    }

    private void OnReturnToRoomDateAdvance()
    {
        // The time is stamped first, then the calendar step and then the mess step run.
        this.lastCalendarTimeUtc = SelfCareUtil.UtcTimeNow();
        this.DoCalendarProgression();
        this.DoMessProgression();
    }
    
    private void DoCalendarProgression()
    {
        ProgressionDefinition progressDef = DefinitionManager.Instance.progressionDefinition;

        ProgressionDefinition.CalendarProgression.Item item = null;

		// Example over successive new days: the first gives the day1 item, the second the day2
		// item, the third nothing, and from the fourth on a random item that is not yet active.
		if (!this.calendarState.day1)
		{
			this.calendarState.day1 = true;
			item = progressDef.calendarProgression.day1;
		}
		else if (!this.calendarState.day2)
		{
			this.calendarState.day2 = true;
			this.calendarState.skipDay = true;
			item = progressDef.calendarProgression.day2;
		}
		else if (this.calendarState.skipDay)
		{
			this.calendarState.skipDay = false;
			//Do nothing, just continue advancing the garden.
		}
		else
		{
			var temp = new List<ProgressionDefinition.CalendarProgression.Item>();
			temp.AddRange(progressDef.calendarProgression.items);
			while (temp.Count > 0)
			{
				int index = UnityEngine.Random.Range(0, temp.Count);
				var tempItem = temp[index];
				temp.RemoveAt(index);

				if (tempItem.selfCareObject.activeInHierarchy)
				{
					continue;
				}
				else
				{
					item = tempItem;
					break;
				}
			}
		}

		// No item is chosen on the skip day, or when every calendar item is already active, so
		// nothing is recorded or queued.
		if (item == null)
        {
            return;
        }

        item.selfCareObject.SetActive(true);
		ProgressionObjectState objectState = new ProgressionObjectState(); 
		objectState.selfCareObject = item.selfCareObject.name;
		objectState.needsFeedback = true;
		this.calendarState.selfCareObjects.Add (objectState);

		var controller = (SelfCareObjectController)item.selfCareObject.GetComponent(typeof(SelfCareObjectController));
		// Without a controller, the definition item's ID stands in as the object ID for analytics.
		string objectId = controller != null ? SelfCareObjectController.GetItemId(controller) : item.ID;
		var miniGameId = SelfCareObjectController.GetMiniGameId(controller);

		SelfCareAnalytics.ObjectUnlock(objectId, miniGameId);

        if (progressDef.calendarProgression.feedback)
        {
            GameFlowManager.Instance.QueueProgressionFeedback(calendarState);
        }
    }
    
    private void DoMessProgression()
    {
        ProgressionDefinition progressDef = DefinitionManager.Instance.progressionDefinition;

        var currentMood = GameState.Instance.state.CalculateCurrentMoodLevel();

        // Mess shows on a new day unless the mood level is VeryGoodMood; it is hidden again only when
        // the altar thing is found.
        if (currentMood != SelfCareState.MoodLevel.VeryGoodMood)
        {
            foreach (var progressionDef in progressDef.objectMessProgression)
            {
                // A missing mess state is created from the definition before it is flagged.
                var progressionState = this.FindOrCreateObjectMessState(progressionDef.ID, progressionDef.items);
                progressionState.showMess = true;
            }
        }
    }
    
    public ObjectCollectionProgressionState FindOrCreateObjectCollectionState(string objectCollectionProgressionID)
    {
        // Returns the existing state whose ID hash matches, otherwise adds and returns a new
        // state; a null ID in the list or in the argument throws.
        ObjectCollectionProgressionState findState = this.objectCollectionStates.Find (
            delegate(ObjectCollectionProgressionState x) {
				return x.ID.GetHashCode() == objectCollectionProgressionID.GetHashCode();
			}
			);

        if (findState != null)
        {
            return findState;
        }

        ObjectCollectionProgressionState progressionState = new ObjectCollectionProgressionState();
        progressionState.ID = objectCollectionProgressionID;
        this.objectCollectionStates.Add(progressionState);
        return progressionState;
    }

    public ObjectMessProgressionState FindOrCreateObjectMessState(string objectMessProgressionID, List<ProgressionDefinition.ObjectMessProgression.Item> items)
    {
        ObjectMessProgressionState findState = this.objectMessStates.Find (
            delegate(ObjectMessProgressionState x) {
				return x.ID.GetHashCode() == objectMessProgressionID.GetHashCode();
			}
			);

        if (findState != null)
        {
            return findState;
        }

        ObjectMessProgressionState progressionState = new ObjectMessProgressionState();
        progressionState.ID = objectMessProgressionID;
        // A new mess state records each definition item by name with needsFeedback false, so
        // OnStart queues no feedback for mess items; items is read only when the state is created.
        for (int i = 0; i < items.Count; i++)
        {
			ProgressionObjectState progObjectState = new ProgressionObjectState();
            progObjectState.selfCareObject = items[i].selfCareObject.name;
			progObjectState.needsFeedback = false;
            progressionState.selfCareObjects.Add(progObjectState);
        }
        this.objectMessStates.Add(progressionState);
        return progressionState;
    }
}
