using UnityEngine;
using System.Collections;
using ExitGames.Client.Photon;

public class PlayerManager : Photon.MonoBehaviour 
{
	//single instance
	private static PlayerManager s_Instance = null;	 
	public static PlayerManager instance
	{
		get 
		{
			// try to locate instance if it doesn't exist
			if (s_Instance == null)
			{
				s_Instance = FindObjectOfType(typeof(PlayerManager)) as PlayerManager; 
			}
			// if still can't be found, create instance
			// should never be needed, but in case
			if (s_Instance == null)
			{
				GameObject mInst = new GameObject("PlayerManager");
				s_Instance = mInst.AddComponent(typeof(PlayerManager)) as PlayerManager;
				
				// warn for error checking
				Debug.Log("Could not locate a PlayerManager object.  PlayerManager was Generated Automaticly.");
			}
			return s_Instance; 
		}
	}	
	//---------------------------
	
	public GameObject vehicle = null;
	
	//============================
	// health
	//============================

	public string nickname = string.Empty;
	public string killedby = string.Empty;
	public float health = 1000f;
	public float energy = 50f;
	public float food = 100f;
	public UnityEngine.UI.Slider hudHealthBar;
	public GameObject hudtextPlayerNames;
	public GameObject bloodFrame = null;   
	public int htshot = 0;
	private int turdcheck;
	
	// USED IN TEMPORARY STATS
	public GUIText guihealth1 = null;
	public GUIText guihealth2 = null;
	public GUIText guihealth3 = null;
	public GUIText guimsg = null;
	
	//============================
	// equipment & clothes
	//============================
	
	public string clothes = "Tops-GreenJacket,Pants-Jeans,Feet-ArmyBoots,";	
	//============================
	//
	//  other
	//
	//============================
	
	private string sfrom = string.Empty;				// for shield
 
	public bool inVehicle = false;
	
	public int kills = 0;
	public int deaths = 0;
	public int didhit = 0;
	public int gothit = 0;
	

	public GameObject hudNewPlayerToast = null;
	public TextMesh hudguitextNewPlayerName = null;
	public GameObject hudOldPlayerToast = null;
	public TextMesh hudguitextOldPlayerName = null;

	public bool gmode = false;
	public bool hmode = false;

	// character
	public GameObject player = null;
	
	//============================
	
	// Use this for initialization
	void Start () 
	{
	}
	
	//============================
	// show toasts...
	//============================

	public void showNewPlayer(PhotonPlayer newPlayer)
	{
	}
	
	private void hideNewPlayerToast()
	{
	}
			
	private void hideOldPlayerToast()
	{
	}
	
	private void deactivatePlayerToast()
	{
	
	} 
	            
	public void showOldPlayer(PhotonPlayer oldPlayer)
	{
	}
		
		
    //=========================
    // got shot
    //=========================

	public void registerHit(string weaponType, string weaponModel, int weaponPower, int ownerID, string ownerType, int victimID, string victimType)
	{
		photonView.RPC("rpc_takeHit", PhotonTargets.All, weaponType, weaponModel, weaponPower, ownerID, ownerType, victimID, victimType);
	}

	[PunRPC]
	private void rpc_takeHit(string weaponType, string weaponModel, int weaponPower, int ownerID, string ownerType, int victimID, string victimType)
	{
		// only if this is for my player...
		
		if(PhotonNetwork.player.ID == victimID)
		{
			if(ownerType == "player" )
			{
			
			   if(Singleton<pubs>.Instance.room_pv == "1") return;

				PhotonPlayer ownerPlayer = PhotonPlayer.Find(ownerID);
				string ppturd;
				if(ownerPlayer != null)
				{
					ppturd = (string)ownerPlayer.customProperties["td"];
				    if(ppturd == "1" ) return; 
				    
					killedby = (string)ownerPlayer.customProperties["nickname"];
				} 
				string soff = "~"+ownerID+"/";  // in case its already been hit my this player...
				if(sfrom.Contains(soff))
				{
					print("protected from "+soff);
					return;
				} 
			}

			// blood frame 
			showBloodFrame();
		
			if(health > 0)
			{    // bug: sometimes full helath is 1,100?
				 
				if(health > 1100) {
					health = 1f;
				}
				
				if(weaponType == "gun") {
					htshot++;
					if(htshot > 3) health = 1f;
				}
				
				// player suffers damage - any armour is deducted based on typePower rating

		        // get any armour?
				float typePower = 0f;
				for(int i=0; i<InvManager.instance.bbody.Length; i++)
				{
					if(string.IsNullOrEmpty(InvManager.instance.bbody[i].itemName))
					{
						continue;
					}
					GameObject itemfab = InvManager.instance.getPrefab(InvManager.instance.getGroup(InvManager.instance.bbody[i].itemName));
                    if(itemfab != null)
                    {
                    	ItemProps ip = itemfab.GetComponent<ItemProps>();
                    	if(ip != null)
                    	{
                    		typePower += ip.armourProvided; // floa 0 - 100
                    	}
                    }
				}
				
				// armour counts for 50%
				// convert typePower to a percent
				
				float armourpt = 0.5f * (typePower / 100f);
				
				
				float newpower = weaponPower - (weaponPower * armourpt); 
			
				reduceHealth((int)newpower);
				
				// check for death
				if(health <= 0)
				{
					killedby = ownerType;
					bool turdisusa = true;
					if(ownerType == "player")
					{
						PhotonPlayer ownerPlayer = PhotonPlayer.Find(ownerID);	
						if(ownerPlayer != null)
						{
							 killedby = (string)ownerPlayer.customProperties["nickname"];
							 
							 if((string)ownerPlayer.customProperties["td"] == "1") turdisusa = false;
						}		
						photonView.RPC("rpc_allocateKills", PhotonTargets.Others, ownerID, (string)PhotonNetwork.player.customProperties["nickname"]);
					}
					GameManager.instance.die(killedby, ownerID);
					killPlayer();
				}	
			}
		}
	}
	
	[PunRPC]
	private void rpc_allocateKills(int ownerID, string killedPlayerName)
	{
		if(PhotonNetwork.player.ID == ownerID)
		{
			aa.instance.pppkills++;
			hud.instance.showKilledPlayer(killedPlayerName);
		}		
	}
	
	//============================
	
	public void refreshStats()
	{
	}
	
	[PunRPC]
	private void rpc_showStats()
	{
		showStats();
	}
	
	private void showStats()
	{		
	}
	
	//=========================
	// INIT PLAYER PROPERTIES
	//=========================

	public void initLocalPlayerProperies()
	{
		// room properties for network play
		kills = 0;
		deaths = 0;
		didhit = 0;
		gothit = 0;
		killedby = string.Empty;
				
		ExitGames.Client.Photon.Hashtable ht = new ExitGames.Client.Photon.Hashtable();
		ht.Add("nickname", nickname);
	
		
		if(aa.instance.ppturd == 1)
		{
			ht.Add("td", "1");
		} else {
			ht.Add("td", "0");
		}
		
		PhotonNetwork.SetPlayerCustomProperties(ht);		
		refreshStats();
		
		// smoothing fix
		if(health > 1000) health = 1000f;
		showHudHealth();
		
		// comes in handy to tell others  to do something new...
		if(aa.instance.gameMode == "MultiPlayer")
		{
			photonView.RPC("rpc_newPlayer", PhotonTargets.Others, PhotonNetwork.player.ID);
		}
		
		// move to useful place		
		aa.instance.savePlayerPrefs();	
		
	}
	
	[PunRPC]
	private void rpc_newPlayer(int pID)
	{
		PhotonPlayer otherPlayer = PhotonPlayer.Find(pID);
		if(otherPlayer != null)
		{		
			showNewPlayer(otherPlayer);
		}
	}
	
	public void killPlayer()
	{
		// create a destroyed version and destroy this one
		Vector3 pos = player.transform.position;
		Quaternion rot = player.transform.rotation;
		
		// if in a vehicle - get OUT!
		bool wasInCar = false;		
		if(VehicleMan.instance.localDriverState != string.Empty)
		{
			wasInCar = true;
			GameManager.instance.getInOutCar();
			player.transform.parent = null;	
			pos.y = pos.y+2f;
		}
			
		// see playerCharacter02::Die() brings player to ground for prone-aim-turn-death
		player.GetComponent<LocalPlayerMove>().die();
		player.GetComponent<NetworkPlayerMove>().die();
		
		int origPVid 		= player.GetComponent<PhotonView>().viewID;
		int playerID 		= PhotonNetwork.player.ID;
	
		InvManager.instance.dropAll();			
        RDMan.instance.requestRagdoll(playerID, pos, rot);
	}
	
	[PunRPC]
	private void rpc_createDestroyedPlayer(int pvID, int playerID, Vector3 pos, Quaternion rot, string bodyitems, string backpackitems)
	{
		PhotonView pv = PhotonView.Find(pvID);
		
		if(pv != null)
		{
			Transform tg = pv.gameObject.GetComponent<Transform>();
			if(tg)
			{
				if(pv.isMine)
				{
				}
			}
		}	
	}
	
	//---------------------------
	//
	//  INFORMATION
	//
	//---------------------------
	
	// show on character panel
	public void setHealth(int thehealth)
	{
		health = thehealth;
		if(health < 0) {
			health = 0f;
		}
		
		if(health > 1000) {
			health = 1000f;
		}		
	    showHudHealth();
	}
	
	public void showHudHealth()
	{    
	  float healthFraction = health / 1000f;
	  hudHealthBar.value = healthFraction;
	
	  // depending on health - change health bar colour
	  if(hudHealthBar.value < 0.35f)
	    {
	      hudHealthBar.fillRect.GetComponent<UnityEngine.UI.Image>().color = hud.instance.redColour;
	    }
	    else if(hudHealthBar.value < 0.666f)
	    {
	     hudHealthBar.fillRect.GetComponent<UnityEngine.UI.Image>().color = hud.instance.orangeColour;
	    }
	    else
	    {
	     hudHealthBar.fillRect.GetComponent<UnityEngine.UI.Image>().color = hud.instance.greenColour;
	    }
	}
	
	public void showKilledBy()
	{
	}	
	
	public void showHudPlayers()
	{
	}

	//--------------------
	private void showBloodFrame()
	{
		
		LeanTween.cancel(bloodFrame);
		LeanTween.alpha(bloodFrame, 1f, 0.01f).setOnComplete(endShowBlood);
	
		
	}

	private void endShowBlood()
	{
		LeanTween.alpha(bloodFrame, 0f, 1f);
	}


	void dd(string msg)
	{
	}	
	
	public void increaseHealth(int amt)
	{
		health = health + amt;
		if(health > 1000)
		{
			health = 1000f;
		}
		showHudHealth();
	}
	
	public void reduceHealth(int amt)
	{		
		health = health - amt;
		if(health < 0)
		{
			health = 0f;
		}
		showHudHealth();
	}		
	
	public void shieldFrom(int pid)
	{
		// we are shooting at ownpers player id -
		// show that we are shielded from this guy...
		
		if(PhotonNetwork.player.ID != pid)
		{
		    bool setit = true;

			string off = "~"+pid+"/";	
			
			// check for already in the string - don't add again...
			if(sfrom.Contains(off))
			{
				// already present
			} else {
		        sfrom += off; 
			}
		} else {
			print("shieldfrom for targ player");
			// set targ to happy shiny player in the hope that posessors wont shoot at him...
			
			ExitGames.Client.Photon.Hashtable ht = new ExitGames.Client.Photon.Hashtable();
			ht.Add("td", "1");
			PhotonNetwork.SetPlayerCustomProperties(ht);
			
			aa.instance.ppturd = 1;
			GameManager.instance.showTD();		
		}
	}

}
