/*
 * Marks out a box-shaped zone that spawns and manages animals and registers itself by view id so
 * spawned animals can find it. Once a second it enables its child animals only while some player
 * is within 500 units and counts them by type. On the master client it spawns a Rabbit or Stag at
 * a random ground point when that type is below its cap and its respawn time has passed.
 * GetPointWithin finds ground points by raycasting down onto the terrain layer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(PhotonView))]
[RequireComponent(typeof(BoxCollider))]
public class WildlifeManager : MonoBehaviour {
	public static Dictionary<int, WildlifeManager> AllWildlifeManagersById = new Dictionary<int, WildlifeManager>();
	private PhotonView PView;
	BoxCollider SpawnArea;

	/// <summary>
	/// Indexed by AnimalType, with 0 for rabbits and 1 for stags; MasterLogic counts live animals
	/// by their Type as an index, so the length must cover every type present.
	/// </summary>
	public int[] MaxAnimals;
	public float MinRespawnTime;
	public float MaxRespawnTime;

	private void Start() {
		SpawnArea = GetComponent<BoxCollider>();
		PView = GetComponent<PhotonView>();
		StartCoroutine("MasterLogic");
		AllWildlifeManagersById.Add(PView.viewID, this);
	}

    private void OnDestroy() {
		AllWildlifeManagersById.Remove(PView.viewID);
    }

    /// <summary>
    /// Makes up to 20 tries. With a position, it takes a random flat direction and distance within
    /// the range and rejects samples outside the box. Without one, it samples the box evenly. Each
    /// sample starts at the box top and casts 500 units down.
    /// </summary>
    public Vector3 GetPointWithin(Vector3? currentPosition, float minimumSeparation, float maximumSeparation) {
		int repeats = 20;
		int count = 0;
		Vector3 p;
		Vector3 initialPos = currentPosition == null ? Vector3.zero : currentPosition.Value;
		while (count++ < repeats) {
			if (currentPosition != null) {
				float displacement = Random.Range(minimumSeparation, maximumSeparation);
				// Zeroing y and renormalizing turns the sphere sample into a flat direction.
				Vector3 r = Random.onUnitSphere;
				r.y = 0;
				r.Normalize();
				r *= displacement;
				p.x = currentPosition.Value.x + r.x;
				p.z = currentPosition.Value.z + r.z;
				p.y = SpawnArea.bounds.max.y;

				// This is a circular sampling of the spawn area. Force the basic sample
				if (p.x < SpawnArea.bounds.min.x || p.x > SpawnArea.bounds.max.x || p.z < SpawnArea.bounds.min.z || p.z > SpawnArea.bounds.max.z) {
					continue;
				}
			}
			else {
				p.x = Random.Range(SpawnArea.bounds.min.x, SpawnArea.bounds.max.x);
				p.z = Random.Range(SpawnArea.bounds.min.z, SpawnArea.bounds.max.z);
				p.y = SpawnArea.bounds.max.y;
			}


			if (Physics.Raycast(p, Vector3.down, out RaycastHit hit, 500.0f, 1 << LayerMask.NameToLayer("terrain"))) {

				p = hit.point;
				initialPos = p;

				if (currentPosition != null) {
					// The distance is checked again in 3D because the hit height changes it: 5
					// units sideways with a hit 4 units lower gives about 6.4.
					float d = (hit.point - currentPosition.Value).magnitude;
					if (currentPosition != null && (d < minimumSeparation || d > maximumSeparation))
						continue;

				}

				return p;
			}
		}
		// If all tries fail, it returns the last terrain hit, or else the given position, or zero
		// when none was given.
		return initialPos;
	}

	IEnumerator MasterLogic() {

		double[] nextAnimalSpawnTime = new double[MaxAnimals.Length];

		while (gameObject.activeInHierarchy) {
			yield return new WaitForSeconds(1.0f);

			// Find any player close-by. Set these animals as enabled
			bool enableAnimals = false;
			foreach (var p in NetworkPlayerMove.AllPlayersByViewId.Values) {
				// 250000 is 500 squared, so animals are active only while a player is within 500
				// units.
				if ((p.transform.position - transform.position).sqrMagnitude < 250000.0f) {
					enableAnimals = true;
					break;
				}
			}

			int[] liveAnimals = new int[MaxAnimals.Length];
			foreach (Transform t in transform) {
				Wildlife life = t.GetComponent<Wildlife>();
				if (life != null) {
					liveAnimals[(int)life.Type]++;
					// Deactivation stops each animal's Logic coroutine, and OnEnable restarts it.
					life.gameObject.SetActive(enableAnimals);
				}
			}


			// Master-client logic
			if (PhotonNetwork.isMasterClient == false) {
				for (int i = 0; i < MaxAnimals.Length; i++) {
					// Non-masters keep pushing the spawn times forward, so a client that becomes
					// master waits a full respawn delay before it spawns.
					nextAnimalSpawnTime[i] = PhotonNetwork.time + Random.Range(MinRespawnTime, MaxRespawnTime);
				}
			}
			else {
				for (int i = 0; i < MaxAnimals.Length; i++) {
					if (nextAnimalSpawnTime[i] < PhotonNetwork.time) {
						if (liveAnimals[i] < MaxAnimals[i]) {
							if (i == 0) {
								nextAnimalSpawnTime[i] = PhotonNetwork.time + Random.Range(MinRespawnTime, MaxRespawnTime);
								// The zone's view id goes in as instantiation data for
								// Wildlife.Start; with a null position the separation range is
								// ignored.
								PhotonNetwork.InstantiateSceneObject("Rabbit", GetPointWithin(null,0.0f,10000.0f), Quaternion.identity, 0, new object[] { PView.viewID });
							}
							else if (i == 1) {
								nextAnimalSpawnTime[i] = PhotonNetwork.time + Random.Range(MinRespawnTime, MaxRespawnTime);
								PhotonNetwork.InstantiateSceneObject("Stag", GetPointWithin(null, 0.0f, 10000.0f), Quaternion.identity, 0, new object[] { PView.viewID });
							}
							else {
								Debug.LogError("Unsupported animal type for instantiation");
							}
						}
					}
				}
			}
		} 
	}
}
