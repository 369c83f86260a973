/*
 * The network side of a player, on the Player prefab. Every living player, local or remote, is
 * listed in AllPlayersByViewId under its PhotonView's viewID, where zombies and wildlife look for
 * them. The owner's copy sends its position, rotation, seat state (0 walking, 1 driving,
 * 2 passenger) and car number through OnPhotonSerializeView; a driver sends the car's place
 * instead. The remote copies glide toward what arrives: a walking player moves itself, a driver
 * moves the car it drives, a passenger rides its seat. die takes the player out of the list on
 * every client, so nothing hunts a dead player.
 */
using UnityEngine;
using System.Collections.Generic;

public class NetworkPlayerMove : Photon.MonoBehaviour {

	public static Dictionary<int, NetworkPlayerMove> AllPlayersByViewId = new Dictionary<int, NetworkPlayerMove>();

	public GameObject remoteCollider;	// the collider others hit this player by
	public GameObject weaponBone;		// where a held item is attached

	public float smoothing = 10f;		// how fast a remote copy closes the gap, per second

	private int viewID;
	private bool dead = false;
	private bool gotUpdate = false;

	private Vector3 netPos;
	private Quaternion netRot = Quaternion.identity;
	private int netState = 0;
	private int netCar = -1;

	void Awake()
	{
		viewID = photonView.viewID;
		AllPlayersByViewId[viewID] = this;
	}

	void OnDestroy()
	{
		NetworkPlayerMove listed;
		if (AllPlayersByViewId.TryGetValue(viewID, out listed) && ReferenceEquals(listed, this))
		{
			AllPlayersByViewId.Remove(viewID);
		}
	}

	public void die()
	{
		photonView.RPC("rpc_die", PhotonTargets.All);
	}

	[PunRPC]
	void rpc_die()
	{
		dead = true;
		AllPlayersByViewId.Remove(viewID);
		if (!photonView.isMine)
		{
			remoteCollider.SetActive(false);
		}
	}

	void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		if (photonView.isMine)
		{
			LocalPlayerMove lmove = GetComponent<LocalPlayerMove>();
			netState = lmove.pstate;
			netCar = lmove.carNumber;
			if (netState == 1)
			{
				netPos = lmove.mypos;
				netRot = lmove.myrot;
			}
			else
			{
				netPos = transform.position;
				netRot = transform.rotation;
			}
		}

		stream.Serialize(ref netPos);
		stream.Serialize(ref netRot);
		stream.Serialize(ref netState);
		stream.Serialize(ref netCar);

		if (!photonView.isMine)
		{
			gotUpdate = true;
		}
	}

	void Update()
	{
		if (photonView.isMine || dead || !gotUpdate)
			return;

		float t = smoothing * Time.deltaTime;

		if (netState == 0)
		{
			// Walking; a player still seated waits for remotePlayerOutCar to set them down.
			if (transform.parent == null)
			{
				transform.position = Vector3.Lerp(transform.position, netPos, t);
				transform.rotation = Quaternion.Slerp(transform.rotation, netRot, t);
			}
		}
		else if (netState == 1 && netCar >= 0)
		{
			Transform car = VehicleMan.instance.cars[netCar];
			car.position = Vector3.Lerp(car.position, netPos, t);
			car.rotation = Quaternion.Slerp(car.rotation, netRot, t);
		}
	}
}
