/*
 * Each LateUpdate, once the local player exists, this places the minimap camera 800 units above
 * the player's x and z and points it straight down.
 */
using UnityEngine;

public class MinimapCamera : MonoBehaviour
{
    void Start()
    {

    }

    void LateUpdate()
    {
        if (PlayerManager.instance.player != null) {
            transform.position = new Vector3(
                PlayerManager.instance.player.transform.position.x, 
                800, // Height from the ground
                PlayerManager.instance.player.transform.position.z);
            transform.rotation = Quaternion.Euler(90, 0, 0);
        }
    }
}
