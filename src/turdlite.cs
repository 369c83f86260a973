/*
 * Toggles this light every 0.3 s, starting after 0.01 s, but only while its parent object is
 * active.
 */
using UnityEngine;

public class turdlite : MonoBehaviour {
	private Light thislight;
	// Use this for initialization
	void Start () {
		thislight = GetComponent<Light>();
		InvokeRepeating("Blink", 0.01f, 0.3f);

	}

	void Blink(){
		if( transform.parent.gameObject.active ) {
			thislight.enabled = !thislight.enabled;
		}
	}
}
