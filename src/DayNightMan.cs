/*
 * Advances a time-of-day value in hours every frame and writes it to a uSkyManager timeline, at a
 * rate taken from a night, dawn/dusk or day multiplier. The master client rebroadcasts its
 * timeline value every 30 to 60 seconds, and other clients overwrite their own clock with it, so
 * drift between clients is periodically corrected.
 */
using UnityEngine;

public class DayNightMan : Photon.MonoBehaviour
{
	static DayNightMan s_Instance;

	public Color lerpedColor = Color.white;
	
	public float tod;

	public float startTime = 12f;
	public float speed = 10f;
	public float inc = 0.01f;
	
	private float cinc;
	public float dayMultiplier;
	public float nightMultiplier;
	public float sunsetMultiplier;

	public uSkyManager m_uSkyManager;
	
	float tsyncCount;

	AudioSource soundNightCrickets;
	AudioSource soundNightHawk;
	AudioSource soundNightOwl;
	
	AudioSource soundDayBirds;
	
	public AudioSource[] soundSources ;
	
	
	public static DayNightMan instance {
		get {
			if (s_Instance == null)
			{
				s_Instance = FindObjectOfType(typeof(DayNightMan)) as DayNightMan;
			}
			
			if (s_Instance == null)
			{
				GameObject go = new GameObject("DayNightMan");
				s_Instance = go.AddComponent(typeof(DayNightMan)) as DayNightMan;
				Debug.Log("Could not locate an DayNightMan object.  AManager was Generated Automaticly.");
			}
			
			return s_Instance;
		}
	}
	
	/// <summary>
	/// m_uSkyManager must be assigned before Start; the first sync is scheduled 30 to 60 seconds
	/// after start.
	/// </summary>
	void Start()
	{
		soundSources = GetComponents<AudioSource>();

		m_uSkyManager.Timeline = startTime;
		tod = startTime;
		tsyncCount = Time.time + Random.Range(30f,60f);
	}
	
	void Update()
	{
		// Before 5 or after 19 uses night speed; 5.5 to 6.5 and 17.5 to 18.75 use sunset speed;
		// every other hour, including 5 to 5.5 and 18.75 to 19, uses day speed. Example: tod 18
		// advances by deltaTime times sunsetMultiplier.
		if (tod < 5f || tod > 19f)
		{	
			cinc = Time.deltaTime*nightMultiplier;
		}
		else if ( tod>5.5f && tod<6.5f ||  tod>17.5f && tod<18.75f)
		{
			cinc = Time.deltaTime*sunsetMultiplier;
		}else
		{
			cinc = Time.deltaTime*dayMultiplier;
		}
		
		tod += cinc;
		
		// Crossing 24 resets to exactly 0, dropping the fraction of the frame's increment that
		// went past midnight.
		if (tod >24)
		{
			tod = 0;
		}

		m_uSkyManager.Timeline = tod;
		
		// Only the master client sends; each send schedules the next one a fresh random 30 to 60
		// seconds later.
		if ( PhotonNetwork.isMasterClient  && Time.time > tsyncCount)
		{
				tsyncCount = Time.time + Random.Range(30f,60f);
				syncDayNight();
		}
		
	}
	

	
	public void syncDayNight()
	{
		photonView.RPC("rpc_syncDayNight",PhotonTargets.Others,m_uSkyManager.Timeline);
	}
	
	[PunRPC]
	void rpc_syncDayNight(float hhour)
	{
		tod = hhour;
		m_uSkyManager.Timeline = hhour;
		
	}

	public void setRandomTime()
	{
		int chance = Random.Range(0,100);
		float chour = 0;
		if (chance > 90) {
			// NIGHT 
			chour = Random.Range(19f,24f);
		}
		else if (chance > 80) {
			// NIGHT 
			chour = Random.Range(0f,5f);
		}
		else if (chance>60) {
			// DAY
			chour = Random.Range(5.5f,7);
		}
		else if (chance>40) {
			// DAY
			chour = Random.Range(15.5f,17.5f);
		}else if (chance <= 40) {
			// DAY
			chour = Random.Range(7,15.5f);
		}
		chour = 12; // midday always

		tod = chour;
		m_uSkyManager.Timeline = chour;


	}
	
	
	
	

}
