/*
 * Draws a small orange text overlay in the top-left corner, listing keyboard controls during play
 * and menu states, and adding player and version details in multiplayer.
 */
using UnityEngine;

public class hint : MonoBehaviour {

	GUIStyle fontsmall;

	void OnGUI ()
	{
		GUI.depth = 15; 

		// The style is rebuilt on every OnGUI call; the text is cut off by the 200 by 120 pixel
		// label.
		fontsmall=new GUIStyle();        fontsmall.normal.background =null;    
		fontsmall.normal.textColor=new Color(.9f,.5f,0f,1.0f);   
		fontsmall.fontSize = 12;
		string hint="";



		switch(GameManager.instance.state)
		{
		case "playing":
		case "dead":
			case "talkactive":
			case "mapactive":
			case "chatactive":
			case "inventory":

			hint+="----CONTROLS----"+"\n";
			hint+="W, S, A, D = ↑↓←→"+"\n";
			hint+="MOUSE = LOOK ARED"+"\n";
			hint+="CLICK/SPACEBAR=JUMP"+"\n";
			hint+="Z, X = STRAFE L,R"+"\n";
			break;

		}
		if(photonVars.instance.gameMode=="MultiPlayer"){
			hint+="----MP INFO----"+"\n";
			hint+="ppname = "+aa.instance.ppplayerName+"\n";
			hint+="GameVersion = "+photonVars.instance.gameVersion+"\n";
			hint+="isMasterClient= "+PhotonNetwork.isMasterClient+"\n";
		}
		GUI.Label(new Rect(0,0,200,120),hint,fontsmall);
	}
}
