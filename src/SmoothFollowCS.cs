/*
 * A chase camera that follows target from behind at distance, easing its yaw and height toward the
 * target's each physics step and then looking at it. LateUpdate snaps this object's local position
 * back to its parent's origin each frame.
 */
using UnityEngine;

public class SmoothFollowCS : MonoBehaviour {

	public Transform target;
	public Transform sphere=null;
	public float targetheight = 1.2f;
	public float distance = 10.0f;
	public float height = 5.0f;
	public float heightDamping = 2.0f;
	public float rotationDamping = 3.0f;
	public float damping = 3.0f;
	public float offsetFromWall = 0.1f;
	public float maxDistance = 20;
	public float minDistance = 1.0f;
	public float xSpeed = 250.0f;
	public float ySpeed = 120.0f;
	public float yMinLimit = -18f;
	public float yMaxLimit = 18;
	public float zoomRate = 40;
	public float rotationDampening = 5.0f;
	public float zoomDampening = 5.0f;
	//--------------
	public float xpos = 0f;
	private GameObject go;
	void Start(){
		go = this.gameObject;
	}
	void LateUpdate(){
		go.GetComponent<Camera>().transform.localPosition = new Vector3(0,0,0);

	}

	void FixedUpdate () 
	{
		if (!target)
			return;
		
		var wantedRotationAngle = target.eulerAngles.y;
		var wantedHeight = target.position.y + height;
		
		// Damping example: with rotationDamping 3 and a 0.02 s step, each step closes 6 percent of
		// the gap between the current and wanted yaw.
		var currentRotationAngle = transform.eulerAngles.y;
		var currentHeight = transform.position.y;
		
		var currentPos = target.TransformPoint(0, height, -distance);
		
		currentRotationAngle = Mathf.LerpAngle(currentRotationAngle, wantedRotationAngle, rotationDamping * Time.deltaTime);
		
		currentHeight = Mathf.Lerp(currentHeight, wantedHeight, heightDamping * Time.deltaTime);
		
		var currentRotation = Quaternion.Euler(0, currentRotationAngle, 0);
		
		transform.position = target.position;
		// The camera is placed distance units behind the target along the eased yaw, then its
		// height is replaced with the eased height.
		transform.position -= currentRotation * Vector3.forward * distance;
		
		transform.position = new Vector3(transform.position.x, currentHeight, transform.position.z);
		
		transform.LookAt(target);
	}
}
