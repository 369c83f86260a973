using UnityEngine;

public class MoneyMan : MonoBehaviour
{
    private static MoneyMan s_Instance = null;

	// Just here for player persistance if we watch a player despawn our money will go back to what it was before we
	// went into the spectator cam
	public int zcoins;

    public static MoneyMan instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = FindObjectOfType(typeof(MoneyMan)) as MoneyMan;
            }

            if (s_Instance == null)
            {
                GameObject go = new GameObject("MoneyMan");
                s_Instance = go.AddComponent(typeof(MoneyMan)) as MoneyMan;
                Debug.Log("Could not locate an MoneyMan object.  AManager was Generated Automaticly.");
            }

            return s_Instance;
        }
    }
}
