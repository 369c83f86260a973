/*
 * An orbit camera for the mouse: horizontal motion circles target, vertical motion raises or
 * lowers the camera, and the scroll wheel sets the distance. Three debug vectors are shown in
 * boxes stacked 40 pixels apart.
 */
using UnityEngine;

public class vrOrbitCam : MonoBehaviour {

	public Transform target;

	Camera tCam;
	float camDist = -1;
	float camY = 0;

	Vector3 hitDebug;
	Vector3 camDebug;
	Vector3 posDebug;

	// Use this for initialization
	void Start () {
		tCam = GetComponent<Camera>();
	}

	void Update() {

	    float mouseX = Input.GetAxis("Mouse X");
		float mouseY = Input.GetAxis("Mouse Y");

		// camDist stays from -5 to -1.5, so the camera sits 1.5 to 5 units along the target's left
		// as seen by the camera; camY stays from -3 to 6.
		camDist = Mathf.Clamp(camDist + Input.GetAxis("Mouse ScrollWheel"), -5, -1.5f );
		camY = Mathf.Clamp(camY + mouseY, -3f, 6f );

		transform.LookAt( target );
		transform.RotateAround(target.transform.position, Vector3.up ,-mouseX);

		transform.position = target.position + (transform.right * camDist) + (transform.up * camY);
	
	}

	void OnGUI() {
		GUI.Label(new Rect(0, 0, 300, 40), hitDebug.ToString(), "box");
		GUI.Label(new Rect(0, 40, 300, 40), camDebug.ToString(), "box");
		GUI.Label(new Rect(0, 80, 300, 40), posDebug.ToString(), "box");

	}
	
}
