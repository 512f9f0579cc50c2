/*
 * Options panel with sound and music toggles. On enable it fades in and sets both labels from the
 * saved options. Each toggle flips the saved flag, tells the audio manager and rewrites its label.
 * Update reports the end of the fade-in once, and after OnCloseButton it waits for the fade-out
 * before asking the flow manager to close the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class OtherOptionsMenu : MonoBehaviour
{
    [SerializeField] private Text soundText = null;
    [SerializeField] private Text musicText = null;

	[SerializeField] private CanvasGroup optionsMenuGroup = null;

	// menu
	Menu.State state = Menu.State.Active;
	/// <summary>
	/// Counts down from the fade time in both states: the fade-in while Active and the fade-out
	/// while Closing.
	/// </summary>
	float fadeTimer = 0.0f;

    void OnEnable()
    {
        fadeTimer = Menu.FADE_TIME;
        StartCoroutine( SelfCareUtil.FadeCanvas( optionsMenuGroup, 0.1f, 1.0f, Menu.FADE_TIME ) );
        optionsMenuGroup.interactable = true;

        InitializeSound();
        InitializeMusic();

        state = Menu.State.Active;
    }

	void Update ()
	{
        if ( state == Menu.State.Active )
        {
			if ( fadeTimer > 0.0f )
			{
				fadeTimer -= Time.deltaTime;
				// Fires once, when the timer crosses zero; after that the outer check stops the
				// countdown.
				if ( fadeTimer <= 0.0f )
				{
					GameFlowManager.Instance.PostStartOtherOptions();
				}
			}
        }
        else if ( state == Menu.State.Closing )
        {
			fadeTimer -= Time.deltaTime;
			if ( fadeTimer <= 0.0f )
			{
				GameFlowManager.Instance.CloseOtherOptions();
			}
        }
	}

    private void InitializeSound()
    {
        var optionsState = GameState.Instance.optionsState;
        soundText.text = ( optionsState.soundOn ) ? ("Sound ON") : ("Sound OFF");
    }

    private void InitializeMusic()
    {
        var optionsState = GameState.Instance.optionsState;
        musicText.text = ( optionsState.musicOn ) ? ("Music ON") : ("Music OFF");
    }

	public void OnSoundToggle()
	{
        var optionsState = GameState.Instance.optionsState;

		// The saved flag is flipped before the audio manager is told, and the label is then
		// rebuilt from the new value.
		optionsState.soundOn = !optionsState.soundOn;
        AudioManager.Instance.UpdateSoundOnOff();
        soundText.text = ( optionsState.soundOn ) ? ( "Sound ON" ) : ( "Sound OFF" );
	}

	public void OnMusicToggle()
	{
        var optionsState = GameState.Instance.optionsState;

		optionsState.musicOn = !optionsState.musicOn;
        AudioManager.Instance.UpdateMusicOnOff();
        musicText.text = ( optionsState.musicOn ) ? ( "Music ON" ) : ( "Music OFF" );
    }

	public void OnCloseButton()
    {
		if ( state == Menu.State.Active )
		{
			if ( fadeTimer > 0.0f )
			{
				// we are still fading in so I need to make sure that the owner
				// object knows we were opened
                GameFlowManager.Instance.PostStartOtherOptions();
			}

			// Reusing the timer for the fade-out lets the Closing branch of Update close the panel
			// when the fade ends.
			fadeTimer = Menu.FADE_TIME;
			StartCoroutine( SelfCareUtil.FadeCanvas( optionsMenuGroup, 1.0f, 0.1f, Menu.FADE_TIME ) );
			optionsMenuGroup.interactable = false;

            GameFlowManager.Instance.PreCloseOtherOptions();
			// Switching to Closing stops the Active branch of Update, so without the notice above
			// the end of the fade-in would never be reported.
			state = Menu.State.Closing;
		}
    }
}
