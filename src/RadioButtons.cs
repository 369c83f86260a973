/*
 * A group of buttons, the children of this object, of which one is chosen: currentValue is the
 * name of the child clicked last, or defaultValue until one is; ForceToValue chooses a child by
 * name. A click selects its button before the button's onClick runs, so a handler of that same
 * click already reads the new value.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class RadioButtons : MonoBehaviour {
	public string defaultValue = string.Empty;
	private string chosen = string.Empty;
	private GameObject lastSelected;

	public string currentValue {
		get {
			GameObject selected = EventSystem.current != null ? EventSystem.current.currentSelectedGameObject : null;
			if (selected != null && selected != lastSelected && selected.transform.parent == transform) {
				lastSelected = selected;
				chosen = selected.name;
			}
			return chosen != string.Empty ? chosen : defaultValue;
		}
	}

	void Start () {
		foreach (Transform child in transform) {
			Button btn = child.GetComponent<Button>();
			if (btn != null) {
				string childName = child.name;
				GameObject childGO = child.gameObject;
				btn.onClick.AddListener(() => { chosen = childName; lastSelected = childGO; });
			}
		}
	}

	public void ForceToValue(string value) {
		chosen = value;
		lastSelected = EventSystem.current != null ? EventSystem.current.currentSelectedGameObject : null;
	}
}
