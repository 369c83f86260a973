// The Resources prefabs (Resources.Load by the path the code names) and the game data they carry.
using UnityEngine;

public static partial class Scenes
{
    static void RegisterPrefabs()
    {
    }
}
