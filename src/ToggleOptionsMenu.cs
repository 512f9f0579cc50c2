/*
 * Shows an options menu that lists the entries of toggleItems on a fixed pool of toggles and
 * stores the player's choice in optionsState. Enabling the menu fades it in and builds the
 * toggles. When the fade-in time runs out, GameFlowManager is told the menu has started. The close
 * button fades the menu out and, after the same time, asks GameFlowManager to close it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ToggleOptionsMenu : MonoBehaviour
{
    enum State
    {
        Active,
        Success
    }

    public static float FADE_TIME = 0.33f;

    [Header("Menu")]
    [SerializeField]
    CanvasGroup optionsMenuGroup;
    [SerializeField]
    List<Toggle> toggles = new List<Toggle>();
    [SerializeField]
    public Text title;

    [Header("Runtime")]
    public OptionsItemType type = OptionsItemType.Undefined;
    public List<string> toggleItems = new List<string>();
    public string currentToggleItem = string.Empty;

    State state = State.Active;
    float fadeTimer = 0.0f;
    /// <summary>
    /// Set while toggles are updated from code, so if those isOn changes reach OnToggle, it returns
    /// before treating them as player choices.
    /// </summary>
    static bool initializeToggles = false;

    void OnEnable()
    {
        fadeTimer = FADE_TIME;
        StartCoroutine(SelfCareUtil.FadeCanvas(optionsMenuGroup, 0.1f, 1.0f, FADE_TIME));
        optionsMenuGroup.interactable = true;
        InitializeToggles();
        state = State.Active;
    }

    void Update()
    {
        if (state == State.Active)
        {
            if (fadeTimer > 0.0f)
            {
                fadeTimer -= Time.deltaTime;
                if (fadeTimer <= 0.0f)
                {
                    GameFlowManager.Instance.PostStartToggleOptions();
                }
            }
        }
        else if (state == State.Success)
        {
            fadeTimer -= Time.deltaTime;
            if (fadeTimer <= 0.0f)
            {
                GameFlowManager.Instance.CloseToggleOptions();
            }
        }
    }

    //-----------------------
    // Toggles
    //-----------------------

    void InitializeToggles()
    {
        initializeToggles = true;

        int i = 0;
        // Items beyond the toggle pool are dropped; with 3 items and 5 toggles, toggles 0 to 2 are
        // shown and 3 to 4 are hidden.
        for (; i < toggleItems.Count && i < toggles.Count; i++)
        {
            toggles[i].gameObject.SetActive(true);
            toggles[i].GetComponentInChildren<Text>().text = toggleItems[i];
            // The toggle whose label matches currentToggleItem by hash code is turned on.
            toggles[i].isOn = (toggleItems[i].GetHashCode() == currentToggleItem.GetHashCode());
        }

        for (; i < toggles.Count; i++)
        {
            toggles[i].gameObject.SetActive(false);
        }

        initializeToggles = false;
    }

    public void OnToggle(int toggle)
    {
        if (initializeToggles)
        {
            return;
        }

        // Only the toggle being turned on records a choice; the event for the one turning off is
        // ignored.
        if (toggles[toggle].isOn)
        {
            GameState.Instance.optionsState.OnSelect(type, toggleItems[toggle]);
            currentToggleItem = toggleItems[toggle];
        }
    }

    public void OnCloseButton()
    {
        if (state == State.Active)
        {
            // If the fade-in has not finished, Update would never make its start call once the
            // state changes, so the call is made here.
            if (fadeTimer > 0.0f)
            {
                GameFlowManager.Instance.PostStartToggleOptions();
            }

            fadeTimer = FADE_TIME;
            StartCoroutine(SelfCareUtil.FadeCanvas(optionsMenuGroup, 1.0f, 0.1f, FADE_TIME));

            optionsMenuGroup.interactable = false;
            GameFlowManager.Instance.PreCloseToggleOptions();
            state = State.Success;
        }
    }
}
