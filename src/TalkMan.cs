/*
 * Shows and hides a talk panel canvas through a scene-wide instance found or created on demand;
 * the canvas starts hidden, and openTalk and closeTalk switch it on and off.
 */
using UnityEngine;

public class TalkMan : Photon.MonoBehaviour {

	// Singleton instance.
	private static TalkMan s_Instance = null;
	public GameObject TalkCanvas;

	public static TalkMan instance
	{
		get {
			if (s_Instance == null) {
				s_Instance = FindObjectOfType(typeof(TalkMan)) as TalkMan;
			}

			// Object not found, create a temporary one.
			if (s_Instance == null) {
				GameObject aObject = new GameObject("TalkMan");
				s_Instance = aObject.AddComponent(typeof(TalkMan)) as TalkMan;
				Debug.Log("Could not locate an TalkMan object.  AManager was Generated Automaticly.");
			}

			return s_Instance;
		}
	}

	/// <summary>
	/// TalkCanvas must be assigned in the inspector; an instance created by the getter has none
	/// assigned.
	/// </summary>
	void Start() {
		// Initially Hide Canvas
		TalkCanvas.SetActive(false);
	}

	// Toggle Talk Widget
	public void openTalk() {
		TalkCanvas.SetActive(true);
	}

	public void closeTalk() {
		TalkCanvas.SetActive(false);
	}
}
