/*
 * Shows an animated parting-fur effect at a finger position and releases it when the finger strays
 * too far or Release is called. Release clears each animator's react flag after a short delay,
 * optionally fires OnReleasePartingFur, then destroys the object, so each instance is used once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CatPartingFurController : MonoBehaviour
{
    [SerializeField] private Animator[]     sprites;

    private float           distanceToRelease = 30,
                            delayAfterMovingFinger,
                            delayAfterRemovingFinger = 0.1f;

    private bool            doShow = false;

    public  System.Action           OnReleasePartingFur;

    public void             Show(Vector2 pos)
    {
        doShow = true;
        // Show drops any earlier subscriber, so listeners must attach after calling it.
        OnReleasePartingFur = null;

        gameObject.SetActive(true);

        foreach (Animator a in sprites)
        {
            a.SetBool("react", true);
        }

        transform.localPosition = new Vector3(pos.x, pos.y, 0);
    }

    public void             OnFingerMovement(Vector2 pos)
    {
        // pos must be in the same local space as the Show position; doShow stops later moves from
        // starting a second release.
        if (Vector2.Distance(pos, transform.localPosition) > distanceToRelease && doShow)
        {
            Release(true, true);
        }
    }

    public void             Release(bool doCallback, bool releasedDueToMovement = false)
    {
        doShow = false;
        StartCoroutine(DelayedHide(doCallback, releasedDueToMovement));
    }

    /// <summary>
    /// Lifting the finger gives the callback at 0.3 s and destruction at 1.3 s; a move release
    /// skips the 0.1 s wait because delayAfterMovingFinger is 0.
    /// </summary>
    IEnumerator             DelayedHide(bool doCallback, bool releasedDueToMovement)
    {
        if (releasedDueToMovement)
        {
            yield return new WaitForSeconds(delayAfterMovingFinger);
        }
        else
        {
            yield return new WaitForSeconds(delayAfterRemovingFinger);
        }

        foreach (Animator a in sprites)
        {
            a.SetBool("react", false);
        }

        yield return new WaitForSeconds(0.2f);

        if (doCallback)
        {
            OnReleasePartingFur?.Invoke();
        }

        yield return new WaitForSeconds(1);
        Hide();
    }

    internal void           Hide()
    {
        Destroy(gameObject);
    }
}
