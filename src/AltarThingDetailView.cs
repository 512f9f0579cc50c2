/*
 * Shows one altar thing in a nested menu, where the player reads or edits its meaning, picks a
 * prompt, flips or reverses it, or removes it. ShowThing fills the UI from an AltarThingController
 * and generates a default meaning when prompt 0 has no note yet. Edits go straight into the
 * controller through PromptId, IsFlipped, SetNote and ResetNote. Hide hands the controller to
 * OnExit, where AltarGame applies the flip on the altar and removes the thing if it was flagged.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class AltarThingDetailView : MonoBehaviour
{
    [Header( "UI Elements" )]
    [SerializeField]
    private Text thingName;

    [SerializeField]
    private Image thingSprite;

    [SerializeField]
    private Dropdown promptDropdown;

    [SerializeField]
    private InputField noteInputField;

    [SerializeField]
    private Text tarotText;

    [SerializeField]
    private GameObject flipButton;

    [SerializeField]
    private GameObject reverseButton;

    [SerializeField]
    private GameObject reverseReverseArrow;

    [SerializeField]
    private GameObject reverseCorrectArrow;

    [SerializeField]
    private GameObject resetMeaning;

    public Action<AltarThingController> OnExit;

    private AltarThingController currentThing = null;

    /// <summary>
    /// View-side copy of the thing's flip state; OnEnable and ShouldUsePrimaryMeaning read it.
    /// </summary>
    private bool isFlipped = false;
    AltarThingDefinition.AltarThingType type;

    public void ShowThing( AltarThingController thing )
    {
        currentThing = thing;
        type = currentThing.ThingDefinition.type;
        thingName.text = thing.ThingName;
        thingSprite.sprite = thing.Sprite;
        isFlipped = thing.IsFlipped;

        // On a first open with no note on prompt 0, ShowDefaultMeaning writes a random meaning.
        // The note is then non-empty, so the check below shows the reset button.
        if ( thing.PromptId == 0 &&
            thing.GetCurrentNote() == String.Empty )
        {
            ShowDefaultMeaning();
        }
        else
        {
            ShowPersonalMeaning();
        }

        // Show the reset meaning button if the thing currently has a default meaning 
        if ( thing.PromptId == 0 &&
            thing.GetCurrentNote() != String.Empty )
        {
            resetMeaning.SetActive( true );
        }
        else
        {
            resetMeaning.SetActive( false );
        }

        if ( thing.Tarot != String.Empty )
        {
            tarotText.text = "Related Tarot: " + thing.Tarot;
        }
        else
        {
            tarotText.text = string.Empty;
        }

        // The type and flip state are stored before the nested menu starts, because OnEnable reads
        // them when the view is enabled.
        SetFlipButton( type );

        GameFlowManager.Instance.StartNestedMenu( gameObject );
        GameFlowManager.Instance.PostStartNestedMenu();
    }

    private void SetFlipButton( AltarThingDefinition.AltarThingType type )
    {
        // Default things get the flip button, tarot cards get the reverse button, and moon things
        // get neither.
        switch ( type )
        {
            case ( AltarThingDefinition.AltarThingType.Default ):
                flipButton.SetActive( true );
                reverseButton.SetActive( false );
                break;
            case ( AltarThingDefinition.AltarThingType.Tarot ):
                flipButton.SetActive( false );
                reverseButton.SetActive( true );
                // The arrows show the direction the card would turn to next.
                reverseReverseArrow.SetActive( !isFlipped );
                reverseCorrectArrow.SetActive( isFlipped );
                break;
            case ( AltarThingDefinition.AltarThingType.Moon ):
                flipButton.SetActive( false );
                reverseButton.SetActive( false );
                break;
        }
    }

    public void Hide()
    {
        // An inactive view returns early, so OnExit is not raised a second time.
        if ( gameObject.activeSelf == false )
        {
            return;
        }

        if ( OnExit != null )
        {
            // OnExit runs before the menu closes; OnDisable clears currentThing, so raising it
            // after a close that disables the view would pass null.
            OnExit.Invoke( currentThing );
        }
        GameFlowManager.Instance.PreCloseNestedMenu( false );
        GameFlowManager.Instance.CloseNestedMenu( gameObject );
    }

    private void OnEnable()
    {
        thingSprite.rectTransform.localRotation = Quaternion.identity;
        thingSprite.rectTransform.localScale = Vector3.one;
        // Resets the preview to identity and then applies the stored flip, because FlipImage works
        // relative to the current transform.
        FlipImage( isFlipped );
    }

    private void OnDisable()
    {
        thingSprite.rectTransform.localScale = Vector3.one;
        currentThing = null;
    }

    private void FlipImage( bool flip )
    {
        // Default multiplies the x scale by -1 and Tarot adds a 180 degree turn, so passing true
        // toggles the preview instead of setting an absolute state.
        switch ( type )
        {
            case ( AltarThingDefinition.AltarThingType.Default ):
                // We only need a flip on x
                thingSprite.rectTransform.localScale = new Vector3(
                    thingSprite.rectTransform.localScale.x * ( flip == true ? -1 : 1 ),
                    thingSprite.rectTransform.localScale.y,
                    thingSprite.rectTransform.localScale.z );
                break;
            case ( AltarThingDefinition.AltarThingType.Tarot ):
                thingSprite.rectTransform.Rotate( new Vector3( 0, 0, flip == true ? 180 : 0 ) );
                break;
            case ( AltarThingDefinition.AltarThingType.Moon ):
                thingSprite.rectTransform.localScale = new Vector3(
                thingSprite.rectTransform.localScale.x * ( AltarThingUtil.IsMoonFlipped( flip ) == true ? -1 : 1 ),
                    thingSprite.rectTransform.localScale.y,
                    thingSprite.rectTransform.localScale.z );
                break;
        }

    }

    private void ShowDefaultMeaning()
    {
        noteInputField.text = currentThing.RandomizeDefaultMeaning( ShouldUsePrimaryMeaning() );

        // Prompt and dropdown both return to 0, the slot that holds the default meaning.
        currentThing.PromptId = promptDropdown.value = 0;
    }

    private bool ShouldUsePrimaryMeaning()
    {
        // Only a reversed tarot card uses the secondary meanings.
        if ( isFlipped && type == AltarThingDefinition.AltarThingType.Tarot )
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    private void ShowPersonalMeaning()
    {
        noteInputField.text = currentThing.GetCurrentNote();
        promptDropdown.value = currentThing.PromptId;
    }

    public void OnFlipButtonClick()
    {
        if ( type == AltarThingDefinition.AltarThingType.Moon )
        {
            return;
        }

        currentThing.IsFlipped = isFlipped = !isFlipped;
        // Passing true always toggles the preview, which matches the state that was just inverted.
        FlipImage( true );
        SetFlipButton( type );
    }

    public void OnPromptChange()
    {
        // The reset button is shown only while prompt 0 holds a non-empty note.
        currentThing.PromptId = promptDropdown.value;

        if ( currentThing.PromptId == 0 &&
            currentThing.GetCurrentNote() != String.Empty )
        {
            resetMeaning.SetActive( true );
        }
        else
        {
            resetMeaning.SetActive( false );
        }

        ShowPersonalMeaning();
    }

    public void OnEditNote()
    {
        currentThing.SetNote( noteInputField.text );
        ShowPersonalMeaning();
    }

    public void OnUndoNoteButtonClick()
    {
        // On prompt 0 this draws a new random meaning; other prompts are cleared.
        currentThing.ResetNote( ShouldUsePrimaryMeaning() );
        ShowPersonalMeaning();
    }

    public void OnRemoveButtonClick()
    {
        // Only flags the thing; the removal happens in AltarGame's OnExit handler, which Hide
        // raises.
        currentThing.ShouldRemoveFromAltar = true;
        Hide();
    }

    public void OnCloseButtonClick()
    {
        Hide();
    }
}
