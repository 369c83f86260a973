/*
 * Recipe row in the crafting list: setting ItemCreated fills its title and icon, and switching its
 * toggle on publishes it through the shared static Selected.
 */
using UnityEngine;
using System;

public class UI_CraftableItem : MonoBehaviour {

  public UnityEngine.UI.Text itemName;
  public UnityEngine.UI.Image itemIcon;

  CraftItem item;

  public static UI_CraftableItem Selected = null;

  public static event Action<UI_CraftableItem> OnSelectionChange;
  public CraftItem ItemCreated {
    get {
      return item;
    }
    set {
      item = value;
      itemName.text = item.Title;
      itemIcon.sprite = item.Icon;
    }
  }
  public void OnToggle (bool isOn) {
    if (isOn) {
      if (OnSelectionChange != null) {
        // Selected is only updated when OnSelectionChange has a subscriber, so without a listening
        // menu a toggle leaves it unchanged.
        Selected = this;
        OnSelectionChange (this);
      }
    }
  }
}
