/*
 * Plays one tarot reading from end to end. Dragging and turning over a card records a single
 * reading and adds an altar thing. The reading's detail can be shown and shared. Reopening the
 * game shows only that card, and the reversals option can be switched on from the menu.
 */
using System.Linq;
using PartaGames.Social;
using UnityEngine;
using Xunit;

public class TarotTests
{
    [Fact]
    public void ADraggedCardTurnedOverIsTodaysReadingUntilTomorrow()
    {
        using (Play play = new Play())
        {
            play.ToRoom();
            play.Open("Tarot", "DEBUG_ADD_DAY", "DEBUG_ADD_DAY");
            GameObject card = Session.Find("Tarot Card(Clone)");
            Vector3 from = card.transform.localPosition;
            play.Do("drag \"Tarot Card(Clone)\" \"Tarot Card(Clone)#5\"", "wait 0.5");
            // The card must have moved from where it started.
            Assert.NotEqual(from, card.transform.localPosition);
            play.Do("click \"Tarot Card(Clone)#5\"", "wait 2");

            // Exactly one reading must exist, with the dragged card's ID, and that ID must also be
            // on the altar.
            TarotState.TarotReading reading = GameState.Instance.state.tarotState.tarotReadings.Single();
            Assert.Equal(card.GetComponent<TarotCardController>().cardDefinitionID, reading.cardDefinitionID);
            Assert.Contains(GameState.Instance.state.altarState.altarThings, t => t.definitionID == reading.cardDefinitionID);
            // The definition is looked up by customization index 0 and the hash code of the card
            // ID.
            TarotCardDefinition definition = TarotGameDefinitionUtil.FindCardDefinitionByCustomizationIndex(0, reading.cardDefinitionID.GetHashCode());
            play.Do("click \"Tarot Card(Clone)\"", "wait 1");
            Assert.Contains(definition.themes[0], play.Screen());
            // Clearing the shared list lets Single see only this share.
            NativeShare.shared.Clear();
            play.Do("click \"Share Button\"", "wait 0.5");
            Assert.Equal("Our cards", NativeShare.shared.Single()[0]);

            play.Dismiss();
            play.CloseGame();
            play.Dismiss();
            play.Do("click \"Tarot Button\"", "wait 1");
            // Reopening later shows only today's card, with exactly one active card object.
            Assert.Single(Engine.AllGameObjects(), go => go.activeInHierarchy && go.name == "Tarot Card(Clone)");
            Assert.Contains(definition.cardTitle, play.Screen());

            Assert.Contains("Gilded deck", play.CustomizationPage("Decks"));
            // Reversals is turned On through the menu, then the options canvas is closed by its
            // full path.
            play.Do("click \"Menu Button\"", "wait 1", "click Reversals", "wait 1", "click On", "click \"Toggle Options Canvas/Toggle Options Group/Close Button\"", "wait 1");
            Assert.Equal("On", TarotGame.GetReversalsOption());
            play.CloseGame();
            Assert.DoesNotContain("Tarot Card(Clone)", play.Screen());
        }
    }
}
