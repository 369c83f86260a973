/*
 * Crafting menu: Start builds one toggle per recipe that has ingredients and subscribes to
 * selection changes, and each selection rebuilds the ingredient and skill rows and sets the Create
 * button's label and state. Create runs the Craft coroutine, which locks the list, fills the
 * progress slider over the construction time and stops early on cancel, movement, lost ingredients
 * or skills, or the menu being hidden. Only an uninterrupted craft adds the product, consumes
 * ingredients and saves. Every step reads the static UI_CraftableItem.Selected.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;

public class UI_Crafting : UI_Menu
{
	public GameObject CraftItemPrefab;
	public GameObject CraftItemDependencyPrefab;
	public GameObject CraftItemAbilityPrefab;

	public Transform CraftItemsContent;
	public Transform CraftItemDependenciesContent;
	public Transform CraftItemAbilityContent;

	public Button CloseButton;
	public Button CreateButton;
	public Button CancelButton;

	public Text itemDescription;

	public Slider progressSlider;

	public UnityEngine.UI.ToggleGroup itemsGroup;
	void Start ()
	{
		// Subscribed before any toggle is switched on, because UI_CraftableItem.OnToggle only sets
		// Selected when a listener exists.
		UI_CraftableItem.OnSelectionChange += UI_CraftableItem_OnSelectionChange;
		bool firstRun = true;
		foreach (var item in CraftTree.Definitions.Values) {
			// Definitions without ingredients are left out, so only entries with at least one
			// dependency appear in the list.
			if (0 == item.Dependencies.Length) {
				continue;
			}
			var nextItemUIObject = Instantiate (CraftItemPrefab) as GameObject;
			var nextItemUI = nextItemUIObject.GetComponent<UI_CraftableItem> ();
			nextItemUI.ItemCreated = item;
			nextItemUI.GetComponent<Toggle> ().group = itemsGroup;
			// Only the first listed recipe is switched on, giving the toggle group its initial
			// selection.
			if (firstRun) {
				nextItemUI.GetComponent<Toggle> ().isOn = true;
				firstRun = false;
			}
			nextItemUIObject.transform.SetParent (CraftItemsContent);
			// SetParent keeps world scale by default, so the scale is reset to keep the row at its
			// prefab size under the canvas.
			nextItemUIObject.transform.localScale = Vector3.one;
		}
		// Fills the requirement panel for the initial selection made above.
		UI_CraftableItem_OnSelectionChange (UI_CraftableItem.Selected);
	}

	void OnEnable ()
	{
		// Coroutines stop when the object is deactivated, so a craft running when the menu closed
		// never reaches its cleanup; this restores the toggles and buttons it had locked.
		interrupted = false;
		foreach (Transform itemToggle in CraftItemsContent) {
			itemToggle.GetComponent<Toggle> ().interactable = true;
		}
		CancelButton.gameObject.SetActive (false);
		CreateButton.gameObject.SetActive (true);
		CloseButton.gameObject.SetActive (true);
		// Re-evaluated because inventory and skills may have changed while the menu was hidden.
		if (UI_CraftableItem.Selected != null) {
			UI_CraftableItem_OnSelectionChange (UI_CraftableItem.Selected);
		}
	}

	public void OnClose ()
	{
		UI.Instance.ShowMenu (UI_Menu.MenuType.PlayerHUD);
	}
	void OnDestroy ()
	{
		UI_CraftableItem.OnSelectionChange -= UI_CraftableItem_OnSelectionChange;
	}

	/// <summary>
	/// Rebuilds both requirement panels for uiItem; Create is enabled only when every ingredient
	/// amount and every skill is satisfied.
	/// </summary>
	void UI_CraftableItem_OnSelectionChange (UI_CraftableItem uiItem)
	{
		bool enoughToCreate = true;
		string needMore = string.Empty;
		// Destroy is deferred to the end of the frame, so old rows still exist during this call
		// but are gone before the next render.
		foreach (Transform existingDependency in CraftItemDependenciesContent.transform) {
			Destroy (existingDependency.gameObject);
		}
		foreach (Transform existingDependency in CraftItemAbilityContent.transform) {
			Destroy (existingDependency.gameObject);
		}
		//Add new dependencies
		foreach (CraftItem.CraftItemDependency dependency in uiItem.ItemCreated.Dependencies) {
			var nextDependencyUIObj = Instantiate (CraftItemDependencyPrefab) as GameObject;
			var dependencyUI = nextDependencyUIObj.GetComponent<UI_CraftableItemDepdency> ();
			dependencyUI.ItemRequired = dependency;
			nextDependencyUIObj.transform.SetParent (CraftItemDependenciesContent);
			nextDependencyUIObj.transform.localScale = Vector3.one;
			if (!dependencyUI.HasEnough) {
				enoughToCreate = false;
				// Only the last short ingredient is kept, so with two missing ingredients the
				// label names the later one.
				needMore = dependencyUI.itemName.text;
			}
		}
		//Add new ability requirements
		bool enoughAbilities = true;
		string needAbility = string.Empty;
		foreach (AbilityArea.Ability ability in uiItem.ItemCreated.CreationRequirements) {
			GameObject nextAbilityUIObj = Instantiate (CraftItemAbilityPrefab) as GameObject;
			UI_CraftableItemDependencyAbility abilityUI = nextAbilityUIObj.GetComponent<UI_CraftableItemDependencyAbility> ();
			abilityUI.Ability = ability;
			nextAbilityUIObj.transform.SetParent (CraftItemAbilityContent);
			nextAbilityUIObj.transform.localScale = Vector3.one;
			if (!abilityUI.HasAbility) {
				enoughAbilities = false;
				needAbility = ability.ToString ();
			}
		}
		CreateButton.interactable = enoughToCreate && enoughAbilities;
		itemDescription.text = uiItem.ItemCreated.Description;
		// Missing ingredients take priority over missing skills when choosing the label text.
		if (!enoughToCreate) {
			CreateButton.GetComponentInChildren<Text> ().text = "NEED MORE " + needMore;
		} else if (!enoughAbilities) {
			CreateButton.GetComponentInChildren<Text> ().text = "NEED " + needAbility;
		} else {
			// The "0" format rounds to whole seconds, so a construction time of 4.6 shows "CREATE
			// - 5 seconds".
			CreateButton.GetComponentInChildren<Text> ().text = "CREATE - " + uiItem.ItemCreated.BaseConstructionTime.ToString ("0") + " seconds";
		}
	}

	public void OnCraftClick ()
	{
		// Create is hidden while Craft runs, which keeps a second craft from starting alongside
		// it.
		StartCoroutine ("Craft");
	}

	public void OnCancelClick ()
	{
		// Only sets the flag; the Craft loop sees it on its next check and skips creation.
		interrupted = true;
	}

	/// <summary>
	/// Shared by OnCancelClick and the Craft loop, which also sets it on movement or lost
	/// requirements; its final value decides whether the item is created.
	/// </summary>
	bool interrupted;
	IEnumerator Craft ()
	{
		interrupted = false;
		// Recorded once; moving more than one unit from here cancels the craft.
		Vector3 currentPosition = LocalPlayerMove.Instance.transform.position;
		// Selected cannot change during the craft because the toggles are locked below, so later
		// reads of it refer to the same recipe.
		float endTime = Time.time + UI_CraftableItem.Selected.ItemCreated.BaseConstructionTime;
		CancelButton.gameObject.SetActive (true);
		CreateButton.gameObject.SetActive (false);
		CloseButton.gameObject.SetActive (false);
		foreach (Transform itemToggle in CraftItemsContent) {
			itemToggle.GetComponent<Toggle> ().interactable = false;
		}
		CancelButton.GetComponentInChildren<Text>().text = UI_CraftableItem.Selected.ItemCreated.CreationAdverb.ToString()+"... - Cancel";
		//Mid creation frame logic
		while (Time.time < endTime && gameObject.activeInHierarchy && !interrupted) {
			var delta = endTime - Time.time;
			// Progress fraction: with a 10 second construction time and 4 seconds left, the value
			// is 1 - 4/10 = 0.6.
			progressSlider.value = 1 - delta / UI_CraftableItem.Selected.ItemCreated.BaseConstructionTime;
			yield return new WaitForEndOfFrame ();
			// sqrMagnitude > 1 means more than one world unit of movement since the craft began,
			// compared without a square root.
			if ((LocalPlayerMove.Instance.transform.position - currentPosition).sqrMagnitude > 1) {
				interrupted = true;
				break;
			}
			//Check enough to create still
			foreach (CraftItem.CraftItemDependency dependency in UI_CraftableItem.Selected.ItemCreated.Dependencies) {
				CraftItem realItem = CraftTree.Definitions [dependency.Type];
				if (InvManager.instance.ItemCount (realItem.PropLink) < dependency.Amount) {
					interrupted = true;
					break;
				}
			}
			//Check if you still have ability
			foreach (AbilityArea.Ability ability in UI_CraftableItem.Selected.ItemCreated.CreationRequirements) {
				if (!AbilityArea.HasAbility (ability)) {
					interrupted = true;
					break;
				}
			}
		}
		//Create the item
		if (!interrupted) {
			var link = aa.instance.adjustName (UI_CraftableItem.Selected.ItemCreated.PropLink);
			// The product is added before the ingredients are consumed, and a single save follows
			// both changes.
			InvManager.instance.addBackPackItem (link);
			foreach (CraftItem.CraftItemDependency dependency in UI_CraftableItem.Selected.ItemCreated.Dependencies) {
				CraftItem realItem = CraftTree.Definitions [dependency.Type];
				InvManager.instance.ConsumeItems (realItem.PropLink, dependency.Amount);
			}
			InvManager.instance.savePlayerItems ();
		}
		//Turn on navigation buttons and disengage from item creation
		foreach (Transform itemToggle in CraftItemsContent) {
			itemToggle.GetComponent<Toggle> ().interactable = true;
		}
		CancelButton.gameObject.SetActive (false);
		CreateButton.gameObject.SetActive (true);
		CloseButton.gameObject.SetActive (true);
		// Refreshes the panel so ingredient counts and the Create label reflect what was consumed.
		UI_CraftableItem_OnSelectionChange (UI_CraftableItem.Selected);
	}
}
