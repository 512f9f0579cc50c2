/*
 * Menu tests, each on a fresh session: the main, skin, room customization, options, privacy,
 * credits, interaction and debug menus are driven by tapping buttons by name, and each test checks
 * what the screen shows and what GameState saves. A test that needs a paid buy turns the store's
 * paid answer on only around its own tap and turns it off in a finally, so no later test inherits
 * it.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class MenusTests
{
    /// <summary>
    /// The message a buy shows when the store does not report it paid.
    /// </summary>
    const string Unpaid = "couldn't complete your purchase";

    /// <summary>Taps each named button in turn, giving each screen time to fade in.</summary>
    static string Tap(Play play, params string[] names)
    {
        // Each name gets its own click and half-second wait, and the output of every tap is joined
        // so a caller can search it for a message such as Unpaid.
        return string.Concat(names.Select(n => play.Do("click \"" + n + "\"", "wait 0.5")));
    }

    /// <summary>
    /// A room customization box's title, such as "Sunset | 1.99" for an unowned paid item or the
    /// bare name once it is owned.
    /// </summary>
    static string Title(string box) { return Session.Find(box).GetComponent<RoomCustomizationItemController>().title.text; }

    /// <summary>
    /// The saved customization id for the type; the unpaid-buy test expects an empty string when
    /// nothing was chosen.
    /// </summary>
    static string Chosen(CustomizationItemType type) { return GameState.Instance.customizationState.GetCustomization(type); }

    [Fact]
    public void MainMenuOpensFromTheMenuButtonAndTheBackKey()
    {
        using (Play play = new Play())
        {
            play.ToRoom();
            Tap(play, "Menu Button");
            Assert.Contains("Credits Button", play.Screen());
            Tap(play, "Main Menu Group/Close Button");
            Assert.DoesNotContain("Credits Button", play.Screen());
            // The escape key opens the main menu from the room, as the Menu Button does.
            play.Do("key escape", "wait 0.5");
            Assert.Contains("Credits Button", play.Screen());
        }
    }

    [Fact]
    public void SkinOptionsColourTheSkinAndTheExitButtonSavesIt()
    {
        using (Play play = new Play())
        {
            play.ToRoom();
            Tap(play, "Menu Button", "Skin Button");
            play.Do("set \"Skin Slider R\" 0.3", "wait 0.1");
            Assert.Equal(0.3f, Object.FindObjectOfType<SkinColourController>().GetComponent<Image>().color.r, 3);
            Tap(play, "Skin Colour 2");
            // Picking preset colour 2 moves the green slider to 0.45, which must also be the saved
            // value after the app is exited and launched again.
            Assert.Contains("slider Skin Slider G = 0.45", play.Screen());
            Tap(play, "Skin Options Group/Close Button");
            play.Do("key escape", "wait 0.5");
            Assert.Contains("Exit Button", play.Screen());
            play.Do("click \"Exit Button\"");
            // The exit button ends the session, so Start, not Restart, launches again on the same
            // data folder.
            Assert.True(play.Session.Ended);
            play.Start();
            Assert.Equal(0.45f, GameState.Instance.state.skinColorG, 3);
        }
    }

    [Fact]
    public void EachRoomCustomizationPageAppliesAndSavesAFreeItem()
    {
        using (Play play = new Play())
        {
            play.ToRoom();
            foreach (string page in new[] { "Duvet", "Rug", "Walls", "Footwear" })
            {
                // Box 1 on each page is bought and applied without a paid answer from the store,
                // and closing the options must leave no Room Customization screen up.
                Tap(play, "Menu Button", "Room Button", page + " Button", "Box 1", "Buy Button", "Room Customization Options Group/Close Button");
                Assert.DoesNotContain("Room Customization", play.Screen());
            }
            play.Do("key escape", "wait 0.5");
            Assert.Contains("Credits Button", play.Screen());
            play.Restart();
            CustomizationItemType[] types = { CustomizationItemType.BedroomDuvet, CustomizationItemType.BedroomRug, CustomizationItemType.BedroomWalls, CustomizationItemType.BedroomFootware };
            Assert.Equal(new[] { "duvet_stripes", "rug_sage", "walls_mint", "footwear_socks" }, types.Select(Chosen));
            Assert.Equal("Stripes Duvet", Session.Find("Duvet").GetComponent<Image>().sprite.name);
            // The walls choice also sets the room's wall colour, read back through
            // GameFlowManager.
            Assert.Equal(new Color(0.8f, 0.92f, 0.85f), GameFlowManager.Instance.GetWallColor());
        }
    }

    [Fact]
    public void BuyingOnPageTwoIsAnsweredUnpaidAndRecordsNothing()
    {
        using (Play play = new Play())
        {
            play.ToRoom();
            Tap(play, "Menu Button", "Room Button", "Walls Button", "Page Forward");
            Assert.Contains("Page 2", play.Screen());
            Assert.Equal("Sunset | 1.99", Title("Box 0"));
            // The unpaid message may be in what the taps printed or on the screen afterwards, so
            // both are searched.
            Assert.Contains(Unpaid, Tap(play, "Box 0", "Buy Button") + play.Screen());
            Assert.Empty(GameState.Instance.purchaseState.itemStates);
            Assert.Equal("", Chosen(CustomizationItemType.BedroomWalls));
        }
    }

    [Fact]
    public void APaidPurchaseIsRecordedAppliedAndShownAsOwned()
    {
        using (Play play = new Play())
        {
            play.ToRoom();
            Tap(play, "Menu Button", "Room Button", "Duvet Button");
            Assert.Equal("Stars | 0.99", Title("Box 2"));
            StoreStandIn.AnswerPaid(true);
            // The finally resets the paid answer and clears the owned list even if the tap throws,
            // so later tests start unpaid and owning nothing.
            try { Tap(play, "Box 2", "Buy Button"); }
            finally { StoreStandIn.AnswerPaid(false); StoreStandIn.owned.Clear(); }
            Assert.Equal("duvet_stars", GameState.Instance.purchaseState.itemStates.Single().GetPurchasableID());
            Assert.Equal("Stars Duvet", Session.Find("Duvet").GetComponent<Image>().sprite.name);
            // Once the item is owned, its box shows the name without a price.
            Assert.Equal("Stars", Title("Box 2"));
            // Choosing box 0 and then the owned box 2 again must not be refused: no Unpaid message
            // appears, and the duvet ends as stars.
            Tap(play, "Box 0", "Buy Button", "Box 2", "Buy Button");
            Assert.DoesNotContain(Unpaid, play.Screen());
            Assert.Equal("duvet_stars", Chosen(CustomizationItemType.BedroomDuvet));
        }
    }

    [Fact]
    public void AMiniGamesPageSortsTheDefaultFirstAndShowsAPaidItemAsOwned()
    {
        using (Play play = new Play())
        {
            play.ToRoom();
            var items = DefinitionManager.Instance.purchaseDefinition.purchasableItems;
            // candle_warm is moved to the end of the list and given sort order 9, yet the page
            // must still show it first in box 0.
            PurchasableItemDefinition warm = items.Find(i => i.GetPurchasableID() == "candle_warm");
            items.Remove(warm);
            items.Add(warm);
            warm.sortOrder = 9;
            play.Open("Candle");
            Tap(play, "Menu Button", "Glow");
            InteractionCustomizationItemController box = Session.Find("Box 2").GetComponent<InteractionCustomizationItemController>();
            Assert.Equal("Warm Glow", Session.Find("Box 0").GetComponent<InteractionCustomizationItemController>().title.text);
            Assert.Equal("Golden Glow | 0.99", box.title.text);
            StoreStandIn.AnswerPaid(true);
            try { Tap(play, "Box 2", "Buy Button"); }
            finally { StoreStandIn.AnswerPaid(false); StoreStandIn.owned.Clear(); }
            Assert.Equal("Golden Glow", box.title.text);
        }
    }

    [Fact]
    public void TheDefaultItemComesFirstWhateverItsSortOrder()
    {
        using (Play play = new Play())
        {
            play.ToRoom();
            DefinitionManager.Instance.purchaseDefinition.purchasableItems.Find(i => i.GetPurchasableID() == "walls_linen").sortOrder = 9;
            Tap(play, "Menu Button", "Room Button", "Walls Button");
            Assert.Equal("Linen", Title("Box 0"));
        }
    }

    [Fact]
    public void OtherOptionsToggleSoundAndMusicAndSave()
    {
        using (Play play = new Play())
        {
            play.ToRoom();
            Tap(play, "Menu Button", "Options Button", "Sound Button", "Music Button");
            string screen = play.Screen();
            Assert.Contains("\"Sound OFF\"", screen);
            Assert.Contains("\"Music OFF\"", screen);
            // Sound off disables the click AudioSource itself, while music off only stops
            // musicMain from playing.
            Assert.False(Session.Find("menuClick").GetComponent<AudioSource>().enabled);
            Assert.False(Session.Find("musicMain").GetComponent<AudioSource>().isPlaying);
            Tap(play, "Other Options Group/Close Button");
            play.Restart();
            // After the restart the music must stay stopped and the options must still read Sound
            // OFF, so both toggles were saved.
            play.ToRoom();
            Assert.False(Session.Find("musicMain").GetComponent<AudioSource>().isPlaying);
            Tap(play, "Menu Button", "Options Button");
            Assert.Contains("\"Sound OFF\"", play.Screen());
        }
    }

    [Fact]
    public void PrivacyOptionsShowTheOptOutStateAndOpenTheLinks()
    {
        using (Play play = new Play())
        {
            play.ToRoom();
            // The opened links are cleared first so the assertion sees only those this test opens,
            // in tap order.
            Application.openedUrls.Clear();
            Tap(play, "Menu Button", "Privacy Button");
            Assert.Contains("Access may be blocked", play.Screen());
            Tap(play, "Privacy Options(Clone)/Policy Button", "Privacy Options(Clone)/Terms of Use Button", "Privacy Options(Clone)/Opt-out Button");
            Assert.Equal(new[] { Privacy.POLICY_URL, Privacy.TERMS_URL, Privacy.optOut.url }, Application.openedUrls);
            Tap(play, "Privacy Options(Clone)/Close Button");
            play.Do("key escape", "wait 0.5");
            Assert.Contains("Credits Button", play.Screen());
        }
    }

    [Fact]
    public void CreditsScrollAndOpenTheSocialLinks()
    {
        using (Play play = new Play())
        {
            play.ToRoom();
            Application.openedUrls.Clear();
            Tap(play, "Menu Button", "Credits Button");
            Transform credits = Session.Find("Scroll Credits").transform;
            float from = credits.position.y;
            play.Do("wait 1");
            // The credits rise about one unit per second: after a one-second wait the rise must
            // lie between 0.9 and 1.1.
            Assert.InRange(credits.position.y - from, 0.9f, 1.1f);
            Tap(play, "Instagram Button", "Credits Group/Close Button");
            Assert.Single(Application.openedUrls);
            Assert.DoesNotContain("Thank you for playing", play.Screen());
        }
    }

    [Fact]
    public void TheInteractionMenuReplaysTheTutorial()
    {
        using (Play play = new Play())
        {
            play.ToRoom();
            string line = "Write whatever is on your mind";
            play.Do("click \"Journal Button\"");
            // Opening the journal for the first time shows its tutorial line; ToRoom taps through
            // it, and How to play must bring it back.
            play.WaitFor(line);
            play.ToRoom();
            Assert.DoesNotContain(line, play.Screen());
            Tap(play, "Menu Button", "How to play");
            play.WaitFor(line);
        }
    }

    [Fact]
    public void DebugContinueKeepsTheSaveAndResetStartsAfresh()
    {
        using (Play play = new Play())
        {
            play.ToRoom();
            Tap(play, "Debug Button", "Continue");
            // Continue keeps the save, so the first-run room tutorial does not return.
            Assert.DoesNotContain("This is your room.", play.Do("wait 1", "show"));
            play.ToRoom();
            Assert.Contains("Journal Button", play.Screen());
            Tap(play, "Debug Button", "Reset Save Game");
            // Reset Save Game starts afresh, so the first-run tutorial line comes back.
            play.WaitFor("This is your room.");
        }
    }
}
