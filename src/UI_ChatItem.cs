/*
 * Chat entry with a name, message and icon; it destroys its own object 240 seconds after Start and
 * clears the icon button's click listeners when destroyed.
 */
using UnityEngine;
using System.Collections;

public class UI_ChatItem : MonoBehaviour
{
	public UnityEngine.UI.Text playerName;
	public UnityEngine.UI.Text chatMessage;
	public UnityEngine.UI.Image icon;
	void Start ()
	{
		StartCoroutine ("DelayedDestroy");
	}

	void OnDestroy ()
	{
		icon.GetComponent<UnityEngine.UI.Button> ().onClick.RemoveAllListeners ();
	}

	IEnumerator DelayedDestroy ()
	{
		yield return new WaitForSeconds (240);
		Destroy (gameObject);
	}
}
