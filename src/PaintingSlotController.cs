/*
 * Holds one grid cell of the painting puzzle: the tile that belongs there (targetTile), the tile
 * now in it (currentTile), its orthogonal neighbours and its background image, all filled in by
 * PaintingGame.InitializeSlotsAndTiles. A tile released over the slot calls OnDrop. An occupied
 * slot rejects the drop, and an empty one takes the tile and asks PaintingGame.CheckDone whether
 * to play the per-move sound.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PaintingSlotController : MonoBehaviour {

	[Header("Game")]
	[SerializeField] PaintingGame paintingGame;

    [Header("Slot")]
	[SerializeField] public GameObject slotImage;
	[SerializeField] public GameObject targetTile;
    [SerializeField] public GameObject currentTile;
    [SerializeField] public List<GameObject> sisterSlots = new List<GameObject>();
    
    public GameObject GetTargetTile()
    {
        return targetTile;
    }

    public GameObject GetCurrentTile()
    {
        return currentTile;
    }

    public void ClearCurrentTile()
    {
        currentTile = null;
    }

    public bool HasCurrentTile()
    {
        return currentTile != null;
    }

	/// <summary>
	/// True only when the slot holds its own tile; an empty slot never counts.
	/// </summary>
	public bool IsTargetFilled()
	{
        return currentTile != null && currentTile == targetTile;
	}

    public void DeactivateSlot()
    {
        slotImage.SetActive(false);
        targetTile.SetActive(false);
    }

    /// <summary>
    /// Puts the slice sprite on the tile while keeping it hidden; passing true lets
    /// GetComponentInChildren find the inactive Image.
    /// </summary>
    public void ActivateSlot(Sprite sprite)
    {
        slotImage.SetActive(true);
        targetTile.SetActive(false);
        targetTile.GetComponentInChildren<Image>(true).sprite = sprite;
    }

    public void ActivateTarget()
    {
        targetTile.SetActive(true);
    }

    public void FillTarget()
    {
        currentTile = targetTile;
        currentTile.transform.position = transform.position;

        PaintingTileController tileController = currentTile.GetComponent<PaintingTileController>();
        tileController.currentSlot = this;

        targetTile.SetActive(true);
        targetTile.GetComponentInChildren<Image>().color = new Color(1f, 1f, 1f);
    }

    /// <summary>
    /// Links the serialized target tile back to this slot; InitializeSlotsAndTiles later sets both
    /// links again.
    /// </summary>
    void Awake()
    {
        targetTile.GetComponent<PaintingTileController>().targetSlot = this;
    }

    /// <summary>
    /// Runs when PaintingGame.ClearSlots deactivates the slot, dropping the tile reference and
    /// making the slot a raycast target again.
    /// </summary>
    void OnDisable()
    {
        currentTile = null;
        GetComponent<Image>().raycastTarget = true;
    }

    public void OnDrop(PaintingTileController dropTile)
    {
        PaintingTileController activeTileController = dropTile;
        if (activeTileController == null)
        {
            DebugUI.Instance.Assert(activeTileController != null, "PaintingSlotController.OnDrop: Active Tile is null.");
            return;
        }
        
        if (currentTile != null)
        {
            activeTileController.OnDragFail();
        }
        else
        {
            currentTile = activeTileController.gameObject;
            currentTile.GetComponent<PaintingTileController>().OnDrop(gameObject);
            // The per-move sound plays only while the puzzle is unfinished, leaving the finishing
            // drop to the final success clip in StartSuccess.
            if (!paintingGame.CheckDone())
            {
                AudioManager.Instance.PlayInteractionSoundsA(paintingGame.successClip, paintingGame.successVolume );
            }
        }
    }
}
