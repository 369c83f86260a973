/*
 * Keeps the cars of the map with their driver and passenger seats and third-person camera focus
 * points, and decides who sits where. A seat request goes to the master client, which gives the
 * driver's seat when it is free, else the passenger seat, else answers "full"; the answer goes to
 * every client, so each keeps the same seat table: the asking player's GameManager gets
 * OnResultRequestSeat, the others place the remote player with remotePlayerInCar. Leaving works the
 * same way. The master places the cars at the car markers and sends their positions and seats to
 * players who join later. Every seat number is a car number, an index into cars; -1 means nobody.
 */
using UnityEngine;

public class VehicleMan : Photon.MonoBehaviour {

	static VehicleMan s_Instance;

	public Transform[] cars;
	public Transform[] carDriverSeats;
	public Transform[] carPassengerSeats;
	public Transform[] carsFocusTP;

	/// <summary>
	/// How far beside its seat a leaving player is set down: the driver to the car's left, the
	/// passenger to its right.
	/// </summary>
	public float exitDistance = 2f;

	/// <summary>
	/// The local player's seat: "driving", "passenger", or empty while on foot.
	/// </summary>
	public string localDriverState = string.Empty;

	// Player IDs in each car's seats, -1 for an empty seat.
	private int[] driverIDs;
	private int[] passengerIDs;

	public static VehicleMan instance {
		get {
			if (s_Instance == null)
			{
				s_Instance = FindObjectOfType(typeof(VehicleMan)) as VehicleMan;
			}

			if (s_Instance == null)
			{
				GameObject go = new GameObject("VehicleMan");
				s_Instance = go.AddComponent(typeof(VehicleMan)) as VehicleMan;
				Debug.Log("Could not locate an VehicleMan object.  AManager was Generated Automaticly.");
			}

			return s_Instance;
		}
	}

	// The seat table follows the cars array, all seats empty at first.
	void checkSeats()
	{
		if (driverIDs != null && driverIDs.Length == cars.Length)
			return;

		driverIDs = new int[cars.Length];
		passengerIDs = new int[cars.Length];
		for (int i = 0; i < cars.Length; i++)
		{
			driverIDs[i] = -1;
			passengerIDs[i] = -1;
		}
	}

	public int getCarNumber(string carName)
	{
		for (int i = 0; i < cars.Length; i++)
		{
			if (cars[i].name == carName)
				return i;
		}
		return -1;
	}

	public int getPlayerIDdriver(int carNumber)
	{
		checkSeats();
		return driverIDs[carNumber];
	}

	public int getPlayerIDpassenger(int carNumber)
	{
		checkSeats();
		return passengerIDs[carNumber];
	}

	public Vector3 getDriverSeatPosition(int carNumber)
	{
		return carDriverSeats[carNumber].position;
	}

	public Vector3 getPassengerSeatPosition(int carNumber)
	{
		return carPassengerSeats[carNumber].position;
	}

	public Vector3 getOutPositionDriver(int carNumber)
	{
		return carDriverSeats[carNumber].position - cars[carNumber].right * exitDistance;
	}

	public Vector3 getOutPositionPassenger(int carNumber)
	{
		return carPassengerSeats[carNumber].position + cars[carNumber].right * exitDistance;
	}

	//---------------------------
	//  SEATS
	//---------------------------

	public void requestSeat(int playerID, int carNumber)
	{
		photonView.RPC("rpc_requestSeat", PhotonTargets.MasterClient, playerID, carNumber);
	}

	[PunRPC]
	void rpc_requestSeat(int playerID, int carNumber)
	{
		checkSeats();

		string seatState = "full";
		if (driverIDs[carNumber] == -1)
		{
			seatState = "driving";
		}
		else if (passengerIDs[carNumber] == -1)
		{
			seatState = "passenger";
		}

		photonView.RPC("rpc_resultRequestSeat", PhotonTargets.All, playerID, carNumber, seatState);
	}

	[PunRPC]
	void rpc_resultRequestSeat(int playerID, int carNumber, string seatState)
	{
		checkSeats();

		if (seatState == "driving")
			driverIDs[carNumber] = playerID;
		if (seatState == "passenger")
			passengerIDs[carNumber] = playerID;

		if (playerID == PhotonNetwork.player.ID)
		{
			if (seatState != "full")
				localDriverState = seatState;
			GameManager.instance.OnResultRequestSeat(carNumber, seatState);
		}
		else if (seatState != "full")
		{
			GameObject remoteplayer = getPlayerGO(playerID);
			if (remoteplayer != null)
				GameManager.instance.remotePlayerInCar(remoteplayer, seatState, carNumber);
		}
	}

	public void requestLeaveSeat(int playerID, int carNumber, string driveState)
	{
		photonView.RPC("rpc_requestLeaveSeat", PhotonTargets.MasterClient, playerID, carNumber, driveState);
	}

	[PunRPC]
	void rpc_requestLeaveSeat(int playerID, int carNumber, string driveState)
	{
		photonView.RPC("rpc_resultRequestLeaveSeat", PhotonTargets.All, playerID, carNumber, driveState);
	}

	[PunRPC]
	void rpc_resultRequestLeaveSeat(int playerID, int carNumber, string driveState)
	{
		checkSeats();

		if (driverIDs[carNumber] == playerID)
			driverIDs[carNumber] = -1;
		if (passengerIDs[carNumber] == playerID)
			passengerIDs[carNumber] = -1;

		if (playerID == PhotonNetwork.player.ID)
		{
			localDriverState = string.Empty;
			GameManager.instance.OnResultRequestLeaveSeat();
		}
		else
		{
			GameObject remoteplayer = getPlayerGO(playerID);
			if (remoteplayer != null)
				GameManager.instance.remotePlayerOutCar(remoteplayer, driveState, carNumber);
		}
	}

	// A player who leaves the game frees the seat they held.
	void OnPhotonPlayerDisconnected(PhotonPlayer oldPlayer)
	{
		checkSeats();
		for (int i = 0; i < cars.Length; i++)
		{
			if (driverIDs[i] == oldPlayer.ID)
				driverIDs[i] = -1;
			if (passengerIDs[i] == oldPlayer.ID)
				passengerIDs[i] = -1;
		}
	}

	// The player object owned by playerID, null if there is none.
	GameObject getPlayerGO(int playerID)
	{
		foreach (NetworkPlayerMove p in NetworkPlayerMove.AllPlayersByViewId.Values)
		{
			if (p != null && p.photonView.ownerId == playerID)
				return p.gameObject;
		}
		return null;
	}

	//---------------------------
	//  DRIVING
	//---------------------------

	public void setInputs(float leftvert, float lefthorz, float rightvert, float righthorz, int carNumber)
	{
		cars[carNumber].GetComponent<CarUserControl>().setInputs(leftvert, lefthorz, rightvert, righthorz);
	}

	// Brings the car to rest where it is and tells the others where that is.
	public void stopCar(int carNumber)
	{
		cars[carNumber].GetComponent<CarUserControl>().setInputs(0f, 0f, 0f, 0f);
		photonView.RPC("rpc_stopCar", PhotonTargets.Others, carNumber, cars[carNumber].position, cars[carNumber].rotation);
	}

	[PunRPC]
	void rpc_stopCar(int carNumber, Vector3 pos, Quaternion rot)
	{
		cars[carNumber].position = pos;
		cars[carNumber].rotation = rot;
	}

	// Parented to the car, so while one no-fuel sound plays further requests are dropped.
	public void nofuelSound(int carNumber)
	{
		SoundManager.instance.playSound("nofuel", cars[carNumber].position, 1f, 1f, false, cars[carNumber]);
	}

	//---------------------------
	//  POSITIONS
	//---------------------------

	// Master only: each car goes to a car marker.
	public void spawnCars()
	{
		for (int i = 0; i < cars.Length; i++)
		{
			cars[i].position = SpawnMan.instance.spawnCarPosition();
		}
		GameManager.instance.OnGotVehicles();
	}

	// Master only: the new player pid gets every car's place and seats.
	public void sendCarPositions(int pid)
	{
		checkSeats();
		for (int i = 0; i < cars.Length; i++)
		{
			photonView.RPC("rpc_sendCarPosition", PhotonTargets.Others, pid, i, cars[i].position, cars[i].rotation, driverIDs[i], passengerIDs[i]);
		}
	}

	[PunRPC]
	void rpc_sendCarPosition(int pid, int carNumber, Vector3 pos, Quaternion rot, int driverID, int passengerID)
	{
		if (PhotonNetwork.player.ID != pid)
			return;

		checkSeats();
		cars[carNumber].position = pos;
		cars[carNumber].rotation = rot;
		driverIDs[carNumber] = driverID;
		passengerIDs[carNumber] = passengerID;

		GameObject remoteplayer = getPlayerGO(driverID);
		if (driverID != -1 && remoteplayer != null)
			GameManager.instance.remotePlayerInCar(remoteplayer, "driving", carNumber);

		remoteplayer = getPlayerGO(passengerID);
		if (passengerID != -1 && remoteplayer != null)
			GameManager.instance.remotePlayerInCar(remoteplayer, "passenger", carNumber);

		GameManager.instance.OnGotVehicles();
	}
}
