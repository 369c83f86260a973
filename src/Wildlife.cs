/*
 * Runs a networked animal whose owning client decides its mood and movement and sends each
 * decision to every client through RPCs. A half-second coroutine on the owner checks distances to
 * all players and raises the state to Nervous or Fleeing. Update counts the state timer down and
 * steps the state back towards Calm, or picks a new wander point once calm. ChangeAnimalState and
 * SetMovementTarget run on every client, so all copies play the same animations and head for the
 * same target, while non-owners also drift towards the owner's serialized position.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(PhotonView))]
[RequireComponent(typeof(CharacterController))]
[RequireComponent(typeof(Animator))]
public class Wildlife : MonoBehaviour {
	public enum MentalState {
		Calm,
		Nervous,
		Fleeing,
		Dying
	}
	public enum AnimalType {
		Rabbit,
		Stag
	}
	/// <summary>
	/// Keyed by PhotonView id, filled in Start and emptied in OnDestroy; Dictionary.Add throws if
	/// an id is registered twice.
	/// </summary>
	public static Dictionary<int, Wildlife> AllAnimalsById = new Dictionary<int, Wildlife>();
	public MentalState CurrentState = MentalState.Calm;

	public AnimalType Type;

	public int NervousDistance;
	public int FleeingDistance;
	public int Health;
	float currentHealth;
	/// <summary>
	/// Seconds a state is held after it is entered or refreshed; Update counts currentStateTimer
	/// down from this value.
	/// </summary>
	public float StateRetainTimer;

	[HideInInspector] public PhotonView PView = null;
	[HideInInspector] public int ParentWildlifeZone;
	CharacterController Controller = null;
	private Animator Anim = null;

	public float WalkSpeed;
	public float RunSpeed;
	float currentStateTimer;

	/// <summary>
	/// Null means the animal stands still; SetMovementTarget sets it on every client so all copies
	/// walk to the same point.
	/// </summary>
	Vector3? TargetPosition = null;
	float fallVelocity = 0.0f;

	/// <summary>
	/// On non-owners, the gap between the owner's last sent position and the local position, used
	/// up a little each frame in Update.
	/// </summary>
	Vector3 clientPositionDelta;
	Vector3 lastMasterPosition;

	private void Awake() {
		PView = GetComponent<PhotonView>();
		Controller = GetComponent<CharacterController>();
		Anim = GetComponent<Animator>();
	}

	private void Start() {
		AllAnimalsById.Add(PView.viewID, this);
		object[] data = PView.instantiationData;
		// The first instantiation data entry must be the spawning zone's view id, as MasterLogic
		// passes it.
		ParentWildlifeZone = System.Convert.ToInt32(data[0]);

		if (!WildlifeManager.AllWildlifeManagersById.TryGetValue(ParentWildlifeZone, out WildlifeManager spawner)) {
			Debug.LogError("Unable to find parent zone associated with newly spanwed animal");
			PhotonNetwork.Destroy(this.gameObject);
			return;
		}
		// The parent link is required: MasterLogic counts and toggles its children, and the state
		// logic reads the WildlifeManager from transform.parent.
		transform.SetParent(spawner.transform);
		currentHealth = Health;
	}

    private void OnEnable() {
		// Deactivating a GameObject stops its coroutines, and MasterLogic toggles animals on and
		// off, so the loop is restarted on every enable.
		StartCoroutine("Logic");
	}

    private void OnDestroy() {
		AllAnimalsById.Remove(PView.viewID);
	}
	IEnumerator Logic() {
		yield return new WaitForEndOfFrame();

		// Squared radii let the loop compare sqrMagnitude without square roots; NervousDistance 10
		// gives 100.
		float nervousSquare = NervousDistance * NervousDistance;
		float fleeingSquare = FleeingDistance * FleeingDistance;
		while (gameObject != null && gameObject.activeInHierarchy) {
			yield return new WaitForSeconds(0.5f);
			// Only the owner judges proximity; other clients keep looping without acting.
			if (PView.isMine == false) continue;
			if (CurrentState == MentalState.Dying) yield break;

			lastMasterPosition = transform.position;

			foreach (NetworkPlayerMove player in NetworkPlayerMove.AllPlayersByViewId.Values) {
				// The first player inside the fleeing radius ends the scan, while a player only in
				// nervous range refreshes the timer and lets the scan go on, so a later, closer
				// player can still cause fleeing.
				if ((player.transform.position - this.transform.position).sqrMagnitude < fleeingSquare) {
					if (CurrentState != MentalState.Fleeing) {
						PView.RPC("ChangeAnimalState", PhotonTargets.All, (int)MentalState.Fleeing);
					}
					currentStateTimer = StateRetainTimer;
					break;
				}
				else if ((player.transform.position - this.transform.position).sqrMagnitude < nervousSquare) {
					// This also fires while Fleeing, so a player who is only in nervous range
					// steps a fleeing animal down to Nervous.
					if (CurrentState != MentalState.Nervous) {
						PView.RPC("ChangeAnimalState", PhotonTargets.All, (int)MentalState.Nervous);
					}
					currentStateTimer = StateRetainTimer;
				}
			}
		} 
	}

	#region Damage/Death
	[PunRPC]
	public void RegisterHit(int damage) {
		// Only the owner tracks health, and hits after death are ignored.
		if (!PView.isMine || CurrentState == MentalState.Dying) return;
		currentHealth -= damage;
		// With Health 10, one hit of 12 leaves -2, and Die is sent to all clients.
		if (currentHealth <= 0) {
			PView.RPC("Die", PhotonTargets.All);
		}
	}

	[PunRPC]
	void Die() {
		StartCoroutine("DeathSequence");
	}


	/// <summary>
	/// Runs on every client; the Dying state stops both Update and the Logic loop.
	/// </summary>
	IEnumerator DeathSequence() {
		CurrentState = MentalState.Dying;
		Anim.CrossFade("Death", 0.1f);
		Controller.enabled = false;
		// Waits until layer 0 has played 99% of the death clip before the five-second pause.
		while (Anim.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.99f) {
			yield return new WaitForEndOfFrame();
		}
		yield return new WaitForSeconds(5.0f);

		float decayStart = Time.time;
		float last = decayStart;
		float delta = 0;
		// Only the master client spawns meat, so one set appears for everyone: one piece at a
		// rabbit, four at a stag, each up to half a unit off sideways and half a unit up.
		if (PhotonNetwork.isMasterClient) {
			if (Type == AnimalType.Rabbit) {
				InvManager.instance.SpawnSmallMeat(transform.position);
			}
			else if (Type == AnimalType.Stag) {
				InvManager.instance.SpawnSmallMeat(transform.position + new Vector3(Random.Range(-0.5f,0.5f),0.5f, Random.Range(-0.5f,0.5f)));
				InvManager.instance.SpawnSmallMeat(transform.position + new Vector3(Random.Range(-0.5f,0.5f),0.5f, Random.Range(-0.5f,0.5f)));
				InvManager.instance.SpawnSmallMeat(transform.position + new Vector3(Random.Range(-0.5f,0.5f),0.5f, Random.Range(-0.5f,0.5f)));
				InvManager.instance.SpawnSmallMeat(transform.position + new Vector3(Random.Range(-0.5f,0.5f),0.5f, Random.Range(-0.5f,0.5f)));
			}

		}
		// Sinks the body by the elapsed time, one unit per second, so about five units in total;
		// the disabled controller does not hold it up.
		while (Time.time - decayStart < 5.0f) {
			delta = Time.time - last;
			transform.position = new Vector3(transform.position.x, transform.position.y - delta, transform.position.z);
			last = Time.time;
			yield return new WaitForEndOfFrame();
		}
		// Only the owner may network-destroy, and that removes the other clients' copies.
		if (PView.isMine) {
			PhotonNetwork.Destroy(this.gameObject);
		}
	}
	#endregion

    private void Update() {
		if (CurrentState == MentalState.Dying) return;

		if (PView.isMine) {
			currentStateTimer -= Time.deltaTime;
			// Regains 0.25 health per second, so going from 5 to 10 takes 20 seconds.
			if (currentHealth < Health) {
				currentHealth += Time.deltaTime * 0.25f;
		    }

			// Each expiry steps back one level, Fleeing to Nervous to Calm, and ChangeAnimalState
			// resets the timer so each level lasts StateRetainTimer.
			if (currentStateTimer <= 0) {

				if (CurrentState == MentalState.Fleeing) {
					PView.RPC("ChangeAnimalState", PhotonTargets.All, (int)MentalState.Nervous);
				}
				else if (CurrentState == MentalState.Nervous) {
					PView.RPC("ChangeAnimalState", PhotonTargets.All, (int)MentalState.Calm);
				}
				else if (CurrentState == MentalState.Calm) {
					// A calm animal with no target picks a point 5 to 20 units away; with a target
					// it only rearms the timer so this branch is not rerun every frame.
					if (!TargetPosition.HasValue) {
						WildlifeManager zone = transform.parent.GetComponent<WildlifeManager>();
						PView.RPC("SetMovementTarget", PhotonTargets.All, zone.GetPointWithin(transform.position, 5.0f, 20.0f));
					}
					else {
						currentStateTimer = StateRetainTimer;
					}
				}
			}
		}

		if (!Controller.isGrounded) {
			// Gravity builds at 9.8 per second squared, is capped at 10 units per second downward
			// and is reset on the ground.
			fallVelocity += Time.deltaTime * -9.8f;
			if (fallVelocity <= -10.0f) {
				fallVelocity = -10.0f;
			}
		}
		else {
			fallVelocity = 0.0f;
		}

		Vector3 displacement = Vector3.zero;
		if (TargetPosition != null) {
			Vector3 localDisplacement = TargetPosition.Value - transform.position;
			// Only the direction is kept, and the state's speed scales it; SimpleMove treats the
			// vector as a speed per second.
			displacement = localDisplacement.normalized;
			if (CurrentState == MentalState.Calm || CurrentState == MentalState.Nervous) {
				displacement *= WalkSpeed;
			}
			else if (CurrentState == MentalState.Fleeing) {
				displacement *= RunSpeed;
			}
		}

		if (!PView.isMine) {
			// Best way to smooth this is to find a way to remove the distance
			Vector3 delta = clientPositionDelta * Time.deltaTime;
			clientPositionDelta -= delta;
			displacement += delta;
		}

		if (!Controller.isGrounded || displacement.sqrMagnitude > 0) {
			displacement.y = fallVelocity;

			Controller.SimpleMove(displacement);
		}
		else {
			// Grounded and still, the animal is turned upright, and the zero move keeps the
			// controller's grounded check updated.
			transform.rotation = Quaternion.identity;
			Controller.SimpleMove(Vector3.zero);

		}

		Vector3 curPos = transform.position;
		// Below -100 counts as having fallen out of the world: the owner destroys it and every
		// client logs it.
		if (curPos.y < -100) {
			if (PView.isMine)
				PhotonNetwork.Destroy(this.gameObject);
			Debug.LogError("Animal " + name + " fell through ground");
		}
		else {

			if (PView.isMine) {
				if (TargetPosition.HasValue) {
					// Arriving within 2 units clears the target on all clients, and a calm animal
					// then waits a random half to full StateRetainTimer before it wanders again.
					if ((TargetPosition.Value - transform.position).magnitude < 2.0f) {
						if (CurrentState == MentalState.Calm)
							currentStateTimer = Random.Range(StateRetainTimer*0.5f, StateRetainTimer);

						PView.RPC("SetMovementTarget", PhotonTargets.All, new object[] { null });
					}
				}
			}
		}
	}



	[PunRPC]
	private void SetMovementTarget(Vector3? position) {
		TargetPosition = position;
		if (position == null) {
			if (CurrentState == MentalState.Fleeing) {

				WildlifeManager zone = transform.parent.GetComponent<WildlifeManager>();
				if (PView.isMine)
					PView.RPC("SetMovementTarget", PhotonTargets.All, zone.GetPointWithin(transform.position, 30.0f, 150.0f));
			}
			else if (CurrentState == MentalState.Nervous) {
				Anim.CrossFade("Nervous", 0.2f);
			}
			else {
				Anim.CrossFade("Idle", 0.2f);
			}
		}
		else {
			if (CurrentState == MentalState.Calm) {
				Anim.CrossFade("Walk", 0.2f);
				transform.rotation = Quaternion.LookRotation((position.Value - transform.position).normalized, Vector3.up);
			}
			else if (CurrentState == MentalState.Nervous) {
				Anim.CrossFade("Walk", 0.2f);
				transform.rotation = Quaternion.LookRotation((position.Value - transform.position).normalized, Vector3.up);
			}
			else if (CurrentState == MentalState.Fleeing) {
				Anim.CrossFade("Run", 0.2f);
				transform.rotation = Quaternion.LookRotation((position.Value - transform.position).normalized, Vector3.up);
			}
		}
	}

	[PunRPC]
	private void ChangeAnimalState(int newState) {
		// Every state change, on every client, starts a fresh hold of StateRetainTimer.
		currentStateTimer = StateRetainTimer;
		CurrentState = (MentalState)newState;
		Debug.Log($"{gameObject.name} to state -> {CurrentState.ToString()}");

		// Calculate new path
		if (CurrentState == MentalState.Fleeing) {
			WildlifeManager zone = transform.parent.GetComponent<WildlifeManager>();
			if (PView.isMine) {
				PView.RPC("SetMovementTarget", PhotonTargets.All, zone.GetPointWithin(transform.position, 30.0f, 150.0f));
			}
		}
		// Stop movement
		else if (CurrentState == MentalState.Nervous) {
			Anim.CrossFade("Nervous", 0.2f);
			PView.RPC("SetMovementTarget", PhotonTargets.All, new object[] { null });
		}
	}

	void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
		// The owner sends the position stored by the Logic loop, which is refreshed every half
		// second, and non-owners turn it into the gap that Update closes.
		stream.Serialize(ref lastMasterPosition);
		if (!PView.isMine) {
			clientPositionDelta = lastMasterPosition - transform.position;
		}
	}

}
