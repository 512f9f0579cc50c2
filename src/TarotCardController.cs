/*
 * Lets the player drag a tarot card. The card eases toward the pointer each frame with capped
 * speed and acceleration, and turns toward a target angle from TarotGame. Drag events only set the
 * target position, and Update moves the card while Dragging, then clamps its local position to
 * bounds from TarotGame. TarotGame decides whether dragging is allowed and tracks the active card
 * between OnBeginDrag and OnEndDrag.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Image))]
public class TarotCardController : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler {
    public enum State {
        Idle = 0,
        Dragging = 1
    }

    [Header("Game")]
    public TarotGame tarotGame;

    [Header("Children")]
    public Image back;
    public Image backOutline;
    public Image backImage;
    public Image front;
    public Image frontImage;
    public Text frontText;
    
    [Header("ID")]
    public string cardDefinitionID;
    
    [Header("State")]
    public bool reversed;
    private State state = State.Idle;
    private Vector3 startPosition;
    private Vector3 targetPosition;
    private float speed;

    private void Update() {
        switch (this.state) {
            case State.Idle: {
                this.UpdateIdle();
                
                break;
            }

            case State.Dragging: {
                this.UpdateDragging();
                
                break;
            }
        }

        // Runs in every state, clamping local x to ±maxX and y to ±maxYMove.
        Vector2 offset = this.transform.localPosition;

        RectTransform rectTransform = (RectTransform)this.transform;
        float maxX = this.tarotGame.maxX;
        float maxYMove = this.tarotGame.maxYMove;
        
        offset.x = Mathf.Clamp(offset.x, -maxX, maxX);
        offset.y = Mathf.Clamp(offset.y, -maxYMove, maxYMove);

        this.transform.localPosition = new Vector3(offset.x, offset.y, this.transform.position.z);
    }

    private void UpdateIdle() {
    }

    public void OnBeginDrag(PointerEventData eventData) {
        if (!this.tarotGame.CanDragCard()) {
            return;
        }

        this.tarotGame.SetActiveCard(this.gameObject);

        // Start and target both begin at the pointer, and speed restarts from zero for each drag.
        this.startPosition = SelfCareUtil.CalcScreenPositionForObject(eventData.position, this.gameObject);
        this.targetPosition = this.startPosition;

        this.speed = 0.0f;

        // The card's Button is off for the length of the drag and turned back on in OnEndDrag.
        // SetAsLastSibling draws the card above its siblings.
        this.GetComponent<Button>().enabled = false;
        this.transform.SetAsLastSibling();

        this.state = State.Dragging;
    }

    public void OnDrag(PointerEventData eventData) {
        if (!this.tarotGame.CanDragCard()) {
            return;
        }

        this.targetPosition = SelfCareUtil.CalcScreenPositionForObject(eventData.position, this.gameObject);
    }

    public void UpdateDragging() {
        if (!this.tarotGame.CanDragCard()) {
            return;
        }

        Vector3 deltaMove = this.targetPosition - this.transform.position;
        // Within 0.1 units of the target, the card stops both moving and rotating.
        if (deltaMove.magnitude <= 0.1f) {
            return;
        }

        // Update movement.
        float maxSpeed = Mathf.Min(deltaMove.magnitude / Time.deltaTime, this.tarotGame.maxSpeed * Time.deltaTime);
        maxSpeed *= maxSpeed;

        this.speed = Mathf.Sqrt(Mathf.Min((this.speed + this.tarotGame.maxAcceleration) *
                                          (this.speed + this.tarotGame.maxAcceleration), maxSpeed));

        this.transform.position += (deltaMove.normalized * this.speed) * Time.deltaTime;

        // Update rotation.
        float rotTarg = 0;
        bool fudge;

        TarotGame.CalculateTargetRotation(this, true, out rotTarg, out fudge);

        float rotCur = this.transform.localRotation.eulerAngles.z;
        while (rotCur < 0) { rotCur += 360; }

        float deltaRotate = rotTarg - rotCur;
        // While deltaTime is under 1.5 s, each frame turns by deltaRotate × deltaTime / 1.5. For
        // example, 30° off at 0.02 s per frame turns 0.4°.
        deltaRotate /= Mathf.Max(1.5f, Time.deltaTime);
        this.transform.Rotate(new Vector3(0, 0, deltaRotate * Time.deltaTime));
    }

    public void OnEndDrag(PointerEventData eventData) {
        if (!this.tarotGame.CanDragCard()) {
            return;
        }

        this.tarotGame.ClearActiveCard();

        this.GetComponent<Button>().enabled = true;

        this.state = State.Idle;
    }
}
