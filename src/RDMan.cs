/*
 * Ragdolls of dead players. requestRagdoll has every client lay a copy of ragdollPrefab where the
 * player died, named "ragdoll" and the player's ID; the master keeps sending the ragdolls lying
 * about, at their present places, to each player who joins later.
 */
using UnityEngine;
using System.Collections.Generic;

public class RDMan : Photon.MonoBehaviour {

	static RDMan s_Instance;

	public GameObject ragdollPrefab;

	private List<GameObject> ragdolls = new List<GameObject>();

	public static RDMan instance {
		get {
			if (s_Instance == null)
			{
				s_Instance = FindObjectOfType(typeof(RDMan)) as RDMan;
			}

			if (s_Instance == null)
			{
				GameObject go = new GameObject("RDMan");
				s_Instance = go.AddComponent(typeof(RDMan)) as RDMan;
				Debug.Log("Could not locate an RDMan object.  AManager was Generated Automaticly.");
			}

			return s_Instance;
		}
	}

	public void requestRagdoll(int playerID, Vector3 pos, Quaternion rot)
	{
		photonView.RPC("rpc_createRagdoll", PhotonTargets.All, "ragdoll" + playerID, pos, rot);
	}

	[PunRPC]
	void rpc_createRagdoll(string rdname, Vector3 pos, Quaternion rot)
	{
		GameObject rd = (GameObject)Instantiate(ragdollPrefab, pos, rot);
		rd.name = rdname;
		ragdolls.Add(rd);
	}

	// Master only: the new player pid gets every ragdoll still lying about.
	public void sendRagDollPositions(int pid)
	{
		ragdolls.RemoveAll(rd => rd == null);
		foreach (GameObject rd in ragdolls)
		{
			photonView.RPC("rpc_sendRagDollPosition", PhotonTargets.Others, pid, rd.name, rd.transform.position, rd.transform.rotation);
		}
	}

	[PunRPC]
	void rpc_sendRagDollPosition(int pid, string rdname, Vector3 pos, Quaternion rot)
	{
		if (PhotonNetwork.player.ID == pid)
		{
			rpc_createRagdoll(rdname, pos, rot);
		}
	}
}
