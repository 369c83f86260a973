/*
 * Base for full-screen menus: each carries a MenuType tag and title texts, ClosingBegin raises
 * Closing to subscribers, and OnRegister is an empty hook for subclasses.
 */
using UnityEngine;
using System;

public class UI_Menu : MonoBehaviour {

    public enum MenuType
    {
        None,
        Inventory,
        PlayerHUD,
        Pause,
        Crafting
    }
    public MenuType Type;
    public UnityEngine.UI.Text Title;
    public UnityEngine.UI.Text Subtitle;
    public UnityEngine.UI.Text Description;

    public event Action<UI_Menu> Closing;

    public void ClosingBegin() {
        if (Closing != null) {
            Closing(this);
        }
    }
    public virtual void OnRegister() { }
}
