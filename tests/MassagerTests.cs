/*
 * One massager test: a finger sweeps the shape row by row, which must clear enough of it to
 * complete and show the completion overlay, after which the shape is refilled for a new round.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MassagerTests
{
    /// <summary>Rubbed clear with a finger, the shape (its stencil as many pixels as the game counts) completes, flashes the overlay and restarts.</summary>
    [Fact]
    public void ShapeRubbedClearCompletesAndRestarts()
    {
        using (Play play = new Play())
        {
            play.ToRoom();
            play.Open("Massager");
            Image shape = Session.Find("Touch Receiver").GetComponent<Image>();
            Vector2 size = shape.rectTransform.sizeDelta;
            List<string> rub = new List<string> { "touch 540 960" };
            // Rows run 90 units apart from the bottom edge until y reaches a step past the top, so
            // for a 600-high shape y is -300, -210, and so on up to 330; each row goes from the
            // left edge to the right edge around the centre at 540, 960.
            for (float y = -size.y / 2; y < size.y / 2 + 90; y += 90)
            {
                rub.Add("move " + (540 - size.x / 2) + " " + (960 + y));
                rub.Add("move " + (540 + size.x / 2) + " " + (960 + y));
            }
            rub.Add("release");
            play.Do(rub.ToArray());
            Assert.True(Session.Find("Massager Completion").GetComponent<CanvasGroup>().alpha > 0f);
            play.WaitFor("Tap to continue");
            play.Do("click \"Voice Background\"", "wait 1");
            // After the next round starts, the centre pixel's alpha is back to 1, so the
            // rubbed-out texture was filled again.
            Assert.Equal(1f, ((Texture2D)shape.material.mainTexture).GetPixel((int)size.x / 2, (int)size.y / 2).a);

            Assert.Contains("Meadow", play.CustomizationPage("Scenes"));
            play.CloseGame(2);
            Assert.DoesNotContain("Massager Game", play.Screen());
            Assert.Contains("Massager Button", play.Screen());
        }
    }
}
