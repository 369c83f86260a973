/*
 * Opens the pause menu when the game loses focus during play. pauseReason tells why a pause may
 * come ("press escape", "press menu", or "chat" and "shop" while those screens take the focus on
 * purpose); OnApplicationPause(true) opens the pause menu only while GameManager is playing.
 */
using UnityEngine;

public class FocusMan : MonoBehaviour {
	private static FocusMan s_Instance;
	public string pauseReason = string.Empty;

	public static FocusMan instance
	{
		get {
			if (s_Instance == null) {
				s_Instance = FindObjectOfType(typeof(FocusMan)) as FocusMan;
			}

			if (s_Instance == null) {
				GameObject aObject = new GameObject("FocusMan");
				s_Instance = aObject.AddComponent(typeof(FocusMan)) as FocusMan;
				Debug.Log("Could not locate an FocusMan object.  FocusMan was Generated Automaticly.");
			}

			return s_Instance;
		}
	}

	public void OnApplicationPause(bool pauseStatus)
	{
		if (!pauseStatus) {
			return;
		}
		// Found, not made: the menu scene has no GameManager.
		GameManager gm = FindObjectOfType(typeof(GameManager)) as GameManager;
		if (gm != null && gm.state == "playing") {
			Debug.Log("Pause: " + (pauseReason == string.Empty ? "application paused" : pauseReason));
			gm.OnButtonMenuClick();
		}
	}
}
