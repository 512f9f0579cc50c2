/*
 * Serializable sound and music switches plus one chosen option per option type, reporting data
 * version 1.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class OptionsState : SelfCareVersionedData
{
	#region Versioning

	public override uint GetCurrentVersion()
	{
		return 1;
	}

	#endregion


	public bool soundOn = true;
    public bool musicOn = true;

	[SerializeField]
	public List<OptionsItemState> options = new List<OptionsItemState>();

	public void Reset()
	{
		soundOn = true;
		musicOn = true;
		options.Clear();
	}

	public void EnforceIntegrity()
	{
		// A null list is replaced with an empty one so OnSelect's Find has a list to search.
		if (options == null)
		{
			options = new List<OptionsItemState>();
		}
	}

	public void OnSelect (OptionsItemType type, string option)
	{
		// The first entry of the same type gets its option overwritten; an entry is added only
		// when none exists, so this method never creates two entries for one type.
		OptionsItemState existing = options.Find (delegate (OptionsItemState x) {
			return x.type == type;
		});

		if (existing == null)
		{
			existing = new OptionsItemState ();
			existing.type = type;
			existing.option = option;

			options.Add (existing);
		}

		existing.option = option;
	}
}

[Serializable]
public class OptionsItemState
{
	public OptionsItemType type;
	public string option;
}
