/*
 * Each frame passes the Vertical and Horizontal axes to the attached CarUserControl and holds its
 * last two inputs at zero.
 */
using UnityEngine;

public class testcar : MonoBehaviour {
	private CarUserControl ccontrol;
	// Use this for initialization
	void Start () {
		ccontrol = GetComponent<CarUserControl> ();

	}

	
	// Update is called once per frame
	void Update () {
		ccontrol.setInputs(  Input.GetAxis("Vertical") , Input.GetAxis("Horizontal") , 0.0f , 0.0f   );
	}
}
