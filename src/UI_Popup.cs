/*
 * Base popup: OnEnable resets the result to Cancel and plays the open sound, OnOk and OnCancel
 * record a result, ask UI to close the popup and raise Closing, and disabling the object raises
 * Closed. Subclasses overriding OnEnable or OnDisable must call the base to keep this.
 */
using UnityEngine;
using System;

public class UI_Popup : MonoBehaviour
{
	public enum PopupType
	{
		RequiredTool,
		Gathering,
		VersionUpdate,
	}

	public enum Result
	{
		Ok,
		Cancel
	}

	[HideInInspector]
	public Result CloseResult = Result.Cancel;
	public PopupType Type;
	public bool ShowBackground = true;
	public AudioClip openSound;
	public Component TypeComponent;
	public bool DismissOnScreenPress = false;
	public UnityEngine.UI.Text PopupTitle;
	public UnityEngine.UI.Text PopupSubtitle;
	public void OnOk ()
	{
		CloseResult = Result.Ok;
		// CloseResult is set first so any handler run during ClosePopup or Closing reads the new
		// result.
		UI.Instance.ClosePopup ();
		if (Closing != null) {
			Closing (this);
		}
	}

	public void OnCancel ()
	{
		CloseResult = Result.Cancel;
		UI.Instance.ClosePopup ();
		if (Closing != null) {
			Closing (this);
		}
	}
	public event Action<UI_Popup> Closing;

	/// <summary>
	/// Raises Closing without changing CloseResult or closing the popup.
	/// </summary>
	public void NotifyClosing ()
	{
		if (Closing != null) {
			Closing (this);
		}
	}

	protected virtual void OnEnable()
	{
		// Reset on every open so a popup dismissed without OnOk reports Cancel.
		CloseResult = Result.Cancel;
		if (openSound != null) {
			UI.Instance.Audio.PlayOneShot (openSound);
		}
	}

	public event Action<UI_Popup> Closed;

	protected virtual void OnDisable()
	{
		if (Closed != null) {
			Closed (this);
		}
	}
	public virtual void OnRegister()
	{
	}
}
