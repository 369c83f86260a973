/*
 * Shows this object's renderer only while the PhotonVoiceSpeaker on its parent is playing, and
 * disables itself if either component is missing.
 */
using UnityEngine;

public class HighlightSpeaker : MonoBehaviour
{

	PhotonVoiceSpeaker speaker;
	Renderer rendererComp;



	void Start ()
	{
		speaker = transform.parent.GetComponent<PhotonVoiceSpeaker>();
		if (speaker == null)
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
		if (speaker != null)
		{
			rendererComp.enabled = speaker.IsPlaying;
		}
	}

}
