/*
 * Player HUD menu type that adds nothing to UI_Menu; its MenuType identifies it.
 */
using UnityEngine;

public class UI_PlayerHUD : UI_Menu {

}
