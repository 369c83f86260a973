/*
 * For the locally owned player only, while the game state is "playing" and at least ten seconds
 * after Start, sets the repositioning flag once the height drops below -3 or rises above 250. Once
 * set, the flag stays set.
 */
using UnityEngine;

public class playerBounds : MonoBehaviour {
	private Transform tr;
	private float reposTime=3.0f;
	private bool ismine;
	public Vector3 reposSpot=Vector3.zero;
	private float reposTimeCount;
	private int reposcount;
	private bool repositioning;
	private float timeCheck;
	private bool isOut;
	// Use this for initialization
	void Start () { 
		tr = transform;
		ismine = GetComponent<PhotonView>().isMine;
		timeCheck = Time.time + 10.0f;
	}
	
	// Update is called once per frame
	void Update () {
		if(ismine && GameManager.instance.state=="playing" && Time.time>timeCheck){

			Vector3 pos = tr.position;
			if(pos.y < -3.0f || tr.position.y> 250.0f){
				print("a...");
				if( !repositioning ) {
					print("a...REPOS");
					repositioning = true;
				}
			}
		}
	}
}
