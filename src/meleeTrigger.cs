/*
 * Turns a melee tool's trigger contacts into "meleeHit" damage, like punchTrigger does for fists.
 * It hits only while the tool is in the local player's hand and that player is swinging it (the
 * hit clip LocalPlayerMove starts for a melee attack), at most once per meleedelay seconds, for the
 * tool's ItemProps.damageDone. DamageMan sorts out players, zombies and animals by layer.
 */
using UnityEngine;

public class meleeTrigger : MonoBehaviour {
	private float meleedelaycount;
	private float meleedelay = 0.7f;

	void OnTriggerEnter(Collider cc){
		melee(cc);
	}

	void OnTriggerStay(Collider cc){
		melee(cc);
	}

	private void melee(Collider cc){

		LocalPlayerMove lmove = LocalPlayerMove.Instance;
		if(lmove == null){return;}

		// The same prefab hangs in remote players' hands too; only the local player's swing counts,
		// and never against the player's own body.
		if(!transform.IsChildOf(lmove.transform) || cc.transform.IsChildOf(lmove.transform)){return;}
		if(lmove.attackType != "melee" || !lmove.startedMeleeAttack || Time.time <= meleedelaycount){return;}

		GameObject victim = null;
		if(cc.gameObject.tag=="Player"){
			victim = cc.gameObject;
		}
		else if (cc.gameObject.name=="remoteCollider"){
			victim = cc.gameObject.transform.parent.gameObject;
		}
		else if(cc.gameObject.tag=="zombie" || LayerMask.LayerToName(cc.gameObject.layer)=="animal"){
			victim = cc.gameObject;
		}
		if(victim == null){return;}

		meleedelaycount = Time.time + meleedelay;
		SoundManager.instance.playSound("meleeHit", transform.position, 1.0f, 1.0f, false);
		DamageMan.instance.hit("meleeHit", gameObject.name.Split(':')[0], (int)GetComponent<ItemProps>().damageDone, transform.position, PhotonNetwork.player.ID, "player", victim, transform.position, Vector3.zero, 0.0f);
	}
}
