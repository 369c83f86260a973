// Stand-in for the uSky sky system's uSkyManager: holds the time of day; nothing is drawn.
using UnityEngine;

public class uSkyManager : MonoBehaviour
{
    /// <summary>The time of day in hours, 0 to 24.</summary>
    public float Timeline = 12f;
}
