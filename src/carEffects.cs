/*
 * A car's lights and engine. lights is the headlight object, switched by setLights("on"/"off").
 * activate starts the car's engine sound when someone gets in, if the car has an AudioSource;
 * deactivate, when the driver gets out, stops it and switches the headlights off.
 */
using UnityEngine;

public class carEffects : MonoBehaviour {

	public GameObject lights;

	public void setLights(string state)
	{
		lights.SetActive(state == "on");
	}

	public void activate()
	{
		AudioSource engine = GetComponent<AudioSource>();
		if (engine)
		{
			engine.loop = true;
			engine.Play();
		}
	}

	public void deactivate()
	{
		setLights("off");
		AudioSource engine = GetComponent<AudioSource>();
		if (engine)
		{
			engine.Stop();
		}
	}
}
