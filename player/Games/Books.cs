/*
 * Builds the books mini-game: two full-screen feedback images, a slot-backing layer and, in front
 * of it, a board with 24 slot and letter pairs. Each slot is linked to its own letter, and the
 * pairs are handed to BooksGame as two row lists. Slot x positions are not set here; the game gets
 * a start x and a spacing instead. Three word packs are then added as customizations with shop
 * items.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Kit;

public static partial class Scene
{
    /// <summary>
    /// The books: two rows of twelve letter slots on a board, each slot with its own letter (named
    /// after the slot: "Letter 0-3" belongs in "Slot 0-3") that the game scatters over the board or
    /// puts in place. The slot backings lie behind the board and take no taps.
    /// </summary>
    static GameObject BooksPrefab()
    {
        BooksGame books;
        GameObject root = MiniGame("Books Game", SelfCareMiniGameId.Books, out books);
        Transform t = root.transform;
        Set(books, "background", t.Find("Books Game Background").GetComponent<Image>());
        Image moodFeedback = Image("Mood Feedback", t, 0, 0, Screen.width, Screen.height);
        moodFeedback.raycastTarget = false;
        Image boostMoodFeedback = Image("Boost Mood Feedback", t, 0, 0, Screen.width, Screen.height);
        boostMoodFeedback.raycastTarget = false;
        Set(books, "moodFeedback", moodFeedback);
        Set(books, "boostMoodFeedback", boostMoodFeedback);

        // Backings is created before Board, so under sibling order it draws behind the board.
        Transform backings = Ui("Slot Backings", t, 0, 0, 1000, 1400).transform;
        Transform board = Ui("Board", t, 0, 0, 1000, 1400).transform;
        // Twelve slots 80 apart centred on 0: -11 * 80 / 2 = -440, and 11 steps of 80 from there
        // reach 440.
        const int spacing = 80;
        Set(books, "slotStartX", -11 * spacing / 2);
        Set(books, "slotSpacingX", spacing);
        for (int row = 0; row < 2; row++)
        {
            List<GameObject> slots = new List<GameObject>();
            List<GameObject> slotImages = new List<GameObject>();
            for (int i = 0; i < 12; i++)
            {
                // Row 0 sits at y 40, row 1 at -40. Every slot in a row is created at x 0 and
                // every letter at (0, 0).
                float y = row == 0 ? 40 : -40;
                Image backing = Image("Slot Backing " + row + "-" + i, backings, 0, y, 76, 76);
                backing.raycastTarget = false;
                // Each backing is 76 square against the slot's 70, leaving a 3-unit border; with
                // its raycasts off, taps fall to the slot and letter above it.
                LetterSlotController slot = Image("Slot " + row + "-" + i, board, 0, y, 70, 70).gameObject.AddComponent<LetterSlotController>();
                GameObject letter = Ui("Letter " + row + "-" + i, board, 0, 0, 70, 70, typeof(CanvasGroup));
                LetterController letterController = letter.AddComponent<LetterController>();
                letterController.booksGameObject = root;
                Set(letterController, "block", Image("Block", letter.transform, 0, 0, 70, 70).gameObject);
                Image glyph = Image("Letter", letter.transform, 0, 0, 60, 60);
                glyph.raycastTarget = false;
                Set(letterController, "letter", glyph.gameObject);
                Set(letterController, "dissolveEffect", Ui("Dissolve Effect", letter.transform, 0, 0, 70, 70));
                Text label = letter.AddComponent<Text>();
                label.raycastTarget = false;
                Set(slot, "slotImage", backing.gameObject);
                // The slot's primaryTargetLetter is the letter made in the same iteration, so
                // "Slot r-i" is paired with "Letter r-i".
                Set(slot, "primaryTargetLetter", letter);
                Set(slot, "booksGameObject", root);
                Set(slot, "successVolume", 1f);
                Set(slot, "failVolume", 1f);
                Fill(slot, "successClip", "failClip");
                slots.Add(slot.gameObject);
                slotImages.Add(backing.gameObject);
            }
            // Field names are built from the row index: slots0, slots1, slotImages0, slotImages1.
            Set(books, "slots" + row, slots);
            Set(books, "slotImages" + row, slotImages);
        }

        BooksGameDefinition def = definitions.interactionDefinitions.booksGameDefinition;
        string[] packs = { "Kind", "Nature", "Stars" };
        Color[] colors = { new Color(0.95f, 0.9f, 0.85f), new Color(0.85f, 0.95f, 0.85f), new Color(0.2f, 0.2f, 0.35f) };
        for (int i = 0; i < packs.Length; i++)
        {
            // The id is the lower-cased pack name, e.g. "kind", used for the customization, the
            // sprite names and the shop item. The config path keeps the capitalised name,
            // "Books/Kind.txt".
            string id = packs[i].ToLower();
            def.customization.Add(new BooksGameDefinition.CustomizationDefinition { customizationID = id, background = colors[i], mood = Sprite("Books Mood " + id), boostMood = Sprite("Books Boost Mood " + id), config = Config("Books/" + packs[i] + ".txt") });
            GameItem("Books", CustomizationItemType.BooksWordPack, id, (PurchaseType)i, i, packs[i] + " words");
        }
        return root;
    }
}
