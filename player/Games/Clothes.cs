using UnityEngine;
using UnityEngine.UI;
using static Kit;

public static partial class Scene
{
    static GameObject ClothesPrefab()
    {
        return null;
    }
}
