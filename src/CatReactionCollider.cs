/*
 * Relays 2D trigger entry and exit to the assigned game as react and release calls carrying this
 * collider's reactor kind and id; without a game reference it only warns once at start.
 */
using UnityEngine;

public class CatReactionCollider : MonoBehaviour
{
    [SerializeField] private CatGame            game;
    [SerializeField] private int                reactorId;
    [SerializeField] private CatReactor         reactor = CatReactor.None;

    private void Start()
    {
        if (game == null)
        {
            Debug.LogWarning("CatRectionController's Cat Game reference isn't set. Reactions won't display until reference is fixed.");
        }
    }

    /// <summary>
    /// Any entering collider counts, since other is never checked.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D other)
    {
        if (game != null)
        {
            game.OnReact(reactor, reactorId);
        }
    }

    private void OnTriggerStay2D(Collider2D other)
    {
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (game != null)
        {
            game.OnReleaseReact(reactor, reactorId);
        }
    }
}
