/*
 * Holds the static minimap instance that other scripts write location text into. Each frame it
 * shows the local player's position as coarse grid coordinates.
 */
using UnityEngine;
using UnityEngine.UI;

public class Minimap : MonoBehaviour
{
    public static Minimap Instance { get; private set; }

    public Text locationText;
    public Text coordianteText;

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        Instance = null;
    }

    void Update()
    {
        if (PlayerManager.instance != null && PlayerManager.instance.player != null)
        {
            var player = PlayerManager.instance.player;
            // x and z are divided by 100 and cast to int, which truncates toward zero. For
            // example, x = 250 and z = −150 show as "2, -1".
            coordianteText.text = ((int)(player.transform.position.x / 100)).ToString() + ", " + ((int)(player.transform.position.z / 100)).ToString();
        }
    }
}
