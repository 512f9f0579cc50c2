/*
 * Controls one draggable cloud, which fades out when it is held long enough, flung fast enough or
 * pushed past the removal bounds. MoonGame supplies the shared move and removal bounds and reports
 * the dragged cloud through GetDragCloud. It forwards touches through ReceiveTouch and polls
 * IsCleared to destroy finished clouds. Each frame Update advances two independent state machines:
 * one for visibility and alpha, one for position. OnEnable only resets the states, so Initialize
 * must be called before the cloud has a sprite, size or position.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CloudController : MonoBehaviour {

    /// <summary>
    /// Holding starts to count only after HELD_DELAY seconds, and the fade begins once HELD_TIME
    /// more has passed, so about one second of holding in total.
    /// </summary>
    readonly float HELD_TIME = 0.75f;
    readonly float HELD_DELAY = 0.25f;

    readonly float CLOUD_FADE_TIME = 2.0f;
    /// <summary>
    /// Reciprocals are precomputed so the per-frame progress values are a multiply instead of a
    /// divide.
    /// </summary>
    readonly float CLOUD_FADE_TIME_RECIPROCAL = 1.0f/2.0f;

    readonly float DRIFT_BACK_TIME = 10.0f;
    readonly float DRIFT_BACK_TIME_RECIPROCAL = 1.0f/10.0f;

    [Header ("MoonGame")]
    [SerializeField] MoonGame moonGame;

    [Header("Runtime")]
    [SerializeField] State state;
    [SerializeField] MovementState movementState;
    float heldTimer = 0.0f;

    float fadeTimer = 0.0f;

    /// <summary>
    /// Per-cloud opacity picked in Initialize; the fade runs from this value down to zero.
    /// </summary>
    float alphaMax = 0;

    /// <summary>
    /// Logical cloud position. In float movement only its y is used, with x taken from floatPosX;
    /// drag uses it in full.
    /// </summary>
    Vector2 swipePos = new Vector2(0,0);
    Vector2 swipeVel = new Vector2 (0,0);

    float driftBackTimer = 0;

    /// <summary>
    /// Period of the side-to-side float in seconds, re-randomised to 80–100 in Initialize.
    /// </summary>
    float floatTime = 80.0f;
    float floatTimer = 0.0f;

    float floatPosX = 0;

    [System.Serializable]
    enum State {
        Initialize,
        Visible,
        Fading,
        Cleared
    }

    [System.Serializable]
    enum MovementState {
        Float,
        Drag,
        DriftBack,
        Cleared,
    }

    public bool IsFadingOrCleared() {
        return (state == State.Fading || state == State.Cleared);
    }

    public bool IsCleared() {
        return (state == State.Cleared);
    }

    /// <summary>
    /// Spreads clouds evenly over the vertical move range by index. With 5 clouds, i = 2 gives t =
    /// 0.5, the centre; i = 0 and i = 4 give the bottom and top bounds. A single cloud gets a
    /// random height instead, which also avoids dividing by zero.
    /// </summary>
    public void Initialize(int i, int cloudCount, Sprite sprite) {

        // pick a starting position
        float t = Random.value;
        if (cloudCount > 1) {
            t = (float) i / (float)(cloudCount - 1);
        }

        fadeTimer = 0.0f;
        alphaMax = Mathf.Lerp(0.4f, 0.8f, Random.value);

        Image image = GetComponent<Image>();
        image.color = new Color(1,1,1, alphaMax);
        image.sprite = sprite;
        image.SetNativeSize();

        swipePos = new Vector3(0, Mathf.Lerp(-moonGame.GetCloudMoveBounds().y, moonGame.GetCloudMoveBounds().y, t), 0);
        swipeVel = Vector2.zero;

        heldTimer = 0.0f;
        driftBackTimer = 0;
        floatTime = Mathf.Lerp(80.0f, 100.0f, Random.value);
        // A random phase within the float period keeps clouds from swaying in step.
        floatTimer = Random.value * floatTime;
        floatPosX = 0;

        float s = Mathf.Lerp(0.9f, 1.5f, Random.value);
        Vector3 scale = new Vector3(s, s, 1);
        // Mirrors about half of the clouds horizontally so shared sprites look different.
        if (Random.value > 0.5f) {
            scale.x = -scale.x;
        }
        transform.localScale = scale;
        // Moving to the last sibling draws this cloud on top, and MoonGame's touch picking prefers
        // the highest sibling index.
        transform.SetAsLastSibling();

        StartVisible();
        StartFloatMovement();
    }

    /// <summary>
    /// Converts the touch into the parent's local space and eases toward it rather than snapping.
    /// keep = exp(-4.5·dt) makes the easing frame-rate independent: at 60 fps keep ≈ 0.928, so the
    /// cloud covers about 7% of the gap each frame.
    /// </summary>
    public void ReceiveTouch(SelfCareTouchInfo touch) {
        RectTransform rectTransform = (RectTransform) transform.parent;
        Vector2 localPos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, touch.pos, Camera.main, out localPos);

        // catch up
        Vector2 oldPos = transform.localPosition;
        Vector2 newPos = localPos;

        float keep = Mathf.Exp(-4.5f * Time.deltaTime);
        swipePos = Vector2.Lerp(oldPos, newPos, 1-keep);
        transform.localPosition = swipePos;

        // smooth down velocity
        if (touch.pressed) {
            swipeVel = Vector2.zero;
        }
        else {
            swipeVel *= Mathf.Exp(-70.0f * Time.deltaTime);
            if (Time.deltaTime > 0) {
                swipeVel += (swipePos - oldPos) / Time.deltaTime;
            }
        }
        // Zeroing this while touched means a released cloud first drifts back rather than jumping
        // to its float position.
        driftBackTimer = 0;
    }

    public void OnEnable() {
        state = State.Initialize;
        movementState = MovementState.Float;
    }

    public void Update() {

        // Initialize and Cleared do no per-frame visual work.
        switch (state) {
            case State.Initialize:
            break;

            case State.Visible:
            UpdateVisible();
            break;

            case State.Fading:
            UpdateFading();
            break;

            case State.Cleared:
            break;
        }

        // MovementState.Cleared has no case, so a cleared cloud stops moving.
        switch (movementState) {
            case MovementState.Float:
            UpdateFloatMovement();
            break;
            
            case MovementState.Drag:
            UpdateDragMovement();
            break;
            
            case MovementState.DriftBack:
            UpdateDriftBackMovement();
            break;
        }
    }

    void StartVisible() {
        state = State.Visible;
    }

    /// <summary>
    /// heldTimer only grows while this cloud is the drag cloud. When the cloud is released, the
    /// timer resets only if it had not yet passed HELD_DELAY. Past the delay it keeps its value,
    /// which UpdateFading then counts as fade already done.
    /// </summary>
    void UpdateVisible() {
        float heldTimeLeft = heldTimer - HELD_DELAY;
        if (moonGame.GetDragCloud() == this) {
            if (heldTimeLeft < HELD_TIME) {
                heldTimer += Time.deltaTime;
            }
            else {
                heldTimeLeft = HELD_TIME;
                StartFading();
            }
        }
        else {
            if (heldTimeLeft <= 0) {
                heldTimer = 0.0f;
            }
        }
    }

    void StartFading() {
        if (state == State.Fading) {
            return;
        }
        fadeTimer = 0.0f;
        state = State.Fading;
    }

    /// <summary>
    /// Progress from holding counts toward the fade. A cloud faded by holding has heldTimer near
    /// 1.0, so it starts with 0.75 s done and needs about 1.25 s more. A cloud faded by a swipe
    /// that was never held takes the full 2 s.
    /// </summary>
    void UpdateFading() {

        float fadeTime = fadeTimer;
        if (heldTimer > HELD_DELAY) {
            fadeTime += heldTimer - HELD_DELAY;
        }

        if (fadeTime >= CLOUD_FADE_TIME) {
            StartCleared();
        }
        else {
            float t = fadeTime * CLOUD_FADE_TIME_RECIPROCAL;
            // Ease-out curve: t = 0.5 becomes 1 − 0.5^1.5 ≈ 0.65, so most of the alpha drop
            // happens early.
            t = 1.0f - Mathf.Pow(1.0f - t, 1.5f);
            float a = Mathf.SmoothStep(alphaMax, 0.0f, t);
            Image image = GetComponent<Image>();
            Color color = image.color;
            color.a = a;
            image.color = color;
            fadeTimer += Time.deltaTime;
        }
    }

    /// <summary>
    /// Turning off raycastTarget stops the cleared cloud from catching touches. MoonGame destroys
    /// it on its next UpdateClouds pass.
    /// </summary>
    void StartCleared() {
        state = State.Cleared;
        movementState = MovementState.Cleared;
        transform.SetAsLastSibling();
        GetComponent<Image>().raycastTarget = false;
    }

    void StartFloatMovement() {
        movementState = MovementState.Float;
    }

    /// <summary>
    /// Switches to drag on the same frame the cloud is grabbed, so there is no frame of lag.
    /// Otherwise the cloud follows swipePos vertically and the float sway horizontally.
    /// </summary>
    void UpdateFloatMovement() {
        if (moonGame.GetDragCloud() == this) {
            StartDragMovement();
            UpdateDragMovement();
        }
        else {
            UpdateSwipe();

            Vector2 pos = swipePos;
            pos.x = floatPosX;

            transform.localPosition = pos;
        }
    }

    void StartDragMovement() {
        movementState = MovementState.Drag;
    }

    /// <summary>
    /// Checks driftBackTimer on release: under DRIFT_BACK_TIME the cloud drifts back, otherwise it
    /// resumes floating. Because ReceiveTouch zeroes the timer while the cloud is dragged, drift
    /// back is the usual path.
    /// </summary>
    void UpdateDragMovement() {
        if (moonGame.GetDragCloud() != this) {
            if (driftBackTimer < DRIFT_BACK_TIME) {
                StartDriftBackMovement();
                UpdateDriftBackMovement();
            }
            else {
                StartFloatMovement();
                UpdateFloatMovement();
            }
        }
        else {
            UpdateSwipe();

            transform.localPosition = swipePos;
        }
    }

    void StartDriftBackMovement() {
        movementState = MovementState.DriftBack;
    }

    /// <summary>
    /// t is read before the timer advances, so the first frame keeps x at swipePos.x.
    /// Mathf.SmoothStep clamps t, so after 10 s x stays exactly on floatPosX while the state
    /// remains DriftBack.
    /// </summary>
    void UpdateDriftBackMovement() {
        if (moonGame.GetDragCloud() == this) {
            StartDragMovement();
            UpdateDragMovement();
        }
        else {
            UpdateSwipe();
            float t = driftBackTimer * DRIFT_BACK_TIME_RECIPROCAL;
            driftBackTimer += Time.deltaTime;
    
            Vector2 pos = swipePos;
            pos.x = Mathf.SmoothStep(swipePos.x, floatPosX, t);
    
            transform.localPosition = pos;
        }
    }

    /// <summary>
    /// Shared by all movement states. It starts fading on a fast fling or on leaving the removal
    /// bounds, coasts swipePos on the decaying velocity, and advances the float sway.
    /// </summary>
    void UpdateSwipe () {

        float mag = swipeVel.magnitude;

        // check if past bounds
        if (mag > 500 ||
            Mathf.Abs(swipePos.x) > moonGame.GetCloudRemoveBounds().x ||
            Mathf.Abs(swipePos.y) > moonGame.GetCloudRemoveBounds().y) {
            StartFading();
        }

        // move along
        if (mag > 0.1f ) {
            // Velocity decays by exp(-dt) per frame. Position advances by only 0.2 of velocity·dt,
            // so a fling moves the cloud much less than its measured speed.
            float keep = Mathf.Exp(-1.0f * Time.deltaTime);
            Vector2 dir = swipeVel / mag;
            swipeVel = dir * mag * keep;

            float time = 0.2f * Time.deltaTime;
            swipePos = swipePos + swipeVel * time;
        }

        // update X float
        float invFloatTime = 1 / floatTime;
        float floatT = floatTimer * invFloatTime;
        floatT = floatT * 2;
        if (floatT > 1) {
            floatT = 2-floatT;
        }
        floatTimer += Time.deltaTime;
        // A loop rather than one subtraction still wraps correctly if a frame's dt exceeds the
        // whole period.
        while (floatTimer > floatTime) {
            floatTimer -= floatTime;
        }

        floatPosX = Mathf.SmoothStep(-moonGame.GetCloudMoveBounds().x, moonGame.GetCloudMoveBounds().x, floatT);
    }
}
