/*
 * Shared helpers for menus: building a menu from a prefab, finding named child widgets with error
 * logging, wiring buttons with a click sound, and starting standard canvas fades.
 */
using System;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public static class Menu
{
    public const float FADE_TIME = 0.33f;

    public enum State
    {
        Active,
        Closing
    };

	public static Component MakeInstance( GameObject prefab, Type menu_type )
	{
		Component menu = null;

		if ( prefab != null )
		{
			GameObject instance = GameObject.Instantiate( prefab );
			instance.transform.SetAsLastSibling();
			// Deactivated before the component is added, so the component's OnEnable does not run
			// until the caller activates the instance.
			instance.SetActive( false );
			menu = instance.AddComponent( menu_type );
		}
		else
		{
			Debug.LogError( "ERROR: Passed null prefab to Menu.MakeInstance." );
		}

		// Null when the prefab is null, after an error is logged.
		return menu;
	}

	public static Component GetChildComponent( Transform parent, string name, Type component_type )
	{
		Component found = null;

		if ( parent != null )
		{
			// Transform.Find looks only at direct children unless name is a slash-separated path.
			Transform t = parent.Find( name );
			if ( t != null )
			{
				found = t.GetComponent( component_type );
				if ( found == null )
				{
					Debug.LogError( "ERROR: " + name + " missing a " + component_type + " component.", t );
				}
			}
			else
			{
				Debug.LogError( "ERROR: Could not find child: " + name + ".", parent );
			}
		}
		else
		{
			Debug.LogError( "ERROR: Parent is null." );
		}

		// Null on any failure, whether a null parent, a missing child or a child without the
		// component, and each failure is logged.
		return found;
	}

	public static Button GetChildButton( Transform parent, string name )
	{
		return ( Button )GetChildComponent( parent, name, typeof( Button ) );
	}

	public static Text GetChildText( Transform parent, string name )
	{
		return ( Text )GetChildComponent( parent, name, typeof( Text ) );
	}

	public static void SetButtonListener( Button button, UnityAction clickFunc )
	{
		// The click sound is added before the handler, so it is invoked first. Both listeners are
		// appended, so calling this twice on the same button doubles them.
		button.onClick.AddListener( AudioManager.Instance.PlayMenuClick );
		button.onClick.AddListener( clickFunc );
	}

	public static float FadeIn( MonoBehaviour behaviour, CanvasGroup canvasGroup )
	{
		float fadeTime = FADE_TIME;
		behaviour.StartCoroutine( SelfCareUtil.FadeCanvas( canvasGroup, 0.1f, 1.0f, fadeTime ) );
		canvasGroup.interactable = true;
		// Returns the duration so callers can run their own timer for when the fade ends.
		return fadeTime;
	}

	public static float FadeOut( MonoBehaviour behaviour, CanvasGroup canvasGroup )
	{
		float fadeTime = FADE_TIME;
		behaviour.StartCoroutine( SelfCareUtil.FadeCanvas( canvasGroup, 1.0f, 0.1f, fadeTime ) );
		canvasGroup.interactable = false;
		return fadeTime;
	}
}
