/*
 * Connects a clickable self-care object in the room to its SelfCareObjectState, keyed by the hash
 * of definitionID. On Start it registers the ID with GameState. On Start, enable and click it
 * shows or hides the highlight from the state's needsHighlight flag. A click asks the state to
 * start self-care with this GameObject. The static helpers resolve a controller to its mini game
 * ID or to an item ID.
 */
using UnityEngine;

public class SelfCareObjectController : MonoBehaviour
{
    public string definitionID;

    [UnityEngine.SerializeField]
    private GameObject highlight;

    [System.NonSerialized]
    public bool unlockedThisPlaySession;

    /// <summary>
    /// Returns SelfCareMiniGameId.Null when the controller, definition, prefab or SelfCareMiniGame
    /// component is missing. Inactive children of the prefab are searched too.
    /// </summary>
    public static SelfCareMiniGameId GetMiniGameId(SelfCareObjectController controller)
    {
        SelfCareMiniGameId miniGameId = SelfCareMiniGameId.Null;

        if (controller != null)
        {
            int hash = controller.definitionID.GetHashCode();
            SelfCareObjectDefinition definition = DefinitionManager.Instance.FindSelfCareObjectDefinition(hash);
            if (definition != null)
            {
                GameObject miniGamePrefab = definition.miniGame;
                if (miniGamePrefab != null)
                {
                    Component component = miniGamePrefab.GetComponentInChildren(typeof(SelfCareMiniGame), true);
                    if (component != null)
                    {
                        SelfCareMiniGame miniGame = (SelfCareMiniGame)component;
                        miniGameId = miniGame.gameId;
                    }
                }
            }
        }

        return miniGameId;
    }

    /// <summary>
    /// Derives the ID from the GameObject name, e.g. "Tea Button" becomes "Tea".
    /// </summary>
    public static string GetItemId(SelfCareObjectController controller)
    {
        string id = controller.name.Replace(" Button", string.Empty).Trim();
        return id;
    }

    public static void UpdateHighlightVisibility(SelfCareObjectController controller, SelfCareObjectState state)
    {
        GameObject highlightObject = controller.highlight;
        // Leaves the highlight unchanged when either the highlight object or the state is missing.
        if (highlightObject != null && state != null)
        {
            highlightObject.SetActive(state.needsHighlight);
        }
    }

    void Start()
    {
        // Registration comes before the lookup so the state exists for the highlight check.
        GameState.Instance.RegisterSelfCareObject(this.definitionID);

        // Show or hide the highlight
        SelfCareObjectState state = GameState.Instance.FindSelfCareObjectState(this.definitionID.GetHashCode());
        UpdateHighlightVisibility(this, state);
    }

    void OnEnable()
    {
        // Show or hide the highlight
        SelfCareObjectState state = GameState.Instance.FindSelfCareObjectState(this.definitionID.GetHashCode());
        UpdateHighlightVisibility(this, state);
    }

    public void OnButtonClicked()
    {
        SelfCareObjectState state = GameState.Instance.FindSelfCareObjectState(this.definitionID.GetHashCode());
        state.TryStartSelfCare(this.gameObject);
        UpdateHighlightVisibility(this, state);
    }
}
