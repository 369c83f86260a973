/*
 * Reports the player entering and leaving triggers tagged car to the GameManager instance and
 * passes the car's game object each time. Each car trigger therefore produces one call on entry
 * and one on exit.
 */
using UnityEngine;

public class playerCollisions : MonoBehaviour {
	public bool grounded = true;
	
	public float maxSlope = 45.0f;
	// Use this for initialization
	void Start () {
	
	}

	void OnTriggerEnter(  Collider c  ){
		if(c.gameObject.tag=="car"){
			GameManager.instance.enterTriggerVehicle(c.gameObject);
		}

	}

	
	void OnTriggerExit(Collider c){
		if(c.gameObject.tag=="car"){
			GameManager.instance.exitTriggerVehicle(c.gameObject);
		}
		
	}
	
	void OnTriggerStay(Collider c){
		
	}
	
	void OnCollisionEnter( Collision  collision ) {
		
	}

	
	void OnControlerColliderHit( ControllerColliderHit  c ) {
	}




	
	
	
}
