/*
 * Picks random spawn points for players, items, cars and boats around tagged marker objects
 * gathered once in Awake. Each getter picks one marker of its kind at random, adds a small random
 * offset in that marker's local space and lifts the result above it.
 */
using UnityEngine;

public class SpawnMan : Photon.MonoBehaviour {

	// Singleton instance.
	private static SpawnMan s_Instance = null;

	GameObject[] spawnAreasPlayer;
	GameObject[] spawnAreasInventory;
	GameObject[] spawnAreasCar;
	GameObject[] spawnAreasBoat;

	// initiate space areas from map
	void Awake() {

		// Markers are gathered only here, so ones added or tagged later are never used; each array
		// needs at least one marker before its getter is called.
		spawnAreasPlayer = GameObject.FindGameObjectsWithTag("spawnPlayer");
		spawnAreasInventory = GameObject.FindGameObjectsWithTag("spawnInventory");
		spawnAreasCar = GameObject.FindGameObjectsWithTag("spawnCar");
		spawnAreasBoat = GameObject.FindGameObjectsWithTag("spawnBoat");
	}

	public static SpawnMan instance
	{
		get {
			if (s_Instance == null) {
				s_Instance = FindObjectOfType(typeof(SpawnMan)) as SpawnMan;
			}

			// Object not found, create a temporary one.
			if (s_Instance == null) {
				GameObject aObject = new GameObject("SpawnMan");
				s_Instance = aObject.AddComponent(typeof(SpawnMan)) as SpawnMan;
				Debug.Log("Could not locate an SpawnMan object.  AManager was Generated Automaticly.");
			}

			return s_Instance;
		}
	}

	public Vector3 spawnPlayerPosition() { 


		int rand = Random.Range (0, spawnAreasPlayer.Length);
		// The offset spans ±5 on x and z and ±1 on y, halved below to ±2.5 and ±0.5;
		// TransformPoint then applies the marker's rotation, scale and position. Example: a marker
		// at (100,0,50), unrotated, unit scale, with offset (4,0,-2) gives (102,0,49), and the +1
		// makes (102,1,49).
		Vector3 randomSpot = new Vector3 (Random.Range (-5f, 5f), Random.Range(-1f, 1f), Random.Range (-5f, 5f));
		randomSpot = spawnAreasPlayer[rand].transform.TransformPoint(randomSpot * .5f);
		randomSpot.y += 1;

		return randomSpot;
	}

	public Vector3 spawnInventoryPosition() { 

		int rand = Random.Range (0, spawnAreasInventory.Length);
		// Items use a tighter ±0.5 cube around their marker.
		Vector3 randomSpot = new Vector3 (Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f));
		randomSpot = spawnAreasInventory[rand].transform.TransformPoint(randomSpot * .5f);
		randomSpot.y += 1;

		return randomSpot;
	}

	public Vector3 spawnCarPosition() { 

		int rand = Random.Range (0, spawnAreasCar.Length);
		Vector3 randomSpot = new Vector3 (Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f));
		randomSpot = spawnAreasCar[rand].transform.TransformPoint(randomSpot * .5f);
		// Vehicles are lifted 2 units instead of the 1 used for players and items.
		randomSpot.y += 2;

		return randomSpot;
	}

	public Vector3 spawnBoatPosition() { 

		int rand = Random.Range (0, spawnAreasBoat.Length);
		Vector3 randomSpot = new Vector3 (Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f));
		randomSpot = spawnAreasBoat[rand].transform.TransformPoint(randomSpot * .5f);
		randomSpot.y += 2;

		return randomSpot;
	}


	void dd(string msg){
	}

}
