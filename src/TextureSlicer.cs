/*
 * Cuts an n by n grid cell from a texture as a centered sprite; a 100-pixel-wide texture with n =
 * 3 gives 33-pixel cells, i and j counting cells from the bottom left.
 */
using UnityEngine;

public class TextureSlicer
{
  public static Sprite Slice(Texture2D texture, int n, int i, int j)
  {
    int dx = texture.width / n;
    int dy = texture.height / n;
    return Sprite.Create(texture, new Rect(i * dx, j * dy, dx, dy), new Vector2(0.5f, 0.5f));
  }
}
