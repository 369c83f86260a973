/*
 * Keeps the session count, the last game mode and room name, the connection intent and the
 * per-room asset selections as public fields on one shared object. Because the constructor is
 * protected, code outside the class hierarchy cannot create one with new.
 */
using UnityEngine;

public class pubs : Singleton<pubs> {
	public int sessions;
	public string myGlobalVar="whatever";
	public string lastGameMode = string.Empty;
	public string lastRoomName =   string.Empty;
	public string photonIntent =   string.Empty;
	public string photonRoomName = string.Empty;
	public string photonGameMode=  string.Empty;
	public string room_mp=string.Empty;//map pictures / ex.aqua
	public string room_pp=string.Empty;//pet pictures / ex.limpkin
	public string room_sv=string.Empty;//secondary voice (baby)
	public string room_pv=string.Empty;//primary voice (mommy)
	public string room_ps=string.Empty;//pet sounds
	public string room_sd=string.Empty;//secondary displayt
	public string room_td=string.Empty;//tertiary display
	public string room_cc=string.Empty;//cards colors

	//CONSTRUCTOR
	protected pubs () {} // guarantee this will be always a singleton only - can't use the constructor!
}
