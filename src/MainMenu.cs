/*
 * Fades the main menu and its background in on enable and out on close. CloseMainMenu acts once
 * per opening: it starts the fade-out, notifies the flow manager and switches to Success, after
 * which Update waits FADE_TIME and asks the flow manager to close the menu. The background fade
 * runs on the flow manager, so it continues if this object is deactivated.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenu : MonoBehaviour
{
    [SerializeField] private CanvasGroup menuBackground = null;
    [SerializeField] private CanvasGroup mainMenuGroup = null;

    [Header( "Android only" )]
    [SerializeField] private GameObject exitButton = null;

    private enum State
    {
        Active,
        Success
    }
    private State state = State.Active;
    public readonly float FADE_TIME = 0.33f;
    private float fadeTimer = 0.0f;

    void OnEnable()
    {
		GameFlowManager.Instance.StartCoroutine( SelfCareUtil.FadeCanvas( menuBackground, 0.0f, 1.0f, FADE_TIME ) );
        StartCoroutine( SelfCareUtil.FadeCanvas( mainMenuGroup, 0.0f, 1.0f, FADE_TIME ) );
        mainMenuGroup.interactable = true;

        if (exitButton != null)
        {
            // Shown whenever a reference is assigned; this component does no platform check of its
            // own.
            exitButton.SetActive( true );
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
				GameFlowManager.Instance.CloseMainMenu();
			}
        }
	}

	public void CloseMainMenu()
    {
		// A second tap during the fade-out does nothing, because the state has already left
		// Active.
		if ( state == State.Active )
		{
			FadeMainMenu();
			GameFlowManager.Instance.PreCloseMainMenu();
			state = State.Success;
		}
	}

	public void FadeMainMenu()
	{
		fadeTimer = FADE_TIME;
		GameFlowManager.Instance.StartCoroutine( SelfCareUtil.FadeCanvas( menuBackground, 1.0f, 0.0f, FADE_TIME ) );
		StartCoroutine( SelfCareUtil.FadeCanvas( mainMenuGroup, 1.0f, 0.0f, FADE_TIME ) );
        mainMenuGroup.interactable = false;
    }
}
