/*
 * Drives the player model's legacy Animation component from string state names sent by movement
 * code. Start waits a tenth of a second in a coroutine, then initPlayerAnimations sets wrap modes,
 * speeds and layers on the clips and raises animationsReady, after which setAnimState accepts
 * requests. Locomotion and full-body poses sit on layer 1, while rifle, aim, recoil, punch and hit
 * clips sit on layer 2, masked to topSpineBone, so an upper-body pose can run over any leg motion.
 * animate maps each name to a clip and records a numeric code in currentAnimState, which
 * getAnimState turns back into the name.
 */
using UnityEngine;
using System.Collections;

public class PlayerAnimations : MonoBehaviour 
{
	//===============================================================
	//
	//  PlayerAnimations.cs
	//
	//===============================================================
	
	public Transform playerModel;      // human model mesh
	/// <summary>
	/// Root of the upper-body mask: each layer-2 clip adds this bone as its mixing transform, so it
	/// animates only this bone and its children.
	/// </summary>
	public Transform topSpineBone;     // nininth spine bone
	
	//===============================================================
	// animations
	//===============================================================
	
	public AnimationClip idleAnimation = null;
	public AnimationClip walkAnimation = null;
	public AnimationClip walkBackAnimation = null;
	public AnimationClip runAnimation =  null;
	public AnimationClip jumpPoseAnimation = null;
	public AnimationClip driveCarAnimation = null;
	public AnimationClip strafeLeftAnimation = null;
	public AnimationClip strafeRightAnimation = null;
	public AnimationClip turnLeftAnimation = null;
	public AnimationClip turnRightAnimation = null;
	public AnimationClip holdRifleAnimation = null;
	public AnimationClip holdRifleLowAnimation = null;
	public AnimationClip holdRifleFastAnimation = null;
	public AnimationClip upperBodyIdleAnimation = null;
	public AnimationClip hitAnimation = null;
	public AnimationClip proneAnimation = null;
	public AnimationClip proneHoldRifleAnimation = null;
	public AnimationClip proneMoveAnimation = null;
	public AnimationClip crouchMoveAnimation = null;
	public AnimationClip crouchAnimation = null;
	public AnimationClip gunAimAnimation = null;
	public AnimationClip punchLeftAnimation = null;
	public AnimationClip punchRightAnimation = null;
	public AnimationClip holdRifleDownAnimation = null;
	public AnimationClip recoilAnimation = null;
	public AnimationClip recoil2Animation = null;
	public AnimationClip dieAnimation = null;
	public AnimationClip passengerAnimation = null;                    // passenger
	
	/// <summary>
	/// Stays false until initPlayerAnimations finishes, and setAnimState ignores every call while
	/// it is false, so requests in the first tenth of a second after Start are dropped.
	/// </summary>
	public bool animationsReady = false;
	
	/// <summary>
	/// Null until initialization; every clip field below is looked up in it by clip name, so each
	/// one used must be assigned and present on this component, or the .name access or the lookup
	/// throws.
	/// </summary>
	public Animation playerAnimations = null;
	/// <summary>
	/// Same component as playerAnimations, used only by isAnimPlaying.
	/// </summary>
	private Animation anim = null;

	// animation speeds can be modified here...
	public float walkAnimationSpeed = 1f;
	/// <summary>
	/// Only the walk and run speeds are copied onto their clips, once, in initPlayerAnimations, so
	/// changing either later has no effect until initialization runs again.
	/// </summary>
	public float runAnimationSpeed = 1f;
	public float jumpAnimationSpeed = 1f;
	public float strafeAnimationSpeed = 1f;
	public float punchAnimationSpeed = 1f; 
	public float swingAnimationSpeed = 1f;

  	/// <summary>
  	/// Last name passed to animate, kept even when that name matches no case.
  	/// </summary>
  	private string currentAnimation = string.Empty;
	/// <summary>
	/// Code of the last recognised name passed to animate; the initial 5 is the idle code. When
	/// both layers are requested it holds the layer-1 code, because that one is animated last.
	/// </summary>
	public int currentAnimState = 5;  

	//===============================================================
		
	void Awake()
	{
	}
	
	// Use this for initialization
	void Start () 
	{
		// Started by name so startUp can stop it with the same string.
		StartCoroutine("initAnims");
	}
	
	// wait a sec for loaders...
	IEnumerator initAnims()
	{
		dbug("PlayerANimation init anims...");
		yield return new WaitForSeconds(0.1f);
		startUp();
	}
	
	void startUp()
	{
        StopCoroutine("initAnims");
	    initPlayerAnimations();
        // Goes through setAnimState, so it only takes effect because initPlayerAnimations has just
        // set animationsReady; the empty layer-2 argument also stops any rifle or recoil clip
        // still playing.
        setAnimState("idle", string.Empty);
	}
	//===============================================================
	void initPlayerAnimations ()
	{
		dbug("PlayerAnimation initPlayerAnimtions()");
		// anim and playerAnimations both end up as the same Animation component on playerModel.
		anim = playerModel.GetComponent<Animation>();

		playerAnimations = playerModel.gameObject.GetComponent<Animation>();

		// ClampForever holds the jump pose's last frame until another clip replaces it.
		playerAnimations[jumpPoseAnimation.name].wrapMode = WrapMode.ClampForever;
		
		// Idle plays at half speed and loops.
		playerAnimations[idleAnimation.name].speed = 0.5f;
		playerAnimations[idleAnimation.name].wrapMode = WrapMode.Loop;
	
		playerAnimations[walkAnimation.name].wrapMode = WrapMode.Loop;
		playerAnimations[walkBackAnimation.name].wrapMode = WrapMode.Loop;
		
		playerAnimations[driveCarAnimation.name].wrapMode = WrapMode.Loop;
		playerAnimations[passengerAnimation.name].wrapMode = WrapMode.Loop;

		playerAnimations[proneAnimation.name].wrapMode = WrapMode.Loop;
		playerAnimations[proneMoveAnimation.name].wrapMode = WrapMode.Loop;
		playerAnimations[crouchAnimation.name].wrapMode = WrapMode.Loop;
		playerAnimations[crouchMoveAnimation.name].wrapMode = WrapMode.Loop;

		playerAnimations[strafeLeftAnimation.name].wrapMode = WrapMode.Loop;
		playerAnimations[strafeRightAnimation.name].wrapMode = WrapMode.Loop;

		playerAnimations[turnLeftAnimation.name].wrapMode = WrapMode.Loop;
		playerAnimations[turnRightAnimation.name].wrapMode = WrapMode.Loop;

		playerAnimations[holdRifleAnimation.name].wrapMode = WrapMode.Loop;
		playerAnimations[holdRifleLowAnimation.name].wrapMode = WrapMode.Loop;
		playerAnimations[holdRifleFastAnimation.name].wrapMode = WrapMode.Loop;
		// PingPong plays forwards then backwards, so these aiming clips sway without a jump at the
		// loop point.
		playerAnimations[proneHoldRifleAnimation.name].wrapMode = WrapMode.PingPong;
		playerAnimations[gunAimAnimation.name].wrapMode = WrapMode.PingPong;
		// Once clips stop by themselves at their end, unlike the looping clips above.
		playerAnimations[hitAnimation.name].wrapMode = WrapMode.Once;

		// punches
		playerAnimations[punchLeftAnimation.name].wrapMode = WrapMode.Once;
		playerAnimations[punchRightAnimation.name].wrapMode = WrapMode.Once;
		// The right punch runs at 1.5 times speed; the left punch keeps normal speed.
		playerAnimations[punchRightAnimation.name].speed = 1.5f;


		// rifle recoils
		playerAnimations[recoilAnimation.name].wrapMode = WrapMode.Once;


		playerAnimations[recoil2Animation.name].wrapMode = WrapMode.Once;
		
		// Death also clamps, keeping the body in its final pose.
		playerAnimations[dieAnimation.name].wrapMode = WrapMode.ClampForever;
		
		// set animation speeds..
		// in the inspector define the walk and run animation speeds...
		playerAnimations[walkAnimation.name].speed = walkAnimationSpeed;
		playerAnimations[runAnimation.name].speed = runAnimationSpeed;

		// assign base layer 1
		playerAnimations[idleAnimation.name].layer = 1;
		// CrossFade on one of these stops the others on layer 1, so only one locomotion or
		// full-body pose is active at a time.
		playerAnimations[walkAnimation.name].layer = 1;
		playerAnimations[walkBackAnimation.name].layer = 1;

		playerAnimations[turnLeftAnimation.name].layer = 1;
		playerAnimations[turnRightAnimation.name].layer = 1;

		playerAnimations[strafeLeftAnimation.name].layer = 1;
		playerAnimations[strafeRightAnimation.name].layer = 1;	

		playerAnimations[driveCarAnimation.name].layer = 1;
		playerAnimations[passengerAnimation.name].layer = 1;

		playerAnimations[jumpPoseAnimation.name].layer = 1;
		playerAnimations[runAnimation.name].layer = 1;

		playerAnimations[proneAnimation.name].layer = 1;
		playerAnimations[proneMoveAnimation.name].layer = 1;

		playerAnimations[crouchAnimation.name].layer = 1;
		playerAnimations[crouchMoveAnimation.name].layer = 1;
		
		playerAnimations[driveCarAnimation.name].layer = 1;

		playerAnimations[dieAnimation.name].layer = 1;
		
		// assign upper layer 2
		playerAnimations[punchLeftAnimation.name].layer = 2;
		playerAnimations[punchRightAnimation.name].layer = 2;
		
		playerAnimations[hitAnimation.name].layer = 2;
		// AddMixingTransform limits the clip to topSpineBone and its children; because layer 2 is
		// above layer 1, those bones follow the layer-2 clip while the legs keep the layer-1
		// motion.
		playerAnimations[hitAnimation.name].AddMixingTransform(topSpineBone);
		
		playerAnimations[holdRifleAnimation.name].layer = 2;
		playerAnimations[holdRifleAnimation.name].AddMixingTransform(topSpineBone);
		
		playerAnimations[holdRifleFastAnimation.name].layer = 2;
		playerAnimations[holdRifleFastAnimation.name].AddMixingTransform(topSpineBone);
		
		playerAnimations[holdRifleLowAnimation.name].layer = 2;
		playerAnimations[holdRifleLowAnimation.name].AddMixingTransform(topSpineBone);
		
		playerAnimations[holdRifleDownAnimation.name].layer = 2;
		playerAnimations[holdRifleDownAnimation.name].AddMixingTransform(topSpineBone);
		

		playerAnimations[gunAimAnimation.name].layer = 2;
		playerAnimations[gunAimAnimation.name].AddMixingTransform(topSpineBone);
		
		//  recoils
		playerAnimations[recoilAnimation.name].layer = 2;
		playerAnimations[recoilAnimation.name].AddMixingTransform(topSpineBone);

		playerAnimations[recoil2Animation.name].layer = 2;
		playerAnimations[recoil2Animation.name].AddMixingTransform(topSpineBone);
		
		playerAnimations[proneHoldRifleAnimation.name].layer = 2;
		playerAnimations[proneHoldRifleAnimation.name].AddMixingTransform(topSpineBone);
		
		
		// Punches get the same upper-body mask as the other layer-2 clips.
		playerAnimations[punchLeftAnimation.name].AddMixingTransform(topSpineBone);
		playerAnimations[punchRightAnimation.name].AddMixingTransform(topSpineBone);
		
		
		// Put idle animation on auto
		playerAnimations.CrossFade(idleAnimation.name);
		
		// Set last, so setAnimState cannot reach clips whose layers are still unset.
		animationsReady = true;
	}
	
	
	//===============================================================
	//
	// KEY METHODS
	// called from player movement 
	//
	//===============================================================
	public void setAnimState(string layer1, string layer2)
	{
		// Requests made before initialization are discarded, not queued.
		if(!animationsReady) return;

		// Example: setAnimState("walk", "holdRifle") crossfades the rifle hold on layer 2, then
		// walk on layer 1; CrossFade stops only clips on its own layer, so both keep playing and
		// currentAnimState ends at 15.
		if(layer2 != string.Empty)
		{		
			animate(layer2);			
		} else 
		{
			// With no upper-body request, any rifle hold or recoil still playing is stopped so the
			// arms follow the layer-1 clip; holdRifleDown, gunAim, the punches and hit are not
			// checked here.
			if(playerAnimations[holdRifleAnimation.name].enabled)
			{
				stopanimate("holdRifle");
			}
			if(playerAnimations[holdRifleFastAnimation.name].enabled)
			{
				stopanimate("holdRifleFast");
			}	
			if(playerAnimations[holdRifleLowAnimation.name].enabled)
			{
				stopanimate("holdRifleLow");
			}	
			if(playerAnimations[recoilAnimation.name].enabled)
			{
				stopanimate("recoil");
			}						
		}		
		animate(layer1);
	}

	// animate
	//------------------------
	private void animate(string theanimation)
	{    
		// Stored before the switch, so an unknown name still becomes currentAnimation while the
		// clips and currentAnimState stay unchanged.
		currentAnimation = theanimation;
		switch(theanimation)
		{
			case "strafeleft":
				playerAnimations.CrossFade(strafeLeftAnimation.name);
				currentAnimState = 1;
				break;
			case "straferight":
				playerAnimations.CrossFade(strafeRightAnimation.name);
				currentAnimState = 2;
				break;				
			case "turnleft":
				playerAnimations.CrossFade(turnLeftAnimation.name);
				currentAnimState = 3;
				break;
			case "turnright":
				playerAnimations.CrossFade(turnRightAnimation.name);
				currentAnimState = 4;
				break;						
			case "idle":
				// Forces idle back onto layer 1 before fading to it.
				playerAnimations[idleAnimation.name].layer = 1;
				playerAnimations.CrossFade(idleAnimation.name);
				currentAnimState = 5;
				break;
			case "hit":
				playerAnimations.CrossFade(hitAnimation.name);
				currentAnimState = 6;
				break;
			case "prone":
				playerAnimations.CrossFade(proneAnimation.name);
				currentAnimState = 7;
				break;
			case "proneHoldRifle":
				playerAnimations.CrossFade(proneHoldRifleAnimation.name);
				currentAnimState = 8;
				break;
			case "gunAim":
				playerAnimations.CrossFade(gunAimAnimation.name);
				currentAnimState = 9;
				break;
			case "proneMove":
				playerAnimations.CrossFade(proneMoveAnimation.name);
				currentAnimState = 10;
				break;
			case "crouch":
				playerAnimations.CrossFade(crouchAnimation.name);
				currentAnimState = 11;
				break;
			case "crouchMove":
				playerAnimations.CrossFade(crouchMoveAnimation.name);
				currentAnimState = 12;
				break;
			case "holdRifle":
				playerAnimations.CrossFade(holdRifleAnimation.name);
				currentAnimState = 13;
				break;
			case "driveCar":
				// driveCar drops hit and holdRifle to layer 0, under the layer-1 driving pose;
				// nothing in this class moves them back to layer 2, so later hit and holdRifle
				// requests keep that layer.
				playerAnimations[hitAnimation.name].layer = 0;
				playerAnimations[holdRifleAnimation.name].layer = 0;
				playerAnimations.CrossFade(driveCarAnimation.name);
				currentAnimState = 14;
				break;
			case "walk":
				playerAnimations.CrossFade(walkAnimation.name);
				currentAnimState = 15;
				break;
			case "walkback":
				playerAnimations.CrossFade(walkBackAnimation.name);
				currentAnimState = 16;
				break;
			case "run":
				playerAnimations.CrossFade(runAnimation.name);
				currentAnimState = 17;
				break;
			case "jump":
				playerAnimations.CrossFade(jumpPoseAnimation.name);
				currentAnimState = 18;
				break;	
			case "upperBodyIdle":
				playerAnimations.CrossFade(upperBodyIdleAnimation.name);
				currentAnimState = 19;
				break;
			case "punchLeft":
				playerAnimations.CrossFade(punchLeftAnimation.name);
				currentAnimState = 20;
				break;	
			case "punchRight":
				playerAnimations.CrossFade(punchRightAnimation.name);
				currentAnimState = 21;
				break;
			case "holdRifleDown":
				playerAnimations.CrossFade(holdRifleDownAnimation.name);
				currentAnimState = 22;
				break;																																			
			case "recoil":
				// Blend fades recoil in to full weight without stopping the other layer-2 clips,
				// so the rifle hold keeps playing beneath it, whereas CrossFade in the other cases
				// stops its own layer.
				playerAnimations.Blend(recoilAnimation.name, 1f);
				currentAnimState = 23;
				break;						
			case "recoil2":
				playerAnimations.CrossFade(recoil2Animation.name);
				currentAnimState = 24;
				break;	
			case "die":
				playerAnimations.CrossFade(dieAnimation.name);
				currentAnimState = 25;
				break;

			// The lower-case drivecar only crossfades to the driving clip under its own code and
			// leaves every layer as it is.
			case "drivecar":
				playerAnimations.CrossFade(driveCarAnimation.name); 
				currentAnimState = 26;
				break;			
			case "passenger":
				playerAnimations.CrossFade(passengerAnimation.name); 
				currentAnimState = 27;
				break;	
			case "idlenofade":
				// Play switches at once with no fade; holdRifleFast below does the same.
				playerAnimations.Play(idleAnimation.name);
				currentAnimState = 28;
				break;	
				
			case "holdRifleLow":
				playerAnimations.CrossFade(holdRifleLowAnimation.name);
				currentAnimState = 29;
				break;		

			case "holdRifleFast":
				playerAnimations.Play(holdRifleFastAnimation.name);
				currentAnimState = 30;
				break;													
		}			
	}
	
	/// <summary>
	/// Inverse of the codes set in animate; any other code, including 0 or a negative, yields idle.
	/// </summary>
	private string getAnimState(int theanim)
	{
		switch(theanim)
		{
			case 1:
				return "strafeleft";
			case 2:
				return "straferight";
			case 3:
				return "turnleft";
			case 4:
				return "turnright";
			case 5:
				return "idle";
			case 6:
				return "hit";
			case 7:
				return "prone";
			case 8:
				return "proneHoldRifle";
			case 9:
				return "gunAim";
			case 10:
				return "proneMove";
			case 11:
				return "crouch";
			case 12:
				return "crouchMove";
			case 13:
				return "holdRifle";
			case 14:
				return "driveCar";
			case 15:
				return "walk";
			case 16:
				return "walkback";
			case 17:
				return "run";
			case 18:
				return "jump";
			case 19:
				return "upperBodyIdle";
			case 20:
				return "punchLeft";
			case 21:
				return "punchRight";
			case 22:
				return "holdRifleDown";
			case 23:
				return "recoil";
			case 24:
				return "recoil2";
			case 25:
				return "die";
			case 26:
				return "drivecar";
			case 27:
				return "passenger";
			case 28:
				return "idlenofade";
			case 29:
				return "holdRifleLow";
			case 30:
				return "holdRifleFast";
		}
		return "idle";
	}
		
	/// <summary>
	/// All logging in this class goes through here to Debug.Log.
	/// </summary>
	private void dbug(string msg)
	{
		Debug.Log(msg);
	}
	
	/// <summary>
	/// Stops the named clip at once, without a fade; names not listed, such as walk or idle, do
	/// nothing.
	/// </summary>
	public void stopanimate(string theanimation)
	{
		switch(theanimation)
		{
			case "hit":
				playerAnimations.Stop(hitAnimation.name);
				break;
			case "holdRifle":
				playerAnimations.Stop(holdRifleAnimation.name);
				break;
			case "holdRifleFast":
				playerAnimations.Stop(holdRifleFastAnimation.name);
				break;				
			case "holdRifleLow":
				playerAnimations.Stop(holdRifleLowAnimation.name);
				break;
			case "holdRifleDown":
				playerAnimations.Stop(holdRifleDownAnimation.name);
				break;
			case "punchLeft":
				playerAnimations.Stop(punchLeftAnimation.name);
				break;
			case "punchRight":
				playerAnimations.Stop(punchRightAnimation.name);
				break;
			case "recoil":
				playerAnimations.Stop(recoilAnimation.name);
				break;				
			case "recoil2":
				playerAnimations.Stop(recoil2Animation.name);
				break;						
			case "die":
				playerAnimations.Stop(dieAnimation.name);
				break;		
		}		
	}
		
	void dd(string msg)
	{
	}
		
	/// <summary>
	/// Takes a clip name such as walkAnimation.name, not an animate key; anim is null until
	/// initialization, so a call before then throws.
	/// </summary>
	public bool isAnimPlaying(string thename)
	{
		return anim.IsPlaying(thename);
	}
	
	//===============================================================
}
