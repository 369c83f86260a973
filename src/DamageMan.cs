/*
 * Routes each reported hit by weapon kind, and then by the name of the victim's layer, to the
 * matching damage path. Player damage goes to PlayerManager, animal damage goes to the animal's
 * own PhotonView on the master client, and zombie damage goes straight to its Zombie component.
 * Blood, debris and sound effects play locally and are mirrored to other clients through RPCs on
 * this object's photonView. Each effect is a single scene particle system or decal that is moved
 * to every new hit point. A counter shared by the gun, punch and melee paths tracks repeated hits
 * on one player and, past a per-weapon limit, calls PlayerManager.shieldFrom on every client.
 */
using UnityEngine;

public class DamageMan : Photon.MonoBehaviour
{
	/// <summary>
	/// Cached singleton backing the instance property.
	/// </summary>
	static DamageMan s_Instance;
	
	/// <summary>
	/// Scene-assigned effects; the code only moves and plays these shared objects and never spawns
	/// copies, so two hits close together use the same system at the latest position.
	/// </summary>
	public ParticleSystem PSbloodSpurt;
	public ParticleSystem PSbloodSpurtZombie;
	public ParticleSystem PSterrainSpurtGrass;
	public ParticleSystem PSterrainSpurtRock;
	public ParticleSystem PSterrainSpurtRoad;
	public ParticleSystem PSbulletDebris;
	public ParticleSystem PSgunshotSmoke;
	
	public GameObject decalTerrainGrass;
	public GameObject decalBulletHole;
	
	/// <summary>
	/// pkid holds the id of the player last hit and phits counts consecutive hits on that id; both
	/// persist between calls and are shared by the gun, punch and melee branches, so changing
	/// weapon on the same target keeps counting.
	/// </summary>
	int pkid=0;
	int phits = 0;
	int plastkid=-1;
	
	/// <summary>
	/// Returns the cached instance, else the first DamageMan found in the scene, else a new
	/// GameObject with a freshly added DamageMan whose public effect fields are unassigned.
	/// </summary>
	public static DamageMan instance {
		get {
			if (s_Instance == null)
			{
				s_Instance = FindObjectOfType(typeof(DamageMan)) as DamageMan;
			}
			
			if (s_Instance == null)
			{
				GameObject go = new GameObject("DamageMan");
				s_Instance = go.AddComponent(typeof(DamageMan)) as DamageMan;
				Debug.Log("Could not locate an DamageMan object.  AManager was Generated Automaticly.");
			}

			return s_Instance;
		}
	}	
	
	/// <summary>
	/// Dispatches first on weaponType and then on LayerMask.LayerToName of the victim's layer; any
	/// weapon type or layer name not listed falls through to a default that does nothing.
	/// </summary>
	public void hit(string weaponType, string weaponModel, int weaponPower, Vector3 pos, int ownerID, string ownerType,GameObject victimGO,Vector3 contactPoint,Vector3 hitnormal,float mag)
	{
		// Starts at 0 and is overwritten by every branch that targets a player before it is used.
		int victimplayerid = 0;

		int victimLayer = victimGO.layer;
		string victimLayerName = LayerMask.LayerToName(victimGO.layer);
		
		switch (weaponType)
		{
				
		case "gun":
		switch (victimLayerName)
			{
	
			case "animal":
				
				// Animal damage is sent to the master client through the animal's own PhotonView;
				// blood and sound are sent only to other clients, not shown locally here.
				PhotonView animalPV = victimGO.GetComponent<PhotonView>();
				animalPV.RPC("RegisterHit", PhotonTargets.MasterClient,weaponPower);
				photonView.RPC("rpc_showBloodSpurt",PhotonTargets.Others,contactPoint);
				photonView.RPC("rpc_playSound",PhotonTargets.Others,"meleeHit",contactPoint);
				break;
				
			case "player":
				// A hit on a child named "remoteCollider" is redirected to its parent, whose
				// PhotonView carries the owning player's id.
				if (victimGO.name == "remoteCollider") { // hack
					victimGO = victimGO.transform.parent.gameObject;
				}
				victimplayerid = victimGO.GetComponent<PhotonView>().ownerId;
				// Only the client whose player id equals ownerID shows blood, counts hits and
				// registers damage, so the hit is reported once rather than by every client that
				// sees it.
				if (ownerID == PhotonNetwork.player.ID) {
					showBloodSpurt (contactPoint);
					photonView.RPC ("rpc_showBloodSpurt", PhotonTargets.Others, contactPoint);
					// When ppturd on aa.instance is 1, power is forced to 50 and the counter is
					// left alone; otherwise a new victim id resets phits to 1 and a repeat hit
					// adds 1. Example: five gun hits on player 7 give phits 1 to 5, and the fifth
					// (over 4) calls shieldFrom(7) here and rpc_kiddam on the others, repeating on
					// each later hit.
					if (aa.instance.ppturd == 1) {
						weaponPower = 50;
												
					} else if (pkid != victimplayerid) {
						// first gun hit of this player

						pkid = victimplayerid;
						plastkid = victimplayerid;
						phits = 1;
						print ("start>>> hit player id " + pkid + " =" + phits);

					} else {
						phits += 1;
						print ("hit player id " + pkid + " =" + phits);
						if (phits > 4) {
							PlayerManager.instance.shieldFrom (victimplayerid);
							photonView.RPC ("rpc_kiddam", PhotonTargets.Others, victimplayerid);
						}
					}
						// Runs for every owned hit, after any change to weaponPower above.
						PlayerManager.instance.registerHit (weaponType, weaponModel, weaponPower, ownerID, ownerType, victimplayerid, "player");

					
				}
				break;

			// The vehicle is identified by its root GameObject name and its driver id is looked
			// up; an id of -1 means no driver, and then nothing is shown or registered.
			case "vehicledriver":
				string carname =victimGO.transform.root.gameObject.name;
				int carnumber = VehicleMan.instance.getCarNumber(victimGO.transform.root.gameObject.name);
				int driverid =  VehicleMan.instance.getPlayerIDdriver(carnumber);
				victimplayerid = driverid;
				if (ownerID == PhotonNetwork.player.ID && victimplayerid != -1) {
					showBloodSpurt (contactPoint);
					photonView.RPC ("rpc_showBloodSpurt", PhotonTargets.Others, contactPoint);
					PlayerManager.instance.registerHit (weaponType, weaponModel, weaponPower, ownerID, ownerType, victimplayerid, "player");
				}
				break;

			// Same flow as the driver case, but using the passenger seat's player id.
			case "vehiclepassenger":
				string carname2 =victimGO.transform.root.gameObject.name;
				int carnumber2 = VehicleMan.instance.getCarNumber(victimGO.transform.root.gameObject.name);
				int passengerid =  VehicleMan.instance.getPlayerIDpassenger(carnumber2);
				victimplayerid = passengerid;
				if (ownerID == PhotonNetwork.player.ID && victimplayerid != -1) {
							showBloodSpurt (contactPoint);
							photonView.RPC ("rpc_showBloodSpurt", PhotonTargets.Others, contactPoint);
							PlayerManager.instance.registerHit (weaponType, weaponModel, weaponPower, ownerID, ownerType, victimplayerid, "player");
						}
				break;
				
				// This collider sits under the player object, so the parent's PhotonView gives the
				// owner id.
				case "playercarcollider":
				victimGO = victimGO.transform.parent.gameObject;
				
				victimplayerid = victimGO.GetComponent<PhotonView>().ownerId;
				if (ownerID == PhotonNetwork.player.ID) {
					showBloodSpurt (contactPoint);
					photonView.RPC ("rpc_showBloodSpurt", PhotonTargets.Others, contactPoint);
					PlayerManager.instance.registerHit (weaponType, weaponModel, weaponPower, ownerID, ownerType, victimplayerid, "player");
				}
				break;
				
				case "xxx":
				if (PhotonNetwork.isMasterClient) {
					if (victimGO.tag=="shipNetwork") {
					}
				}
				break;
				
			case "terrain":
				break;
			case "staticobjects":
				// Only these tags produce debris and a bullet-hole decal; other static objects
				// show nothing.
				if (victimGO.tag=="prop-wood" || victimGO.tag=="house-wood" || victimGO.tag=="prop-metal" || victimGO.tag=="prop-rock" || victimGO.tag=="house-brick" || victimGO.tag=="car" || victimGO.tag=="road") {
					showBulletDebris(contactPoint,hitnormal);
					photonView.RPC("rpc_showBulletDebris",PhotonTargets.Others,contactPoint,hitnormal);
				}
				break;
			case "vehicles":
				showBulletDebris(contactPoint,hitnormal);
				photonView.RPC("rpc_showBulletDebris",PhotonTargets.Others,contactPoint,hitnormal);
				break;
				
			default :
				break;
			}
		break;
			
		case "zombie":
		switch (victimLayerName)
			{
			// Zombie attacks register damage on whichever client makes this call, with no ownerID
			// check, and play the hit sound only locally.
			case "player":
				victimplayerid = victimGO.GetComponent<PhotonView>().ownerId;
				SoundManager.instance.playSound("zombieHit",contactPoint, Random.Range(0.8f,1.2f), 1, false, null);
				showBloodSpurt(contactPoint);
				PlayerManager.instance.registerHit(weaponType,weaponModel,weaponPower,ownerID,ownerType,victimplayerid,"player");
				photonView.RPC("rpc_showBloodSpurt",PhotonTargets.Others,contactPoint);
				break;
				
			}
			break;
		case "playerpunch":
			switch (victimLayerName)
			{
				
			case "animal":
				
				PhotonView animalPV = victimGO.GetComponent<PhotonView>();
				print ("Animal hit");
				animalPV.RPC("RegisterHit", PhotonTargets.MasterClient,weaponPower);
				photonView.RPC("rpc_showBloodSpurt",PhotonTargets.Others,contactPoint);
				photonView.RPC("rpc_playSound",PhotonTargets.Others,"meleeHit",contactPoint);
			break;
				
			case "player":
				// Blood and the punch sound go to others on every call, but damage and the hit
				// counter below are handled only when the local player owns the hit.
				victimplayerid = victimGO.GetComponent<PhotonView>().ownerId;
					showBloodSpurt(contactPoint);
				photonView.RPC("rpc_showBloodSpurt",PhotonTargets.Others,contactPoint);
				
				// play player hurt sound
				if (weaponModel == "punchLeft")
				{
					photonView.RPC("rpc_playSound",PhotonTargets.Others,"punchLeft",contactPoint);
				}
				if (weaponModel == "punchRight")
				{
					photonView.RPC("rpc_playSound",PhotonTargets.Others,"punchRight",contactPoint);
				}
				

				if (ownerID == PhotonNetwork.player.ID) {
						
					if (aa.instance.ppturd == 1) {
						weaponPower = 50;
												
					} else {
						if (pkid != victimplayerid) {
						// first hit of this player
						
						pkid = victimplayerid;
						plastkid = victimplayerid;
						phits = 1;
						print ("start>>> hit player id " + pkid + " =" + phits);
						
					} else {
							phits  += 1;
							print ("hit player id " + pkid + " =" + phits);
								// Punches allow more repeats before the shield than guns do: it
								// triggers once phits passes 20.
								if (phits>20) {
									PlayerManager.instance.shieldFrom(victimplayerid);
									photonView.RPC ("rpc_kiddam", PhotonTargets.Others, victimplayerid); 
								}								
							}
						
					}
					
													

					PlayerManager.instance.registerHit(weaponType,weaponModel,weaponPower,ownerID,ownerType,victimplayerid,"player");
				}
				
				
				break;
				
			case "zombie":
				Zombie zombie = victimGO.GetComponent<Zombie>();
				// Punches on zombies always deal a fixed 150, ignoring weaponPower, credited to
				// the local player.
				zombie.TakeHitFromLocalPlayer(150,PhotonNetwork.player.ID,contactPoint);
				break;

			default :
				break;
			}
			break;
		case "meleeHit":

			switch (victimLayerName)
			{
				
			case "animal":
				
				PhotonView animalPV = victimGO.GetComponent<PhotonView>();
				print ("Animal hit");
				animalPV.RPC("RegisterHit", PhotonTargets.MasterClient,weaponPower);
				photonView.RPC("rpc_showBloodSpurt",PhotonTargets.Others,contactPoint);
				photonView.RPC("rpc_playSound",PhotonTargets.Others,"meleeHit",contactPoint);
			break;
				
			case "player":
				// Unlike the punch case, melee has no ownerID check, so the counter and
				// registerHit run on whichever client calls this; the shield triggers past 7 hits.
				victimplayerid = victimGO.GetComponent<PhotonView>().ownerId;
						showBloodSpurt(contactPoint);
						photonView.RPC("rpc_showBloodSpurt",PhotonTargets.Others,contactPoint);
						photonView.RPC("rpc_playSound",PhotonTargets.Others,"meleeHit",contactPoint);

				if (aa.instance.ppturd == 1) {
						// The value printed is the incoming power, before it is replaced by 50.
						print ("turd...reduced melee power to " + weaponPower);
						weaponPower = 50;
						
				} else if (pkid != victimplayerid) {
					// first hit of this player
									
					pkid = victimplayerid;
					plastkid = victimplayerid;
					phits = 1;
					print ("start>>> hit player id " + pkid + " =" + phits);
	
				} else {
								phits += 1;
								print ("hit player id " + pkid + " =" + phits);
								if (phits>7) {
					print ("======== shield hack");
					PlayerManager.instance.shieldFrom(victimplayerid);
					photonView.RPC ("rpc_kiddam", PhotonTargets.Others, victimplayerid); 
								}
								
				}
				print ("Melee.. damageman, about to do playermanager call...");
						
					PlayerManager.instance.registerHit(weaponType,weaponModel,weaponPower,ownerID,ownerType,victimplayerid,"player");

				
				
				break;
				
			case "zombie":
				Zombie zombie = victimGO.GetComponent<Zombie>();
				zombie.TakeHitFromLocalPlayer(weaponPower,PhotonNetwork.player.ID,contactPoint);
				break;

			default :
				break;
			}
			break;
			
		case "carHit":
			// hit by car
			switch (victimLayerName)
			{
				
			case "player":
				// Car hits register player damage with no ownerID check, and the punchLeft sound
				// is reused for the impact.
				victimplayerid = victimGO.GetComponent<PhotonView>().ownerId;

					showBloodSpurt(contactPoint);
					photonView.RPC("rpc_showBloodSpurt",PhotonTargets.Others,contactPoint);
					photonView.RPC("rpc_playSound",PhotonTargets.Others,"punchLeft",contactPoint);
					PlayerManager.instance.registerHit(weaponType,weaponModel,weaponPower,ownerID,ownerType,victimplayerid,"player");

				break;
				
			case "zombie":
				Zombie zombie = victimGO.GetComponent<Zombie>();
				// A car hit on a zombie deals a fixed 5000.
				zombie.TakeHitFromLocalPlayer(5000,PhotonNetwork.player.ID,contactPoint);
				break;

			default :
				break;
			}			
			break;
			
			
		default :
			break;
		}
		
		
		
	}

	/// <summary>
	/// Moves the shared blood system to pos and plays it; the RPC below lets other clients run the
	/// same thing at the same point.
	/// </summary>
	void showBloodSpurt(Vector3 pos)
	{
		PSbloodSpurt.transform.position = pos;
		PSbloodSpurt.Play();
	}
	[PunRPC]
	void rpc_showBloodSpurt(Vector3 pos)
	{
		showBloodSpurt(pos);
	}
	

	/// <summary>
	/// Public zombie-blood variant with its own particle system and RPC wrapper; hit itself does
	/// not call it.
	/// </summary>
	public void showBloodSpurtZombie(Vector3 pos)
	{
		PSbloodSpurtZombie.transform.position = pos;
		PSbloodSpurtZombie.Play();
	}
	[PunRPC]
	void rpc_showBloodSpurtZombie(Vector3 pos)
	{
		showBloodSpurtZombie(pos);
	}
	

	
	/// <summary>
	/// The grass decal is lifted 0.06 above the hit so it sits on the surface, and Rotate adds a
	/// random yaw to its current rotation, so turns accumulate across hits.
	/// </summary>
	void showTerrainSpurtGrass(Vector3 pos)
	{
		PSterrainSpurtGrass.transform.position = pos;
		PSterrainSpurtGrass.Play();
		pos.y+=0.06f;
		decalTerrainGrass.transform.position = pos;
		decalTerrainGrass.transform.Rotate(0,Random.Range(-180,180),0);
	}
	[PunRPC]
	void rpc_showTerrainSpurtGrass(Vector3 pos)
	{
		showTerrainSpurtGrass(pos);
	}
	
	void showTerrainSpurtRock(Vector3 pos)
	{
		PSterrainSpurtRock.transform.position = pos;
		PSterrainSpurtRock.Play();
	}
	void showTerrainSpurtRoad(Vector3 pos)
	{
		PSterrainSpurtRoad.transform.position = pos;
		PSterrainSpurtRoad.Play();
	}
	
	/// <summary>
	/// The decal is offset 0.001 along world forward rather than along the normal, and rotated so
	/// its up axis matches hitnormal.
	/// </summary>
	void showBulletDebris(Vector3 pos,Vector3 hitnormal)
	{
		PSbulletDebris.transform.position = pos;
		PSbulletDebris.Play();
		
		decalBulletHole.transform.position = pos + (Vector3.forward *0.001f);
		decalBulletHole.transform.rotation = Quaternion.FromToRotation(Vector3.up,hitnormal);
		
		
	}
	[PunRPC]
	void rpc_showTerrainSpurtRock(Vector3 pos)
	{
		showTerrainSpurtRock(pos);
	}
	[PunRPC]
	void rpc_showTerrainSpurtRoad(Vector3 pos)
	{
		showTerrainSpurtRoad(pos);
	}
	
	[PunRPC]
	void rpc_showBulletDebris(Vector3 pos,Vector3 hitnormal)
	{
		showBulletDebris(pos, hitnormal);
	}
	
	[PunRPC]
	void rpc_playSound(string sname, Vector3 pos)
	{
		playSound(sname,pos);
		
	}
	/// <summary>
	/// For "zombiegothit", Random.Range(0,100) yields 0 to 99, so values 51 to 99 (49 of 100) pick
	/// variant 1 and the rest pick variant 2, each with a random 0.8 to 1.2 third argument; any
	/// other name is played as given with 1 there.
	/// </summary>
	void playSound(string sname, Vector3 pos)
	{
		if (sname == "zombiegothit") {
			if (Random.Range(0,100)>50) {
				SoundManager.instance.playSound("zombiegothit1",pos, Random.Range(0.8f,1.2f), 1, false, null);	
			}else {
				SoundManager.instance.playSound("zombiegothit2",pos, Random.Range(0.8f,1.2f), 1, false, null);	
			}
		} else {
			SoundManager.instance.playSound(sname,pos, 1, 1, false, null);	
		}
	}	
		
	
	
	
	/// <summary>
	/// Plays locally and sends this client's current ppturd value, so other clients choose the same
	/// sound family as the shooter.
	/// </summary>
	public void gunSmokeAndSound(string holditemgroup, Vector3 firepoint)
	{
		makeSmokeAndSound(holditemgroup,firepoint,aa.instance.ppturd);
		photonView.RPC("rpc_gunSmokeAndSound",PhotonTargets.Others,holditemgroup,firepoint,aa.instance.ppturd);
	}
	
	[PunRPC]
	void rpc_gunSmokeAndSound(string holditemgroup, Vector3 firepoint, int turd)
	{
		makeSmokeAndSound(holditemgroup,firepoint,turd);
	}
	
	/// <summary>
	/// With turd 1, Random.Range(0,4) gives 0 to 3 and each value selects one of four clips;
	/// otherwise the clip name is built from the group, e.g. holditemgroup "pistol" plays
	/// "gunshot-pistol".
	/// </summary>
	void makeSmokeAndSound(string holditemgroup, Vector3 firepoint, int turd)
	{
		PSgunshotSmoke.transform.position = firepoint;
		PSgunshotSmoke.Play();
		if (turd == 1) {
			int randomSound  = Random.Range(0,4);

			
			switch (randomSound) {
			case 0:
				SoundManager.instance.playSound("fart1", firepoint, Random.Range(0.8f,1.2f), 1,false, null);
				break;
			case 1:
				SoundManager.instance.playSound("fart2", firepoint, Random.Range(0.8f,1.2f), 1,false, null);
				break;
			case 2:
				SoundManager.instance.playSound("fart3", firepoint, Random.Range(0.8f,1.2f), 1,false, null);
				break;
			default:
				SoundManager.instance.playSound("fart4", firepoint, Random.Range(0.8f,1.2f), 1,false, null);
				break;
			}
		}else {
			SoundManager.instance.playSound("gunshot-"+holditemgroup, firepoint, Random.Range(0.8f,1.2f), 1,false, null);	
		}
	}
	
	
	

	void dd(string msg)
	{
		Debug.Log(msg);
	}
	
	[PunRPC]
	void rpc_debug(string msg)
	{
	}
	
	int getPlayerDriver(GameObject col)
	{
		return 0;

		
	}	
	

	[PunRPC]
	void rpc_kiddam(int pid)
	{
		print("kiddam, my player id="+PhotonNetwork.player.ID + " shield from="+pid);
		PlayerManager.instance.shieldFrom(pid);	
	}	

}
