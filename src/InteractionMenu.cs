/*
 * Runs the pop-up menu of an interaction, whose buttons open a customization, show a tutorial or
 * close the menu. Owners call Clear, then SetCustomization for each option, and subscribe to the
 * two events, which fire after closing has begun. Every close path goes through
 * CloseInteractionMenu, which fades out, tells the flow manager and enters Success; Update then
 * asks the flow manager to close once FADE_TIME has passed. While open, the menu hides the image
 * share button, and the back path shows it again.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class InteractionMenu : MonoBehaviour
{	
    [SerializeField] private CanvasGroup menuBackground = null;
    [SerializeField] private CanvasGroup interactionMenuGroup = null;
    [SerializeField] private List<GameObject> customizationButtons = null;
	public event InteractionCustomizationEvent OnInteractionCustomization;
	public event InteractionTutorialEvent OnInteractionTutorial;
    public delegate void InteractionCustomizationEvent( int index );
    public delegate void InteractionTutorialEvent();

    private enum State
    {
        Active,
        Success
    }

    private State state = State.Active;
    public readonly float FADE_TIME = 0.33f;
    private float fadeTimer = 0.0f;
    /// <summary>
    /// Remembers whether the share button was visible when the menu opened, so BackButton can
    /// restore it; the other close paths leave it hidden.
    /// </summary>
    private bool showShareButtonOnClose = false;
    void OnEnable ()
    {
		// The background fade runs on the flow manager, so it keeps going if this menu's object is
		// deactivated.
		GameFlowManager.Instance.StartCoroutine( SelfCareUtil.FadeCanvas( menuBackground, 0.0f, 1.0f, FADE_TIME ) );
        StartCoroutine( SelfCareUtil.FadeCanvas( interactionMenuGroup, 0.0f, 1.0f, FADE_TIME ) );
        interactionMenuGroup.interactable = true;

        // @hack
        if (ImageShareController.Instance.isShown)
        {
            showShareButtonOnClose = true;
            ImageShareController.Instance.HideButton();
        }
        else
        {
            showShareButtonOnClose = false;
        }

        state = State.Active;
    }

	void Update ()
	{
        if ( state == State.Success )
        {
			fadeTimer -= Time.deltaTime;
			if ( fadeTimer <= 0.0f )
			{
				GameFlowManager.Instance.CloseInteractionMenu();
			}
        }
	}

	/// <summary>
	/// Drops every customization and tutorial subscriber and hides all buttons before they are filled
	/// again with SetCustomization.
	/// </summary>
	public void Clear()
	{
		OnInteractionCustomization = null;
		OnInteractionTutorial = null;

		for ( int i = 0; i < customizationButtons.Count; i ++ )
		{
			customizationButtons[ i ].SetActive( false );
		}
	}

	public void SetCustomization( int index, string name )
	{
		// index must be within customizationButtons; the label comes from the first Text on the
		// button or its children.
		customizationButtons[ index ].GetComponentInChildren<Text>().text = name;
		customizationButtons[ index ].SetActive( true );
	}

	public void BackButton()
	{
		CloseInteractionMenu(true);

        // Only this path, and ShowTutorial, which calls it, bring the share button back.
        if (showShareButtonOnClose)
        {
            ImageShareController.Instance.ShowButton();
        }
	}

	public void CloseInteraction()
	{
		CloseInteractionMenu( true );
		GameFlowManager.Instance.CloseCurrentInteraction();
	}

	public void ShowCustomization( int index )
	{
        // Passes false as unpauseInteraction, unlike the back and close paths, which pass true.
        CloseInteractionMenu( false );

		if ( OnInteractionCustomization != null )
		{
			// Subscribers are called after closing has begun; with none attached, the tap only
			// closes the menu.
			OnInteractionCustomization( index );
		}
	}

    public void ShowTutorial()
    {
        BackButton();

        if (OnInteractionTutorial != null)
        {
            OnInteractionTutorial();
        }
    }

    public void CloseInteractionMenu(bool unpauseInteraction)
    {
        // Only the first close while Active takes effect, so repeated taps neither restart the
        // fade nor notify the flow manager twice.
        if ( state == State.Active )
        {
            FadeInteractionMenu();
            GameFlowManager.Instance.PreCloseInteractionMenu( unpauseInteraction );
			state = State.Success;
		}
	}

	public void FadeInteractionMenu()
	{
        fadeTimer = FADE_TIME;
        GameFlowManager.Instance.StartCoroutine( SelfCareUtil.FadeCanvas( menuBackground, 1.0f, 0.0f, FADE_TIME ) );
        StartCoroutine( SelfCareUtil.FadeCanvas( interactionMenuGroup, 1.0f, 0.0f, FADE_TIME ) );
        interactionMenuGroup.interactable = false;
    }
}
