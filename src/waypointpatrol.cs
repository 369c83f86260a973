 /*
  * Moves a NavMeshAgent between waypoints: when the remaining path is shorter than arriveDistance,
  * it heads for the second-nearest waypoint, and it stops once within 1 unit of its destination.
  */
 using UnityEngine;

public class waypointpatrol : MonoBehaviour {

	NavMeshAgent nav;
	Animator anim;
	public Transform[] waypoints;
	public float moveSpeed=30;
	public float turnSpeed=3;
	public float arriveDistance=3f;
	float baseStoppingDistance=0;
	// Use this for initialization
	void Start () {
		nav = GetComponent<NavMeshAgent>();
		anim = GetComponent<Animator>();
		baseStoppingDistance = nav.stoppingDistance;
	}
	
	// Update is called once per frame
	void Update () {
		float spd = moveSpeed;
		float dist = Vector3.Distance(transform.position,nav.destination);
		// Within 1 unit of the destination the speed drops to 0; otherwise moveSpeed applies.
		if(dist<1)spd=0;
		nav.speed=spd;
		if(nav.remainingDistance<arriveDistance){
			nav.stoppingDistance=2;
			nextWaypoint();
		}
			
	}

	void nextWaypoint(){
		nav.stoppingDistance=baseStoppingDistance;
		Transform next = findNearestWaypoint();
		nav.destination= next.position;
	}

	Transform findNearestWaypoint(){
		Transform result = null;
		Transform[] wp = waypoints;
		Vector3 pp = transform.position;
		float[] dists = new float[wp.Length];
		int[] indices = new int[wp.Length];
		for(int i=0;i<wp.Length;i++){
			Vector3 ep = wp[i].transform.position;
			float dist = Vector3.Distance(pp,ep);
			dists[i]=dist;
			indices[i]=i;
		}

		System.Array.Sort(dists, indices);
		// After sorting by distance index 0 is the nearest waypoint, usually the one just reached,
		// so index 1 is taken; this needs at least two waypoints.
		int finalindex =indices[1];
		result = wp[finalindex];
		return result;
	}
}
