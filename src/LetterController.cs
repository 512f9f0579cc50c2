/*
 * Makes one letter tile draggable in the books mini-game and animates it through a round. Dragging
 * lifts the letter out of its slot, enlarges the empty slots that accept it and moves the tile
 * toward the pointer every frame. OnDrop or OnDragFail, called from outside, record where the
 * letter landed. OnEndDrag then settles it as Idle, Success or Failure and asks BooksGame to
 * re-sort the draw order. At the end of a solved round, Dissolve hides the tile after a short
 * random delay, and disabling the object resets it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class LetterController : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{	
    [System.Serializable]
    public enum State
    {
        Idle,
        Drag,
        Failure,
        Success,
        WaitToDissolve,
        Dissolve
    }
    
    /// <summary>
    /// Drag speed cap in world units per second, and the amount speed grows each frame whatever the
    /// frame time, so the cap is reached after ten frames.
    /// </summary>
    private static readonly float MAX_SPEED = 10f;
    private static readonly float MAX_ACCELERATION = 1f;
    
    /// <summary>
    /// Upper bound of the random delay before each letter dissolves, so the letters vanish at
    /// staggered times.
    /// </summary>
    private static readonly float WAIT_TO_DISSOLVE_TIME = 0.3f;
    
    [Header("Books Interaction Settings")]
    public GameObject booksGameObject;
    [SerializeField]
    private GameObject block;
    [SerializeField]
    private GameObject letter;
    [SerializeField]
    private GameObject dissolveEffect;
    
    [Header("Debug Info")]
    [SerializeField]
    private State state;
    /// <summary>
    /// The slot the letter was last dropped on, or null while the letter is loose.
    /// </summary>
    public GameObject currentSlot;
    public GameObject primaryTargetSlot;
    
    private Vector3 targetPosition;
    private Vector3 imageTargetPosition;
    
    private float speed = 0f;

    private float dissolveTimer = 0f;
    
    /// <summary>
    /// Slots that accept this letter, filled by BooksGame.DistributeTargetLetters: its own slot
    /// plus any slot with the same character.
    /// </summary>
    public List<GameObject> targetSlots = new List<GameObject>();

    /// <summary>
    /// Holds one scale for all target slots. OnBeginDrag reads it from each slot in turn, so every
    /// slot is restored to the scale of the last slot.
    /// </summary>
    private Vector3 scaleToRestore = new Vector3(1f, 1f, 1f);
    
    /// <summary>
    /// Resets the tile when it is hidden, so a new round starts with a visible, grabbable, loose
    /// letter in Idle.
    /// </summary>
    void OnDisable()
    {
        currentSlot = null;
        targetPosition = transform.position;

        GetComponent<CanvasGroup>().blocksRaycasts = true;
        dissolveEffect.SetActive(false);
        block.SetActive(true);
        letter.SetActive(true);
        state = State.Idle;
    }

    void Update()
    {
        switch (state)
        {
            case State.Drag:
                UpdateDrag();
                break;

            case State.WaitToDissolve:
                UpdateWaitToDissolve();
                break;
        }    
    }
    
    public void Dissolve()
    {
        dissolveTimer = Random.Range(0, WAIT_TO_DISSOLVE_TIME);
        state = State.WaitToDissolve;
    }
    
    void UpdateWaitToDissolve()
    {
        dissolveTimer -= Time.deltaTime;
        if (dissolveTimer <= 0)
        {
            // Swaps the block and the letter for the dissolve effect. Dissolve has no update, so
            // the tile stays in that state.
            dissolveEffect.SetActive(true);
            block.SetActive(false);
            letter.SetActive(false);
            state = State.Dissolve;
        }
    }
    
    public void OnBeginDrag(PointerEventData eventData)
    {
        // Only loose or wrongly placed letters can be picked up. Correct letters have raycasts
        // turned off, so they receive no drag events.
        DebugUI.Instance.Assert(state == State.Idle || state == State.Failure, "LetterController::OnBeginDrag state is " + state + ". Should be Idle or Failure.");

        // Leaving a slot empties it, so that slot counts as unfilled again at BooksGame's next
        // check.
        if (currentSlot)
        {
            currentSlot.GetComponent<LetterSlotController>().ClearDroppedLetter();
            currentSlot = null;
        }
        
        booksGameObject.GetComponent<BooksGame>().SetActiveLetter(gameObject);

        targetPosition = transform.position;
        speed = 0;
        
        // Turning off raycast blocking lets the pointer reach the slot beneath the dragged tile.
        GetComponent<CanvasGroup>().blocksRaycasts = false;

        foreach (GameObject targetSlot in targetSlots)
        { 
            RectTransform targetTransform = (RectTransform)targetSlot.transform;

            scaleToRestore = targetTransform.localScale;

            if (targetSlot.GetComponent<LetterSlotController>().HasDroppedLetter())
            {
                continue; // Don't change scaling or move to top if the targetSlot is already filled
            }

            // Empty accepting slots double in size and move to the top while this letter is
            // dragged, and OnEndDrag shrinks them back.
            targetTransform.localScale = 2 * scaleToRestore;
            targetSlot.transform.SetAsLastSibling();
        }

        transform.SetAsLastSibling();
        GetComponentInChildren<Text>().color = new Color(1f, 0.47f, 0.557f);
        
        state = State.Drag;
    }

    public void OnDrag(PointerEventData eventData)
    {
        DebugUI.Instance.Assert(state == State.Drag, "LetterController::OnDrag state is " + state + ". Should be Drag.");

        targetPosition = SelfCareUtil.CalcScreenPositionForObject(eventData.position, gameObject);
        targetPosition.z = 0;

        imageTargetPosition = targetPosition;
        imageTargetPosition.y += 50f;
    }
    
    void UpdateDrag()
    {
        DebugUI.Instance.Assert(state == State.Drag, "LetterController::UpdateDrag state is " + state + ". Should be Drag.");

        // Moves toward the pointer at a speed that grows by MAX_ACCELERATION each frame. The speed
        // is capped at MAX_SPEED and at the speed that would cover the remaining distance this
        // frame, so the tile never overshoots. At 60 fps and speed 10, a frame covers about 0.17
        // units.
        Vector3 moveNormal = targetPosition - transform.position;
        moveNormal.z = 0;
        float mag = moveNormal.magnitude;
        if (mag != 0)
        {
            float maxSpeedForCurrentDist = Mathf.Min(mag / Time.deltaTime, MAX_SPEED);
            speed = Mathf.Min(speed + MAX_ACCELERATION, maxSpeedForCurrentDist);
            transform.position += moveNormal.normalized * speed * Time.deltaTime;
        }
    }
    
    public void OnDragFail()
    {
        currentSlot = null;
        speed = 0;
    }

    /// <summary>
    /// Snaps onto the slot at once. OnEndDrag decides afterwards whether the slot accepts this
    /// letter.
    /// </summary>
    public void OnDrop(GameObject slot)
    {
        DebugUI.Instance.Assert(state == State.Drag, "LetterController::OnDrop state is " + state + ". Should be Drag.");

        transform.position = slot.transform.position;
        currentSlot = slot;
        speed = 0;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        DebugUI.Instance.Assert(state == State.Drag, "LetterController::OnEndDrag state is " + state + ". Should be Drag.");

        booksGameObject.GetComponent<BooksGame>().ClearActiveLetter();
        
        // Restores every accepting slot, including the ones skipped at drag start because they
        // were filled.
        foreach (GameObject targetSlot in targetSlots)
        {
            RectTransform targetTransform = (RectTransform)targetSlot.transform;
            targetTransform.localScale = scaleToRestore;
            targetSlot.transform.SetAsLastSibling(); // If a player fails a drop then we need this reset
        }
        
        // Draw order is re-sorted after the slot reset above, so ReorderOnDrop decides the final
        // order.
        booksGameObject.GetComponent<BooksGame>().ReorderOnDrop();
        
        if (currentSlot == null)
        {
            // Dropped nowhere, the letter stays loose where it stopped and can be picked up again.
            GetComponent<CanvasGroup>().blocksRaycasts = true;
            state = State.Idle;
        }
        else
        {
            // If the slot is in targetSlots, the letter turns white and stops catching raycasts,
            // so it cannot be dragged again. A wrong slot leaves the letter tinted and draggable,
            // in Failure.
            if (targetSlots.Contains(currentSlot))
            {
                GetComponentInChildren<Text>().color = new Color(255f / 255f, 255f / 255f, 255f / 255f);
                GetComponent<CanvasGroup>().blocksRaycasts = false;
                state = State.Success;
            }
            else
            {
                GetComponentInChildren<Text>().color = new Color(1f, 0.47f, 0.557f);
                GetComponent<CanvasGroup>().blocksRaycasts = true;
                state = State.Failure;
            }
        }
        
        speed = 0f;
    }
}
