/*
 * Shows this object's renderer only while the PhotonVoiceRecorder on its parent is transmitting,
 * and disables itself if either component is missing.
 */
using UnityEngine;

public class HighlightRecorder : MonoBehaviour
{
	PhotonVoiceRecorder recorder;
	Renderer rendererComp;

	void Start ()
	{
		recorder = transform.parent.GetComponent<PhotonVoiceRecorder>();
		if (recorder == null)
		{
			enabled = false;
			return;
		}

		rendererComp = GetComponent<Renderer>();
		if (rendererComp == null)
		{
			enabled = false;
			return;
		}
	}

	void Update ()
	{
		if (recorder != null)
		{
			rendererComp.enabled = recorder.IsTransmitting;
		}
	}
}
