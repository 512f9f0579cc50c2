/*
 * Drives one clothes tile: it shows a tinted, randomly flipped and rotated clothes sprite over a
 * background whose fade is handled by ClothesTileBackgroundController, and it forwards pointer
 * events to clothesGame. Callers move the tile through ClothesTileState values with the Set*
 * methods and compare tiles by GetColorGroupID, the hash of a group string. When a tile is
 * emptied, SwapFrom pulls another tile's look, group, background fade and state into this
 * Collected tile and places it at the source's position. Condense must then be called each frame
 * with a shrinking timeLeft to slide and spin it back to its resting position and restore the
 * copied state.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using System;
using System.Collections.Generic;

public class                                   ClothesTileController : MonoBehaviour,
                                                                       IPointerEnterHandler,
                                                                       IPointerExitHandler,
                                                                       IPointerDownHandler,
                                                                       IPointerUpHandler
{
    /* Configuration */
    private static readonly float              CLOTHES_FADE_IN_TIME            = 0.1f;
    private static readonly float              CLOTHES_FADE_OUT_TIME           = 0.2f;
    private static readonly float              BG_FADE_IN_TIME                 = 0.1f;
    private static readonly float              BG_FADE_OUT_TIME                = 0.3f;

    /* References */
    [Header("Clothes")]
    [SerializeField] private ClothesGame       clothesGame                     = null;

    /* Data */
    public  List<GameObject>                   sisters                         = null;
    public  GameObject                         tileAbove                       = null;
    public  int                                note                            = 0;
    public  GameObject                         background                      = null;
    private GameObject                         image                           = null;
    /// <summary>
    /// An empty string marks a tile with no group, as after SwapFrom clears a source or SetDisabled
    /// runs.
    /// </summary>
    private string                             colorGroupID                    = string.Empty;
    /// <summary>
    /// Resting position captured in Start; Condense always ends the move here.
    /// </summary>
    private Vector3                            condensePosition;
    /// <summary>
    /// Where the swapped-in tile starts its move, copied from the source's position.
    /// </summary>
    private Vector3                            condenseStartPosition;
    /// <summary>
    /// Total degrees the image turns over a whole condense, scaled by the height of the fall.
    /// </summary>
    private float                              condenseRotation;
    /// <summary>
    /// The source's state, saved in SwapFrom and restored when Condense finishes.
    /// </summary>
    private ClothesTileState                   condenseState;
    private Color                              color;

    /* State */
    [Header("State")]
    public ClothesTileState                    state                           = 0;


    public Image                               GetImage                        ()
    {
        return image.GetComponent<Image>();
    }

    private void                               OnEnable                        ()
    {
        // Assumes the sprite image is the first child; the background starts invisible until a
        // Set* method fades it in.
        image = transform.GetChild(0).gameObject;
        background.GetComponent<Image>().canvasRenderer.SetAlpha(0f);
    }
    private void                               Start                           ()
    {
        // Captured only once, so later moves of the tile don't change where it condenses back to.
        condensePosition = transform.position;
    }

    public List<GameObject>                    GetSisters                      ()
    {
        return sisters;
    }
    public GameObject                          GetTileAbove                    ()
    {
        return tileAbove;
    }
    /// <summary>
    /// Equal ID strings give equal ints, which is what callers compare.
    /// </summary>
    public int                                 GetColorGroupID                 ()
    {
        return colorGroupID.GetHashCode();
    }
    public ClothesTileState                    GetState                        ()
    {
        return state;
    }


    public void                                SwapFrom                        (ClothesTileController source)
    {
        // Only an emptied (Collected) tile may take another tile's contents; if the assert reports
        // false, nothing is changed.
        if (DebugUI.Instance.Assert(state == ClothesTileState.Collected, "ClothesGame.SwapFrom: In state " + state + ". Should be in Collected.") == false) return;


        /* Change colors */
        colorGroupID = source.colorGroupID;
        color = source.color;
        Image target = image.GetComponent<Image>();
        target.sprite = source.image.GetComponent<Image>().sprite;
        target.color = source.color;
        // A zero duration snaps the renderer alpha to full at once, undoing any dim left by
        // DimColor.
        target.CrossFadeAlpha(1f, 0f, false);
        target.SetNativeSize();
        // Scale is reset unflipped, dropping any random vertical flip the source had; rotation is
        // copied separately below.
        target.transform.localScale = new Vector3(clothesGame.GetClothesScale(), clothesGame.GetClothesScale(), 1f);


        /* Copy position and orientation */
        transform.position = source.transform.position;
        // Starting from the source's position and image rotation keeps the move visually
        // continuous.
        target.transform.rotation = source.image.transform.rotation;


        /* Set falling */
        condenseStartPosition = transform.position;
        // Fall height sets the spin range; for example, power 2 gives a random total spin between
        // -180 and 180 degrees.
        float power = condenseStartPosition.y - condensePosition.y;
        condenseRotation = UnityEngine.Random.Range(-90f * power, 90f * power);


        /* Clear old tile */
        source.image.GetComponent<Image>().sprite = null;
        source.image.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
        source.colorGroupID = string.Empty;
        source.color = Color.white;
        // Hands the source's background fade over to this tile with its target and remaining time,
        // then fades the source background out unless it was already heading to zero.
        ClothesTileBackgroundController sourceBackground = source.background.GetComponent<ClothesTileBackgroundController>();
        float targetAlpha = sourceBackground.GetTargetAlpha();
        background.GetComponent<ClothesTileBackgroundController>().SetTargetAlpha(sourceBackground.GetTargetAlpha(), sourceBackground.GetFadeTimeLeft());
        if (targetAlpha > 0f) sourceBackground.SetTargetAlpha(0f, BG_FADE_OUT_TIME);


        /* Set new state */
        condenseState = source.state;
        source.state = ClothesTileState.Collected;
        state = ClothesTileState.Condensing;
    }

    /// <summary>
    /// Per-frame step while condensing; the caller counts timeLeft down from totalTime.
    /// </summary>
    public void                                Condense                        (float deltaTime, float timeLeft, float totalTime)
    {
        /* Check if done */
        if (timeLeft <= 0f)
        {
            transform.position = condensePosition;
            state = condenseState;
            GetComponent<Animator>().speed = UnityEngine.Random.Range(0.5f, 2f);
            GetComponent<Animator>().Play("LandFromFall");
            return;
        }


        /* Condense linear */
        Vector3 scale                              = condensePosition - condenseStartPosition;
        float remaining                            = totalTime - timeLeft;
        Vector3 percent                            = remaining / totalTime * scale;
        Vector3 target                             = condenseStartPosition + percent;
        transform.position = target;


        /* Rotate around center */
        image.transform.Rotate(new Vector3(0f, 0f, deltaTime * condenseRotation / totalTime));
    }

    /// <summary>
    /// Fills the tile with a new clothes item; the random rotation is added to the image's current
    /// rotation rather than replacing it.
    /// </summary>
    public void                                SetIdle                         (string colorGroup, Color color, Sprite clothes)
    {
        colorGroupID = colorGroup;
        this.color = color;

        Image image = this.image.GetComponent<Image>();
        image.sprite = clothes;
        image.color = color;
        image.SetNativeSize();
        // The integer Random.Range(0, 2) returns 0 or 1, so the vertical flip happens about half
        // the time.
        image.transform.localScale = new Vector3(clothesGame.GetClothesScale(), UnityEngine.Random.Range(0, 2) < 1 ? clothesGame.GetClothesScale() : -1f * clothesGame.GetClothesScale(), 1f);
         image.transform.Rotate(new Vector3(0f, 0f, UnityEngine.Random.Range(0f, 360f)));

        background.GetComponent<ClothesTileBackgroundController>().SetTargetAlpha(1f, BG_FADE_IN_TIME);

        state = ClothesTileState.Idle;
    }

    /// <summary>
    /// Returns the same hash as GetColorGroupID so the caller can match tiles against the active
    /// group.
    /// </summary>
    public int                                 SetActiveTile                   ()
    {
        image.GetComponent<Image>().CrossFadeAlpha(1f, 0f, false);
        background.GetComponent<ClothesTileBackgroundController>().SetTargetAlpha(1f, BG_FADE_IN_TIME);

        state = ClothesTileState.Active;

        return colorGroupID.GetHashCode();
    }
    public void                                ActiveToIdle                    ()
    {
        image.GetComponent<Image>().CrossFadeAlpha(1f, 0f, false);
        background.GetComponent<ClothesTileBackgroundController>().SetTargetAlpha(1f, BG_FADE_IN_TIME);
        state = ClothesTileState.Idle;
    }

    /// <summary>
    /// Dims only the clothes sprite, to a quarter of its alpha; RestoreColor brings it back to
    /// full.
    /// </summary>
    public void                                DimColor                        ()
    {
        image.GetComponent<Image>().CrossFadeAlpha(0.25f, CLOTHES_FADE_OUT_TIME, false);
    }
    public void                                RestoreColor                    ()
    {
        image.GetComponent<Image>().CrossFadeAlpha(1f, CLOTHES_FADE_IN_TIME, false);
    }

    public void                                SetInCollection                 ()
    {
        background.GetComponent<ClothesTileBackgroundController>().SetTargetAlpha(1f, BG_FADE_IN_TIME);
        state = ClothesTileState.InCollection;
    }
    /// <summary>
    /// The sprite is hidden by a zero color alpha, not the renderer alpha, so CrossFadeAlpha alone
    /// won't show it again; SwapFrom, SetIdle or SetDisabled set the color anew.
    /// </summary>
    public void                                SetCollected                    ()
    {
        image.GetComponent<Image>().sprite = null;
        image.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
        background.GetComponent<ClothesTileBackgroundController>().SetTargetAlpha(0f, BG_FADE_OUT_TIME);
        state = ClothesTileState.Collected;
    }
    /// <summary>
    /// Fades both the sprite and the background out without changing state.
    /// </summary>
    public void                                SetSuccess                      (float fadeOutTime)
    {
        image.GetComponent<Image>().CrossFadeAlpha(0f, fadeOutTime, false);
        background.GetComponent<ClothesTileBackgroundController>().SetTargetAlpha(0f, fadeOutTime);
    }

    /// <summary>
    /// Works like SetIdle but leaves an empty group ID, the same as an emptied tile.
    /// </summary>
    public void                                SetDisabled                     (Color color, Sprite tissue)
    {
        colorGroupID = string.Empty;
        this.color = color;

        Image image = this.image.GetComponent<Image>();
        image.sprite = tissue;
        image.color = color;
        image.SetNativeSize();
        image.transform.localScale = new Vector3(clothesGame.GetClothesScale(), UnityEngine.Random.Range(0, 2) < 1 ? clothesGame.GetClothesScale() : -1f * clothesGame.GetClothesScale(), 1f);
        image.transform.Rotate(new Vector3(0f, 0f, UnityEngine.Random.Range(0f, 360f)));
        background.GetComponent<ClothesTileBackgroundController>().SetTargetAlpha(1f, BG_FADE_IN_TIME);

        state = ClothesTileState.Disabled;
    }

    /// <summary>
    /// Pointer handlers pass this tile, and its current state where needed, to clothesGame, which
    /// decides what happens.
    /// </summary>
    public void                                OnPointerEnter                  (PointerEventData eventData)
    {
        clothesGame.OnPointerEnterTile(gameObject);
    }
    public void                                OnPointerExit                   (PointerEventData eventData)
    {
        clothesGame.OnPointerExitTile(gameObject, state);
    }
    public void                                OnPointerDown                   (PointerEventData eventData)
    {
        clothesGame.TryStartCollecting(gameObject, state);
    }
    public void                                OnPointerUp                     (PointerEventData eventData)
    {
        clothesGame.TryStopCollecting();
    }
}
