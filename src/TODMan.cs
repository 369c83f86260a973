/*
 * Gives scene-wide access to one TODMan, found in the scene or created on demand, which holds a
 * single inspector-assigned GameObject reference, tod.
 */
using UnityEngine;

public class TODMan : Photon.MonoBehaviour {

	// Singleton instance.
	private static TODMan s_Instance = null;

	public GameObject tod;

	// Singleton design
	public static TODMan instance
	{
		get {
			if (s_Instance == null) {
				s_Instance = FindObjectOfType(typeof(TODMan)) as TODMan;
			}

			// Object not found, create a temporary one.
			if (s_Instance == null) {
				GameObject aObject = new GameObject("TODMan");
				s_Instance = aObject.AddComponent(typeof(TODMan)) as TODMan;
				Debug.Log("Could not locate an TODMan object.  AManager was Generated Automaticly.");
			}

			return s_Instance;
		}
	}
}
