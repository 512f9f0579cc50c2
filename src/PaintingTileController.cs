/*
 * Lets a UI tile slide from its slot into an empty sister slot, either by pointer drag or
 * instantly through SimulateDrag. OnBeginDrag picks the first empty sister slot as dragSlot,
 * OnDrag turns the pointer into targetPosition, Update eases the tile toward it each frame, and
 * OnEndDrag hands the tile to whichever of the two slots is nearer. currentSlot must be set before
 * any drag, and dragSlot only lives from OnBeginDrag to OnEndDrag. Landing in targetSlot puts the
 * tile in Success; any other slot leaves it Idle.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Image))]
public class PaintingTileController : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    [Header("Painting Interaction")]
    public PaintingGame paintingGame;

    /// <summary>
    /// In world units per second. Per-frame speed is capped here and also at the speed that would
    /// just reach the target this frame.
    /// </summary>
    private static readonly float MAX_SPEED = 10.0f;
    /// <summary>
    /// Added to speed once per frame rather than scaled by time. From rest the tile therefore
    /// reaches MAX_SPEED after ten frames.
    /// </summary>
    private static readonly float MAX_ACCELERATION = 1.0f;
    private static readonly float WAIT_TO_DISSOLVE_TIME = 0.2f;

    [System.Serializable] public enum State { Idle, Drag, Success, WaitToDissolve, Dissolve }
    [Header("Debug")]
    [SerializeField] private State state = State.Idle;

    public PaintingSlotController currentSlot = null;
    public PaintingSlotController targetSlot = null;

    public PaintingSlotController dragSlot = null;
    [SerializeField] private Vector3 targetPosition = new Vector3();

    [System.NonSerialized] public Image image = null;

    float speed = 0.0f;

    float dissolveTimer = 0.0f;

    public void SetState(State newState)
    {
        if (state != newState)
        {
            state = newState;
        }
    }

    public void Dissolve()
    {
    }

    /// <summary>
    /// True when at least one sister slot is empty, which is the same test OnBeginDrag and
    /// SimulateDrag use to find a destination.
    /// </summary>
    public bool CanDrag()
    {
        for (int i = 0; i < currentSlot.sisterSlots.Count; ++i)
        {
            if (!currentSlot.sisterSlots[i].GetComponent<PaintingSlotController>().HasCurrentTile())
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Performs the whole move at once, with no animation and no Drag state. It takes the first
    /// empty sister slot, frees the old slot, and registers this tile on the new one. If every
    /// sister slot is occupied, nothing changes.
    /// </summary>
    public void SimulateDrag()
    {
        PaintingSlotController sisterSlot = null;
        for (int i = 0; i < currentSlot.sisterSlots.Count; ++i)
        {
            if (!currentSlot.sisterSlots[i].GetComponent<PaintingSlotController>().HasCurrentTile())
            {
                sisterSlot = currentSlot.sisterSlots[i].GetComponent<PaintingSlotController>();
                break;
            }
        }

        if (sisterSlot == null)
        {
            return;
        }

        currentSlot.GetComponent<PaintingSlotController>().ClearCurrentTile();
        // Moves the vacated slot back to the start of its parent's child list, where a UI canvas
        // draws it first.
        currentSlot.transform.SetAsFirstSibling();
        transform.position = sisterSlot.transform.position;

        currentSlot = sisterSlot.GetComponent<PaintingSlotController>();
        currentSlot.currentTile = gameObject;

        if (currentSlot == targetSlot)
        {
            SetState(State.Success);
        }
        else
        {
            SetState(State.Idle);
        }
    }

    private void OnEnable()
    {
        if (image == null)
        {
            image = gameObject.GetComponent<Image>();
        }
    }

    /// <summary>
    /// Resets slot, target and raycast state so a re-enabled tile starts Idle and accepts clicks
    /// again.
    /// </summary>
    private void OnDisable()
    {
        currentSlot = null;

        targetPosition = transform.position;
        image.raycastTarget = true;

        SetState(State.Idle);
    }

    private void Update()
    {
        switch (state)
        {
            case State.Drag:
                UpdateDrag();
                break;
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // Only logs through the assert; the method continues in any state.
        DebugUI.Instance.Assert(state == State.Idle || state == State.Success, "PaintingTileController.OnBeginDrag state is " + state + ". Should be Idle or Success.");

        for (int i = 0; i < currentSlot.sisterSlots.Count; ++i)
        {
            if (!currentSlot.sisterSlots[i].GetComponent<PaintingSlotController>().HasCurrentTile())
            {
                dragSlot = currentSlot.sisterSlots[i].GetComponent<PaintingSlotController>();
                break;
            }
        }

        if (dragSlot == null)
        {
            // Clearing pointerDrag tells the event system to cancel this drag, so OnDrag and
            // OnEndDrag are not sent.
            eventData.pointerDrag = null;
            return;
        }

        // Later siblings draw over earlier ones, so both slots render above their neighbours while
        // the drag lasts.
        dragSlot.transform.SetAsLastSibling();
        currentSlot.transform.SetAsLastSibling();

        targetPosition = transform.position;
        speed = 0;
        // Stops the tile from catching pointer raycasts while it moves under the pointer.
        image.raycastTarget = false;
        SetState(State.Drag);
    }

    public void OnDrag(PointerEventData eventData)
    {
        DebugUI.Instance.Assert(state == State.Drag, "PaintingTileController.OnDrag state is " + state + ". Should be Drag.");
        if (state != State.Drag)
        {
            return;
        }
        targetPosition = SelfCareUtil.CalcScreenPositionForObject(eventData.position, gameObject);

        // When the slots share a row, the target is pinned to that row and its x is clamped
        // between them; a shared column does the same on y. Slots aligned on neither axis leave
        // the target unclamped. Both tests use exact float equality.
        if (currentSlot.transform.position.y == dragSlot.transform.position.y)
        {
            float clampLow = Mathf.Min(currentSlot.transform.position.x, dragSlot.transform.position.x);
            float clampHigh = Mathf.Max(currentSlot.transform.position.x, dragSlot.transform.position.x);
            targetPosition.y = currentSlot.transform.position.y;
            targetPosition.x = Mathf.Max(targetPosition.x, clampLow);
            targetPosition.x = Mathf.Min(targetPosition.x, clampHigh);
        }
        else if (currentSlot.transform.position.x == dragSlot.transform.position.x)
        {
            float clampLow = Mathf.Min(currentSlot.transform.position.y, dragSlot.transform.position.y);
            float clampHigh = Mathf.Max(currentSlot.transform.position.y, dragSlot.transform.position.y);
            targetPosition.x = currentSlot.transform.position.x;
            targetPosition.y = Mathf.Max(targetPosition.y, clampLow);
            targetPosition.y = Mathf.Min(targetPosition.y, clampHigh);
        }
        targetPosition.z = 0.0f;
    }

    private void UpdateDrag()
    {
        DebugUI.Instance.Assert(state == State.Drag, "PaintingTileController.UpdateDrag state is " + state + ". Should be Drag.");

        Vector3 diff = targetPosition - transform.position;
        diff.z = 0.0f;
        if (diff.magnitude == 0)
        {
            return;
        }

        // Example: speed 0, gap 0.5, deltaTime 0.02. calcSpeed = min(25, 10) = 10 and speed
        // becomes min(1, 10) = 1, so the tile moves 0.02. Near the end, with a gap of 0.05,
        // calcSpeed is 2.5, so one step covers at most the remaining gap and never overshoots.
        float calcSpeed = Mathf.Min(diff.magnitude / Time.deltaTime, MAX_SPEED);
        speed = Mathf.Min(speed + MAX_ACCELERATION, calcSpeed);
        transform.position = transform.position + (diff.normalized * speed * Time.deltaTime);

        // Clamps the actual position to the same segment as OnDrag, so the tile never leaves the
        // line between the two slots.
        if (currentSlot.transform.position.y == dragSlot.transform.position.y)
        {
            float clampLow = Mathf.Min(currentSlot.transform.position.x, dragSlot.transform.position.x);
            float clampHigh = Mathf.Max(currentSlot.transform.position.x, dragSlot.transform.position.x);
            float updatedX = transform.position.x;
            updatedX = Mathf.Max(updatedX, clampLow);
            updatedX = Mathf.Min(updatedX, clampHigh);
            transform.position = new Vector3(updatedX, transform.position.y, 0.0f);
        }
        else if (currentSlot.transform.position.x == dragSlot.transform.position.x)
        {
            float clampLow = Mathf.Min(currentSlot.transform.position.y, dragSlot.transform.position.y);
            float clampHigh = Mathf.Max(currentSlot.transform.position.y, dragSlot.transform.position.y);
            float updatedY = transform.position.y;
            updatedY = Mathf.Max(updatedY, clampLow);
            updatedY = Mathf.Min(updatedY, clampHigh);
            transform.position = new Vector3(transform.position.x, updatedY, 0.0f);
        }
    }

    public void OnDragFail()
    {
        transform.position = currentSlot.transform.position;
        speed = 0.0f;
    }

    /// <summary>
    /// Frees the previous slot before taking the new one, so the old slot no longer reports this
    /// tile. It does not itself assign the tile to the new slot.
    /// </summary>
    public void OnDrop(GameObject slot)
    {
        DebugUI.Instance.Assert(state == State.Drag, "PaintingTileController.OnDrop state is " + state + ". Should be Drag.");

        if (currentSlot)
        {
            currentSlot.GetComponent<PaintingSlotController>().ClearCurrentTile();
            currentSlot.transform.SetAsFirstSibling();
            currentSlot = null;
        }

        transform.position = slot.transform.position;
        currentSlot = slot.GetComponent<PaintingSlotController>();
        speed = 0.0f;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        DebugUI.Instance.Assert(state == State.Drag, "PaintingTileController.OnEndDrag state is " + state + ". Should be Drag.");
        if (state != State.Drag)
        {
            return;
        }

        // Ties keep the tile in its current slot, because dragSlot wins only when strictly closer.
        float distToCurrent = Vector3.Distance(transform.position, currentSlot.transform.position);
        float distToDrag = Vector3.Distance(transform.position, dragSlot.transform.position);
        PaintingSlotController closestSlot = currentSlot;
        if (distToDrag < distToCurrent)
        {
            closestSlot = dragSlot;
        }

        closestSlot.OnDrop(this);
        currentSlot.transform.SetAsFirstSibling();
        dragSlot.transform.SetAsFirstSibling();

        // Read after closestSlot.OnDrop has run, so it sees whatever slot that call left assigned.
        if (currentSlot == targetSlot)
        {
            image.raycastTarget = true;
            dragSlot = null;
            SetState(State.Success);
        }
        else
        {
            image.raycastTarget = true;
            dragSlot = null;
            SetState(State.Idle);
        }
        speed = 0.0f;
    }
}
