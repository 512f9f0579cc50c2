using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This script handles the RoomOptionsMenu, which displays information about the room
/// </summary>
public class RoomOptionsMenu : MonoBehaviour
{
    //container for UI elements
    [SerializeField] private CanvasGroup optionsMenuGroup;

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
    
    //enable this object to open the options menu
    private void OnEnable()
    {
        // The timer matches the fade-in, so PostStartRoomOptions is sent once the menu is fully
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
            // The positive-timer check means the post-start call fires once per opening.
            if(this.fadeTimer > 0)
            {
                this.fadeTimer -= Time.deltaTime;
                if(this.fadeTimer <= 0)
                {
                    GameFlowManager.Instance.PostStartRoomOptions();
                }
            }
        }
        else if (this.state == State.Success)
		{
            // CloseRoomOptions is called once the fade-out started by OnCloseButton has elapsed.
            this.fadeTimer -= Time.deltaTime;
            if(this.fadeTimer <= 0)
            {
                GameFlowManager.Instance.CloseRoomOptions();
            }
        }
    }

    //handle close menu click 
    public void OnCloseButton()
    {
        if (this.state == State.Active)
        {
            // Closing during the fade-in still sends PostStartRoomOptions, so it always comes
            // before PreCloseRoomOptions.
            if (fadeTimer > 0)
            {
                GameFlowManager.Instance.PostStartRoomOptions();
            }
            
            this.fadeTimer = FADE_TIME;
            StartCoroutine(SelfCareUtil.FadeCanvas(optionsMenuGroup, 1f, 0.1f, FADE_TIME, false));
            // Turning off interaction and switching to Success makes further close clicks do
            // nothing.
            optionsMenuGroup.interactable = false;
            GameFlowManager.Instance.PreCloseRoomOptions();
            this.state = State.Success;
        }
    }
}
