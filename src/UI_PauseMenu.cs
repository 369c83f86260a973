/*
 * Pause menu type that adds nothing to UI_Menu; its MenuType identifies it.
 */
using UnityEngine;

public class UI_PauseMenu : UI_Menu {

}
