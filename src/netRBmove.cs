/*
 * Drives a rigidbody vehicle from the Vertical and Horizontal axes: Update samples input every
 * frame and FixedUpdate applies it at the physics rate. Steering and thrust act only while
 * colliding is set, and the collision callbacks tie that flag to contacts on layer 10. The
 * downward push and the wheel spin run on every physics step.
 */
using UnityEngine;

public class netRBmove : MonoBehaviour {
	private float movefr;
	private float movelr;
	public float forwardSpeed = 100.0f;
	public float rotateSpeed = 100.0f;
	private Transform tr;
	private Rigidbody rb;
	/// <summary>
	/// Starts true, so the car can be driven before any contact has been reported.
	/// </summary>
	private bool colliding = true;
	public Transform lfw;
	public Transform lrw;
	public Transform rfw;
	public Transform rrw;
	// Use this for initialization
	void Start () {
		tr = transform;
		rb = GetComponent<Rigidbody> ();
		rb.centerOfMass = new Vector3 (1.0f,-1.0f,1.0f);
	}
	
	// Update is called once per frame
	void Update () {
		getInputs();

	}

	void getInputs(){
		movefr = movelr =0.0f;

		movefr = Input.GetAxis ("Vertical");
		movelr = Input.GetAxis ("Horizontal");

	}

	void FixedUpdate () {
		print("movefr="+movefr+", movelr="+movelr);
		if(colliding){
			if(movelr!=0.0f){ 
				Vector3 ta = tr.eulerAngles;
				// Turns by editing yaw directly rather than by torque; with movelr 1, rotateSpeed
				// 100 and a 0.02 s step, yaw grows by 2 degrees per step.
				tr.eulerAngles = new Vector3(ta.x,ta.y+(movelr*Time.fixedDeltaTime*rotateSpeed),ta.z);
			}


			if(movefr!=0.0f){
				rb.AddRelativeForce(movefr * Vector3.forward * forwardSpeed * Time.fixedDeltaTime, ForceMode.VelocityChange);
			}
		}


		rb.AddForce( -Vector3.up * 3000.0f * Time.fixedDeltaTime);

		lfw.Rotate( rb.velocity.magnitude*50.0f,0.0f,0.0f);
		rfw.Rotate( rb.velocity.magnitude*50.0f,0.0f,0.0f);
		lrw.Rotate( rb.velocity.magnitude*50.0f,0.0f,0.0f);
		rrw.Rotate( rb.velocity.magnitude*50.0f,0.0f,0.0f);

	}

	void OnCollisionEnter( Collision collision ) {
		print("collidon Enter="+collision.gameObject.name);
		if( collision.gameObject.layer==10 ) {
			colliding = true;
		}
	}
	
	void OnCollisionStay( Collision collision ) {
		if( collision.gameObject.layer==10 ) {
			colliding = true;
		}
	}

	void OnCollisionExit( Collision collision ) {
		print("collisionterrain Exit="+collision.gameObject.name);
		if( collision.gameObject.layer==10 ) {
			colliding = false;
		}
		
	}





}
