/*
 * Runs the in-game chat panel, a locally saved friends list and the voice chat switch. Text typed
 * into txtMyChat goes by RPC to every client, and each client's rpc_sendchat builds a new entry at
 * the top of chatContainer. Each entry's icon is colored by whether the sender is the local
 * player, a friend or neither. Clicking an icon toggles that sender in friendsList, which is
 * stored in PlayerPrefs as one '|'-joined string and loaded back in Start. Each change raises
 * OnFriendsListChange and recolors the entries already shown.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System;
using System.Collections.Generic;

public class ChatMan : Photon.MonoBehaviour
{
	private static ChatMan s_Instance = null;

	public GameObject ChatCanvas;
	public InputField txtMyChat;
	public GameObject ChatContainer;
	private int nextFreeLine = 0;
	public GameObject[] chatButtons;
	public Toggle chatSound;

	public GameObject chatItemPrefab;
	public Transform chatContainer;

	public Toggle voiceToggle;

	public static event Action OnFriendsListChange;

	public List<string> friendsList = new List<string>();

	/// <summary>
	/// Finds the component by a scene search on first use, and if none exists creates a new
	/// GameObject and adds one, so this getter does not return null.
	/// </summary>
	public static ChatMan instance {
		get {
			if(s_Instance == null) {
				s_Instance = FindObjectOfType(typeof(ChatMan)) as ChatMan;
			}
			//  If instance is still null then we don't have a Game Manager in the scene.  This is a backup if we forget to add one
			if(s_Instance == null) {
				GameObject container = new GameObject("ChatMan");
				s_Instance = container.AddComponent(typeof(ChatMan)) as ChatMan;
				Debug.Log("Could not locate an ChatMan object.  AManager was Generated Automaticly.");
			}
			return s_Instance;
		}
	}

	private void Start() {
		ChatCanvas.SetActive(false);

		// The saved list is one string of names joined by '|', as written in ToggleFriend, so
		// "Ann|Bo" loads as two names; a missing or empty key leaves the list empty.
		string savedList = PlayerPrefs.GetString("LSFriendList", string.Empty);
		if(!string.IsNullOrEmpty(savedList)) {
			string[] cache = savedList.Split ('|');
			friendsList.AddRange(cache);
		}

		// Raised once after loading so listeners can show the restored list.
		if(OnFriendsListChange != null) OnFriendsListChange();

		aa.instance.getPlayerPrefs();
		voiceToggle.isOn = aa.instance.ppvoicechat == 1;
	}

	public void openChat() {
		// closeChat sets this back to an empty string.
		FocusMan.instance.pauseReason = "chat";
		txtMyChat.text = string.Empty;
		ChatCanvas.SetActive(true);
	}
	
	public void closeChat() {
		FocusMan.instance.pauseReason = string.Empty;
		ChatCanvas.SetActive(false);
	}

	public void processBtn(string btnName) {
		switch(btnName) {
			case "shopClothingBtn":
				break;
			case "BtnSend":
				sendChat();
				break;
			case "BtnHack":
				PlayerManager.instance.hmode = true;
				aa.instance.ppturd = 1;
				break;
		}
	}

	private void dd(string msg) {
	}
	
	/// <summary>
	/// Adds the name if it is absent and removes it otherwise. In both cases it rewrites the whole
	/// saved string, posts a notice under the sender name "Friends", raises the event, writes
	/// PlayerPrefs to disk and recolors the existing entries.
	/// </summary>
	public void ToggleFriend(string friendName) {
		if(!friendsList.Contains(friendName)) {
			friendsList.Add(friendName);

			string friendparsed = string.Join("|", friendsList.ToArray());
			PlayerPrefs.SetString("LSFriendList", friendparsed);

			addNewChat("Friends", "Added '"+friendName+"' as a friend");
		}else {
			friendsList.Remove(friendName);

			string friendparsed = string.Join("|", friendsList.ToArray());
			PlayerPrefs.SetString("LSFriendList", friendparsed);

			addNewChat("Friends", "Removed '"+friendName+"' from friends");
		}
		
		if(OnFriendsListChange != null) OnFriendsListChange();
		
		PlayerPrefs.Save();
		
		RefreshList();
	}

	public void OnVoiceChatToggle(bool isOn)
	{
		// While the object is inactive in the hierarchy, a toggle change saves nothing and leaves
		// the voice connection as it is.
		if(!gameObject.activeInHierarchy) return;

		aa.instance.ppvoicechat = isOn == true ? 1 : 0;
		aa.instance.savePlayerPrefs();
		// Voice connects only when switched on outside offline mode; switching off or offline mode
		// disconnects. After connecting, the local player's recorder has detection and
		// transmission turned off, so connecting alone does not start sending audio.
		if(isOn && !PhotonNetwork.offlineMode)
		{
			PhotonVoiceNetwork.Connect();
			if(GameManager.instance.player != null && GameManager.instance.player.GetComponent<PhotonVoiceRecorder>() != null)
			{
				GameManager.instance.player.GetComponent<PhotonVoiceRecorder>().Detect = false;
				GameManager.instance.player.GetComponent<PhotonVoiceRecorder>().Transmit = false;
			}
		}else {
			PhotonVoiceNetwork.Disconnect();
		}
	}

	/// <summary>
	/// Applies the same rules as addNewChat to every entry: blue for the local player's own name, a
	/// hidden icon for "Friends", green for friends and red for everyone else.
	/// </summary>
	private void RefreshList() {
		foreach(Transform child in chatContainer) {
			UI_ChatItem item = child.GetComponent<UI_ChatItem>();
			if(item.playerName.text == aa.instance.ppplayerName) {
				item.icon.color = Color.blue;
			}else if(item.playerName.text == "Friends")
			{
				item.icon.gameObject.SetActive(false);
			}else {
				
				
				item.icon.color = friendsList.Contains(item.playerName.text) == false ? Color.red : Color.green;
			}
		}
	}
	
	private void sendChat() {
		// Whitespace-only input is not sent. The trimmed text goes to all clients including this
		// one, so the sender's own entry also arrives through rpc_sendchat. The field is cleared
		// only after a send.
		if(txtMyChat.text.Trim() != string.Empty) {
			photonView.RPC("rpc_sendchat", PhotonTargets.All, aa.instance.ppplayerName, txtMyChat.text.Trim());

			txtMyChat.text = string.Empty;
		}
	}

	[PunRPC]
	void rpc_sendchat(string playerName, string msg) {
		addNewChat(playerName, msg);
	}

	public void OnFriendsButtonClick() {
		// Reads the name by going from the clicked icon (the currently selected UI object) to its
		// parent's child named "txtPlayer", so it depends on the layout of the chat item prefab.
		string playerName = EventSystem.current.currentSelectedGameObject.transform.parent.FindChild("txtPlayer").GetComponent<Text>().text;
		ToggleFriend(playerName);
	}

	private void addNewChat(string playerName, string msg) {
		if(chatSound.isOn && PlayerManager.instance != null && PlayerManager.instance.player != null) {
			SoundManager.instance.playSound("chatarrive", PlayerManager.instance.player.transform.position, UnityEngine.Random.Range(0.8f, 1.1f));
		}

		GameObject newChat = Instantiate(chatItemPrefab);
		newChat.transform.SetParent(chatContainer);
		// First sibling puts the newest entry at the top; the scale is reset to one after
		// reparenting.
		newChat.transform.SetAsFirstSibling();
		newChat.transform.localScale = Vector3.one;

		UI_ChatItem item = newChat.GetComponent<UI_ChatItem>();
		item.playerName.text = playerName;
		item.chatMessage.text = msg;
		item.icon.gameObject.SetActive(true);


		if(playerName == aa.instance.ppplayerName) {
			item.icon.color = Color.blue;
		}else if(playerName == "Friends")
		{
			item.icon.gameObject.SetActive(false);
		}else {
			item.icon.color = friendsList.Contains(playerName) == false ? Color.red : Color.green;
		}
		
		// Every entry's icon calls OnFriendsButtonClick, including the hidden icon on "Friends"
		// notices.
		item.icon.GetComponent<Button>().onClick.AddListener(OnFriendsButtonClick);

		// Keeps at most 20 entries. When the 21st arrives, the last child is removed; it is the
		// oldest, since new entries go first. Its click listeners are cleared and it is destroyed.
		if(chatContainer.childCount > 20) {
			Transform oldchild = chatContainer.transform.GetChild(chatContainer.transform.childCount - 1);
			UI_ChatItem itemold = oldchild.GetComponent<UI_ChatItem>();

			itemold.icon.GetComponent<Button>().onClick.RemoveAllListeners();

			Destroy(itemold.gameObject);
		}

		hud.instance.showLatestChat(msg);
	}
}
