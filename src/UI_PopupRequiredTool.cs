/*
 * Popup naming the tool a player lacks: on enable it shows the required item's title and icon,
 * then closes itself through UI after two seconds.
 */
using UnityEngine;
using System.Collections;

public class UI_PopupRequiredTool : UI_Popup {

  public CraftItem.Type CraftItemRequired;
  public UnityEngine.UI.Image icon;

  protected override void OnEnable()
  {
    base.OnEnable();
    var item = CraftTree.Definitions[CraftItemRequired];
    if (item != null)
    {
      PopupTitle.text = item.Title;
      icon.sprite = item.Icon;
    }
    else
    {
      Debug.LogError("Missing item for popup");
    }
    // Started on every enable, so each showing gets its own two-second timer.
    StartCoroutine("DelayedAutoDismiss");
  }


  IEnumerator DelayedAutoDismiss()
  {
    yield return new WaitForSeconds(2);
    UI.Instance.ClosePopup();
  }
}
