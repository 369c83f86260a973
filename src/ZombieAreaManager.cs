/*
 * Zone controller that registers itself by view ID so spawned zombies can find it, then every two
 * seconds decides whether its zombies are active and whether to spawn more. On the master client
 * it activates the zombie container when the nearest player is within 250 units and tops up toward
 * ZombieCount with at most one zombie per tick. On other clients it shows or hides the container
 * based only on the local player's distance. Spawns are network scene objects carrying this zone's
 * view ID, which Zombie.Awake reads back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ZombieAreaManager : MonoBehaviour
{
    /// <summary>
    /// Registry that Zombie.Awake uses to find its zone from the instantiation data.
    /// </summary>
    public static Dictionary<int, ZombieAreaManager> AllZonesById = new Dictionary<int, ZombieAreaManager>();

    public PhotonView PView;
    public string ZombiePrefabName;
    public Transform WaypointsContainer;
    public Transform ZombiesContainer;

    public int ZombieCount;

    private void Start()
    {
        AllZonesById.Add(PView.viewID, this);
        StartCoroutine("MasterLogic");
    }

    private void OnDestroy()
    {
        AllZonesById.Remove(PView.viewID);
    }

    IEnumerator MasterLogic()
    {
        while (gameObject.activeInHierarchy)
        {
            yield return new WaitForSeconds(2);

            if (PhotonNetwork.isMasterClient)
            {
                // Zero doubles as "no player seen yet", so with no players it stays 0 and the zone
                // counts as near.
                float closestPlayerDistance = 0;

                foreach (var playerMove in NetworkPlayerMove.AllPlayersByViewId.Values)
                {
                    var diff = (this.transform.position - playerMove.transform.position);
                    float d = diff.sqrMagnitude;
                    if (closestPlayerDistance == 0 || d < closestPlayerDistance)
                    {
                        closestPlayerDistance = d;
                    }
                }

                if (closestPlayerDistance > 250 * 250)
                {
                    ZombiesContainer.gameObject.SetActive(false);
                }
                else
                {
                    if (!ZombiesContainer.gameObject.activeInHierarchy)
                    {
                        ZombiesContainer.gameObject.SetActive(true);
                    }

                    // At most one spawn per two-second tick, so filling 10 slots takes at least 20
                    // seconds.
                    if (ZombiesContainer.childCount < ZombieCount)
                    {
                        SpawnZombieIfPossible();
                    }
                }
            }
            else if (LocalPlayerMove.Instance != null)
            {
                if ((LocalPlayerMove.Instance.transform.position - transform.position).sqrMagnitude < 250 * 250)
                {
                    ZombiesContainer.gameObject.SetActive(true);
                }
                else
                {
                    ZombiesContainer.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Picks a random waypoint and spawns there only if the nearest player is between 20 units
    /// (squared 400) and 500 units away; with no players the distance stays 0 and nothing spawns,
    /// and a rejected pick waits for the next tick.
    /// </summary>
    private void SpawnZombieIfPossible()
    {
        var target = WaypointsContainer.GetChild(UnityEngine.Random.Range(0, WaypointsContainer.childCount));

        float closestPlayerDistance = 0;

        foreach (var playerMove in NetworkPlayerMove.AllPlayersByViewId.Values)
        {
            var diff = (target.position - playerMove.transform.position);
            float d = diff.sqrMagnitude;
            if (closestPlayerDistance == 0 || d < closestPlayerDistance)
            {
                closestPlayerDistance = d;
            }
        }

        if (closestPlayerDistance > 500 * 500)
        {
            return;
        }

        if (closestPlayerDistance < 400)
        {
            return;
        }

        // The zone's view ID in the instantiation data is what ties the new zombie to this zone.
        var zombie = PhotonNetwork.InstantiateSceneObject(ZombiePrefabName, target.transform.position, Quaternion.identity, 0, new object[] { PView.viewID});
    }
}
