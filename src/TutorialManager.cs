/*
 * Lazily finds and caches the scene's TutorialManager, holds the two object groups that
 * TutorialController shows or hides per step, and passes scroll requests to the pinch-and-zoom
 * scroller.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialManager : MonoBehaviour 
{
	////// Non-static variables ////////
	public ScrollRectPinchAndZoom scroller;
	public List<GameObject> tutorialObjectsA = new List<GameObject>();
	public List<GameObject> tutorialObjectsB = new List<GameObject>();

	////// Static //////////////////////
	private static TutorialManager instance = null;
	public static TutorialManager Instance 
	{
		get
		{
			if (instance == null)
			{
				instance = (TutorialManager)FindObjectOfType(typeof(TutorialManager));
			}
			return instance;
		}
	}

	////// Methods /////////////////////
	public void ScrollTo(Vector2 targetPos)
	{
		scroller.AutoScrollTo(targetPos);
	}
}
