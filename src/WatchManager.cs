/*
 * Exposes a lazily found and cached WatchManager instance, which is null when the scene has none,
 * plus a public heartRate value that other code can read or set.
 */
using UnityEngine;

public class WatchManager : MonoBehaviour {

	////// Public static ///////////////
	private static WatchManager instance = null;
	public static WatchManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = (WatchManager)FindObjectOfType(typeof(WatchManager));
			}
			return instance;
		}
	}

	////// Internal non-static /////////
	public float heartRate;

	// Use this for initialization
	void Start () 
	{		
	}

	////// Methods /////////////////////
	public void SendImageFile(string filename)
	{
		
	}

	public void SendImage(Texture2D texture)
	{
	}
	
	private void UpdateFromWatch()
	{
	}
}
