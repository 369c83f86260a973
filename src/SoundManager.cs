/*
 * Plays named one-off or looping sound effects and music through one shared instance that is found
 * or created on first use. playSound creates a throwaway object named "TempAudio" and adds an
 * AudioSource to it. The object is either parented to a given transform, so the sound follows it,
 * or placed at a world position. The clip is picked by matching the name in a switch, then
 * started. A position of Vector3.zero gives flat 2D sound; any other position gives full 3D sound
 * with logarithmic falloff. Non-looping sounds delete their object after the clip length, while
 * looping ones remain.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundManager : MonoBehaviour {
	private static SoundManager s_Instance = null;
	private List<string> registeredSounds;
	private List<int> registeredSoundsState;
	private List<Transform> registeredSoundsPosition;
	public AudioClip testsound;
	public AudioClip deadMusic;
	public AudioClip deadMusic2;

	// Buttons
	public AudioClip buttonClick;

	// Inventory
	public AudioClip aimOnTarget;
	public AudioClip pickupInventory;
	public AudioClip dropInventory;
	public AudioClip useInventory;

	// Punches
	public AudioClip punchLeft;
	public AudioClip punchRight;

	// Zombies
	public AudioClip zombiePunch;
	public AudioClip zombieMoan;
	public AudioClip zombieChase;
	public AudioClip zombieScream;
	public AudioClip zombieDie;

	// Gunshots
	public AudioClip gunshotCarbine;
	public AudioClip gunshotm24;
	public AudioClip gunshotautosniper;
	public AudioClip gunshotak47;
	public AudioClip gunshotgunnew;

	// Purchase
	public AudioClip purchaseSuccess;
	public AudioClip purchaseFail;

	// Melee
	public AudioClip meleeHit1;
	public AudioClip meleeHit2;
	public AudioClip meleeHit3;

	// Food and Thirst
	public AudioClip eating;
	public AudioClip drinking;

	// Intro sound
	public AudioClip introSound;
	public AudioClip nightSound;

	// Tut sounds
	public AudioClip pickupitem;
	public AudioClip backpackfull;

	// Zombie
	public AudioClip zombiegothit1;
	public AudioClip zombiegothit2;

	// noAmmo
	public AudioClip noammo;

	// Reload
	public AudioClip reloadammo;

	// Zombie hit
	public AudioClip zombieHit;

	// Melee Swing
	public AudioClip meleeSwing;

	// No Fuel
	public AudioClip nofuel;

	// OMG
	public AudioClip chatarrive;

	// Farts
	public AudioClip fart1;
	public AudioClip fart2;
	public AudioClip fart3;
	public AudioClip fart4;

	public float nearDistance = 50f;
	public float maxUnderwaterVolume = 0.03f;
	public float maxSurfaceVolume = 0.03f;


	public void Awake()
	{    
	}

	// Use this for initialization
	public void Start () {
	}

	/// <summary>
	/// Returns the first SoundManager found in the scene and caches it; if none exists, a new
	/// GameObject with a fresh SoundManager is created, so the getter never returns null, though a
	/// created one has no clips assigned.
	/// </summary>
	public static SoundManager instance
	{
		get {
			if (s_Instance == null) {
				s_Instance = FindObjectOfType(typeof(SoundManager)) as SoundManager;
			}

			// Object not found, create a temporary one.
			if (s_Instance == null) {
				GameObject aObject = new GameObject("SoundManager");
				s_Instance = aObject.AddComponent(typeof(SoundManager)) as SoundManager;
				Debug.Log("Could not locate an SoundManaer object.  SoundManager was Generated Automaticly.");
			}

			return s_Instance;
		}
	}

	void dd(string msg){
	}

	// Play Sound Directional
	public void playSound(string soundname, Vector3 pos, float newpitch, float newvolume = 1f, bool loop = false, Transform theParent = null)
	{
		GameObject gameObject = null;

		// we send the parent this audio will be attached to - so we can track positions from now on
		if (theParent != null) {
			// see if this parent already has a sound
			if (theParent.transform.Find ("TempAudio")) {
				// Only one TempAudio child may exist per parent: while an earlier sound on this
				// transform is still alive, every new request for it is dropped, even one with a
				// different sound name.
				return;
			}

			// The world position is set before parenting, so the source keeps that spot as its
			// offset and then moves with the parent.
			gameObject = new GameObject ("TempAudio");
			gameObject.transform.position = pos;
			gameObject.transform.parent = theParent;
		}

		// Default is the title screen - no parent - no position
		else {

			gameObject = new GameObject ("TempAudio");
			// With no parent and a zero position the sound is placed at the main camera, which
			// needs a camera tagged MainCamera in the scene.
			if (pos == Vector3.zero) {
				gameObject.transform.position = transform.position;
				gameObject.transform.position = Camera.main.transform.position;
			} else {
				gameObject.transform.position = pos;
			}
		}

		AudioSource audioSource = gameObject.AddComponent<AudioSource> ();

		// The zero check is on pos, not on whether a parent was given, so a parented call with
		// Vector3.zero also plays flat 2D sound.
		if (pos == Vector3.zero) {
			audioSource.spatialBlend = 0;
		} else {
			audioSource.spatialBlend = 1;
		}

		// Full volume within 10 units, then logarithmic falloff; maxDistance keeps the AudioSource
		// default unless a gunshot case below raises it.
		audioSource.minDistance = 10;
		audioSource.rolloffMode = AudioRolloffMode.Logarithmic;

		if (loop) {
			audioSource.loop = true;
		}

		// Names that match no case, and the "jump" and explosion cases that set nothing, leave the
		// clip null; a non-looping source is then destroyed after zero seconds.
		switch (soundname) {

			// Button Sounds
		case "buttonClick":
			audioSource.clip = buttonClick;
			break;
		case "useInventory":
			audioSource.clip = useInventory;
			break;
		case "dropInventory":
			audioSource.clip = dropInventory;
			break;
		case "pickupInventory":
			audioSource.clip = pickupInventory;
			break;
		case "jump":
			break;
		case "projectileexplode":
			break;
		case "mineexplode":
			break;

			// Purchase
		case "purchaseSuccess":
			audioSource.clip = purchaseSuccess;
			break;
		case "purchaseFail":
			audioSource.clip = purchaseFail;
			break;

			// Weapon Sounds
			// Aim on target
		case "aimOnTarget":
			audioSource.clip = aimOnTarget;
			break;

			// Gunshots - hand pistol
		case "gunshot-hand-guncarbine":
			// Gunshots reach far beyond other sounds, from 1000 for the plain m24 to 4000 for the
			// sweetleaf, ak47 and new gun names; several names share one clip and differ only in
			// reach.
			audioSource.clip = gunshotCarbine;
			audioSource.maxDistance = 3000;
			break;
		case "gunshot-hand-guncarbinemg":
			audioSource.clip = gunshotCarbine;
			audioSource.maxDistance = 3000;
			break;
		case "gunshot-hand-gunautosniper":
			audioSource.clip = gunshotautosniper;
			audioSource.maxDistance = 3000;
			break;
		case "gunshot-hand-gunm24":
			audioSource.clip = gunshotm24;
			audioSource.maxDistance = 1000;
			break;
		case "gunshot-hand-gunm24nskull":
			audioSource.clip = gunshotm24;
			audioSource.maxDistance = 2000;
			break;
		case "gunshot-hand-gunm24electrovibe":
			audioSource.clip = gunshotm24;
			audioSource.maxDistance = 3000;
			break;
		case "gunshot-hand-gunm24sweetleaf":
			audioSource.clip = gunshotm24;
			audioSource.maxDistance = 4000;
			break;
		case "gunshot-hand-gunak47":
			audioSource.clip = gunshotak47;
			audioSource.maxDistance = 4000;
			break;
		case "gunshot-hand-gunnew":
			audioSource.clip = gunshotgunnew;
			audioSource.maxDistance = 4000;
			break;


			// Music
		case "deadMusic":
			// Music forces spatialBlend back to 0, so it plays flat even when a position was
			// passed.
			audioSource.spatialBlend = 0;
			audioSource.clip = deadMusic;
			break;
		case "deadMusic2":
			audioSource.spatialBlend = 0;
			audioSource.clip = deadMusic2;
			break;

			// PUNCHES
		case "punchLeft":
			audioSource.clip = punchLeft;
			break;
		case "punchRight":
			audioSource.clip = punchRight;
			break;
		case "meleeHit":

			// Integer Random.Range excludes 100, giving 0 to 99; values 51 to 99 (49 in 100) pick
			// meleeHit1 and 0 to 50 (51 in 100) pick meleeHit2.
			if (Random.Range (0, 100) > 50) {
				audioSource.clip = meleeHit1;
			} else {
				audioSource.clip = meleeHit2;
			}	
			break;
		case "eating":
			audioSource.clip = eating;
			break;			
		case "drinking":
			audioSource.clip = drinking;
			break;
		case "introSound":
			audioSource.clip = introSound;
			break;

			// Night Sound
		case "nightSound":

			audioSource.clip = nightSound;

			break;

		case "pickupitem":
			audioSource.clip = pickupitem;
			break;
		case "backpackfull":
			audioSource.clip = backpackfull;
			break;
		case "zombiegothit1":
			audioSource.clip = zombiegothit1;
			break;
		case "zombiegothit2":
			audioSource.clip = zombiegothit2;
			break;
		case "noammo":
			audioSource.clip = noammo;
			break;
		case "reloadammo":
			audioSource.clip = reloadammo;
			break;
		case "zombieHit":
			audioSource.clip = zombieHit;
			break;
		case "meleeSwing":
			audioSource.clip = meleeSwing;
			break;
		case "nofuel":
			audioSource.clip = nofuel;
			break;

		case "chatarrive":
			audioSource.clip = chatarrive;
			break;

			// Farts
		case "fart1":
			audioSource.clip = fart1;
			break;
		case "fart2":
			audioSource.clip = fart2;
			break;
		case "fart3":
			audioSource.clip = fart3;
			break;
		case "fart4":
			audioSource.clip = fart4;
			break;

		}

		audioSource.Stop();

		audioSource.pitch = newpitch;
		audioSource.volume = newvolume;

		audioSource.Play ();

		if (!loop) {
			// The delay is the clip's play time at its pitch, e.g. a 2 s clip at pitch 0.8 removes its
			// object 2.5 s after starting; looping sounds are never removed here, so their TempAudio
			// child keeps blocking further sounds on the same parent.
			Destroy (gameObject, audioSource.clip != null ? audioSource.clip.length / newpitch : 0f);
		}
	}
}
