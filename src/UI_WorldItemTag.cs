/*
 * Screen-space tag that places itself each frame at the main camera's screen projection of
 * worldItem plus WorldOffset, shifted by screenOffset in pixels, and optionally turns toward the
 * camera.
 */
using UnityEngine;

public class UI_WorldItemTag : MonoBehaviour
{
	public GameObject worldItem;
	public Vector3 WorldOffset;
	public Vector2 screenOffset;
	public bool Billboard;

	void Update()
	{
		if (worldItem != null) {
			Vector3 pos = Camera.main.WorldToScreenPoint (worldItem.transform.position + WorldOffset);
			// The z from WorldToScreenPoint is the distance from the camera; zeroing it keeps only
			// the pixel position.
			pos.z = 0;
			pos.x += screenOffset.x;
			pos.y += screenOffset.y;
			transform.position = pos;
		}

		if (Billboard) {
			transform.LookAt (Camera.main.transform.position);
		}
	}
}
