/*
 * Networked zombie controller built on Photon, in which the master client makes every state
 * decision (idle, patrol, hunt, dead) and broadcasts it through the ChangeZombieState RPC, which
 * every client, master included, applies to set agent speed, targets, animator state and sounds.
 * Non-master copies receive the master's position and health in OnPhotonSerializeView and ease
 * toward that position in Update, snapping when the gap is large. Late joiners ask the master for
 * the current state via OnStartGetState from Start. Movement comes from a NavMeshAgent whose
 * position is applied by hand in OnAnimatorMove while the animator runs. Instances are registered
 * by view ID in a static dictionary from Awake until OnDestroy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

[RequireComponent(typeof(NavMeshAgent))]
public class Zombie : MonoBehaviour
{
    /// <summary>
    /// Chooses which pair of static speeds Awake copies into runSpeed and walkSpeed.
    /// </summary>
    public enum ZombieType
    {
        Infected,
        Mutant
    }

    /// <summary>
    /// The integer values travel in RPCs, index StateSounds and are written to the animator's
    /// "state" parameter, so reordering members changes all three.
    /// </summary>
    public enum ZombieState
    {
        Idle,
        Patrolling,
        HuntingPlayer,
        Dead
    }

    /// <summary>
    /// One entry per ZombieState in StateSounds; ChangeZombieState picks a random clip from Clips
    /// and sets looping from Loop.
    /// </summary>
    [Serializable]
    public class ZombieAudio
    {
        public AudioClip[] Clips;
        public bool Loop;
    }

    /// <summary>
    /// Shared defaults for every Infected zombie, read only in Awake, so changing them later
    /// affects only zombies created afterwards.
    /// </summary>
    public static float zombieRunSpeed = 5;
    public static float zombieWalkSpeed = 2;

    /// <summary>
    /// Mutant counterparts of the speeds above, also copied only in Awake.
    /// </summary>
    public static float mutantRunSpeed = 5;
    public static float mutantWalkSpeed = 2;

    /// <summary>
    /// Registry keyed by PhotonView view ID, filled in Awake and emptied in OnDestroy;
    /// Dictionary.Add throws if the same view ID is added twice.
    /// </summary>
    public static Dictionary<int, Zombie> AllZombiesById = new Dictionary<int, Zombie>();

    public NavMeshAgent agent;
    public PhotonView PView;
    public Animator Animator;
    public AudioSource Audio;
    public AudioSource ChaseAudio;

    /// <summary>
    /// Per-instance speeds set from the static values by Type in Awake; these initialisers remain
    /// only if Type matches neither branch.
    /// </summary>
    private float runSpeed = 5;
    private float walkSpeed = 2;

    /// <summary>
    /// Cast to int by ZombieWeapon when this zombie's hand hits the local player; the TakeHit
    /// parameter with the same name is a separate value.
    /// </summary>
    public float damageDone = 100;

    public ZombieType Type;

    public ZombieState currentState;

    /// <summary>
    /// View ID of the hunted player, looked up in NetworkPlayerMove.AllPlayersByViewId; set to -1
    /// on entering Patrolling.
    /// </summary>
    public int TargetPlayerId;
    /// <summary>
    /// Child index into Waypoints; ChangeZombieState rejects Patrolling with an index outside 0 to
    /// childCount - 1.
    /// </summary>
    public int TargetWaypointId;
    public int MaxHealth;
    /// <summary>
    /// Float so TakeHit can subtract from it; it is also streamed to clients in
    /// OnPhotonSerializeView.
    /// </summary>
    public float currentHealth;

    /// <summary>
    /// Squared distances compared against sqrMagnitude, so they must be entered squared, e.g. a
    /// 20-unit radius is 400.
    /// </summary>
    public float TargetMaxDistanceFromPatrolAreaSqr;
    public float TargetGainAlwaysDistanceSqr;
    public float TargetGainMaxDistanceSqr;

    public List<ZombieAudio> StateSounds;

    /// <summary>
    /// Time.time of the last state change; a hunt runs for 4 seconds from it before the master
    /// checks whether to drop the target.
    /// </summary>
    private float stateTimer;
    /// <summary>
    /// Time.time of the last raycast that hit the player layer, limiting line-of-sight acquisitions
    /// to one per second.
    /// </summary>
    private float lastRaycast;

    public AudioClip Attack;

    public Transform Waypoints;

    /// <summary>
    /// Seconds left before an idle zombie starts patrolling; it counts down on every client, but
    /// only the master acts on it.
    /// </summary>
    private float waitIdleTimer;
    /// <summary>
    /// Hour of day on DayNightMan's tod scale after which a dead zombie may rise again.
    /// </summary>
    private float timeOfDayWakeup;

    /// <summary>
    /// Remaining offset between this client copy and the master's last reported position, consumed
    /// gradually by Update.
    /// </summary>
    private Vector3 clientPositionDelta;
    /// <summary>
    /// Master's own position, captured each master frame and sent by OnPhotonSerializeView.
    /// </summary>
    private Vector3 lastMasterPosition;

    /// <summary>
    /// Reads the zone's view ID from instantiation data (supplied by
    /// ZombieAreaManager.SpawnZombieIfPossible), parents itself under that zone's zombie container
    /// and adopts its waypoints; the zone must already be registered or the lookup throws.
    /// </summary>
    private void Awake()
    {
        int ZoneId = (int) PView.instantiationData[0];
        var ZoneManager = ZombieAreaManager.AllZonesById[ZoneId];
        transform.SetParent(ZoneManager.ZombiesContainer);
        Waypoints = ZoneManager.WaypointsContainer;

        Zombie.AllZombiesById.Add(PView.viewID, this);

        if (Type == ZombieType.Infected)
        {
            runSpeed = zombieRunSpeed;
            walkSpeed = zombieWalkSpeed;
        }
        else if (Type == ZombieType.Mutant)
        {
            runSpeed = mutantRunSpeed;
            walkSpeed = mutantWalkSpeed;
        }
    }

    private void Start()
    {
        // The agent computes nextPosition but leaves the transform alone; OnAnimatorMove, or the
        // far-distance branch in Update, applies the movement.
        this.agent.updatePosition = false;
        this.lastAnimatorTime = Time.time;

        // Non-owner copies ask the master client to resend the current state so a late joiner
        // matches it.
        if (!PView.isMine)
        {
            this.PView.RPC("OnStartGetState", PhotonTargets.MasterClient, PhotonNetwork.player.ID);
        }
    }

    /// <summary>
    /// Keeps the static registry from holding destroyed zombies.
    /// </summary>
    private void OnDestroy()
    {
        AllZombiesById.Remove(PView.viewID);
    }

    private Vector2 smoothDeltaPosition = Vector2.zero;
    private Vector2 velocity = Vector2.zero;

    private void Update()
    {
        // Client reconciliation: a gap over 4 units (squared 16) teleports at once with the agent
        // off for that frame; smaller gaps move by deltaTime times the remaining offset, so at 60
        // fps about 1/60 of it closes per frame and the gap shrinks exponentially.
        if (!PView.isMine)
        {
            if (this.clientPositionDelta.sqrMagnitude > 16)
            {
                this.agent.enabled = false;
                transform.position += clientPositionDelta;
                clientPositionDelta = Vector3.zero;
                // The agent is disabled, so state logic is skipped for this frame.
                return;
            }
            else
            {
                this.agent.enabled = true;
                var toMove = (this.clientPositionDelta * Time.deltaTime);
                this.clientPositionDelta -= toMove;
                transform.position += toMove;
            }
        }

        // The agent is off while dead, during the spawn animation and for a frame after a snap,
        // which freezes all state logic and animator velocity updates.
        if (this.agent.enabled)
        {
            if (this.currentState == ZombieState.Idle)
            {
                waitIdleTimer -= Time.deltaTime;

                if (PhotonNetwork.isMasterClient && waitIdleTimer < 0)
                {
                    // Master picks a random waypoint and every client, master included, applies
                    // the patrol.
                    PView.RPC("ChangeZombieState", PhotonTargets.All, (int)ZombieState.Patrolling, Random.Range(0, Waypoints.childCount), 0f);
                }
            }
            else if (this.currentState == ZombieState.Patrolling)
            {
                var target = this.Waypoints.GetChild(TargetWaypointId);
                this.agent.SetDestination(target.position);

                var fromCenter = this.transform.position - Waypoints.transform.position;

                // Runs beyond half the squared patrol limit, which is about 0.71 of the radius: a
                // squared limit of 400 (radius 20) switches to running past about 14.1 units from
                // the waypoint container.
                if (fromCenter.sqrMagnitude > this.TargetMaxDistanceFromPatrolAreaSqr * 0.5f)
                {
                    this.agent.speed = runSpeed;
                }
                else
                {
                    this.agent.speed = walkSpeed;
                }

                if (PhotonNetwork.isMasterClient)
                {
                    var toWaypoint = target.position - this.transform.position;
                    // Within about 0.84 units (squared 0.7) the waypoint counts as reached and the
                    // zombie idles for 2 to 5 seconds.
                    if (toWaypoint.sqrMagnitude < 0.7f)
                    {
                        PView.RPC("ChangeZombieState", PhotonTargets.All, (int)ZombieState.Idle, Random.Range(0, Waypoints.childCount), Random.Range(2f, 5f));
                    }
                    else
                    {
                        // Acquisition is tested only while the waypoint is not yet reached,
                        // checking each player in turn; ChangeZombieState ignores further hunt
                        // requests once the zombie is already hunting.
                        foreach (var p in NetworkPlayerMove.AllPlayersByViewId.Values)
                        {
                            var diff = p.transform.position - this.transform.position;
                            float range = diff.sqrMagnitude;

                            // Players inside TargetGainAlwaysDistanceSqr are taken without a view
                            // check, but only if the zombie is well inside the patrol area.
                            if (range < this.TargetGainAlwaysDistanceSqr)
                            {
                                var fromCenter2 = this.transform.position - Waypoints.transform.position;
                                // Example: squared limit 400 and squared gain range 25 give 200 -
                                // 25 = 175, so the zombie must be within about 13.2 units of the
                                // waypoint container.
                                if (fromCenter2.sqrMagnitude < this.TargetMaxDistanceFromPatrolAreaSqr * 0.5f - TargetGainAlwaysDistanceSqr)
                                {
                                    PView.RPC("ChangeZombieState", PhotonTargets.All, (int)ZombieState.HuntingPlayer, p.photonView.viewID, 0f);
                                    Debug.Log("Target acquired - within minimum range");
                                    continue;
                                }
                            }

                            if (range < this.TargetGainMaxDistanceSqr)
                            {
                                var fromCenter2 = this.transform.position - Waypoints.transform.position;
                                if (fromCenter2.sqrMagnitude < this.TargetMaxDistanceFromPatrolAreaSqr * 0.5f - TargetGainAlwaysDistanceSqr)
                                {
                                    // A dot product above 0.15 means the player lies within about
                                    // 81 degrees either side of the zombie's forward direction.
                                    bool facing = Vector3.Dot(this.transform.forward, diff.normalized) > 0.15f;

                                    if (facing)
                                    {
                                        Ray ray = new Ray(this.transform.position, diff);
                                        RaycastHit hit;
                                        // The one-second cooldown is checked first so no ray is
                                        // cast while it is active; the first collider hit must be
                                        // on the "player" layer, so walls block detection.
                                        if ((Time.time - this.lastRaycast > 1) && Physics.Raycast(ray, out hit, TargetGainMaxDistanceSqr))
                                        {
                                            if (hit.collider.gameObject.layer == LayerMask.NameToLayer("player"))
                                            {
                                                PView.RPC("ChangeZombieState", PhotonTargets.All, (int)ZombieState.HuntingPlayer, p.photonView.viewID, 0f);
                                                this.lastRaycast = Time.time;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else if (this.currentState == ZombieState.HuntingPlayer)
            {
                // Runs on every client so each one paths and animates toward the same target
                // locally.
                NetworkPlayerMove targetPlayer;
                if (NetworkPlayerMove.AllPlayersByViewId.TryGetValue(TargetPlayerId, out targetPlayer))
                {
                    // While the Alerted animation plays or a transition is in progress the zombie
                    // stands still and turns to face the target; otherwise it chases.
                    if (!(Animator.GetCurrentAnimatorStateInfo(0).IsName("Alerted") || Animator.IsInTransition(0)))
                    {
                        var distance = targetPlayer.transform.position - this.transform.position;

                        Animator.SetFloat("distanceToTarget", distance.magnitude);

                        // Beyond 1 unit it chases with chase audio; within 1 unit it stops in
                        // place and silences the chase audio.
                        if (distance.magnitude > 1)
                        {
                            agent.SetDestination(targetPlayer.transform.position);

                            if (!ChaseAudio.isPlaying)
                            {
                                ChaseAudio.Play();
                            }
                        }
                        else
                        {
                            this.agent.SetDestination(transform.position);

                            if(ChaseAudio.isPlaying)
                            {
                                ChaseAudio.Stop();
                            }
                        }
                    }
                    else
                    {
                        this.transform.rotation = Quaternion.LookRotation((targetPlayer.transform.position - this.transform.position).normalized, Vector3.up);
                        this.agent.SetDestination(this.transform.position);
                    }

                    // The master waits 4 seconds after the hunt begins before checking for loss,
                    // so a fresh target is not dropped at once.
                    if (PhotonNetwork.isMasterClient && (Time.time - stateTimer > 4))
                    {
                        var fromTarget = this.transform.position - targetPlayer.transform.position;
                        // Loss range is squared: 2500 (50 units) plus twice the squared gain
                        // range; e.g. a squared gain range of 400 gives 3300, about 57.4 units.
                        if (fromTarget.sqrMagnitude > 2500 + this.TargetGainMaxDistanceSqr * 2)
                        {
                            Debug.Log("Target lost - moved out of range");
                            //Return to patrolling
                            PView.RPC("ChangeZombieState", PhotonTargets.All, (int)ZombieState.Patrolling, Random.Range(0, Waypoints.childCount), 0f);
                        }
                        else
                        {
                            //if the zombie leaves the patrol zone lose the target
                            var fromCenter = this.transform.position - Waypoints.transform.position;
                            // Uses the full squared limit, not the half used while patrolling.
                            if (fromCenter.sqrMagnitude > this.TargetMaxDistanceFromPatrolAreaSqr)
                            {
                                Debug.Log("Target lost - moved out of area of interest");
                                //Return to patrolling
                                PView.RPC("ChangeZombieState", PhotonTargets.All, (int)ZombieState.Patrolling, Random.Range(0, Waypoints.childCount), 0f);
                            }
                        }
                    }
                }
                else if (PhotonNetwork.isMasterClient)
                {
                    // Only the master resets the state; other clients keep the old state until its
                    // RPC arrives.
                    Debug.Log("Target lost - target does not exist");
                    //Return to patrolling
                    PView.RPC("ChangeZombieState", PhotonTargets.All, (int)ZombieState.Patrolling, Random.Range(0, Waypoints.childCount), 0f);
                }
            }

            // Beyond 250 units from the local player the animator is switched off and the agent
            // moves the transform itself, because OnAnimatorMove no longer runs.
            if (LocalPlayerMove.Instance != null)
            {
                if ((LocalPlayerMove.Instance.transform.position - transform.position).sqrMagnitude > 250 * 250)
                {
                    this.Animator.enabled = false;
                    this.agent.updatePosition = true;
                }
                else
                {
                    this.Animator.enabled = true;
                    this.agent.updatePosition = false;
                }
            }
            else
            {
                this.Animator.enabled = true;
                this.agent.updatePosition = false;
            }

			// Turns the agent's next step into a flat unit direction in the zombie's local frame,
			// dx along right and dy along forward; moving straight ahead gives (0, 1).
			Vector3 worldDeltaPosition = this.agent.nextPosition - this.transform.position; 
	        worldDeltaPosition.y = 0;
	        worldDeltaPosition.Normalize();
	 
	        //Dot productions
	        float dx = Vector3.Dot(this.transform.right, worldDeltaPosition);
	        float dy = Vector3.Dot(this.transform.forward, worldDeltaPosition);
	        Vector2 deltaPosition = new Vector2(dx, dy);
	 
	        // velX receives the forward component and velY the sideways one.
	        this.Animator.SetFloat("velX", deltaPosition.y);
			this.Animator.SetFloat("velY", deltaPosition.x);
		}

        // Only the master decides death and revival; clients receive health through
        // OnPhotonSerializeView.
        if (PhotonNetwork.isMasterClient)
        {
            lastMasterPosition = this.transform.position;

            if(this.currentHealth <= 0 && this.currentState != ZombieState.Dead)
            {
                // At night (tod below 6 or above 18) the body rises 0.25 to 0.75 hours later, by
                // day 1 to 3 hours later; e.g. tod 23.8 plus 0.5 gives 24.3, which is above 23.99
                // and so becomes a fresh 0.25 to 0.75.
                if(DayNightMan.instance.tod < 6 || DayNightMan.instance.tod > 18)
                {
                    timeOfDayWakeup = DayNightMan.instance.tod + UnityEngine.Random.Range(0.25f, 0.75f);
                    if(timeOfDayWakeup > 23.99f)
                    {
                        timeOfDayWakeup = UnityEngine.Random.Range(0.25f, 0.75f);
                    }
                }
                else
                {
                    timeOfDayWakeup = DayNightMan.instance.tod + UnityEngine.Random.Range(1f, 3f);
                }
                PView.RPC("ChangeZombieState", PhotonTargets.All, (int)ZombieState.Dead, 0, timeOfDayWakeup);
            }
            else if(this.currentState == ZombieState.Dead && DayNightMan.instance.tod > timeOfDayWakeup && DayNightMan.instance.tod < timeOfDayWakeup + 12 && PhotonNetwork.isMasterClient)
            {
                PView.RPC("ChangeZombieState", PhotonTargets.All, (int)ZombieState.Idle, 0, Random.Range(2f, 5f));
            }
        }
    }

    /// <summary>
    /// Runs on the master when a client asks; finds that PhotonPlayer by ID and replays the current
    /// state to that player alone, returning quietly if the player has left. An idle zombie sends
    /// its remaining idle time.
    /// </summary>
    [PunRPC]
    public void OnStartGetState(int playerId)
    {
        PhotonPlayer photonPlayer = null;

        foreach (var player in PhotonNetwork.playerList)
        {
            if (player.ID == playerId)
            {
                photonPlayer = player;
                break;
            }
        }

        if (photonPlayer == null)
        {
            return;
        }

        if (currentState == ZombieState.Dead)
        {
            PView.RPC("ChangeZombieState", photonPlayer, (int)ZombieState.Dead, 0, timeOfDayWakeup);
        }
        else if(currentState == ZombieState.HuntingPlayer)
        {
            PView.RPC("ChangeZombieState", photonPlayer, (int)ZombieState.HuntingPlayer, TargetPlayerId, 0f);
        }
        else if (this.currentState == ZombieState.Idle)
        {
            PView.RPC("ChangeZombieState", photonPlayer, (int)ZombieState.Idle, TargetPlayerId, waitIdleTimer);
        }
        else if (this.currentState == ZombieState.Patrolling)
        {
            PView.RPC("ChangeZombieState", photonPlayer, (int)ZombieState.Patrolling, TargetWaypointId, 0f);
        }
        else
        {
            Debug.LogError("State not supported");
        }
    }

    /// <summary>
    /// Applied on every client with values that come over the network, so the state and waypoint
    /// index are validated before anything changes.
    /// </summary>
    [PunRPC]
    public void ChangeZombieState(int newState, int targetId, float time)
    {
        if (!Enum.IsDefined(typeof(ZombieState), newState))
        {
            return;
        }

        ZombieState zstate = (ZombieState)newState;

        // Only Patrolling needs a valid waypoint index; other states skip this range check.
        if (zstate == ZombieState.Patrolling && (targetId < 0 || targetId >= Waypoints.childCount))
        {
            return;
        }

        // Chase audio stops on every accepted change; the hunting branch of Update restarts it
        // while chasing.
        if (ChaseAudio.isPlaying)
        {
            ChaseAudio.Stop();
        }

        if (zstate == ZombieState.HuntingPlayer)
        {
            // A dead zombie cannot be provoked, and repeated hunt requests from several players or
            // repeated hits keep the first target.
            if(this.currentState == ZombieState.Dead || this.currentState == ZombieState.HuntingPlayer)
            {
                return;
            }
            // Outside the 6 to 18 hours hunters run 1.5 times faster, e.g. a run speed of 5
            // becomes 7.5.
            this.agent.speed = ((DayNightMan.instance.tod >= 6 && DayNightMan.instance.tod <= 18) ? ( runSpeed ) : (1.5f * runSpeed));
            this.TargetPlayerId = targetId;
            NetworkPlayerMove targetPlayer;
            NetworkPlayerMove.AllPlayersByViewId.TryGetValue(this.TargetPlayerId, out targetPlayer);
        }
        else if (zstate == ZombieState.Patrolling)
        {
            this.TargetWaypointId = targetId;
            this.agent.speed = walkSpeed;
            this.TargetPlayerId = -1;
        }
        else if (zstate == ZombieState.Dead)
        {
            // Disabling the agent halts all state logic in Update until Idle enables it again.
            this.agent.enabled = false;
            this.timeOfDayWakeup = time;
        }
        else if (zstate == ZombieState.Idle)
        {
            this.agent.enabled = true;
            this.waitIdleTimer = time;
            this.agent.speed = 0;
            // Health refills only when coming back from Dead.
            if(this.currentState == ZombieState.Dead)
            {
                this.currentHealth = MaxHealth;
            }
        }

        this.Animator.SetInteger("state", (int)zstate);
        
        this.currentState = zstate;
        this.stateTimer = Time.time;

        // States without an entry in StateSounds keep whatever clip is already playing.
        if ((int)this.currentState >= StateSounds.Count)
        {
            return;
        }

        var sound = StateSounds[(int)this.currentState];
        if (sound.Clips.Length > 0)
        {
            Audio.Stop();

            Audio.clip = sound.Clips[UnityEngine.Random.Range(0, sound.Clips.Length)];
            Audio.loop = sound.Loop;
            Audio.Play();
        }
    }

    /// <summary>
    /// Time.time of the last manual position update, set here and in Start.
    /// </summary>
    private float lastAnimatorTime;
    /// <summary>
    /// Whether the first master position has been applied to this client copy.
    /// </summary>
    private bool initialSet;

    /// <summary>
    /// Called by the Animator in place of root motion; moves the transform to the agent's next
    /// position while the agent is not moving it itself.
    /// </summary>
    private void OnAnimatorMove()
    {
        if (!this.agent.updatePosition)
        {
            transform.position = this.agent.nextPosition;
            this.lastAnimatorTime = Time.time;
        }
    }

    /// <summary>
    /// Writes on the owner and reads on others, in the same order: position, then health. A
    /// receiving copy turns the gap to its local position into the correction Update consumes, and
    /// its first packet places both transform and agent directly.
    /// </summary>
    private void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        stream.Serialize(ref lastMasterPosition);
        stream.Serialize(ref currentHealth);

        if (!PView.isMine)
        {
            this.clientPositionDelta = lastMasterPosition - transform.position;

            if (!initialSet)
            {
                this.initialSet = true;
                this.transform.position = lastMasterPosition;
                this.agent.nextPosition = lastMasterPosition;
            }
        }
    }

    /// <summary>
    /// Runs on every client for each hit: plays one of two hit sounds (values 51 to 99 pick the
    /// first, 0 to 50 the second) with a random 0.8 to 1.2 factor, shows blood and lowers health
    /// locally; only the master turns a surviving zombie on the attacker.
    /// </summary>
    [PunRPC]
    private void TakeHit(int damageDone, int attackerId, Vector3 hitPoint)
    {
		if (UnityEngine.Random.Range (0, 100) > 50) 
		{
			SoundManager.instance.playSound ("zombiegothit1", hitPoint, UnityEngine.Random.Range (0.8f, 1.2f), 1.0f, false, null);
		} 
		else
		{
			SoundManager.instance.playSound ("zombiegothit2", hitPoint, UnityEngine.Random.Range (0.8f, 1.2f), 1.0f, false, null);
		}

        DamageMan.instance.showBloodSpurtZombie(hitPoint);

        this.currentHealth -= damageDone;

        if (PhotonNetwork.isMasterClient)
        {
            if(this.currentHealth > 0)
            {
                PView.RPC("ChangeZombieState", PhotonTargets.All, (int)ZombieState.HuntingPlayer, attackerId, 0f);
            }
        }
    }

    /// <summary>
    /// Entry point for the local player's attacks; hits on a dead zombie are ignored, and the RPC
    /// carries the local player's view ID as the attacker.
    /// </summary>
    public void TakeHitFromLocalPlayer(int damageDone, int attackerId, Vector3 hitPoint)
    {
        if (this.currentState == ZombieState.Dead)
        {
            return;
        }

        PView.RPC("TakeHit", PhotonTargets.All, damageDone, LocalPlayerMove.Instance.PView.viewID, hitPoint);
        // When health, read after sending the hit, is at or below zero, ppzkills rises by one and
        // ppzcoins by one for Infected or two for Mutant.
        if (currentHealth <= 0)
        {
            aa.instance.ppzkills++;
            if(Type == ZombieType.Infected)
            {
                aa.instance.ppzcoins++;
            }
            else
            {
                aa.instance.ppzcoins += 2;
            }
        }
    }
}
