/*
 * One painting test: a save edited to include the painting opens a shuffled sliding-tile board,
 * solved by moving a tile from a sister slot into the empty slot each turn, preferring the tile
 * that belongs there. Solving counts one use and deals a new shuffled board.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class PaintingTests
{
    static PaintingSlotController[] Slots() { return Object.FindObjectsOfType<PaintingSlotController>(); }

    /// <summary>A tile is in a slot that is not its own.</summary>
    static bool Shuffled() { return Slots().Any(s => s.currentTile != null && !s.IsTargetFilled()); }

    [Fact]
    public void TilesSlidIntoTheirSlotsFinishTheRoundAndANewBoardStarts()
    {
        using (Play play = new Play())
        {
            play.ToRoom();
            // A prepared save: three uses of the Candle or the Books have unlocked the painting.
            play.Edit(save => save.progressionState.FindOrCreateObjectCollectionState("Collection").selfCareObjects.Add(new ProgressionState.ProgressionObjectState { selfCareObject = "Painting Button", needsFeedback = false }));
            play.ToRoom();
            play.Open("Painting");

            Assert.True(Shuffled());
            // At most 12 moves are tried, and the loop stops early once no tile is out of place.
            for (int i = 0; i < 12 && Shuffled(); i++)
            {
                PaintingSlotController hole = Slots().First(s => s.currentTile == null);
                // Candidates are the tiles in the hole's sister slots; ordering puts a tile whose
                // target is the hole first, and otherwise any sister tile is moved.
                GameObject tile = hole.sisterSlots.Select(s => s.GetComponent<PaintingSlotController>().currentTile)
                    .OrderBy(t => t.GetComponent<PaintingTileController>().targetSlot == hole ? 0 : 1).First();
                // An empty printout means the drag was accepted without a message.
                Assert.Equal("", play.Do("drag \"" + tile.name + "\" \"" + hole.name + "\"", "wait 0.2"));
            }
            Assert.False(Shuffled());
            play.WaitFor("Voice Background");
            play.Do("wait 0.5", "click \"Voice Background\"", "wait 1");
            Assert.Equal(1, GameState.Instance.FindSelfCareObjectState("Painting".GetHashCode()).totalUses);
            // A new shuffled board follows the voice line.
            Assert.True(Shuffled());

            Assert.Contains("Night Sky | 0.99", play.CustomizationPage("Customization 0"));
            play.CloseGame(1.5f);
            Assert.Contains("Painting Button", play.Screen());
            Assert.DoesNotContain("Customization 0", play.Screen());
        }
    }
}
