/*
 * Turns a hand trigger's contacts into punch damage. Both enter and stay call punch, which needs a
 * local player who is playing the matching punch animation and whose cooldown has expired. This
 * object's name selects the hand, and the target's tag, name or layer sets the damage.
 */
using UnityEngine;

public class punchTrigger : MonoBehaviour {
	private float punchdelaycount;
	/// <summary>
	/// Example: after a punch at Time.time 10.0, this hand lands no further hit before 10.7.
	/// </summary>
	private float punchdelay=0.7f;
	void OnTriggerEnter(Collider cc){

		if(cc.gameObject.layer==26){return;}

		// Skips colliders under the same root, so a hand can't punch its own body.
		if( cc.transform.root != transform.root ) { 
			punch(cc);
		}
	}
	/// <summary>
	/// Stay also punches, so a target already inside the trigger is hit as soon as the animation
	/// and the cooldown allow it.
	/// </summary>
	void OnTriggerStay(Collider cc){
		if(cc.gameObject.layer==26){return;}
		
		if( cc.transform.root != transform.root ) {  
			punch(cc);
		}
	}
	

	
	private void punch(Collider cc){
		
		if(LocalPlayerMove.Instance==null){return;}
		
		if(gameObject.name=="leftHandTrigger"){
			if(  LocalPlayerMove.Instance.isPlayingPunchLeft() && Time.time > punchdelaycount  ){
				// The cooldown resets before damage is sent, so when several colliders overlap in
				// the same frame only the first one counts.
				punchdelaycount = Time.time + punchdelay;

				SoundManager.instance.playSound( "punchLeft" , transform.position , 1.0f , 1.0f ,  false );
				if(cc.gameObject.tag=="Player"){
					DamageMan.instance.hit("playerpunch","lefthand",100 , transform.position, PhotonNetwork.player.ID ,"player" , cc.gameObject , transform.position , Vector3.zero , 0.0f);
				}
				else if (cc.gameObject.name=="remoteCollider"){
					// A remoteCollider passes its parent as the target, so damage goes to the
					// owning object rather than to the collider.
					DamageMan.instance.hit("playerpunch","lefthand",100 , transform.position, PhotonNetwork.player.ID ,"player" , cc.gameObject.transform.parent.gameObject , transform.position , Vector3.zero , 0.0f);
				}
				else if(cc.gameObject.tag=="zombie"){
					DamageMan.instance.hit("playerpunch","lefthand",155 , transform.position, PhotonNetwork.player.ID ,"player" ,  cc.gameObject , transform.position , Vector3.zero , 0.0f);
				}
				else if(cc.gameObject.layer==27){
					DamageMan.instance.hit("playerpunch","lefthand",155 , transform.position, PhotonNetwork.player.ID ,"player" ,  cc.gameObject , transform.position , Vector3.zero , 0.0f);
				}
			}
		}
		else if (gameObject.name=="rightHandTrigger"){ 
			// The right hand hits for less than the left: 80 against players instead of 100, and
			// 120 against zombies or layer 27 instead of 155.
			if(  LocalPlayerMove.Instance.isPlayingPunchRight() && Time.time > punchdelaycount  ){
				punchdelaycount = Time.time + punchdelay;
				SoundManager.instance.playSound( "punchRight" , transform.position , 1.0f , 1.0f ,  false );

				if(cc.gameObject.tag=="Player"){
					DamageMan.instance.hit("playerpunch","righthand",80 , transform.position, PhotonNetwork.player.ID ,"player" , cc.gameObject , transform.position , Vector3.zero , 0.0f);
				}
				else if (cc.gameObject.name=="remoteCollider"){
					DamageMan.instance.hit("playerpunch","righthand",80 , transform.position, PhotonNetwork.player.ID ,"player" , cc.gameObject.transform.parent.gameObject , transform.position , Vector3.zero , 0.0f);
				}
				else if(cc.gameObject.tag=="zombie"){
					DamageMan.instance.hit("playerpunch","righthand",120 , transform.position, PhotonNetwork.player.ID ,"player" ,  cc.gameObject , transform.position , Vector3.zero , 0.0f);
				}
				else if(cc.gameObject.layer==27){
					DamageMan.instance.hit("playerpunch","righthand",120 , transform.position, PhotonNetwork.player.ID ,"player" ,  cc.gameObject , transform.position , Vector3.zero , 0.0f);
				}
			}
		}
		
	}



}
