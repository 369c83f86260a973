/*
 * One ingredient line of a recipe: assigning ItemRequired looks up the ingredient's definition,
 * shows its title and icon, and prints the held count against the needed amount, green when enough
 * and red otherwise.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class UI_CraftableItemDepdency : MonoBehaviour {
  public Text itemName;
  public Text itemCount;
  public Image itemIcon;
  public Image hasEnough;
  public Image hasNotEnough;

  CraftItem item;
  CraftItem.CraftItemDependency dependency;

  public CraftItem.CraftItemDependency ItemRequired {
    get {
      return dependency;
    }
    set {
      var realItem = CraftTree.Definitions [value.Type];
      dependency = value;
      item = realItem;

      itemName.text = item.Title;
      itemIcon.sprite = item.Icon;
      // For example, 3 held of 5 needed shows "3/5" in red.
      itemCount.text = InvManager.instance.ItemCount (realItem.PropLink) + "/" + value.Amount;
      if (HasEnough) {
        itemCount.color = Color.green;
      } else {
        itemCount.color = Color.red;
      }
    }
  }
  /// <summary>
  /// Re-reads the inventory on every access, so it gives the current count rather than the one
  /// shown when ItemRequired was set.
  /// </summary>
  public bool HasEnough {
    get {
      return InvManager.instance.ItemCount (item.PropLink) >= dependency.Amount;
    }
  }
}
