/*
 * Drives the altar game through Play's scripted taps, drags, field entries and waits, and checks
 * the altar list in GameState and the text that Play.Screen returns. Each session-based test owns
 * its Play in a using block. The long test closes the game and restarts it before it reads back
 * the saved position, flip, prompt and note. The comma-locale test needs no session and only
 * parses one thing's config.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class AltarTests
{
    /// <summary>
    /// This reads the list afresh from GameState.Instance on each call, so checks made after
    /// Restart see the list the game holds at that point.
    /// </summary>
    static List<AltarState.AltarThing> Things() { return GameState.Instance.state.altarState.altarThings; }

    /// <summary>
    /// Only instantiated copies active in the hierarchy are counted, so an instance that is present
    /// but inactive is left out.
    /// </summary>
    static int OnAltar() { return Engine.AllGameObjects().Count(go => go.activeInHierarchy && go.name == "Altar Thing(Clone)"); }

    [Fact]
    public void FoundThingsAreMovedNotedFlippedRemovedPutBackAndKept()
    {
        using (Play play = new Play())
        {
            play.ToRoom();
            play.Open("Altar", "DEBUG_ADD_ALTAR_THING", "DEBUG_ADD_ALTAR_THING");
            play.Do("wait 2");
            Vector2 from = new Vector2(Things()[0].x, Things()[0].y);
            play.Do("drag \"Altar Thing(Clone)\" \"Altar Shelf 1\"", "wait 2");
            // The first thing's stored x and y change, which shows the drag onto the shelf is
            // written back into the state.
            Assert.NotEqual(from, new Vector2(Things()[0].x, Things()[0].y));

            // The later checks on Things()[1] tie the #1 instance to the second thing, which gets
            // prompt option 1, a note and a flip before its detail closes.
            play.Do("click \"Altar Thing(Clone)#1\"", "wait 1", "set \"Prompt Dropdown\" 1", "set \"Note Input\" \"A gift from my sister\"", "click \"Flip Button\"", "click \"Close Detail\"", "wait 1");
            Assert.Contains("Share Button", play.Screen());
            play.Do("click \"Altar Thing(Clone)#1\"", "wait 1", "click \"Remove Button\"", "wait 1");
            Assert.False(Things()[1].onAltar);
            Assert.Equal(1, OnAltar());
            // Shelf 0 offers the removed thing in a grid, and picking it puts it back, so two
            // instances are active again.
            play.Do("click \"Altar Shelf 0\"", "wait 1", "click \"Grid Thing(Clone)\"", "wait 1");
            Assert.Equal(2, OnAltar());

            Assert.Contains("Velvet backdrop", play.CustomizationPage("Backdrop"));
            play.CloseGame();
            Assert.DoesNotContain("Altar Shelf 0", play.Screen());
            // The position is read after the game is closed, so the equality after Restart shows
            // this value was kept.
            Vector2 moved = new Vector2(Things()[0].x, Things()[0].y);

            play.Restart();
            play.Dismiss();
            Assert.Equal(moved, new Vector2(Things()[0].x, Things()[0].y));
            Assert.True(Things()[1].onAltar && Things()[1].isFlipped);
            // The prompt chosen as option 1 shows in quotes as "A memory", next to the note typed
            // before the restart.
            play.Do("click \"Altar Button\"", "wait 1", "click \"Altar Thing(Clone)#2\"", "wait 1");
            string screen = play.Screen();
            Assert.Contains("\"A memory\"", screen);
            Assert.Contains("A gift from my sister", screen);
        }
    }

    [Fact]
    public void FlippingTwiceShowsTheThingUnflippedAgain()
    {
        using (Play play = new Play())
        {
            play.ToRoom();
            play.Open("Altar", "DEBUG_ADD_ALTAR_THING");
            play.Do("click \"Altar Thing(Clone)\"", "wait 1", "click \"Flip Button\"", "click \"Flip Button\"");
            Assert.False(Things()[0].isFlipped);
            Assert.Equal(1f, Session.Find("Thing Preview").transform.localScale.x);
        }
    }

    /// <summary>
    /// A tarot card put on the altar upright shows upright, and turned shows upside down; its meaning
    /// drawn again when turned is marked reversed, also where the meaning has no period.
    /// </summary>
    [Fact]
    public void UprightTarotThingShowsUprightUntilTurnedAndItsMeaningThenReversed()
    {
        using (Play play = new Play())
        {
            play.ToRoom();
            play.Open("Altar", "DEBUG_ADD_ALTAR_THING");
            play.CloseGame();
            // The save is edited while the game is closed, so the thing comes back as an upright
            // Tarot_Fool.
            play.Edit(save => { save.state.altarState.altarThings[0].definitionID = "Tarot_Fool"; save.state.altarState.altarThings[0].isFlipped = false; });
            play.Dismiss();
            play.Do("click \"Altar Button\"", "wait 1", "click \"Altar Thing(Clone)\"", "wait 1");
            Transform preview = Session.Find("Thing Preview").transform;
            Assert.Equal(0f, preview.localEulerAngles.z);
            play.Do("click \"Reverse Button\"");
            Assert.Equal(180f, preview.localEulerAngles.z);
            // The first meaning is given no period, yet the expected line still puts "Reversed"
            // right after "The Fool", followed by "Look before you leap.".
            DefinitionManager.Instance.interactionDefinitions.altarGameDefinition.thingDefinitions.Find(d => d.thingDefinitionID == "Tarot_Fool").meaningList[0] = "The Fool";
            play.Do("click \"Reset Meaning\"");
            Assert.Contains("\"The Fool Reversed Look before you leap.\"", play.Screen());
        }
    }

    /// <summary>A thing's config is read the same on a device whose locale writes decimals with a comma.</summary>
    [Fact]
    public void ThingOffsetIsReadTheSameUnderACommaLocale()
    {
        // Under such a culture a culture-sensitive parse of "2.5" takes the dot as a group
        // separator and gives 25, so the 2.5f below shows the config is read without regard to the
        // locale.
        Play.UnderCommaLocale(() =>
        {
            AltarGameDefinition definition = new AltarGameDefinition();
            definition.thingDefinitions.Add(new AltarThingDefinition { config = new TextAsset("YOffset=2.5\nName=Stone") });
            definition.Initialize();
            Assert.Equal(2.5f, definition.thingDefinitions[0].yOffset);
            Assert.Equal("Stone", definition.thingDefinitions[0].title);
        });
    }

    [Fact]
    public void RemovingTheThingBeingDraggedForgetsIt()
    {
        using (Play play = new Play())
        {
            play.ToRoom();
            play.Open("Altar", "DEBUG_ADD_ALTAR_THING");
            GameObject thing = Session.Find("Altar Thing(Clone)");
            AltarGame game = Session.Find("Altar Game(Clone)").GetComponent<AltarGame>();
            play.Do("touch \"Altar Thing(Clone)\"", "move 540 1000");
            Assert.Same(thing, game.GetActiveThing());
            // A second finger's tap: the dragged thing's own button is off while it is dragged.
            game.OnClickThing(thing);
            // Removing the thing while it is still held must clear the game's active thing.
            play.Do("wait 1", "click \"Remove Button\"");
            Assert.Null(game.GetActiveThing());
        }
    }
}
