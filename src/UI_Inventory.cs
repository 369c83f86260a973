/*
 * Inventory menu that exposes a static Instance while alive, enables the extra backpack toggles
 * from aa.instance flags, and recomputes the armour and damage readouts when shown and whenever
 * OnInventoryItemsChange runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_Inventory : UI_Menu
{
	public UnityEngine.UI.Toggle secondBackpack;
	public UnityEngine.UI.Toggle thirdBackpack;
	public UnityEngine.UI.Slider armourSlider;
	public UnityEngine.UI.Slider damageSlider;
	public static UI_Inventory Instance { get; private set; }
	void Awake ()
	{
		Instance = this;
	}

	void OnDestroy ()
	{
		Instance = null;
	}

	void OnEnable ()
	{
		secondBackpack.interactable = aa.instance.ppbackpack1;
		thirdBackpack.interactable = aa.instance.ppbackpack2;
		OnInventoryItemsChange ();
	}

	/// <summary>
	/// Armour is the sum of armourProvided over filled body slots whose group prefab has ItemProps;
	/// damage starts at 100, is replaced by the hand item's damageDone, then by the BaseDamage of
	/// any gun entry whose GunName appears in the hand item's name, the last match winning.
	/// </summary>
	public void OnInventoryItemsChange ()
	{
		// Slider values clamp to each slider's range, so the armour total shown is limited by
		// armourSlider's maximum.
		armourSlider.value = 0;
		damageSlider.value = 100;
		for (int i = 0; i < InvManager.instance.bbody.Length; i++) {
			if (string.IsNullOrEmpty (InvManager.instance.bbody [i].itemName)) {
				continue;
			}
			GameObject prefab = InvManager.instance.getPrefab (InvManager.instance.getGroup (InvManager.instance.bbody [i].itemName));
			if (prefab != null) {
				ItemProps props = prefab.GetComponent<ItemProps> ();
				if (props != null) {
					armourSlider.value += props.armourProvided;
				}
			}
		}
		if (InvManager.instance.currentHandItem != null) {
			ItemProps props = InvManager.instance.currentHandItem.GetComponent<ItemProps> ();
			if (props != null) {
				damageSlider.value = props.damageDone;
			}
			foreach (var g in GameManager.instance.GunProps) {
				if (InvManager.instance.currentHandItem.name.Contains (g.GunName)) {
					damageSlider.value = g.BaseDamage;
				}
			}
		}
	}
}
