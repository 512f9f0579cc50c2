using System.Linq;
using UnityEngine;
using Xunit;

public class ClothesTests
{
    static ClothesTileController[] Tiles() { return Object.FindObjectsOfType<ClothesTileController>(); }

    /// <summary>One finger traced through the two rows of a first board (one colour), then lifted.</summary>
    public static void Trace(Play play)
    {
        play.Do("touch \"Clothes Tile Inst 4 00\"");
        for (int i = 1; i < 10; i++) Assert.Equal("", play.Do("move \"Clothes Tile Inst " + (4 + i / 5) + " 0" + (i < 5 ? i : 9 - i) + "\""));
        play.Do("release");
    }

    /// <summary>A first board traced; the next board follows the voice line.</summary>
    static void TraceBoard(Play play)
    {
        Trace(play);
        play.WaitFor("Voice Background");
        play.Do("wait 0.5", "click \"Voice Background\"", "wait 1");
    }

    [Fact]
    public void AChainClearsTheBoardIsSavedAsTracedAndANewBoardStarts()
    {
        using (Play play = new Play())
        {
            play.ToRoom();
            play.Open("Clothes", "DEBUG_ADD_DAY");
            Assert.Equal(10, Tiles().Count(t => t.state == ClothesTileState.Idle));
            // The chain's sound is pitched by the row's note in the default melody as long as the board is high (6 rows).
            TraceBoard(play);
            Assert.True(GameState.Instance.state.clothesTraced);
            Assert.Equal(1, GameState.Instance.FindSelfCareObjectState("Clothes".GetHashCode()).totalUses);
            Assert.Equal(10, Tiles().Count(t => t.state == ClothesTileState.Idle));

            Assert.Contains("Bold | 0.99", play.CustomizationPage("Customization 0"));
            play.CloseGame(1.5f);
            Assert.Contains("Clothes Button", play.Screen());
            Assert.DoesNotContain("Customization 0", play.Screen());
            play.Restart();
            Assert.True(GameState.Instance.state.clothesTraced);
        }
    }

    [Fact]
    public void TissuesComeOnTheThirdBoardInTheirOwnColours()
    {
        using (Play play = new Play())
        {
            play.ToRoom();
            play.Open("Clothes", "DEBUG_ADD_DAY");
            TraceBoard(play);
            TraceBoard(play);
            Assert.Contains(Tiles(), t => t.state == ClothesTileState.Disabled);
        }
    }
}
