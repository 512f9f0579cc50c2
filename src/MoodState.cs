/*
 * Stores which mood parameter set is current and reads that set, and the color for the current
 * mood level, from the mood definitions.
 */
using UnityEngine;

[System.Serializable]
public class MoodState
{
	public int currentMoodParameterSet = 0;
}

public class MoodStateUtil
{
	static public MoodParameterSet GetCurrentMoodParameterSet()
	{
		MoodState state = GameState.Instance.state.moodState;
		MoodDefinition def = DefinitionManager.Instance.moodDefinition;

		// An index past the end falls back to the first set; with no sets at all, null is
		// returned.
		if (state.currentMoodParameterSet < def.moodParameterSets.Count)
		{
			return def.moodParameterSets[state.currentMoodParameterSet];
		}
		else if (def.moodParameterSets.Count > 0)
		{
			return def.moodParameterSets[0];
		}

		return null;
	}

	static public Color GetCurrentMoodColor()
	{
		MoodParameterSet moodParameters = GetCurrentMoodParameterSet();
		if (moodParameters == null)
		{
			// White is used when no parameter set exists.
			return Color.white;
		}

		SelfCareState.MoodLevel level = GameState.Instance.state.CalculateCurrentMoodLevel();
		return moodParameters.mood.GetColor(level);
	}
}
