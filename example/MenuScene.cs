// The menu scene "testmenu", as the scene file would hold it.
using UnityEngine;

public static partial class Scenes
{
    static void BuildMenu()
    {
        Events();
    }
}
