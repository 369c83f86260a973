// The game level "main", as the scene file would hold it.
using UnityEngine;

public static partial class Scenes
{
    static void BuildLevel()
    {
        Events();
    }
}
