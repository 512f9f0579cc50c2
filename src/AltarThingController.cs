/*
 * Drives one draggable object on the altar. Init loads its definition and its saved
 * AltarState.AltarThing, and the property setters write flip, prompt and notes back into that same
 * state object. During a drag the root moves toward the pointer while the sprite child rises by up
 * to m_desiredLevitation. On release the rise is folded into the root position, and the idle step
 * lets the object fall onto the highest shelf that fits. Each frame Update runs levitation, then
 * the state step, then clamps the position into the altar bounds. It reports drags to AltarGame
 * through SetActiveThing, ClearActiveThing and OnThingMoved.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent( typeof( Image ) )]
public class AltarThingController : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    // Game
    [Header( "Game" )]
    public AltarGame altarGame;

    // Visual and content
    [SerializeField]
    private Image thingImage;

    // ID
    [Header( "ID" )]
    private AltarThingDefinition thingDef;
    /// <summary>
    /// Comes from the saved altar state; positions, flip, prompt and notes are written straight
    /// into it.
    /// </summary>
    private AltarState.AltarThing thingState;
    private string title;
    private string tarot;
    public AltarThingDefinition ThingDefinition { get { return thingDef; } }
    public AltarState.AltarThing ThingState { get { return thingState; } }
    public string ThingName { get { return title; } }
    public Sprite Sprite { get { return thingImage.sprite; } }
    public string Tarot { get { return tarot; } }

    [Header( "State" )]
    private State state = State.Idle;

    private bool isFlipped = false;
    /// <summary>
    /// Dropdown prompt index; prompt 0 holds the default meaning from RandomizeDefaultMeaning, and
    /// other prompts hold the player's own notes.
    /// </summary>
    private int prompt = 0;

    private SerializableIntStringDictionary personalNotes = null;
    private bool shouldRemoveFromAltar = false;

    public int PromptId
    {
        get { return prompt; }
        // These setters update the local field and the saved state in one assignment so the two
        // never differ.
        set { thingState.prompt = prompt = value; }
    }
    public SerializableIntStringDictionary Notes
    {
        get { return personalNotes; }
        set { thingState.personalNotes = personalNotes = value; }
    }
    public bool IsFlipped
    {
        get { return isFlipped; }
        // Only fields change here; the visible flip is applied later, when AdjustForFlipState is
        // called.
        set { thingState.isFlipped = isFlipped = value; }
    }
    public bool ShouldRemoveFromAltar
    {
        get { return shouldRemoveFromAltar; }
        // Only a flag; AltarGame.OnCloseDetailView reads it and performs the removal.
        set { shouldRemoveFromAltar = value; }
    }

    public string RandomizeDefaultMeaning( bool usePrimaryMeaning = true )
    {
        string randomMeaning = thingDef.GetRandomMeaning( usePrimaryMeaning );
        // Primary use with a non-empty extended list appends an extended meaning; in every other
        // case a secondary meaning is appended if that list is non-empty, including primary use
        // with an empty extended list.
        if ( usePrimaryMeaning && thingDef.extendedMeaningList.Count > 0 )
        {
            randomMeaning += " " + thingDef.GetRandomExtendedMeaning();
        }
        else if ( thingDef.secondaryMeaningList.Count > 0 )
        {
            randomMeaning += " " + thingDef.GetRandomSecondaryMeaning();
        }

        // The result always overwrites slot 0 of the notes taken from thingState in Init.
        personalNotes[ 0 ] = randomMeaning;

        return randomMeaning;
    }

    public void Init( AltarThingDefinition thingDef, AltarState.AltarThing thingState )
    {
        this.thingState = thingState;
        // Local copies of flip, prompt and notes start from the saved state.
        isFlipped = thingState.isFlipped;
        prompt = thingState.prompt;
        personalNotes = thingState.personalNotes;

        this.thingDef = thingDef;

        title = thingDef.title;
        tarot = thingDef.tarot;
        transform.localPosition = new Vector3( thingState.x, thingState.y, 0 );
        thingImage.sprite = thingDef.sprite;
        thingImage.SetNativeSize();
        // Moves the sprite child by the definition's vertical offset scaled by the world scale,
        // leaving the root where the saved position put it.
        thingImage.transform.Translate( 0, thingDef.yOffset * transform.lossyScale.y, 0 );
        // Make sure that the thing have enough space to move by using a minimum size as requiered
        // Ensure that the hitbox is as big as possible by making it as high as the scaled image
        var rectTransform = (RectTransform) transform;
        // The root hitbox matches the scaled sprite but is never under 40 by 40; for example, a 30
        // by 100 sprite at scale 1 gives a 40 by 100 hitbox.
        rectTransform.sizeDelta = new Vector2( Mathf.Max( thingImage.rectTransform.sizeDelta.x * thingImage.transform.localScale.x, 40f ),
                                               Mathf.Max( thingImage.rectTransform.sizeDelta.y * thingImage.transform.localScale.y, 40f ) );

        // The saved flip is applied as soon as the object appears.
        AdjustForFlipState();
    }

    internal string GetCurrentNote()
    {
        if ( personalNotes.ContainsKey( prompt ) )
        {
            return personalNotes[ prompt ];
        }

        return string.Empty;
    }

    public void SetNote( string note )
    {
        bool wroteNote = false;
        // The analytics event fires when a prompt gets its first entry, even an empty one, or when
        // an existing note changes to different non-empty text; clearing a note or resaving the
        // same text does not count.
        if ( !personalNotes.ContainsKey( prompt ) )
        {
            personalNotes.Add( prompt, note );
            wroteNote = true;
        }
        else
        {
            var originalNote = personalNotes[ prompt ];

            personalNotes[ prompt ] = note;

            if ( String.IsNullOrEmpty( note ) == false &&
                note != originalNote )
            {
                wroteNote = true;
            }
        }

        thingState.personalNotes = personalNotes;

        if ( wroteNote == true )
        {
            SelfCareAnalytics.AltarNoteWritten();
        }
    }

    internal void ResetNote( bool usePrimaryMeaning )
    {
        // Prompt 0 gets a fresh random default meaning; any other prompt is cleared to an empty
        // note.
        if ( prompt == 0 )
        {
            RandomizeDefaultMeaning( usePrimaryMeaning );
        }
        else
        {
            personalNotes[ prompt ] = String.Empty;
        }
    }

    public void AdjustForFlipState()
    {
        if ( transform == null )
        {
            return;
        }

        // Default and Moon take the absolute x scale before applying the sign, so calling this
        // repeatedly gives the same result rather than toggling.
        switch ( thingDef.type )
        {
            case ( AltarThingDefinition.AltarThingType.Default ):
                // We only need a flip on x
                thingImage.rectTransform.localScale = new Vector3(
                    Mathf.Abs( thingImage.rectTransform.localScale.x ) * ( isFlipped == true ? -1 : 1 ),
                    thingImage.rectTransform.localScale.y,
                    thingImage.rectTransform.localScale.z );
                break;
            // A reversed tarot card turns the whole root 180 degrees, and the levitation sign is
            // inverted so the sprite still lifts upward on screen.
            case ( AltarThingDefinition.AltarThingType.Tarot ):
                if ( isFlipped == true )
                {
                    transform.localEulerAngles = new Vector3( 0, 0, 180 );
                    m_desiredLevitation = Mathf.Abs( m_desiredLevitation ) * -1;
                }
                else
                {
                    transform.localEulerAngles = new Vector3( 0, 0, 0 );
                    m_desiredLevitation = Mathf.Abs( m_desiredLevitation );
                }
                break;
            case ( AltarThingDefinition.AltarThingType.Moon ):
                thingImage.rectTransform.localScale = new Vector3(
                    Mathf.Abs( thingImage.rectTransform.localScale.x ) * ( AltarThingUtil.IsMoonFlipped( isFlipped ) == true ? -1 : 1 ),
                    thingImage.rectTransform.localScale.y,
                    thingImage.rectTransform.localScale.z );
                break;
        }
    }

    void Update()
    {
        // Levitation runs before the state step, so on the first frame after a drag the hitbox is
        // moved before UpdateIdle measures it.
        if ( m_isLevitating == true )
        {
            UpdateLevitation();
        }

        switch ( state )
        {
            case State.Idle:
                UpdateIdle();
                break;
            case State.Dragging:
                UpdateDragging();
                break;
        }

        // Movement restriction
        var definition = DefinitionManager.Instance.interactionDefinitions.altarGameDefinition;

        Vector2 newPos = transform.localPosition;
        float maxX = definition.maxX;
        // Horizontal position stays within plus or minus the definition's maxX.
        newPos.x = Mathf.Clamp( newPos.x, -maxX, maxX );

        // Add half the hitbox height to the bottom line for each object
        float hitboxHeight = ( thingImage.rectTransform.sizeDelta.y * thingImage.rectTransform.localScale.y ) * 0.5f;
        // Together these give max(h, 40) / 2 for scaled sprite height h; h = 30 gives 15 + 5 = 20,
        // and h = 100 gives 50.
        hitboxHeight += Mathf.Max( 40f - thingImage.rectTransform.sizeDelta.y * thingImage.rectTransform.localScale.y, 0 ) * 0.5f;

        // The lowest allowed y is the floor plus half the hitbox, lowered by the current lift;
        // with h = 100 and no lift that is -297 + 50 = -247.
        newPos.y = System.Math.Max( m_bottomLine + hitboxHeight - m_levitationProgress * m_desiredLevitation, newPos.y );

        // Apply correct position
        transform.localPosition = new Vector3( newPos.x, newPos.y, transform.localPosition.z );
    }

    private void UpdateIdle()
    {
        RectTransform rt = transform as RectTransform;

        targetPosition = transform.localPosition;

        float bottomOfHitbox = transform.localPosition.y - ( rt.localScale.y * rt.rect.height / 2 );
        // The shelf search gets twice the distance from the centre line, so only shelves at least
        // that wide can catch the object.
        float newHeight = CalculateShelfHeight( 2 * Mathf.Abs( transform.localPosition.x ), bottomOfHitbox );
        if ( bottomOfHitbox > newHeight )
        {
            targetPosition = new Vector3( transform.localPosition.x, newHeight + rt.localScale.y * rt.rect.height / 2, transform.localPosition.z );
        }
        Vector3 distance = targetPosition - transform.localPosition;

        // Falling stops when the object is within 0.1 of its target or its bottom is below
        // m_noFallLine; the position is then stored.
        if ( distance.magnitude <= 0.1f || bottomOfHitbox < m_noFallLine )
        {
            // Store the new position
            thingState.x = transform.localPosition.x;
            thingState.y = transform.localPosition.y;
            return;
        }

        // This works out to speed = min(speed + maxAcceleration, dist / dt, maxSpeed * dt). With
        // dt = 0.02 and the defaults, the cap is 100 and the first frame moves 2 units; the speed
        // carries over from the drag.
        float desiredSpeed = Mathf.Min( distance.magnitude / Time.deltaTime, altarGame.maxSpeed * Time.deltaTime );
        desiredSpeed = desiredSpeed * desiredSpeed;
        speed = Mathf.Sqrt( Mathf.Min( ( speed + altarGame.maxAcceleration ) * ( speed + altarGame.maxAcceleration ), desiredSpeed ) );
        transform.localPosition += distance.normalized * speed * Time.deltaTime;
    }

    //The game object's position is always the position at the bottom of the hitbox so for the detach animation the rootobject is moved all the way down
    //to the point where we dragged it. After that the hitbox has to go back to the original position where it has been dragged. This is done with a lerp in two steps,
    //lifting it up and moving it back. The backmovement is as speed calculated and the time is padded so that the object doesn't fall back into the shelve.
    //It's just playing the same trick and pushing it back into the air.
    private void UpdateLevitation()
    {
        if ( state == State.Dragging )
        {
            LevitateDueToDrag();
        }
        else
        {
            MoveHitboxDueToEndOfDrag();
        }
    }

    private void LevitateDueToDrag()
    {
        //Detach animation
        m_levitationProgress = Mathf.Min( m_timeToMaxLevitate, m_levitationProgress + Time.deltaTime );
        // Progress is clamped to m_timeToMaxLevitate seconds and then eased, so the sprite reaches
        // its full lift after one second.
        float pct = m_levitationProgress / m_timeToMaxLevitate;
        pct = SelfCareUtil.Smooth0to1( pct, SmoothType.easeOut );
        thingImage.transform.localPosition = new Vector3(
            thingImage.transform.localPosition.x,
            m_levitationStartPos + pct * m_desiredLevitation,
            thingImage.transform.localPosition.z );
    }

    /// <summary>
    /// Runs on the first Update after a drag ends, because m_isLevitating is still set. The root
    /// rises by the sprite's lift and the sprite returns to its start offset, so nothing moves on
    /// screen; for a lift of 70 the root y grows by 70 before the idle fall begins.
    /// </summary>
    private void MoveHitboxDueToEndOfDrag()
    {
        m_levitationProgress = 0;
        m_isLevitating = false;

        float heightDif = thingImage.transform.localPosition.y - m_levitationStartPos;

        transform.localPosition = new Vector3( transform.localPosition.x, transform.localPosition.y + heightDif, transform.localPosition.z );
        thingImage.transform.localPosition = new Vector3(
            thingImage.transform.localPosition.x,
            m_levitationStartPos,
            thingImage.transform.localPosition.z );
    }

    private float CalculateShelfHeight( float width, float height )
    {
        RectTransform gameRect = altarGame.gameObject.transform as RectTransform;
        float biggestFittingHeight = gameRect.localPosition.y - gameRect.rect.height / 2;    // Set to lowest position to make sure it is smaller than any existing shelf's height

        for ( int i = 0; i < altarGame.GetShelves().Count; i++ )
        {
            GameObject shelf = altarGame.GetShelves()[ i ];
            RectTransform rt = shelf.transform as RectTransform;

            if ( rt.rect.width < width ) //Shelf not wide enough
                continue;

            // The top edge of the shelf is the height an object can rest on.
            float shelfHeight = rt.localPosition.y + rt.rect.height / 2;

            bool isHigher = biggestFittingHeight < shelfHeight;
            // The 0.1 tolerance lets an object that is already resting on a shelf still count that
            // shelf as below it.
            bool isLowerEnough = shelfHeight <= height + 0.1f;

            if ( isLowerEnough && isHigher )
            {
                biggestFittingHeight = shelfHeight;
            }
        }

        return biggestFittingHeight;
    }

    public enum State
    {
        Idle,
        Dragging,
    }

    public void OnBeginDrag( PointerEventData eventData )
    {
        m_isLevitating = true;
        // The sprite's offset before lifting, used to lift from it and to restore it later.
        m_levitationStartPos = thingImage.transform.localPosition.y;
        m_levitationProgress = 0;

        altarGame.SetActiveThing( this.gameObject );

        startPosition = SelfCareUtil.CalcScreenPositionForObject( eventData.position, gameObject );
        targetPosition = startPosition;
        speed = 0f;

        // The Button is off for the whole drag and turned back on in OnEndDrag.
        GetComponent<Button>().enabled = false;
        // As the last sibling the object is drawn above the other things while it is dragged.
        transform.SetAsLastSibling();

        state = State.Dragging;
    }

    public void OnDrag( PointerEventData eventData )
    {
        targetPosition = SelfCareUtil.CalcScreenPositionForObject( eventData.position, gameObject );
    }

    public void UpdateDragging()
    {
        // Dragging compares the pointer target with the world position, while the idle step works
        // in local position.
        Vector3 dir = targetPosition - transform.position;

        if ( dir.magnitude > 0.1f )
        {
            altarGame.OnThingMoved();
        }

        float desiredSpeed = Mathf.Min( dir.magnitude / Time.deltaTime, altarGame.maxSpeed * Time.deltaTime );
        desiredSpeed = desiredSpeed * desiredSpeed;
        speed = Mathf.Sqrt( Mathf.Min( ( speed + altarGame.maxAcceleration ) * ( speed + altarGame.maxAcceleration ), desiredSpeed ) );
        transform.position += dir.normalized * speed * Time.deltaTime;
    }

    public void OnEndDrag( PointerEventData eventData )
    {
        altarGame.ClearActiveThing();

        GetComponent<Button>().enabled = true;
        state = State.Idle;

        // The release point is saved at once, before the levitation fix-up and the idle fall
        // change it.
        thingState.x = transform.localPosition.x;
        thingState.y = transform.localPosition.y;
    }

    //Movement
    private Vector3 startPosition;
    private Vector3 targetPosition;
    private float speed;

    //Levitation - height calculation as lerp instead of dividing and multiplying with constantly new values
    private bool m_isLevitating = false;
    private float m_levitationStartPos;
    private float m_levitationProgress;
    /// <summary>
    /// Objects whose hitbox bottom lies below this local y do not fall onto shelves.
    /// </summary>
    private float m_noFallLine = -210f;
    /// <summary>
    /// Floor line used by Update's vertical clamp.
    /// </summary>
    private float m_bottomLine = -297f;
    private float m_timeToMaxLevitate = 1f;
    /// <summary>
    /// Maximum lift of the sprite while dragging; AdjustForFlipState makes it negative for reversed
    /// tarot cards.
    /// </summary>
    private float m_desiredLevitation = 70f;

    public void RemoveFromAltar()
    {
        // onAltar is cleared before destruction so the saved state no longer places this thing on
        // the altar.
        thingState.onAltar = false;
        Destroy( gameObject );
    }
}
