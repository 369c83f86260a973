/*
 * On the death camera: once activate gives it a target, the camera circles the target at its
 * present distance and height, orbitSpeed degrees a second, always looking at it.
 */
using UnityEngine;

public class RotateAndOrbit : MonoBehaviour {
	public float orbitSpeed = 20f;
	private Transform target;

	public void activate(Transform targ){
		target = targ;
	}

	void LateUpdate(){
		if(!target){return;}
		transform.RotateAround(target.position, Vector3.up, orbitSpeed * Time.deltaTime);
		transform.LookAt(target);
	}
}
