/*
 * When another player's collider enters this trigger, the death camera is pointed at them; the
 * local player, whose object is named playerID plus its own Photon ID, is ignored.
 */
using UnityEngine;

public class CamTarget : MonoBehaviour
{
   
    void OnTriggerEnter (Collider theCollider)
    {
        if (theCollider.tag == "Player")
        {
            if (theCollider.name != "playerID" + PhotonNetwork.player.ID)
            {
                GameManager.instance.setCameraDieTarget(theCollider.transform);
            }
        }
    }
}
