using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This script handles the SkinOptionsMenu, which lets the player pick a skin colour
/// </summary>
public class SkinOptionsMenu : MonoBehaviour
{
    //container for UI elements
    [SerializeField] private CanvasGroup optionsMenuGroup;

    // list of skinslider items
    [SerializeField] private List<SkinSlider> skinSliders = new List<SkinSlider>();

    //how long the fade animation to open and close the options menu is in seconds
    public static readonly float FADE_TIME = 0.33f;

    //current active state of the menu's functionality
    private State state;

    //animation timing for transitions/fades
    private float fadeTimer = 0f;

    private enum State
    {
        Active = 0,
        Success = 1,
    }

    #region METHODS
	//enable this object to open the options menu
	private void OnEnable()
    {
        // The timer matches the fade-in, so PostStartSkinOptions is sent once the menu is fully
        // shown.
        fadeTimer = FADE_TIME;
        StartCoroutine(SelfCareUtil.FadeCanvas(optionsMenuGroup, 0.1f, 1f, FADE_TIME, false));
        optionsMenuGroup.interactable = true;
        this.state = State.Active;
    }

	private void Update()
	{
        //handle fade timers
        if(this.state == State.Active)
        {
            if(this.fadeTimer > 0)
            {
                this.fadeTimer -= Time.deltaTime;
                if(this.fadeTimer <= 0)
                {
                    GameFlowManager.Instance.PostStartSkinOptions();
                }
            }
        }
        else if (this.state == State.Success)
		{
            // CloseSkinOptions is called once the fade-out started by OnCloseButton has elapsed.
            this.fadeTimer -= Time.deltaTime;
            if(this.fadeTimer <= 0)
            {
                GameFlowManager.Instance.CloseSkinOptions();
            }
        }
    }

    #region UI Functions
    /// <summary>
    /// Only the box colour's red, green and blue are stored. Its alpha is ignored.
    /// </summary>
    public void OnSkinColourBoxClicked(Image skinColourImage)
	{
        GameState.Instance.state.skinColorR = skinColourImage.color.r;
        GameState.Instance.state.skinColorG = skinColourImage.color.g;
        GameState.Instance.state.skinColorB = skinColourImage.color.b;

        // The sliders are refreshed after the game state is written, so each one sees the new
        // colour.
        for (int i = 0; i < skinSliders.Count; i++)
        {
            skinSliders[i].Refresh();
        }
	}

    //handle close menu click 
    public void OnCloseButton()
    {
        if (this.state == State.Active)
        {
            if(fadeTimer > 0)
            {
                // Closing during the fade-in still sends PostStartSkinOptions, so it always comes
                // before PreCloseSkinOptions.
                GameFlowManager.Instance.PostStartSkinOptions();
            }
            
            this.fadeTimer = FADE_TIME;
            StartCoroutine(SelfCareUtil.FadeCanvas(optionsMenuGroup, 1f, 0.1f, FADE_TIME, false));
            // Turning off interaction and switching to Success makes further close clicks do
            // nothing.
            optionsMenuGroup.interactable = false;
            GameFlowManager.Instance.PreCloseSkinOptions();
            this.state = State.Success;
        }
    }
    #endregion
    #endregion
}
