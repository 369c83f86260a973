/*
 * Sets the colour and visibility of one player's minimap icon. The local player's icon is white.
 * Other players start grey and are checked once a second: a ray decides whether the icon shows,
 * and the friends list decides whether it turns green.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class MinimapIconPlayer : MonoBehaviour
{
    public GameObject parentPlayer;

    void Start()
    {
        if (parentPlayer == PlayerManager.instance.player)
        {
            GetComponent<Image>().color = Color.white;
        }
        else
        {
            GetComponent<Image>().color = Color.grey;

            // Set the player parent player color to green after found out they are a friend
            StartCoroutine("CheckDistanceToLocal");
        }
    }

    // This method uses raycasts to local player
    IEnumerator CheckDistanceToLocal()
    {   
        // The loop ends when the tracked player is destroyed or the icon becomes inactive.
        while (parentPlayer != null && gameObject != null && gameObject.activeInHierarchy)
        {
            if (PlayerManager.instance.player == null)
                yield return new WaitForSeconds(1);
            else
            {
                Vector3 origin = parentPlayer.transform.position;
                Vector3 dir = PlayerManager.instance.player.transform.position - parentPlayer.transform.position;

                Ray r = new Ray(origin, dir.normalized);

                RaycastHit info;
                // A ray is cast from this player toward the local player, up to 5000 units. The
                // icon is visible only when the first collider hit belongs to the local player's
                // own GameObject.
                GetComponent<Image>().enabled = Physics.Raycast(r, out info, 5000) && info.collider.gameObject == PlayerManager.instance.player;

                if (ChatMan.instance != null && parentPlayer.GetComponent<PhotonView>() != null && parentPlayer.GetComponent<PhotonView>().owner != null)
                {
                    // The check runs every pass, so the icon turns green or back to grey as the
                    // owner's name is added to or removed from the friends list.
                    if (ChatMan.instance.friendsList.Contains(parentPlayer.GetComponent<PhotonView>().owner.name))
                    {
                        GetComponent<Image>().color = Color.green;
                    }
                    else
                    {
                        GetComponent<Image>().color = Color.grey;
                    }
                }

                yield return new WaitForSeconds(1);
            }
        }
    }
}
