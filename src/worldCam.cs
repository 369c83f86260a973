/*
 * Moves this object with the vertical axis, reversed, and strafes it while a Player collider stays
 * inside its trigger with z or x held.
 */
using UnityEngine;

public class worldCam : MonoBehaviour {

	public float speed = 10;
	bool strafL = false;
	bool strafR = false;

	void OnTriggerStay (Collider other)
	{
		if(other.tag=="Player"){
			if(Input.GetKey("z")){
				strafL=true;
			}else{
				strafL=false;
			}
			if(Input.GetKey("x")){
				strafR=true;
			}else{
				strafR=false;
			}
		}
	}

	void OnTriggerExit (Collider other)
	{
		if(other.tag=="Player"){
			strafL=strafR=false;
		}
	}

	void LateUpdate() {
		float fwd = -(Input.GetAxis("Vertical"));
		// With speed 10 the object moves 20 units per second at full axis, and strafing moves at
		// the same rate; holding both z and x cancels the strafe.
		transform.Translate(fwd*speed*Time.deltaTime*Vector3.forward*2);

		if(strafL && !strafR) transform.Translate(Time.deltaTime*speed*-Vector3.right*2);
		if(strafR && !strafL) transform.Translate(Time.deltaTime*speed*Vector3.right*2);
	}
}
