/*
 * Holds the game name, version, mode and room settings on one object that survives scene loads.
 * The instance getter returns an existing component or creates a new object holding one. Awake
 * claims the first instance, and Start destroys any later copy, so only one remains.
 */
using UnityEngine; 

public class photonVars : MonoBehaviour
{
	private static photonVars s_Instance;
	public string gameName="ExperimentZ";
	public string gameVersion="3";
	public string gameMode="SinglePlayer";
	public static int sessions;
	public string photonRoomName="Solo Explore";
	public string photonIntent="offline";

	public static photonVars instance
	{
		get
		{
			if (s_Instance == null)
			{
				s_Instance = FindObjectOfType(typeof (photonVars)) as photonVars;
			}

			if (s_Instance == null)
			{
				GameObject obj = new GameObject("photonVars");
				s_Instance = obj.AddComponent(typeof (photonVars)) as photonVars ;
				Debug.Log ("Could not locate an photonVars object.  AManager was Generated Automaticly.");
			}

			return s_Instance;
		}
	}

	public void Awake()
	{
		if(s_Instance == null){s_Instance = this;}
		DontDestroyOnLoad(transform.gameObject);
	}

	void  Start()
	{	
		if (s_Instance != this){Destroy(gameObject);return;}
	}
}
