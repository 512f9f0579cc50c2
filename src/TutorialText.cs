/*
 * Serializable data for one tutorial step, read by TutorialController.StartText: display mode,
 * text, optional arrow, scroll target and flags; an arrowIndex of -1 means no arrow and a zero
 * scrollPosition means no scroll.
 */
using UnityEngine;

[System.Serializable]
public class TutorialText
{
	[System.Serializable]
	public enum TextDisplayType
	{
		Fade,
		Type,
		Normal
	}

	public TextDisplayType displayType;
	public string tutorialText = string.Empty;

	public int arrowIndex = -1;
	public Vector3 arrowPosition = new Vector3(0,0,0);
	public Vector3 scrollPosition = new Vector2(0,0);

	public bool pauseIntroductionTutorials = false;
	public bool unpauseIntroductionTutorials = false;
	public bool showTopLevel = false;
	public bool showObjectsA = false;
	public bool hideObjectsA = false;
	public bool showObjectsB = false;
	public bool hideObjectsB = false;
	public bool pauseMoodManager = false;
	public bool unpauseMoodManager = false;
	public bool finishStory = false;
}
