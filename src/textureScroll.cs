/*
 * Scrolls the main texture sideways by Time.time times scrollSpeed; at 0.5, the offset reaches 2
 * after 4 seconds.
 */
using UnityEngine;

public class textureScroll : MonoBehaviour {
	
	public float scrollSpeed = 0.5f;
	public Renderer rend; // will be set automatically
	
	// Use this for initialization
	void Start () {
		rend = GetComponent<Renderer>();
	}
	
	// Update is called once per frame
	void Update () {
		float offset = Time.time * scrollSpeed;
		rend.material.mainTextureOffset = new Vector2 (offset, 0);
	}
}
