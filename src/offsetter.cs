/*
 * Shifts the renderer's main texture a quarter across once, at startup.
 */
using UnityEngine;

public class offsetter : MonoBehaviour {
	// Use this for initialization
	void Start () {
		GetComponent<Renderer>().material.SetTextureOffset("_MainTex",new Vector2(0.25f,0));

	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
