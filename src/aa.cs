/*
 * Holds the player's saved settings and progress (the pp* fields) on one object that survives scene
 * loads. Awake reads them from PlayerPrefs and then sets bootsequence to 1, which the menu and the
 * game wait for; savePlayerPrefs writes them all back. gameMode, gameName and gameVersion are
 * photonVars' own values under a second name. Item names get a ":" and four random characters so
 * each copy of an item is unique; the text before the ":" is the item group.
 */
using UnityEngine;
using System.Collections.Generic;

public class aa : MonoBehaviour
{
	private static aa s_Instance;

	public int bootsequence = 0;
	public string platform = "windows";
	public string gameLevel = "main";
	public int backpackCapacity = 16;

	// Saved in PlayerPrefs
	public int ppzcoins;
	public int ppammo;
	public int ppfuel;
	public int ppturd;
	public int ppvoicechat;
	public int ppsens = 2;
	public int ppnoclip = 1;
	public int ppdrawdist = 500;
	public int ppgraphicsQuality = 2;
	public int ppnoads;
	public int ppsessions;
	public int ppprizecounter;
	public int ppzkills;
	public int pppkills;
	public int ppgopos;
	public int ppgophealth;
	public bool ppbackpack1;
	public bool ppbackpack2;
	public float ppgopx;
	public float ppgopy;
	public float ppgopz;
	public float ppgoenergy;
	public float ppgofood;
	public string ppplayerName = string.Empty;
	public string ppHudAnimationStyle = "none";
	public string ppinvHead = string.Empty;
	public string ppinvFace = string.Empty;
	public string ppinvTops = string.Empty;
	public string ppinvLegs = string.Empty;
	public string ppinvFeet = string.Empty;
	public string ppinvHand = string.Empty;
	public string[] ppinvs = new string[32];

	public string gameMode { get { return photonVars.instance.gameMode; } set { photonVars.instance.gameMode = value; } }
	public string gameName { get { return photonVars.instance.gameName; } set { photonVars.instance.gameName = value; } }
	public string gameVersion { get { return photonVars.instance.gameVersion; } set { photonVars.instance.gameVersion = value; } }

	public static aa instance
	{
		get
		{
			if (s_Instance == null)
			{
				s_Instance = FindObjectOfType(typeof (aa)) as aa;
			}

			if (s_Instance == null)
			{
				GameObject obj = new GameObject("aa");
				s_Instance = obj.AddComponent(typeof (aa)) as aa;
				Debug.Log ("Could not locate an aa object.  aa was Generated Automaticly.");
			}

			return s_Instance;
		}
	}

	public void Awake()
	{
		if(s_Instance == null){s_Instance = this;}
		DontDestroyOnLoad(transform.gameObject);

		if (Application.platform == RuntimePlatform.Android) {
			platform = "android";
		} else if (Application.platform == RuntimePlatform.IPhonePlayer) {
			platform = "ios";
		}
		getPlayerPrefs();
	}

	void  Start()
	{	
		if (s_Instance != this){Destroy(gameObject);return;}
	}

	public void getPlayerPrefs()
	{
		ppzcoins = PlayerPrefs.GetInt("ppzcoins", 0);
		ppammo = PlayerPrefs.GetInt("ppammo", 0);
		ppfuel = PlayerPrefs.GetInt("ppfuel", 0);
		ppturd = PlayerPrefs.GetInt("ppturd", 0);
		ppvoicechat = PlayerPrefs.GetInt("ppvoicechat", 0);
		ppsens = PlayerPrefs.GetInt("ppsens", 2);
		ppnoclip = PlayerPrefs.GetInt("ppnoclip", 1);
		ppdrawdist = PlayerPrefs.GetInt("ppdrawdist", 500);
		ppgraphicsQuality = PlayerPrefs.GetInt("ppgraphicsQuality", 2);
		ppnoads = PlayerPrefs.GetInt("ppnoads", 0);
		ppsessions = PlayerPrefs.GetInt("ppsessions", 0);
		ppprizecounter = PlayerPrefs.GetInt("ppprizecounter", 0);
		ppzkills = PlayerPrefs.GetInt("ppzkills", 0);
		pppkills = PlayerPrefs.GetInt("pppkills", 0);
		ppgopos = PlayerPrefs.GetInt("ppgopos", 0);
		ppgophealth = PlayerPrefs.GetInt("ppgophealth", 0);
		ppbackpack1 = PlayerPrefs.GetInt("ppbackpack1", 0) == 1;
		ppbackpack2 = PlayerPrefs.GetInt("ppbackpack2", 0) == 1;
		ppgopx = PlayerPrefs.GetFloat("ppgopx", 0f);
		ppgopy = PlayerPrefs.GetFloat("ppgopy", 0f);
		ppgopz = PlayerPrefs.GetFloat("ppgopz", 0f);
		ppgoenergy = PlayerPrefs.GetFloat("ppgoenergy", 0f);
		ppgofood = PlayerPrefs.GetFloat("ppgofood", 0f);
		// A new player gets a name such as "Player4821", kept from the first save on.
		ppplayerName = PlayerPrefs.GetString("ppplayerName", "Player" + Random.Range(1000, 10000));
		ppHudAnimationStyle = PlayerPrefs.GetString("ppHudAnimationStyle", "none");
		ppinvHead = PlayerPrefs.GetString("ppinvHead", string.Empty);
		ppinvFace = PlayerPrefs.GetString("ppinvFace", string.Empty);
		ppinvTops = PlayerPrefs.GetString("ppinvTops", string.Empty);
		ppinvLegs = PlayerPrefs.GetString("ppinvLegs", string.Empty);
		ppinvFeet = PlayerPrefs.GetString("ppinvFeet", string.Empty);
		ppinvHand = PlayerPrefs.GetString("ppinvHand", string.Empty);
		for (int i = 0; i < ppinvs.Length; i++) {
			ppinvs[i] = PlayerPrefs.GetString("ppinvs" + i, string.Empty);
		}
		bootsequence = 1;
	}

	public void savePlayerPrefs()
	{
		PlayerPrefs.SetInt("ppzcoins", ppzcoins);
		PlayerPrefs.SetInt("ppammo", ppammo);
		PlayerPrefs.SetInt("ppfuel", ppfuel);
		PlayerPrefs.SetInt("ppturd", ppturd);
		PlayerPrefs.SetInt("ppvoicechat", ppvoicechat);
		PlayerPrefs.SetInt("ppsens", ppsens);
		PlayerPrefs.SetInt("ppnoclip", ppnoclip);
		PlayerPrefs.SetInt("ppdrawdist", ppdrawdist);
		PlayerPrefs.SetInt("ppgraphicsQuality", ppgraphicsQuality);
		PlayerPrefs.SetInt("ppnoads", ppnoads);
		PlayerPrefs.SetInt("ppsessions", ppsessions);
		PlayerPrefs.SetInt("ppprizecounter", ppprizecounter);
		PlayerPrefs.SetInt("ppzkills", ppzkills);
		PlayerPrefs.SetInt("pppkills", pppkills);
		PlayerPrefs.SetInt("ppgopos", ppgopos);
		PlayerPrefs.SetInt("ppgophealth", ppgophealth);
		PlayerPrefs.SetInt("ppbackpack1", ppbackpack1 ? 1 : 0);
		PlayerPrefs.SetInt("ppbackpack2", ppbackpack2 ? 1 : 0);
		PlayerPrefs.SetFloat("ppgopx", ppgopx);
		PlayerPrefs.SetFloat("ppgopy", ppgopy);
		PlayerPrefs.SetFloat("ppgopz", ppgopz);
		PlayerPrefs.SetFloat("ppgoenergy", ppgoenergy);
		PlayerPrefs.SetFloat("ppgofood", ppgofood);
		PlayerPrefs.SetString("ppplayerName", ppplayerName);
		PlayerPrefs.SetString("ppHudAnimationStyle", ppHudAnimationStyle);
		PlayerPrefs.SetString("ppinvHead", ppinvHead);
		PlayerPrefs.SetString("ppinvFace", ppinvFace);
		PlayerPrefs.SetString("ppinvTops", ppinvTops);
		PlayerPrefs.SetString("ppinvLegs", ppinvLegs);
		PlayerPrefs.SetString("ppinvFeet", ppinvFeet);
		PlayerPrefs.SetString("ppinvHand", ppinvHand);
		for (int i = 0; i < ppinvs.Length; i++) {
			PlayerPrefs.SetString("ppinvs" + i, ppinvs[i]);
		}
		PlayerPrefs.Save();
	}

	// The kill tallies are kept apart from the rest so the menu can store them on its own at boot.
	public void savekills()
	{
		PlayerPrefs.SetInt("ppzkills", ppzkills);
		PlayerPrefs.SetInt("pppkills", pppkills);
		PlayerPrefs.Save();
	}

	// On death everything carried is lost: the backpack slots, the worn and held items and the
	// extra backpacks the bags gave. Coins, ammo and fuel stay.
	public void resetItems()
	{
		for (int i = 0; i < ppinvs.Length; i++) {
			ppinvs[i] = string.Empty;
		}
		ppinvHead = string.Empty;
		ppinvFace = string.Empty;
		ppinvTops = string.Empty;
		ppinvLegs = string.Empty;
		ppinvFeet = string.Empty;
		ppinvHand = string.Empty;
		ppbackpack1 = false;
		ppbackpack2 = false;
	}

	// 1 = low, 2 = medium, 3 = high, the same levels GameManager applies when a game starts.
	public void setQuality(int quality)
	{
		ppgraphicsQuality = quality;
		if (quality == 1) {
			QualitySettings.currentLevel = QualityLevel.Fastest;
		} else if (quality == 2) {
			QualitySettings.currentLevel = QualityLevel.Fast;
		} else if (quality == 3) {
			QualitySettings.currentLevel = QualityLevel.Simple;
		}
		savePlayerPrefs();
	}

	// "hand-pipe" becomes e.g. "hand-pipe:k3x9".
	public string adjustName(string itemName)
	{
		return itemName + ":" + randString(4);
	}

	public string randString(int length)
	{
		string chars = "abcdefghijklmnopqrstuvwxyz0123456789";
		string ret = string.Empty;
		for (int i = 0; i < length; i++) {
			ret += chars[Random.Range(0, chars.Length)];
		}
		return ret;
	}

	// A random item group from the inventory prefabs, leaving out the default clothes, which the
	// backpack does not take.
	public string getRandomInvItem()
	{
		List<string> groups = new List<string>();
		foreach (GameObject prefab in Resources.LoadAll<GameObject>("Prefabs Inventory")) {
			if (prefab.name != "tops-tshirt" && prefab.name != "legs-jeans" && prefab.name != "feet-runners") {
				groups.Add(prefab.name);
			}
		}
		return groups[Random.Range(0, groups.Count)];
	}

	public string getRandomGameName()
	{
		string[] first = { "Zombie", "Dead", "Lost", "Dark", "Wild", "Silent" };
		string[] second = { "Island", "Coast", "Forest", "Valley", "Harbour", "Hills" };
		return first[Random.Range(0, first.Length)] + " " + second[Random.Range(0, second.Length)] + " " + Random.Range(1, 100);
	}

	// Analytics screen view: logged only.
	public void gaScreen(string screenName)
	{
		Debug.Log("gaScreen: " + screenName);
	}
}
