using UnityEngine;
using UnityEngine.UI;
using static Kit;

public static partial class Scene
{
    /// <summary>
    /// A mini-game prefab's root: an inactive canvas whose CanvasGroup is the game's interaction
    /// canvas, with the SelfCareMiniGame and the game's own component on it.
    /// </summary>
    static GameObject MiniGame<T>(string name, SelfCareMiniGameId id, out T game) where T : Component
    {
        GameObject root = Root(Canvas(name, 5), false);
        Backdrop(name + " Background", root.transform, new Color(0.95f, 0.93f, 0.9f));
        SelfCareMiniGame miniGame = root.AddComponent<SelfCareMiniGame>();
        miniGame.gameId = id;
        miniGame.interactionCanvas = root.GetComponent<CanvasGroup>();
        game = root.AddComponent<T>();
        return root;
    }

    static GameObject JournalPrefab()
    {
        JournalGame journal;
        GameObject root = MiniGame("Journal Game", SelfCareMiniGameId.Journal, out journal);
        journal.closeButton = Button("Close Journal", root.transform, 0, -800, journal, "OnCloseButton", label: "Close").gameObject;
        journal.questions = Ui("Questions", root.transform, 0, 600, 900, 100, typeof(Image), typeof(Dropdown)).GetComponent<Dropdown>();
        journal.questions.options.AddRange(new[] { new Dropdown.OptionData("What made you smile today?"), new Dropdown.OptionData("What are you grateful for?"), new Dropdown.OptionData("What would you like to let go of?") });
        journal.answer = Ui("Answer", root.transform, 0, 0, 900, 800, typeof(Image), typeof(InputField)).GetComponent<InputField>();
        return root;
    }
}
