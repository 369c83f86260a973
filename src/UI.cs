/*
 * Runs the game's menus and popups from one scene-wide UI object. On wake it collects every
 * UI_Menu and UI_Popup below it, including inactive ones, keys them by Type and hides them. On
 * start it calls their OnRegister and opens StartingMenu. At most one menu and one popup are
 * active at a time: showing a popup dims the menu canvas and blocks its input, while Update fades
 * a background image to match. It also plays named inspector clips and runs a coroutine that fades
 * in a loading screen during an async scene load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI; 
using UnityEngine.SceneManagement;

[RequireComponent(typeof(AudioSource))]
public class UI : MonoBehaviour
{
	
	[Serializable]
	public class AudioClipPoolItem
	{
		public string ClipName;
		public AudioClip Clip;
	}
	
	[HideInInspector]
	public UI_Popup ActivePopup;
	[HideInInspector]
	public UI_Menu ActiveMenu;
	public CanvasGroup menusCanvas;
	public UI_Menu.MenuType StartingMenu ;
	
	public GameObject PopupBackground;
	public GameObject MenuBackground;
	public Text loadingText;
	public Slider loadingSlider;
	bool backgroundShouldBeShown;
	
	public AudioSource Audio;
	public AudioClip ToggleClip;
	
	/// <summary>
	/// Popup Queue
	/// </summary>
	List<UI_Popup.PopupType> PopupList = new List<UI_Popup.PopupType>();
	/// <summary>
	/// Registered Popups
	/// </summary>
	public Dictionary<UI_Popup.PopupType, UI_Popup> RegisteredPopups = new Dictionary<UI_Popup.PopupType, UI_Popup>();
	/// <summary>
	/// Registered menus
	/// </summary>
	public Dictionary<UI_Menu.MenuType, UI_Menu> RegisteredMenus = new Dictionary<UI_Menu.MenuType, UI_Menu>();
	/// <summary>
	/// Used to play audio clips from the inspector with ui.PlayAudio(clipName)
	/// </summary>
	[FormerlySerializedAs("SoundsToPlay")]
	public List<AudioClipPoolItem> AudioClips = new List<AudioClipPoolItem>();
	
	public event Action PopupShown;
	public event Action<UI_Popup> PopupClosed;
	
	public void PlayAudio(string clipName)
	{
		// The first entry with a matching name wins; a missing name logs an error and plays
		// nothing.
		foreach(AudioClipPoolItem itm in AudioClips)
		{
			if(itm.ClipName == clipName)
			{
				Audio.PlayOneShot(itm.Clip);
				return;
			}
      }
		
		Debug.LogError("Unable to find audio clip to play: " + clipName);
	}
	
	public void PlayToggle(bool isOn)
	{
		if(isOn)
			Audio.PlayOneShot(ToggleClip);
	}
	

	/// <summary>
	/// Single instance of UI
	/// </summary>
	/// <value>The instance.</value>
	public static UI Instance { get; private set; }
	
	void Awake()
	{
		// A later UI destroys its whole GameObject, menus and popups included, leaving the first
		// one in charge.
		if (Instance != null)
		{
			// Destroy anyone else
			Destroy(this.gameObject);
			return;
		}
		// Set up
		
		Audio = GetComponent<AudioSource>();
		Instance = this;
		UI_Popup[] popups = GetComponentsInChildren<UI_Popup>(true);
		foreach(var item in popups)
		{
			// Each popup type and each menu type may appear only once among the children, since
			// Dictionary.Add throws on a repeated key.
			RegisteredPopups.Add(item.Type, item);
			item.gameObject.SetActive(false);
		}
		
		// Load Menus
		UI_Menu[] menus = GetComponentsInChildren<UI_Menu>(true);
		foreach(var item in menus)
		{
			RegisteredMenus.Add(item.Type, item);
			item.gameObject.SetActive(false);
		}
	}
	
	void Start()
	{
		foreach(UI_Popup itm in RegisteredPopups.Values)
		{
			itm.OnRegister();
		}
		foreach(UI_Menu itm in RegisteredMenus.Values)
		{
			itm.OnRegister();
		}
		
		// StartingMenu is opened only if a menu of that type is registered; otherwise no menu is
		// shown and nothing is logged.
		if(RegisteredMenus.ContainsKey(StartingMenu))
			ShowMenu(StartingMenu);
	}
	
	void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}
	
	/// <summary>
	/// Event for background touch
	/// </summary>
	/// <param name="data">Data.</param>
	public void OnBackgroundTouch(UnityEngine.EventSystems.BaseEventData data)
	{
		// Only a popup with DismissOnScreenPress set closes when the background is pressed.
		if(Instance.ActivePopup != null && Instance.ActivePopup.DismissOnScreenPress)
		{
			Instance.ClosePopup();
		}
	}
	
	/// <summary>
	/// Closes the current popup
	/// </summary>
	public void ClosePopup()
	{
		// Clearing the flag lets Update fade the background out over the next frames rather than
		// hiding it at once; the menu canvas alpha is restored by UI_Closing, not here.
		if(PopupBackground != null)
			backgroundShouldBeShown = false;
		menusCanvas.interactable = true;
		if(ActivePopup != null)
		{
			ActivePopup.NotifyClosing();
			UI_Popup closing = ActivePopup; 
			ActivePopup.gameObject.SetActive(false);
			ActivePopup = null;
			// PopupClosed fires after the popup is deactivated and ActivePopup is cleared, and it
			// receives the popup that closed.
			if (PopupClosed != null)
			{
				PopupClosed(closing);
			}
		}
	}
	
	public void CloseMenu()
	{
		if (ActiveMenu != null)
		{
			ActiveMenu.ClosingBegin(); 
			ActiveMenu.gameObject.SetActive(false);
			ActiveMenu = null;
		}
	}
	
	public void ShowMenu(UI_Menu.MenuType type)
	{
		// Asking for the menu already open does nothing; otherwise the current menu is closed
		// first, so an unregistered type leaves no menu open.
		if(ActiveMenu != null && ActiveMenu.Type == type)
			return;
		CloseMenu();
		if(RegisteredMenus.ContainsKey(type))
		{
			RegisteredMenus[type].gameObject.SetActive(true);
			ActiveMenu = RegisteredMenus[type];
		}
		else
		{
			Debug.LogError("Trying to show menu: " + type + ", but not in scene");
		}
	}
	
	public T GetMenu<T>(UI_Menu.MenuType type)
	{
		UI_Menu menu = null;
		// The type must be registered: a miss leaves menu null, and the GetComponent call then
		// throws.
		RegisteredMenus.TryGetValue(type, out menu);
		return menu.GetComponent<T>();
	}
	
	public T GetPopup<T>(UI_Popup.PopupType type)
	{
		UI_Popup popup = null;
		RegisteredPopups.TryGetValue(type, out popup);
		return popup.GetComponent<T>();
	}
	
	public UI_Popup ShowPopup(UI_Popup.PopupType type)
	{
		// Asking for the popup already open returns it unchanged; any other type replaces the
		// current popup.
		if(ActivePopup != null && ActivePopup.Type == type)
		{
			return ActivePopup;
		}
		ClosePopup();
		
		if(RegisteredPopups.ContainsKey(type))
		{
			menusCanvas.interactable = false;
			RegisteredPopups[type].gameObject.SetActive(true);
			// UI_Closing removes itself when it runs, so each showing leaves exactly one handler
			// attached.
			RegisteredPopups[type].Closing += UI_Closing;
			ActivePopup = RegisteredPopups[type];
			// Menus drop to quarter opacity behind the popup until UI_Closing sets them back to 1.
			menusCanvas.alpha = 0.25f;
			backgroundShouldBeShown = RegisteredPopups[type].ShowBackground;
			if (PopupShown != null)
			{
				PopupShown();
			}
			return ActivePopup;
		}
		else
		{
			Debug.LogError("Trying to show popup: " + type + ", but not in scene");
			return null;
		}
	}
	
	// A Popup is begining to close, restore the menus
	void UI_Closing(UI_Popup obj)
	{
		obj.Closing -= UI_Closing;
		menusCanvas.alpha = 1;
	}
	
	// Handle Background Popup background 'Fade'
	void Update()
	{
		// Alpha changes at 5 per second: at 60 frames per second that is about 0.083 per frame, so
		// a fade from 0 to the 0.85 cap takes about 0.17 s. PopupBackground must be assigned,
		// since this runs every frame.
		if(backgroundShouldBeShown)
		{
			PopupBackground.SetActive(true);
			Color backgroundColor = PopupBackground.GetComponent<Image>().color;
			if(backgroundColor.a < 0.85f)
				PopupBackground.GetComponent<Image>().color = new Color(backgroundColor.r, backgroundColor.g, backgroundColor.b, Mathf.Clamp(backgroundColor.a + (5f * Time.deltaTime), 0, 0.85f));
		}
		else
		{
			Color backgroundColor = PopupBackground.GetComponent<Image>().color;
			// Once alpha is 0.10 or below, the image is switched off with that alpha kept, so the
			// next fade-in starts from there.
			if(backgroundColor.a > 0.10f)
				PopupBackground.GetComponent<Image>().color = new Color(backgroundColor.r, backgroundColor.g, backgroundColor.b,  Mathf.Clamp01(backgroundColor.a - (5f * Time.deltaTime)));
			else
				PopupBackground.SetActive(false);
		}
	}
	
	/// <summary>
	/// Loads the level Asyncronously, applies fade and fills loading info on other UI elements
	/// </summary>
	/// <returns>Coroutine enumerator</returns>
	/// <param name="levelName">Level to load</param>
	public IEnumerator LoadLevel(string levelName)
	{
		// Run this with StartCoroutine. Alpha grows by elapsed seconds, so MenuBackground goes
		// from clear to opaque in about one second; loadingText and loadingSlider are used even
		// when MenuBackground is null.
		if(MenuBackground != null)
		{
			MenuBackground.SetActive(true);
			loadingText.text = string.Empty;
			CanvasGroup grp = MenuBackground.GetComponent<CanvasGroup>();
			grp.alpha = 0;
			loadingSlider.gameObject.SetActive(false);
			loadingSlider.value = 0;
			while(grp.alpha < 1)
			{
				grp.alpha += Time.deltaTime;
				yield return new WaitForEndOfFrame();
			}
			grp.alpha = 1;
		}
		loadingSlider.gameObject.SetActive(true);
		loadingText.text = "Loading";
		
		yield return new WaitForEndOfFrame();
		float timeNow = 0;
		AsyncOperation op = SceneManager.LoadSceneAsync(levelName);
		while(!op.isDone)
		{
			yield return new WaitForEndOfFrame();
			loadingSlider.value = op.progress;
			timeNow += Time.deltaTime;
			// One dot is added per second, with leftover time kept by subtracting 1. "Loading" has
			// 7 characters, so the fourth dot makes 11, which exceeds 10 and resets the text; at
			// most three dots show.
			if(timeNow > 1)
			{
				timeNow--;
				loadingText.text += ".";
				if(loadingText.text.Length > 10)
				loadingText.text = "Loading";
			}
		}
	}
}
