using UnityEngine;
using ExitGames.Client.Photon;

//Makes the silhouette of the Unity android logo glow according to your voice or sound effects.

public class VisualSpeaker : Speaker
{
	public Texture2D togle;
	
	//0: microphone; 1: outputaudio; 2: custom numbers
	public int mode=1;
	
	//Just used for custom numbers
	public float num=0;
	
	//Changing ratio changes the overall intensity of the light
	public float ratio=3;
	
	//These variables adjust the falloff of the sound according to distance, and ignores anything inside a certain minimum distance.
	public float min=200;
	public float falloff=3;
	
	
	//This value is to compensate for the bigger detail on the left side of the logo
	public Vector2 shift=new Vector2(0,0f);
	//Mult is just for lacking of better word. It increases the sound aspect of the image.
	public Vector2 mult=new Vector2(1,7f);
	
	//Power is to create temporary dynamit range.
	public float power=1f;
	
	//This value makes the light smoother
	public float smooth=.1f;
	
	//Blend adjusts the gradient from the maximum value on the left to zero on the right. It evens the force distributed along the surface of the logo
	public float blend=0;
	

	
	//normalizes volume between 0 and 1
	float MonoReadback()
	{
		float sum=0;
		if(mode==0)
		{
			sum=SenderAudio.peakVoice;
			
		}
		else if(mode==1)
		{
			sum=SenderAudio.peakMusic;
			
		}else
		{
			sum=num;
		}
		return (Mathf.Clamp01(sum*power));
		
	}
	
	
	void OnAudioFilterRead (float[] data, int channels)
	{
		
		px=shift.x;
		py=shift.y;
		
	}
	
	
	//Value updated everytime the OSC data is received.
	void getNum(float valu){num=valu;}//Called from udpReceive
}
