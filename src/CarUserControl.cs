/*
 * Drives its car from the inputs it is given: each fixed step the speed moves toward throttle times
 * maxSpeed by acceleration per second, the car turns by steer at a rate that grows with its speed
 * (a standing car does not turn, a reversing one turns the other way), and it moves along its
 * forward. A car someone else drives is left alone here: remoteDriver hands it over to the
 * positions that arrive over the network, and startMove takes it back for the local driver.
 */
using UnityEngine;

public class CarUserControl : MonoBehaviour {

	public float maxSpeed = 20f;		// units per second at full throttle
	public float acceleration = 10f;	// units per second, per second
	public float turnSpeed = 60f;		// degrees per second at full steer and full speed

	private float throttle;
	private float steer;
	private float speed;
	private bool remote = false;

	// The last two are the right stick's values, which a car does not use.
	public void setInputs(float leftvert, float lefthorz, float rightvert, float righthorz)
	{
		throttle = Mathf.Clamp(leftvert, -1f, 1f);
		steer = Mathf.Clamp(lefthorz, -1f, 1f);
	}

	// The local player starts driving: from rest, with no input held.
	public void startMove()
	{
		remote = false;
		throttle = 0f;
		steer = 0f;
		speed = 0f;
	}

	// Another player drives this car; it stops moving by itself.
	public void remoteDriver()
	{
		remote = true;
		throttle = 0f;
		steer = 0f;
		speed = 0f;
	}

	void FixedUpdate()
	{
		if (remote)
			return;

		float dt = Time.fixedDeltaTime;
		speed = Mathf.MoveTowards(speed, throttle * maxSpeed, acceleration * dt);
		if (speed == 0f)
			return;

		transform.Rotate(0f, steer * turnSpeed * (speed / maxSpeed) * dt, 0f);
		transform.position += transform.forward * speed * dt;
	}
}
