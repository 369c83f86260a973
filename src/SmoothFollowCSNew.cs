using UnityEngine;	

public class SmoothFollowCSNew : MonoBehaviour
{
	
	Transform tr;

	private Vector3 wantedPosition;
	private Quaternion wantedRotation;

	public Transform target; // The target we are following
	public float distance = 3.0f; // The distance in the x-z plane to the target
	public float height = 3.0f; // the height we want the camera to be above the target
	public float damping = 5.0f;
	public bool smoothRotation = true;
	public float rotationDamping = 10.0f;
	// How much to damp the camera

	
	void Start()
	{
		tr = transform;
	}
	
	void FixedUpdate()	
	{
		// Early out if we don't have a target
		if(!target)
			return;
		
		wantedPosition = target.TransformPoint(0, height, -distance);
		
		tr.position = Vector3.Lerp(tr.position, wantedPosition, Time.deltaTime * damping);
		
		if (smoothRotation) 
		{
			wantedRotation = Quaternion.LookRotation(target.position - tr.position, target.up);
			tr.rotation	= Quaternion.Slerp (tr.rotation, wantedRotation, Time.deltaTime * rotationDamping);
		}
		else
			tr.LookAt(target, target.up);
	}
}
