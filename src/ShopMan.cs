/*
 * Drives an in-game shop. Taps on named buttons can switch between four item groups, step through
 * the items of the current group, buy the shown item with Z Coins, or start a store purchase of
 * 1000 or 5000 Z Coins. The item on show is the one active GameObject among the group arrays. Its
 * name is the key for looking up its description and cost in InvManager.instance, and that cost is
 * checked against aa.instance.ppzcoins both for the buy boxes and in buyItem. A store purchase
 * sets showingPurchase, and processBtn then ignores every tap until a public success or fail
 * callback runs endPurchase.
 */
using UnityEngine;

/* Responds to shop button taps for buying Z Coins and buying clothing or items.
*/


public class ShopMan : MonoBehaviour {
	
	/// <summary>
	/// Cached singleton reference, filled on first use by the instance getter.
	/// </summary>
	static ShopMan s_Instance;
	
	public GameObject purchaseSpinner;
	public GameObject hudgetok;
	public GameObject hudgetnotok;
	
	/// <summary>
	/// Selected group; showItem and showPrevNextButtons act only on "clothing", "weapons",
	/// "foodmeds" or "extra".
	/// </summary>
	private string currentItemGroup = "weapons";
	private string lastItemGroup = string.Empty;
	private string currentItemName = string.Empty;
	/// <summary>
	/// Index into currentObjects of the item on show; prevItem and nextItem keep it between 0 and
	/// maxItemsInGroup-1.
	/// </summary>
	private int currentItem = 0;
	/// <summary>
	/// Last viewed index for each group. showPrevNextButtons saves it and showItem restores it, so
	/// returning to a group shows the item left there.
	/// </summary>
	private int currentItem_clothing = 0;
	private int currentItem_weapons = 0;
	private int currentItem_foodmeds = 0;
	private int currentItem_extra = 0;
	/// <summary>
	/// Points at one of the four group arrays, set by showItem.
	/// </summary>
	private GameObject[] currentObjects;
	
	public TextMesh itemDescription;
	public TextMesh itemDescriptionS; // outline desc
	public TextMesh itemCost;
	public TextMesh zcoinsRemaining;
	public GameObject alertMessage;
	private int currentItemCost = 0;
	/// <summary>
	/// True from startPurchase until endPurchase; while it is set, processBtn returns at once, so
	/// no other tap can act during a store purchase.
	/// </summary>
	private bool showingPurchase = false;
	
	private int maxItemsInGroup = 0;
	
	public GameObject groupSelectedBG;
	
	public GameObject shopPrevBtn;
	public GameObject shopNextBtn;
	
	public GameObject imgHolder0;
	public GameObject imgHolder1;
	private int imgholder = 0;
	
	public GameObject[] clothing;
	public GameObject weaponsContainer; 
	private GameObject[] weapons;
	public GameObject[] foodmeds;
	public GameObject[] extra;
	
	public GameObject shopImage;
	
	public float animSpeed = 0.5f;
	private float imgCenterX;
	private float imgLeftX;
	private float imgRightX;
	private float IMGY;
	private float IMGZ;
	
	private float origScaleX;
	private Vector3 origScale;
	private Color imgOrigColor;
	
	/* -------------------------------------------------------------------------
	 * Initialization
	 * ------------------------------------------------------------------------- 
	 */
	
	string purchaseType = "internal"; // OR EXTERNAL
	
	/// <summary>
	/// Returns the cached instance, else the first ShopMan found in the scene, else a new
	/// GameObject with a ShopMan added; a ShopMan created this way has none of its inspector
	/// references set.
	/// </summary>
	public static ShopMan instance
	{
		get
		{
			if (s_Instance == null)
			{
				s_Instance = FindObjectOfType(typeof(ShopMan)) as ShopMan;
			}
			
			if (s_Instance == null)
			{
				GameObject go = new GameObject("ShopMan");
				s_Instance = go.AddComponent(typeof(ShopMan)) as ShopMan;
				Debug.Log("Could not locate an ShopMan object.  AManager was Generated Automaticly.");
			}
			
			return s_Instance;
		}
	}
	
	public void Start()
	{
		purchaseSpinner.SetActive(false);
		
		hudgetok.SetActive(false);
		hudgetnotok.SetActive(false);
		
		// The weapons array is filled from the container's children in hierarchy order, so
		// reordering those children changes the weapon order in the shop.
		weapons = new GameObject[weaponsContainer.transform.childCount];
		
		// Fixes order of things under Weapons Container (sorted alphabetically)
		int counter = 0;
		foreach (Transform child in weaponsContainer.transform) 
		{
			weapons[counter++] = child.gameObject;
		}
		
		showZcoinsRemaining();
		
		// An empty red message with -1 (no fade) clears the alert line at start.
		showAlertMessage(string.Empty, "red", -1.0f);
		
		// Turn off all the items in the shop
		foreach(GameObject item in clothing)
		{
			item.SetActive(false);
		}
		foreach(GameObject item in weapons)
		{
			item.SetActive(false);
		}
		foreach(GameObject item in foodmeds)
		{
			item.SetActive(false);
		}
		foreach(GameObject item in extra)
		{
			item.SetActive(false);
		}
		
		// Every group item is hidden above; showItem then shows the remembered weapons item, which
		// is index 0 on the first run.
		currentItem = 0;
		currentItemGroup = "weapons";
		showItem(); // Start with the weapons
	}
	
	public void processBtn(GameObject btnGO)
	{
		if(showingPurchase == true)
			return;
		
		string btnPressed = btnGO.name;
		
		SoundManager.instance.playSound("buttonClick", transform.position, 1.0f, 1.0f, false, null);
		
		// Buy item group selection
		if(btnPressed != "prevBtn" && btnPressed != "nextBtn" && btnPressed != "getBtn" && btnPressed != "getBtnBig" && btnPressed != "shopBuyItemBigBtn")
		{
			// Any button name that is not a navigation or buy button lands here, including the two
			// Z Coin option buttons; for those no case matches, so the group stays the same and
			// showItem just redraws it.
			groupSelectedBG.SetActive(true);
			groupSelectedBG.transform.position = new Vector3(btnGO.transform.position.x, btnGO.transform.position.y, -4.0f);
			
			switch(btnPressed)
			{
			case "shopClothingBtn":
				currentItemGroup = "clothing";
				break;
			case "shopWeaponsBtn":
				currentItemGroup = "weapons";
				break;
			case "shopFoodMedsBtn":
				currentItemGroup = "foodmeds";
				break;
			case "shopExtrasBtn":
				currentItemGroup = "extra";
				break;	
			}
			showItem();
		}
		
		if(btnPressed == "prevBtn")
		{
			prevItem();
		}
		if(btnPressed == "nextBtn")
		{
			nextItem();
		}
		
		// getBtn, getBtnBig and shopBuyItemBigBtn all buy the shown item; the big buy button also
		// hides the group highlight.
		if(btnPressed == "getBtn" || btnPressed == "getBtnBig")
		{
			purchaseType = "internal";
			buyItem();
		}
		
		if(btnPressed == "shopBuyItemBigBtn")
		{
			groupSelectedBG.SetActive(false);
			purchaseType = "internal";
			buyItem();
		}
		
		if(btnPressed == "shopZcoinOption1Btn")
		{
			groupSelectedBG.SetActive(true);
			groupSelectedBG.transform.position = new Vector3(btnGO.transform.position.x, btnGO.transform.position.y, -4.0f);
			
			// startPurchase inside this call keeps the shop locked until a success or fail
			// callback runs endPurchase.
			purchaseType = "external";
			purchase_1000zcoins();
		}
		if(btnPressed == "shopZcoinOption2Btn")
		{
			groupSelectedBG.SetActive(true);
			groupSelectedBG.transform.position = new Vector3(btnGO.transform.position.x, btnGO.transform.position.y, -4.0f);
			
			purchaseType = "external";
			purchase_5000zcoins();
		}
		// Make sure we can afford it to show the GetBox
		// even if it's being shown when they click the same button again.
		showGetBoxes();
	}
	
	private void dd(string msg)
	{
	}
	
	/* -------------------------------------------------------------------------
	 * ITEM METHODS
	 * ------------------------------------------------------------------------- 
	 */
	
	private void showItem()
	{
		// Switching group loads that group's saved index, item count and array, and showObject
		// then draws the item; a group name not listed here leaves currentObjects as it was.
		switch(currentItemGroup)
		{
		case "clothing":
			currentItem = currentItem_clothing;
			maxItemsInGroup = clothing.Length;
			currentObjects = clothing;
			showObject(false, string.Empty);
			break;
		case "weapons":
			currentItem = currentItem_weapons;
			maxItemsInGroup = weapons.Length;
			currentObjects = weapons;
			showObject(false, string.Empty);
			break;
		case "foodmeds":
			currentItem = currentItem_foodmeds;
			maxItemsInGroup = foodmeds.Length;
			currentObjects = foodmeds;
			showObject(false, string.Empty);
			break;
		case "extra":
			currentItem = currentItem_extra;
			maxItemsInGroup = extra.Length;
			currentObjects = extra;
			showObject(false, string.Empty);
			break;
		};
		
		showGetBoxes();
	}
	
	private void prevItem()
	{
		// Stops at index 0 so currentItem never goes negative.
		if(currentItem == 0)
			return;
		currentItem--;
		showObject(true, "prev");
	}
	
	private void nextItem()
	{
		// With maxItemsInGroup 4 the indices run 0 to 3, so next from index 3 returns without
		// change.
		if(currentItem == maxItemsInGroup-1)
			return;
		currentItem++;
		showObject(true, "next");
	}
	
	/// <summary>
	/// Hides the items of all four groups, not only the current one, so an item left active from
	/// the previous group disappears; currentItem must be a valid index into currentObjects.
	/// </summary>
	private void showObject(bool anim, string dir)
	{
		// Hide all objects
		foreach(GameObject item in clothing)
		{
			item.SetActive(false);
		}
		foreach(GameObject item in weapons)
		{
			item.SetActive(false);
		}
		foreach(GameObject item in foodmeds)
		{
			item.SetActive(false);
		}
		foreach(GameObject item in extra)
		{
			item.SetActive(false);
		}
		
		// Turn on the current item
		currentObjects[currentItem].SetActive(true);
		
		// The object's name is the key for the description and cost lookups, and buyItem later
		// uses it to add the item.
		currentItemName = currentObjects[currentItem].name;
		
		itemDescription.text = InvManager.instance.getItemDescription(currentObjects[currentItem].name);
		itemDescriptionS.text = InvManager.instance.getItemDescription(currentObjects[currentItem].name);
		
		// showGetBoxes and buyItem compare this stored cost against the balance.
		currentItemCost = InvManager.instance.getItemCost(currentObjects[currentItem].name);
		
		itemCost.text = "Costs " + currentItemCost.ToString() + " Z Coins";
		
		showGetBoxes();
		
		// Deal with prevBtn and nextBtn
		showPrevNextButtons();
		
	}
	
	/// <summary>
	/// Next is hidden on the last index and prev on index 0; in a one-item group, index 0 is both,
	/// so both buttons are hidden.
	/// </summary>
	private void showPrevNextButtons()
	{
		if(currentItem == 0)
			shopNextBtn.SetActive(true);
		
		if(currentItem == maxItemsInGroup-1)
		{
			shopNextBtn.SetActive(false);
		} else {
			shopNextBtn.SetActive(true);
		}
		if(currentItem == 0)
		{
			shopPrevBtn.SetActive(false);
		} else {
			shopPrevBtn.SetActive(true);
		}
	
		// Set the currentItem_ value
		
		switch(currentItemGroup)
		{
		// Writing currentItem back into its group's slot is what lets showItem restore it later.
		case "clothing":
			currentItem_clothing = currentItem;
			break;
		case "weapons":
			currentItem_weapons = currentItem;
			break;
		case "foodmeds":
			currentItem_foodmeds = currentItem;
			break;
		case "extra":
			currentItem_extra = currentItem;
			break;
		}
	}
	
	/* -------------------------------------------------------------------------
	 * PURCHASE ZCOINS
	 * ------------------------------------------------------------------------- 
	 */
	
	private void purchase_1000zcoins()
	{
		// The showingPurchase guard stops a second store request while one is open.
		if (!showingPurchase) 
		{
			startPurchase();
			OpenIABManager.instance.purchase("zcoins1000", "ShopMan");
		}
	}
	/// <summary>
	/// Callback for a completed 1000 coin purchase: it adds 1000 to ppzcoins, then endPurchase
	/// saves and unlocks the shop; msg is not read.
	/// </summary>
	public void successPurchase_1000zcoins(string msg)
	{
		aa.instance.ppzcoins += 1000;
		
		SoundManager.instance.playSound("purchaseSuccess", Vector3.zero, 1.0f, 1.0f, false, null);
		showAlertMessage("Purchase successful.", "green", -1.0f);
		
		endPurchase();
	}
	/// <summary>
	/// Failure callback: no coins are added, but endPurchase still runs, so the shop unlocks and
	/// the spinner hides.
	/// </summary>
	public void failPurchase_1000zcoins(string msg)
	{
		SoundManager.instance.playSound("purchaseFail", Vector3.zero, 1.0f, 1.0f, false, null);
		showAlertMessage("Purchase not completed.", "red", -1.0f);
		
		endPurchase();
	}
	
	private void purchase_5000zcoins()
	{
		if (!showingPurchase) 
		{
			startPurchase();
			OpenIABManager.instance.purchase("zcoins5000", "ShopMan");
		}
	}
	/// <summary>
	/// Same flow as the 1000 coin callbacks, with 5000 added.
	/// </summary>
	public void successPurchase_5000zcoins(string msg)
	{
		aa.instance.ppzcoins += 5000;
		
		SoundManager.instance.playSound("purchaseSuccess", Vector3.zero, 1.0f, 1.0f, false, null);
		showAlertMessage("Purchase successful.", "green", -1.0f);
		
		endPurchase();
	}
	public void failPurchase_5000zcoins(string msg)
	{
		SoundManager.instance.playSound("purchaseFail", Vector3.zero, 1.0f, 1.0f, false, null);
		showAlertMessage("Purchase not completed.", "red", -1.0f);
		
		endPurchase();
	}
	
	private void queryInventory()
	{
	}
	
	/// <summary>
	/// Sets FocusMan.instance.pauseReason to "shop" and shows the spinner for the length of the
	/// purchase.
	/// </summary>
	private void startPurchase()
	{
		showingPurchase = true;
		FocusMan.instance.pauseReason = "shop";
		purchaseSpinner.SetActive(true);
	}
	
	/// <summary>
	/// Saves through aa.instance.savePlayerPrefs before unlocking, then redraws the balance text
	/// with the new total.
	/// </summary>
	private void endPurchase()
	{
		aa.instance.savePlayerPrefs();
		
		showingPurchase = false;
		FocusMan.instance.pauseReason = string.Empty;
		purchaseSpinner.SetActive(false);
		
		showZcoinsRemaining();
	}
	
	/* -------------------------------------------------------------------------
	 * UI methods
	 * ------------------------------------------------------------------------- 
	 */
	
	public void showZcoinsRemaining()
	{
		zcoinsRemaining.text = "You have " + aa.instance.ppzcoins.ToString() + " Z Coins";
	}
	private void showAlertMessage(string msg, string ccolor, float timefade)
	{
		// Cancelling first stops any fade still running from a previous message; alpha is then set
		// to 1 at once, with duration 0.
		LeanTween.cancel(alertMessage);
		LeanTween.alpha(alertMessage, 1.0f, 0.0f);
		
		// -1 leaves the message on screen; any other value fades it to 0 over that many seconds,
		// e.g. 3.0 for the "Buy more Z Coins" alert.
		if(timefade != -1.0f) // -1 means no fade
			LeanTween.alpha(alertMessage, 0.0f, timefade);
		
		// Only "red", "green" and "white" set a colour; any other string keeps the colour of the
		// last message.
		if(ccolor == "red")
			alertMessage.GetComponent<TextMesh>().GetComponent<Renderer>().material.color = Color.red;
		if(ccolor == "green")
			alertMessage.GetComponent<TextMesh>().GetComponent<Renderer>().material.color = Color.green;
		if(ccolor == "white")
			alertMessage.GetComponent<TextMesh>().GetComponent<Renderer>().material.color = Color.white;
		
		alertMessage.GetComponent<TextMesh>().text = msg;
	}
	
	/* -------------------------------------------------------------------------
	 * BUY AN ITEM
	 * ------------------------------------------------------------------------- 
	 */
	
	private void buyItem()
	{
		// Cost is checked before backpack space; e.g. a cost of 300 with 250 coins shows "Buy more
		// Z Coins" for 3 seconds and changes nothing.
		if(currentItemCost > aa.instance.ppzcoins)
		{
			showAlertMessage("Buy more Z Coins", "red", 3.0f);
			SoundManager.instance.playSound("purchaseFail", Vector3.zero, 1.0f, 1.0f, false, null);
			return;
		}
		
		// A purchase needs at least one free slot: with capacity 10 and 10 slots used, the
		// full-backpack alert shows instead.
		if(InvManager.instance.backPackSlotsUsed() < aa.instance.backpackCapacity)
		{
			// The item is stored under the name returned by aa.instance.adjustName, not the raw
			// GameObject name.
			string itemName = aa.instance.adjustName(currentItemName);
			
			InvManager.instance.addBackPackItem(itemName, null);
			SoundManager.instance.playSound("purchaseSuccess", Vector3.zero, 1.0f, 1.0f, false, null);
			// Coins are deducted only after the item has been added, and the inventory is then
			// saved with savePlayerItems.
			aa.instance.ppzcoins -= currentItemCost;
			showZcoinsRemaining();
			showAlertMessage("OK, added item to backpack", "white", 5.0f);
			
			InvManager.instance.savePlayerItems();
		} else {
			showAlertMessage("Your backpack is full!", "red", 3.0f);
			SoundManager.instance.playSound("purchaseFail", Vector3.zero, 1.0f, 1.0f, false, null);
		}
	}
	
	// See if you can buy this item before enabling the buy item box
	public void showGetBoxes()
	{
		// Both boxes are turned off first so that exactly one ends up on: with a cost of 300, a
		// balance of 300 shows hudgetok and 299 shows hudgetnotok.
		hudgetok.SetActive(false);
		hudgetnotok.SetActive(false);
		
		if(aa.instance.ppzcoins >= currentItemCost)
		{
			hudgetok.SetActive(true);
		} else {
			hudgetnotok.SetActive(true);
		}
	}
}
