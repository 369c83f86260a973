using UnityEngine;

public class SmoothFollowCS : MonoBehaviour {

	public Transform target;
	public Transform sphere=null;
	public float targetheight = 1.2f;
	public float distance = 3.0f;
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
}
