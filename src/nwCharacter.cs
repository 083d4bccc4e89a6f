/*
 * Drives a grid-stepping player character on top of a Unity CharacterController. MoveCharacter
 * checks a requested direction with raycasts, picks an animation and sets a rounded target cell in
 * charPos. Update then steers toward that cell in small fractional steps, turns the model, applies
 * gravity, springboard lift and moving-platform following, and calls Move once per frame.
 * Collision and trigger callbacks attach the character to moving platforms, launch springboards,
 * start portal teleports and trigger the level finish. Many property setters have side effects:
 * isMoving reshapes the colliders, isAttached reparents the transform, and charAnim plays clips
 * and schedules startIdle. Start must assign mainScript before anything writes charPos.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// Needs a SphereCollider, CharacterController, Rigidbody and AudioSource on the same object, and
/// scene objects with the names looked up in Awake and Start.
/// </summary>
public class nwCharacter : MonoBehaviour {
	
	//circuit trees
	[NonSerialized]
	public GameObject characterFBX;
	[NonSerialized]
	public GameObject character_orient;
	
	//character controller
	[NonSerialized]
	public CharacterController mainCharController;
	/// <summary>
	/// Per-frame displacement handed to CharacterController.Move at the end of Update. Steering
	/// writes x and z; gravity, extraY and springY add to y. It is zeroed whenever charPos is
	/// assigned.
	/// </summary>
	Vector3 charMoveVec=Vector3.zero;
	
	//anim state
	public enum CHARACTER_ANIM
	{
		IDLE = 0,
		STEP,
		RUN,
		JUMP_SPRING,
		JUMP_START,
		JUMP_FALL,
		PORTAL,
		FALL,
		FALL2,
		LEVEL_END,
		INTRO,
		DANCE
	}
	
	/// <summary>
	/// Copied from charPos in Start before the intro raycast moves the transform, so respawns
	/// return to the cell the character was placed on in the scene.
	/// </summary>
	Vector3 startPos;
	public AudioClip stepAudio;
	public AudioClip fallAudio;
	/// <summary>
	/// Index 0 is the body effect material, driven through _Illuminance, _Alpha and _FXalpha. Index
	/// 1 is the face and receives the eye texture. Both are shown during the intro fade-in.
	/// </summary>
	public Material[] fxMATS;
	public AnimationCurve antennaAnim;

	[NonSerialized]
	public Animation charAnimations;
	
	[NonSerialized]
	public nwMAIN mainScript;
	
	//this next section deals with flags for preventing the character from falling off the level
	
	[NonSerialized]
	public bool preventFall; //used to prevent character from falling
	/// <summary>
	/// Incremented by every STEP before its parity is read. From 1 it becomes 2, and 2 % 2 + 1 = 1
	/// gives "step1". The next step gives 3 and "step2".
	/// </summary>
	[NonSerialized]
	public int stepID = 1; //this is used to alternate the character's step animation

	[NonSerialized]
	public GameObject characterMesh;
	
	private bool _isAttached = false; //set this as a property
	/// <summary>
	/// Set when isAttached turns true. tryAttach and OnCollisionEnter use it as a debounce.
	/// checkCharacterFloor resets it to 0 so those time checks pass at once.
	/// </summary>
	float attachedTime = 0f;
	[NonSerialized]
	public Texture2D eyesTexture;
	
	[NonSerialized]
	public bool skipMove; //useful for mode transitions or other events that require you to skip a movement cmd;
	
	//public variables that we would set in the inspector
	public float walkSpeed = 1; //high number = slower (actually number of movements to take to reach target)
	
	// useful variables
	private CHARACTER_ANIM _charAnim;

	[NonSerialized]
	public bool introAnim;
	bool _springboard = false;
	
	[NonSerialized]
	public float extraY = 0f;
	[NonSerialized]
	public float springY = 0f;
	/// <summary>
	/// Shared hit buffers that many methods reuse. Each cast overwrites them, so read them right
	/// after the cast that filled them.
	/// </summary>
	RaycastHit RCH = new RaycastHit();
	RaycastHit RCH2 = new RaycastHit();
	/// <summary>
	/// Time of the last move, push or charPos write. Update measures from it for the 0.35 s stop,
	/// the fall delay, the antenna check and holdPositionTime.
	/// </summary>
	[NonSerialized]
	float charIsMovingTime = 0;

	float holdPositionTime = 0;
	//set this up to set a time to stand still before walking again - necessary for the first step in some cases
	
	public float fallDelay = 0.5f; //How long do we wait before applying gravity to the character (in case she is on something that moves)
	float fallDelayTime = 0;
	/// <summary>
	/// Step budget that Update lowers by deltaTime * 100 per frame. Below 0 horizontal steering
	/// stops. At 1 or less it switches to a direct pull toward charPos.
	/// </summary>
	float steps2Take = 20;
	float maxSteps = 20;

	/// <summary>
	/// Each key joins the integer x, y and z of a step vector. MoveCharacter uses (1,0,0) for LEFT,
	/// which is key "100", and (-1,0,1) for FORWARD_RIGHT, which is key "-101".
	/// </summary>
	public Dictionary<string, MOVE_DIRECTION> moveDirByPos = new Dictionary<string, MOVE_DIRECTION>()
	{
		{"001",MOVE_DIRECTION.FORWARD},
		{"00-1",MOVE_DIRECTION.BACK},
		{"100",MOVE_DIRECTION.LEFT},
		{"-100",MOVE_DIRECTION.RIGHT},
		{"-10-1",MOVE_DIRECTION.BACK_RIGHT},
		{"10-1",MOVE_DIRECTION.BACK_LEFT},
		{"-101",MOVE_DIRECTION.FORWARD_RIGHT},
		{"101",MOVE_DIRECTION.FORWARD_LEFT}
	};

	[NonSerialized]
	public MOVE_DIRECTION charMoveDirection = MOVE_DIRECTION.LEFT;
	
	/// <summary>
	/// LEFT maps to +x and RIGHT to -x in MoveCharacter's direction switch.
	/// </summary>
	public enum MOVE_DIRECTION
	{
		LEFT,
		RIGHT,
		BACK,
		FORWARD,
		BACK_RIGHT,
		BACK_LEFT,
		FORWARD_RIGHT,
		FORWARD_LEFT
	}
	
	/// <summary>
	/// A SphereCollider despite the name. isMoving = true makes it a small trigger, and
	/// enablePhysics restores it as a solid collider.
	/// </summary>
	[NonSerialized]
	public SphereCollider charBoxCollider;
	[NonSerialized]
	public nwAntennaCollider antennaCollider;
	
	//orientation variables
	[NonSerialized]
	public bool cantMove=false;
	[NonSerialized]
	public nwCharacterFaceAnimator faceAnimator;

	Material _charBodyMat;
	Material _charFaceMat;


	
	//character position
	[NonSerialized]
	public Vector3 char_position;
	[NonSerialized]
	public Vector3 char_orientTarget;

	Ray nRay;
	Collider colliderInfront;
	float detatchTime = 0f;
	[NonSerialized]
	public float charMoveTime = 0f;
	
	#region init

	/// <summary>
	/// Awake runs before Start, so the name lookups here are ready for Start. A missing object
	/// makes GameObject.Find return null, and the next member access throws.
	/// </summary>
	void Awake()
	{
		//get the face animator script
		faceAnimator = GameObject.Find("_MAIN SCRIPT").GetComponent(typeof(nwCharacterFaceAnimator)) as nwCharacterFaceAnimator;
		
		//set up trees
		characterFBX = GameObject.Find("CHARACTER");
		character_orient = GameObject.Find("character_orient");
		
		//Get the character mesh object
		characterMesh = GameObject.Find("qub_character");
		
		charBoxCollider = GetComponent(typeof(SphereCollider)) as SphereCollider;
		
		//////////////////////
		//setup antennaCollider
		
		antennaCollider = GameObject.Find("Antenna_E").gameObject.AddComponent(typeof(nwAntennaCollider)) as nwAntennaCollider;
		// Gives the added antenna component a back-reference to this character.
		antennaCollider.charScript = this;
		
	}
	
	public Material[] characterMaterials()
	{
		// Unity's materials getter returns a new array of per-renderer material instances on every
		// call.
		return characterMesh.renderer.materials;
	}
	public Material characterBodyMaterial
	{
		get{return _charBodyMat;}
		set{
			// The array is a copy, so a slot must be changed in it and the whole array assigned
			// back to take effect.
			Material[] charMats = characterMesh.renderer.materials;
			charMats[0] = value;
			characterMesh.renderer.materials = charMats;
			_charBodyMat = value;
		}
	}
	public Material characterFaceMaterial
	{
		get{return _charFaceMat;}
		// Writes slot 1 and hands the material to the face animator. It also attaches the eye
		// texture, reusing eyeTextureBuffer's texture when one exists and otherwise decoding the
		// "eyes" TextAsset.
		set{
			Material[] charMats = characterMesh.renderer.materials;
			charMats[1] = value;
			faceAnimator.targetMaterial = value;
			
			if(eyeTextureBuffer.eyeTexture == null)
			{
				TextAsset bytes = Resources.Load("eyes", typeof(TextAsset)) as TextAsset;
				eyesTexture = new Texture2D(148,2048,TextureFormat.RGBA4444, true);
				eyesTexture.mipMapBias = -1.2f;
				// LoadImage replaces the 148x2048 size and format with those of the encoded image.
				eyesTexture.LoadImage(bytes.bytes);
			}
			else
			{
				eyesTexture = eyeTextureBuffer.eyeTexture;
			}
			
			charMats[1].mainTexture = eyesTexture;
			// The intro face effect material gets the same texture so the eyes show during the
			// fade-in.
			fxMATS[1].mainTexture = eyesTexture;
			
			characterMesh.renderer.materials = charMats;
			_charFaceMat = value;
		}
	}

	//start the coroutines required to move the character
	IEnumerator Start()
	{
			
		//Get the Main Script object
		mainScript = GameObject.Find("_MAIN SCRIPT").GetComponent(typeof(nwMAIN)) as nwMAIN;
		
		//parent the mesh child to the character root
		characterFBX.transform.parent = character_orient.transform;
		characterFBX.transform.localPosition = new Vector3(0,-0.45f,0);
		
		mainCharController = GetComponent(typeof(CharacterController)) as CharacterController;

		//set initial position
		charPos = transform.position;
		startPos = charPos;
		charParent = transform.parent;

		//set up character animations
		charAnimations = characterFBX.GetComponent(typeof(Animation)) as Animation;
		
		//disable recieve shadows

		characterMesh.renderer.receiveShadows = false;



		// The radius and height set here are overwritten a few lines down; the controller ends
		// with radius 0.4 and height 0.75.
		mainCharController.radius = 0.4f;
		mainCharController.height = 0.4f;
		mainCharController.center = new Vector3(0,0,0);
		mainCharController.slopeLimit=90;
		mainCharController.stepOffset=0.35f;
		
		mainCharController.radius = 0.4f;
		mainCharController.height = 0.75f;
		characterFBX.transform.localScale = new Vector3(1f,1.05f,1f);

		faceAnimPlayer FAP = characterFBX.AddComponent(typeof(faceAnimPlayer)) as faceAnimPlayer;
		FAP.faceAnimator = faceAnimator;
		
		idle_look.functionName = "face_idle";
		// RequireReceiver makes Unity log an error if no component on characterFBX has a face_idle
		// method when the event fires 0.2 s into idle1.
		idle_look.messageOptions = SendMessageOptions.RequireReceiver;
		idle_look.time = 0.2f;

		characterFBX.animation["idle1"].clip.AddEvent(idle_look);

		// Tutorial levels stop here. They skip the intro placement, the material swap,
		// enablePhysics and startIdle.
		if(mainScript.tutorialLevel)
		{
			FAP.noBigEyes=false;
			yield break;
		}


		fallDelayTime = 1f;
		yield return new WaitForSeconds(0.05f);
		bool skipIntro = false;
		RaycastHit rayout;
		// Ground within 15 units below. With no ceiling within 4 units, the character starts 3.5
		// above the ground and drops in with the effect intro. Under a ceiling it is set 0.5 above
		// the ground with no intro. With no ground found, the intro still plays from the current
		// height.
		if(Physics.Raycast(transform.position, Vector3.down, out rayout, 15))
		{
			if(!Physics.Raycast(transform.position, Vector3.up, 4))
			{
				Vector3 pos = transform.position;
				pos.y = rayout.point.y + 3.5f;
				transform.position=pos;
				fallDelayTime = 0.9f;
				levelStartCharAnimTime = Time.time;
			}
			else
			{
				fallDelayTime = 0f;
				Vector3 pos = transform.position;
				pos.y = rayout.point.y + 0.5f;
				transform.position=pos;
				
				skipIntro = true;
			}
		}
		
		if(!skipIntro)
		{
			characterMesh.renderer.sharedMaterials = fxMATS;
			fxMATS[0].SetFloat("_Illuminance",0f);
			fxMATS[0].SetFloat("_Alpha",0f);
			fxMATS[0].SetFloat("_FXalpha",0f);
			fxMATS[1].color = new Color (1,1,1,0);
			
			startAnim = true;
			yield return new WaitForSeconds(1f);
			
			charAnimations.Play("fall2");
		}
			
		startAnim = false;
		// Rebuilds the normal two-slot material set from the materials assigned earlier through
		// the two setters, replacing the fxMATS pair.
		Material[] charMats=new Material[2]{characterBodyMaterial,characterFaceMaterial};
		characterMesh.renderer.sharedMaterials = charMats; 
		enablePhysics();
		yield return new WaitForSeconds(0.5f);
		// The named level skips the idle crossfade here.
		if(Application.loadedLevelName != "LVL_J_01")
		{
			charAnimations.CrossFade("idle1", 0.2f);
		}
		startIdle();
		
	}
	
	void firstLevelBigEyes()
	{
		charAnimations.CrossFade("idle1", 0.2f);
		faceAnimator.setAnimation("idle_look");
	}
	
	public void end_faceAnim()
	{
		faceAnimator.setAnimation("end");
	}
	
	//performed when level is finished
	public void levelEndState()
	{
		faceAnimator.setAnimation("idle");
		
		characterMesh.renderer.materials[1].shader = Shader.Find("nw/QUB_CharacterFaceFX");
		characterMesh.renderer.materials[0].shader = Shader.Find("nw/QUB_CharacterFX");
		
		characterMesh.renderer.materials[0].SetFloat("_Illuminance",0f);
		characterMesh.renderer.materials[0].SetFloat("_Alpha",1f);
		characterMesh.renderer.materials[0].SetFloat("_FXalpha",0f);
				
		faceColor1 = characterMesh.renderer.materials[1].GetColor("_Color");
		faceColor2 = characterMesh.renderer.materials[1].GetColor("_ColorFace");
		
		levelEndCharAnim = true;
		levelEndCharAnimTime = Time.time;
	}
	
	AnimationEvent idle_look = new AnimationEvent();
	
	/// <summary>
	/// Queues "idle" and then 40 more clips. Random.Range(-10, 5) returns -10 to 4, and every value
	/// of 0 or below becomes plain "idle". That is 11 of the 15 values, so idle1 to idle4 each come
	/// up about once in 15.
	/// </summary>
	public void startIdle()
	{
		charAnimations.PlayQueued("idle");
		for(int x = 0; x<40;x++)
		{
			int idleID = UnityEngine.Random.Range(-10,5);
			
			if(idleID<0)
			{
				idleID=0;
			}
			
			string idName = "idle"+idleID;
			if(idleID> 0)
			{
				charAnimations.PlayQueued(idName);
			}
			else
			{
				charAnimations.PlayQueued("idle");
			}
		}
	}
	
	Quaternion rotationQuat = Quaternion.identity;
	float _dontUpdateCharTime = 0;
	float dontUpdateCharStart = 0;
	
	/// <summary>
	/// Assigning a value also stamps the start time. Update then returns early, skipping steering,
	/// gravity and Move, for that many seconds.
	/// </summary>
	public float dontUpdateCharTime
	{
		get
		{
			return _dontUpdateCharTime;
		}
		set
		{
			_dontUpdateCharTime=value;
			dontUpdateCharStart = Time.time;
		}
	}

	/// <summary>
	/// Snaps x and z to the nearest integer and keeps y. For example (2.6, 1.2, -0.4) becomes (3,
	/// 1.2, 0).
	/// </summary>
	public void goToGoalPos()
	{
		transform.position = new Vector3(Mathf.Round(transform.position.x), transform.position.y, Mathf.Round(transform.position.z));
	}

	#endregion init
	
	#region level start/end / character animation methods
	
	float levelStartCharAnimTime;
	bool startAnim = false;
	[NonSerialized]
	public bool levelEndCharAnim = false;
	float levelEndCharAnimTime = 0;
	
	

	Color faceColor1;
	Color faceColor2;

	
	#endregion level start/end / header
	
	#region controlled external movement / header
	
	int prevIdle;
	int prevIdleSpecial;
	float rotationSpeed = 10;
	float stepSpeedMult = 1;
	
	/// <summary>
	/// Does nothing when the orientation target is already zero.
	/// </summary>
	public void resetOrientation(bool doStep = false)
	{
		if(Vector3.zero == char_orientTarget)
		{
			return;
		}
		if(doStep)
		{
			charAnim = CHARACTER_ANIM.STEP;
		}
		
		char_orientTarget = new Vector3(0f, 0f, 0f);
	}
	
	public void resetH_Orient(float rotationSide)
	{
		// Adds rotationSide * 90 degrees of yaw on top of the current target, so repeated calls
		// accumulate.
		char_orientTarget+=new Vector3(0f, rotationSide * 90f, 0f);
	}
	#endregion controlled external movement / header
	
	public bool isAttached
	{
		get
		{
			return _isAttached;
		}
		// The last platform collider is re-enabled even when the value does not change. Any real
		// change clears inAir.
		set
		{
			if(lastPlatformCollider != null)
			{
				lastPlatformCollider.enabled = true;
			}

			if(_isAttached == value)
			{
				return;
			}
			inAir = false;
			// Detaching moves the character back under levelContainer and re-snaps charPos to
			// where it now stands. Clearing attachedTransform does not reparent, because that
			// setter only acts on non-null values.
			if( value == false)
			{
				detatchTime = Time.time;
				transform.parent = mainScript.levelContainer.transform;
				charPos = transform.position;
				attachedPlatform = null;
				attachedTransform=null;

			}
			else
			{
				attachedTime = Time.time;
			}
			_isAttached	= value;
			
		}
	}
	
	#region char animation / header
	
	public CHARACTER_ANIM charAnim
	{
		get
		{
			return _charAnim;
		}
		set
		{
			// Cancels a startIdle scheduled by the previous clip so it cannot cut into the new
			// one.
			CancelInvoke("startIdle");
			
			string anim = value.ToString().ToLower();
			if(value == CHARACTER_ANIM.STEP)
			{
				stepID++;
				// stepID parity gives "step1" or "step2". See the stepID field.
				anim += (((stepID % 2) +1)).ToString();
				audio.clip = stepAudio;
				audio.Play();
			}
			if(value ==CHARACTER_ANIM.DANCE)
			{
				charAnimations.CrossFade("dance1", 0.2f);
				charAnimations.PlayQueued("dance1");
				charAnimations.PlayQueued("dance1");
				charAnimations.PlayQueued("dance1");
				charAnimations.PlayQueued("dance1");
				charAnimations.PlayQueued("dance1");
				charAnimations.PlayQueued("dance1");
				charAnimations.PlayQueued("dance1");
				charAnimations.PlayQueued("dance1");
				charAnimations.PlayQueued("dance2");
				charAnimations.PlayQueued("dance3");
				charAnimations.PlayQueued("idle1");
			}
			else
			{
				// These four restart at once by stopping everything. The other states blend in
				// over 0.01 s.
				if(value == CHARACTER_ANIM.STEP || value == CHARACTER_ANIM.JUMP_SPRING || value == CHARACTER_ANIM.FALL2 || value == CHARACTER_ANIM.RUN)
				{
					charAnimations.Stop();
					charAnimations.Play(anim);
				}
				else
				{
					charAnimations.Blend(anim, 10, 0.01f);
				}

				if(value == CHARACTER_ANIM.JUMP_SPRING)
				{
					charAnimations.PlayQueued("jump_start");
				}
				
				if(value != CHARACTER_ANIM.IDLE)
				{			
					// Every value other than IDLE and DANCE needs a clip of the same name, because
					// its length sets when startIdle runs.
					Invoke("startIdle", charAnimations.GetClip(anim).length);
				}
			}
			_charAnim =	value;
			
		}		
	}
	#endregion char animation / header
	
	#region springboards
	
	public float springboardTime;
	
	bool checkForGround=false;
	Transform charParent;
	
	public bool springboard
	{
		get
		{
			return _springboard;
		}
		// Setting true records the launch time, detaches, marks springStep so the next
		// MoveCharacter skips its in-air check, plays JUMP_START and starts the lift coroutine.
		// Setting false only stores the flag. OnTriggerEnter sets false then true to relaunch.
		set
		{
			if(value)
			{
				springboardTime = Time.time;
				isAttached = false;
				springStep=true;
				charAnim = CHARACTER_ANIM.JUMP_START;
				StartCoroutine(springBoardUp());
			}
			
			_springboard=value;
			
		}
	}
	
	/// <summary>
	/// Locks camera rotation for 0.1 s, then after another 0.2 s plays the board's sound. It
	/// unparents the character and sets springY to 8, which Update decays and adds as upward
	/// motion. After 1.2 s more it enables the landing check that restores the parent.
	/// </summary>
	IEnumerator springBoardUp()
	{
		mainScript.canRotate = false;
		yield return new WaitForSeconds(0.1f);
		mainScript.canRotate = true;
		yield return new WaitForSeconds(0.2f);
		springboardObject.playSound();
		transform.parent = null;
		springY = 8f;
		charMoveVec.y = 0f;
		yield return new WaitForSeconds(1.2f);
		
		checkForGround = true;
	}
	
	#endregion springboards
	
	#region case finish
	
	
	[NonSerialized]
	public bool inFinish=false;
	[NonSerialized]
	public bool invokingFinish=false;
	bool alreadyInFinish = false;
	
	/// <summary>
	/// The invokingFinish flag lets only one run poll at a time. After 0.4 s it samples up to 20
	/// times, waiting 0.1 s only on samples that are not ready. Once ready, the remaining
	/// iterations finish in the same frame.
	/// </summary>
	public IEnumerator finishLevel()
	{
		if(invokingFinish)
		{
			yield break;
		}
		invokingFinish = true;
		yield return new WaitForSeconds(0.4f);
		
		
		float distToColY = 5;
		float distToCol = 5;
		
		for(int x=0;x<20;x++)
		{
			// Distance between the two y values alone, which is the vertical gap. A character at y
			// 1.5 over a finish at y 1.0 gives 0.5, which passes the 0.35 minimum.
			distToColY = Vector3.Distance(
				new Vector3(transform.position.y,0,0)
				,new Vector3(mainScript.levelEndObject.transform.position.y,0,0)
			);
			
			distToCol = Vector3.Distance(
				transform.position
				,mainScript.levelEndObject.transform.position
			);
			
			if(mainScript.isRotating || distToColY < 0.35f || distToCol > 0.55f || isMoving || Time.time-charIsMovingTime < 0.6f)
			{
				yield return new WaitForSeconds(0.1f);
			}
		}
		invokingFinish=false;
		
		// The final check allows a full 1 unit of distance instead of 0.55 and ignores the
		// recent-movement time.
		if(mainScript.isRotating || distToColY < 0.35f || distToCol > 1f || isMoving)
		{
			yield break;
		}
		
		
		FINISH();
	}
	
	public void FINISH()
	{
		// Runs once per character. alreadyInFinish is never cleared in this class.
		if(alreadyInFinish)
		{
			return;
		}
		
		alreadyInFinish = true;
		
		mainScript.levelEndObject.winAnimation();
		
		StopCoroutine(finishLevel());
		CancelInvoke("startIdle");
		charAnimations.Stop();
		charAnimations.Play("level_end");
		
		// Disabling the collider stops further collision callbacks while the end animation plays.
		charBoxCollider.enabled = false;
		
		//this function triggers the main script level end bit
		mainScript.END_LEVEL();
		invokingFinish=false;
		char_orientTarget=new Vector3(0,0,0);
		levelEndState();
		// inFinish makes both collision callbacks return early and makes Update hold the character
		// half a unit above the finish object.
		inFinish = true;
	}
	
	#endregion case finish
	#region check on floor
	
	public bool checkCharacterFloor(float dist = 3)
	{
		// Casts down from a third of a unit above the pivot. isInAir runs first to refresh inAir.
		nRay = new Ray((transform.position + Vector3.up/3),Vector3.down);
		bool attached = false;
		isInAir();

				if(Physics.Raycast(nRay, out RCH, dist, defaultLayerMask))
				{
					// Standing on a MovingPlatform attaches. The reset timestamps let tryAttach
					// and OnCollisionEnter act at once, and attachedTransform reparents the
					// character. Any other hit detaches. No hit leaves the state unchanged. Only
					// the platform case returns true.
					if(RCH.collider.tag == "MovingPlatform" && RCH.distance < dist)
					{
						attached = true;
						isAttached = true;
						attachedTime = 0;
						detatchTime = 0;
						attachedTransform = RCH.collider.transform;
						if(justRotated)
						{
							justRotated = false;
						}
					}
					else if(isAttached)
					{
						isAttached=false;
					}
				}

		return attached;
	}

	public Vector3 getNudgeCoords()
	{
		// Requires attachedPlatform to be set. It turns the platform's local direction * newDir
		// into world space.
		return attachedPlatform.transform.TransformDirection(attachedPlatform.direction * attachedPlatform.newDir);
	}
	#endregion check on floor
	#region extra pushing / force methods
	public void pushCharacter(Vector3 push_dir, float strength = 1)
	{
		charIsMovingTime = Time.time;
		Vector3 pushDir = push_dir;
		pushDir.y = 0;
		// Moves the target half a unit per strength, and the charPos setter then rounds x and z.
		// From x = 3 a push along +x gives 3.5, which rounds to 4. From x = 2 it gives 2.5, which
		// Mathf.Round takes to the even 2, so the character does not move. strength 2 always gives
		// a full cell.
		charPos += (pushDir.normalized/2*strength);
	}
	
	float pushTime = 0;
	
	public void pushCharacter(Transform pushTransform, float strength = 1)
	{
		// Ignores a second push within 0.2 s of the last one.
		if(Time.time-pushTime < 0.2)
		{
			return;
		}
		pushTime = Time.time;
		charIsMovingTime = Time.time;
		
		// Unit vector from half a unit above the character toward the pusher. Subtracting it moves
		// the target one unit away. A pusher straight along +x moves charPos by -1 in x.
		Vector3 pushDir = (pushTransform.transform.position - (transform.position + Vector3.up/2)).normalized;
		charPos -= (pushDir.normalized);
		

	}
	
	
	#endregion extra pushing / force methods
		
	#region attach 


	/// <summary>
	/// Rejects, in this order: already attached, within 0.1 s of an attach or detach, a target more
	/// than 0.5 above the character, a target more than 1.4 away, anything within 1 unit overhead
	/// (0.5 sphere), and a target whose parent has no nwMovingPlatform.
	/// </summary>
	public void tryAttach(Transform a_target)
	{	
		if(isAttached)
		{
			return;
		}
		
		if(Time.time-attachedTime < 0.1f)
		{
			return;
		}	
		
		if(Time.time-detatchTime < 0.1f)
		{
			return;
		}	
		
		if((transform.position.y + 0.5f) < a_target.transform.position.y)
		{
			return;
		}
		
		if(Vector3.Distance(transform.position, a_target.transform.position) > 1.4f)
		{
			return;
		}
		
		if(Physics.SphereCast(transform.position, 0.5f, Vector3.up,out RCH, 1, defaultMask))
		{
			return;
		}

		GameObject g = a_target.gameObject;
		
		if(g.transform.parent != transform.parent)
		{
			g = g.transform.parent.gameObject;
		}
		
		// a_target must have a parent here.
		attachedPlatform = a_target.parent.gameObject.GetComponent(typeof(nwMovingPlatform)) as nwMovingPlatform;
		
		if(attachedPlatform == null)
		{
			return;
		}
		
		isAttached=true;
		gameObject.transform.parent = a_target;
		attachedTransform = a_target;
		
		// Keeps a two-step collider history. The older collider is re-enabled before the current
		// one moves into its place.
		if(lastPlatformCollider != null)
		{
			lastPlatformCollider.enabled = true;
		}
		lastPlatformCollider = currentPlatformCollider;
		currentPlatformCollider = a_target.collider;
	}
	
	Collider lastPlatformCollider;
	Collider currentPlatformCollider;
	
	[NonSerialized]
	public nwMovingPlatform attachedPlatform;
	
	float attachedTransform_time=0;
	Transform _attachedTransform;
	bool _justRotated = false;
	
	public Transform attachedTransform
	{
		get
		{
			return _attachedTransform;
		}
		// A non-null value reparents the character and stamps the time that Update's centring lerp
		// measures from. null only clears the field.
		set
		{
			if(value != null)
			{
				attachedTransform_time = Time.time;
				transform.parent = value;
			}
			_attachedTransform = value;
		}
	}
	
	public bool justRotated
	{
		get
		{
			return _justRotated;
		}
		set
		{
			// Every write refreshes inAir through a downward cast.
			isInAir();
			_justRotated = value;
		}
	}
	#endregion attach
	
	#region portals
	
	void delayedPortalEnable()
	{
		// Teleports only if the character has not changed cells since stepping onto the portal.
		// portal must already be set.
		if(charPos == charPosAtPortal)
		{
			teleportInit = Time.time;
			charAnim = CHARACTER_ANIM.PORTAL;
			StartCoroutine(startTeleport());
		}
	}
	
	#endregion portals
	#region crumbling
	bool inLava()
	{
		bool inAnswer=false;
		Ray ray = new Ray(transform.position, Vector3.down);
		
		// textureCoord is only filled for MeshCollider hits and is zero otherwise, so only a mesh
		// hit with u above 0.85 and v below 0.25 counts.
		if(Physics.Raycast(ray, out lavaHit, 10))
		{
			if(lavaHit.textureCoord.y < 0.25f)
			{
				if(lavaHit.textureCoord.x > 0.85f)
				{
					inAnswer=true;
				}
			}
		}
		return inAnswer;
	}
	RaycastHit lavaHit;
	
	public bool checkOnCrumbling()
	{
		Ray ray = new Ray(transform.position, Vector3.down);
		
		// A Crumbling collider within 1 unit below is toggled off and on before returning true.
		if(Physics.Raycast(ray, out lavaHit, 1) && lavaHit.collider.tag == "Crumbling")
		{
			lavaHit.collider.enabled = false;
			lavaHit.collider.enabled = true;
			return true;
		}
		return false;
	}
	
	
	public IEnumerator crumbledIntoLava()
	{
		// The loaded prefab asset itself is activated, so the copy made 0.25 s later spawns
		// active. The mesh stays hidden and input blocked for 2 s, then mainScript respawns the
		// character.
		GameObject lavaToast = (GameObject)Resources.Load("DUST_PREFAB");
		yield return new WaitForSeconds(0.25f);
		lavaToast.SetActive(true);
		
		GameObject sigh = (GameObject)Instantiate(lavaToast);
		sigh.transform.position = transform.position;
		characterMesh.renderer.enabled=false;
		cantMove=true;
		yield return new WaitForSeconds(2f);
		characterMesh.renderer.enabled=true;
		cantMove=false;
		mainScript.respawn();
	}
	
	public void invokeFinish()
	{
		// finishLevel's own invokingFinish guard makes the new run exit at once while an earlier
		// run is still polling.
		StopCoroutine(finishLevel());
		StartCoroutine(finishLevel());
	}
	
	void OnCollisionEnter(Collision col)
	{
		if(mainScript.currentTheme == galaxyThemeManager.galaxyTheme.CORE)
		{
			if(inLava())
			{
				StartCoroutine(crumbledIntoLava());
			}
		}
		// Any tagged collider stamps collisionTime.
		if(col.collider.tag != "Untagged" )
		{
			collisionTime = Time.time;
		}

		bool movingPlatform = col.collider.tag == "MovingPlatform";
		// Handles stepping from one platform onto another. It only detaches when both platforms
		// resolve to nwMovingPlatform components and they differ. An attachedTransform of null
		// counts as matching.
		if(isAttached && movingPlatform && !justRotated && Time.time-attachedTime > 0.25f)
		{
			bool matchingTransforms = attachedTransform == null || col.transform.position == attachedTransform.transform.position;
			if(!matchingTransforms)
			{
				
				nwMovingPlatform currentPlatform=null, otherPlatform=null;
				
				if(attachedPlatform != null)
				{
					currentPlatform = attachedPlatform;
				}
				else if(transform.parent != null && attachedTransform.GetComponent(typeof(nwMovingPlatform)) != null)
				{
					var platform = attachedTransform.GetComponent(typeof(nwMovingPlatform)) as nwMovingPlatform;
					if(platform != null)
					{
						currentPlatform = platform;
					}
					
				}
				if(col.transform.parent != null && col.transform.parent.GetComponent(typeof(nwMovingPlatform)) != null)
				{
					otherPlatform = col.transform.parent.GetComponent(typeof(nwMovingPlatform)) as nwMovingPlatform;
				}
				if(currentPlatform == null || otherPlatform == null)
				{
					return;
				}
				else if(currentPlatform == otherPlatform)
				{
					return;
				}
				isAttached = false;
			}
		}

		// Touching an untagged collider while attached detaches. justDetaached then skips the
		// floor re-check later in this same call and is cleared at the end.
		if( isAttached && col.collider.tag == "Untagged" )
		{
			isAttached = false;
			justDetaached = true;
		}
		
		if(inFinish)
		{
			return;
		}
		
		if(teleporting)
		{
			return;
		}
		// Landing after a respawn, rotation or airtime clears those flags. It re-attaches and
		// restarts movement if a platform lies within 3 units below.
		if(justRespawned || justRotated || inAir)
		{
			if(justRespawned)
			{
				justRespawned = false;
			}
			
			if(justRotated)
			{
				justRotated = false;
			}
			
			
			if( (col.collider.tag != "Portal" && col.collider.tag != "Finish" && col.collider.tag != "CollectableItem") && inAir)
			{
				inAir = false;
			}	
			
			if(!justDetaached)
			{
				if(checkCharacterFloor(3))
				{
					isMoving = true;
					charMoveTime = Time.time;
				}
			}
		}
		justDetaached = false;
	}
	bool justDetaached = false;
	#endregion on col enter
	
	#region trigger enter
	
	void OnTriggerEnter(Collider col)
	{
		
		if(mainScript.currentTheme == galaxyThemeManager.galaxyTheme.CORE)
		{
			if(inLava())
			{
				StartCoroutine(crumbledIntoLava());
			}
		}
		
		// Any trigger clears the fall latch, so FixedUpdate can start a fall animation again.
		fallAnimPlaying = false;
		if(teleporting)
		{
			return;
		}
		
		if(inFinish)
		{
			return;
		}
		
		if(col.tag == "MovingPlatform")
		{
			// A platform entering from above stops movement.
			if(col.transform.position.y > transform.position.y)
			{
				isMoving = false;
				
			}
		}

		if(isAttached)
		{
			if( col.tag == "Untagged" )
			{
				isMoving = false;
			}
		}
		
		// The same landing handling as OnCollisionEnter, except for finish triggers. It only
		// restarts movement when unattached and the camera is not rotating.
		if(col.tag != "Finish")
		{
			if(justRespawned || justRotated || inAir)
			{
				if(checkCharacterFloor(3) && !isAttached && !mainScript.isRotating)
				{
					isMoving = true;
					charMoveTime = Time.time;
				}
				if(justRespawned)
				{
					justRespawned = false;
				}

				if(justRotated)
				{
					justRotated = false;
				}


				if( (col.tag != "Portal" && col.tag != "Finish" && col.tag != "CollectableItem") && inAir)
				{
					inAir = false;
				}	
			}
		}
		
		if(teleporting)
		{
			return;
		}
		//check if mainscript is rotating
		if(mainScript.isRotating || mainScript.isDragging)
		{

			return;
		}
		
		string tag = col.tag;
		// While attached, the only trigger response is detaching from a platform above.
		if(isAttached)
		{
			if(tag == "MovingPlatform")
			{
					if(col.transform.position.y > transform.position.y)
					{
						isAttached = false;
					}
			}
			return;
		}
		
		Vector3 colDirection = transform.position - col.transform.position;
		
		// Each value is the absolute gap on one axis. Triggers further off to the side than half
		// the vertical gap are ignored: with a gap of 1 in y, x and z must each be within 0.5.
		float distX = Vector2.Distance(new Vector3(transform.position.x,0),new Vector3(col.transform.position.x,0));
		float distY = Vector2.Distance(new Vector3(transform.position.y,0),new Vector3(col.transform.position.y,0));
		float distZ = Vector2.Distance(new Vector3(transform.position.z,0),new Vector3(col.transform.position.z,0));
		
		if(distX > distY/2f || distZ > distY/2f)
		{
			return;
		}
		switch(tag)
		{
			case "MovingPlatform":
			// Attaches through a trigger only 0.2 s after a detach and 0.3 s after a camera
			// rotation, and only to a platform at least 0.2 below the pivot.
			if(lastPlatformCollider != col.gameObject && Time.time-detatchTime > 0.2f && Time.time-mainScript.rotateTime > 0.3f)
			{
				if(!isAttached && attachedTransform != col.transform)
				{
					if(col.transform.position.y < transform.position.y - 0.2f)
					{
						tryAttach(col.transform);
					}
				}
			}
			break;
			case "Finish":
			break;
			case "Portal":
			// Set by startTeleport and cleared by the isMoving setter once the character has moved
			// and stopped, so standing on a portal cannot teleport twice.
			if(mustMoveToTeleportAgain)
			{
				return;
			}
			portal = (nwPortal)col.gameObject.GetComponent(typeof(nwPortal));
			if(portal != null)
			{
				if(portal.destinationPortal == null)
				{
					return;
				}
				charPosAtPortal = charPos;
				teleportInProgress = true;
				teleportInit = Time.time;
				charAnim = CHARACTER_ANIM.PORTAL;
				StartCoroutine(startTeleport());
			}
			break;
			case "Springboard":
			if(mainScript.isRotating || mainScript.isDragging)
			{
				return;
			}
			// The character must be at least 0.5 above the board's centre, so boards touched from
			// the side or below do nothing.
			if(colDirection.y < 0.5f)
			{
				return;
			}
			springboard=false;
			springboardObject = col.GetComponent(typeof(nwSpringBoard)) as nwSpringBoard;
			if(springboardObject == null)
			{
				return;
			}
			col.gameObject.animation.CrossFade("springBoard",0.1f);
			
			charMoveVec.y=0;
			springboard=true;

			//bounce off springboard
			break;
			case "itemStar":
			break;
		}
	}
	

	
	#endregion trigger enter
	#region portal maintenence
	
	bool teleporting;
	[NonSerialized]
	public bool teleportInProgress;
	float startedTeleport = -10;
	/// <summary>
	/// Blocks portal re-entry until a move has been made. hasMovedForTP records that move for the
	/// isMoving setter.
	/// </summary>
	bool mustMoveToTeleportAgain = false;
	
	void teleport()
	{
		// Translate uses local space, so the character rises along its own up axis. 14 units per
		// second for 0.25 s is about 3.5 units.
		float teleportSpeed = 14;

		transform.Translate(0, teleportSpeed*Time.deltaTime, 0);
		if(Time.time-startedTeleport >= 0.25f)
		{
			teleporting = false;
			mainScript.camRotationSpeed = 1;
			mainScript.isRotating=false;
		}
	}
	
	nwPortal portal;
	
	/// <summary>
	/// About 1.65 s in all: 0.4 s of lead-in with the portal sound, a camera turn to the
	/// destination's facing plus offset, a 0.8 s update freeze, then placement at the destination
	/// one unit down its local up axis. The collider comes back 0.5 s later and the camera flags
	/// are released after 0.5 s more.
	/// </summary>
	IEnumerator startTeleport()
	{
		mustMoveToTeleportAgain = true;
		mainScript.isRotating=true;
		mainScript.rotateTime = Time.time;
		
		yield return new WaitForSeconds(0.2f);
		portal.audioS.Play();
		yield return new WaitForSeconds(0.2f);

		mainScript._rotateDummy.transform.eulerAngles = portal.destinationPortal.FACING_DIRECTION;
		
		Vector3 EA = mainScript._rotateDummy.transform.eulerAngles;
		EA += portal.destinationPortal.rotationOffset;
		mainScript._rotateDummy.transform.eulerAngles = EA;
		
		mainScript.camRotationSpeed = 0.75f;
		startedTeleport=Time.time;
		
		dontUpdateCharTime = 0.8f;
		// With the collider off, no triggers or collisions fire during the jump.
		charBoxCollider.enabled = false;
		yield return new WaitForSeconds(0.25f);
		
		char_orientTarget = new Vector3(0f, 0f, 0f);
		
		startedTeleport=Time.time;
		teleporting = true;
		
		var DP = portal.destinationPortal.transform.position;
		
		transform.position = DP;
		charPos = DP;
		// The destination rotation combined with a fixed Euler turn gives the character's frame,
		// and the local -1 Translate starts the rise below the portal.
		transform.rotation = portal.destinationPortal.transform.rotation * Quaternion.Euler(180,90,180);
		transform.Translate(0,-1,0);
		yield return new WaitForSeconds(0.5f);
		
		charBoxCollider.enabled = true;
		yield return new WaitForSeconds(0.5f);
		mainScript.checkOverlapping();
		teleportInProgress=false;
		mainScript.isRotating=false;
		mainScript.beingRotated = false;
		mainScript.preDrag = false;
		mainScript.cancelPressDown = true;
	}
	
	#endregion portal maintenence
	#region respawn maintenence
	
	[NonSerialized]
	public bool justRespawned = false;

	/// <summary>
	/// Chooses startPos unless star respawns are on, this is not a complete restart, and a last
	/// star exists without respawnAtCenter. Then it uses two units above that star. Only a complete
	/// restart clears isAttached. Otherwise only the parent is reset, and the final floor check may
	/// attach to a platform up to 20 below.
	/// </summary>
	public void respawn(bool completeRestart = false, bool respawnAtCenter = false)
	{
		charAnim = CHARACTER_ANIM.FALL2;
		
		justRespawned = true;
		
		isMoving = false;
		inAir = false;
		isUnder = false;
		transform.parent = mainScript.levelContainer.transform;
		
		
		if(!mainScript.respawnAtLastStar || completeRestart)
		{
			transform.position = startPos;
			charPos = startPos;
		}
		else
		{
			if(mainScript.lastStar == null || respawnAtCenter)
			{
				transform.position = startPos;
				charPos = startPos;
			}
			else
			{
				transform.position = mainScript.lastStar.transform.position + (Vector3.up * 2);
				charPos = mainScript.lastStar.transform.position + (Vector3.up * 2);
			}
		}
		
		charMoveVec = Vector3.zero;

		character_orient.transform.localEulerAngles= Vector3.zero;
		char_orientTarget = Vector3.zero;
		if(completeRestart)
		{
			isAttached = false;
		}
		
		checkCharacterFloor(20);

	}
	
	#endregion respawn maintenence
	
	#region BOOL getsets

	nwSpringBoard springboardObject;
	bool confirmFall=false;
	
	bool _inAir;
	bool _isMoving;
	float inAirSince;
	
	[NonSerialized]
	public LayerMask defaultMask = 1;
	LayerMask defaultLayerMask = 1;
	
	RaycastHit airHit;
	
	float fallStartTime = 0;

	float airAudioPlayTime =0;
	public bool inAir
	{
		set
		{
			// An unchanged value returns early, so repeated true writes keep the original
			// inAirSince. A true write stamps the time even when being attached forces the stored
			// value to false.
			if(_inAir == value)
			{
				//would end the need to do these bits of code
				return;
			}

			bool valToSet = value;
			if(valToSet == true)
			{
				inAirSince = Time.time;
			}

			if(isAttached)
			{
				valToSet = false;
			}
			_inAir = valToSet;
			
		}
		get
		{
			return _inAir;
		}
	}
	
	/// <summary>
	/// Only ever sets inAir to true: on a Finish hit, on ground more than 1.5 below, or on no
	/// ground within 55. Clearing it is left to Update, MoveCharacter, the collision callbacks and
	/// isAttached. Ground 1.5 to 2.5 below also plays the step clip, at most once per 0.2 s.
	/// </summary>
	public bool isInAir()
	{
		if(Physics.SphereCast(new Ray(transform.position,Vector3.down), 0.25f, out airHit, 55.0f, defaultMask))
		{
			if(airHit.collider.tag == "Finish")
			{
				inAir=true;
			}
			if(airHit.distance > 1.5f && airHit.distance < 2.5f)
			{
				if(!audio.isPlaying)
				{
					if(Time.time-airAudioPlayTime > 0.2f)
					{
						audio.clip = stepAudio;
						airAudioPlayTime = Time.time;
						audio.Play();
					}
				}
			}
			if(airHit.distance > 1.5f)
			{
				inAir = true;
			}
		}
		else
		{
			inAir = true;
		}
		
		return inAir;
	}
	
	void delayedInAirCheck()
	{
		isInAir();
	}
	
	RaycastHit fallHit;
	
	void FixedUpdate()
	{
		// fallAnimPlaying latches so the fall starts only once until a trigger clears it.
		if(fallAnimPlaying == false)
		{
			if(!mainCharController.isGrounded)
			{
				// Falling faster than 3 units per second with ground 3 to 10 below gives fall2 and
				// enables physics. Ground nearer than 3 is ignored. With no ground within 10 by
				// ray or 30 by a 0.3 sphere, FALL plays and fallStartTime is stamped. A ray miss
				// with a sphere hit inside 30 does nothing.
				if(mainCharController.velocity.y < - 3f)
				{
					
					if(Physics.Raycast(new Ray(transform.position,Vector3.down), out fallHit, 10, defaultMask))
					{
						if(fallHit.distance < 3)
						{
							return;
						}
						
						audio.clip = fallAudio;
						audio.PlayDelayed(0.025f);
						charAnim = CHARACTER_ANIM.FALL2;
						fallAnimPlaying = true;

						enablePhysics();
					}
					else
					{
						if(!Physics.SphereCast(new Ray(transform.position,Vector3.down), 0.3f, out fallHit, 30))
						{
							fallAnimPlaying = true;
							
							charAnim = CHARACTER_ANIM.FALL;
							
							fallStartTime = Time.time;
						}
					}
				}
			}
		}
	}
	
	bool _isUnder =false;
	
	public bool isUnder
	{
		get
		{
			return _isUnder;
		}
		set
		{
			_isUnder = value;
		}
	}
	
	[NonSerialized]
	public float collisionTime;

	Vector3 old_charPos;
	Vector3 charPos_local;
	[NonSerialized]
	public bool centerPos=false;
	bool nwAntennaCheck = false;
	
	[NonSerialized] //this is to tell the character not to animate while falling (incase it was walking on a platform the frame it died
	public bool fallAnimPlaying = false;
	public void enablePhysics()
	{
		// The solid counterpart of isMoving = true: a full-size, non-trigger sphere and a
		// simulated rigidbody.
		charBoxCollider.isTrigger = false;
		charBoxCollider.radius = 0.44f;
		charBoxCollider.center = new Vector3(0f, -0.05f, 0f);
		
		
		mainCharController.radius = 0.2f;
		mainCharController.height = 0.8f;
		rigidbody.isKinematic = false;
		rigidbody.WakeUp();
	}
	#endregion BOOL getsets
	#region frame update
	void stopDRAGthis()
	{
		mainScript.isDragging = false;
		
	}
	public bool isMoving
	{
		set
		{
			// Arms Update's antenna check, which runs 0.3 s after the last movement. These side
			// effects run even when the value is unchanged.
			nwAntennaCheck = true;
			if(value == false)
			{
				// Stopping toggles the collider, re-checks the floor, restores the controller's
				// standing size and clears horizontal motion. It also lifts the portal lock if a
				// move happened and re-runs the overlap check. Grounded characters get physics
				// back; airborne ones keep a 0.1 radius.
				charBoxCollider.enabled = false;
				charBoxCollider.enabled = true;
				
				//reset stepOffset
				checkCharacterFloor();
				mainCharController.stepOffset = 0.35f;
				mainCharController.radius = 0.4f;
				mainCharController.height = 0.75f;
				mainCharController.center = new Vector3(0,0,0);
				charMoveVec.x=0;
				charMoveVec.z=0;
				if(mustMoveToTeleportAgain && hasMovedForTP)
				{
					mustMoveToTeleportAgain=false;
					hasMovedForTP=false;
				}
				mainScript.checkOverlapping();
				
				if(!isInAir())
				{
					enablePhysics();
				}
				else
				{
					mainCharController.radius = 0.1f;
				}
				

			}
			else
			{
				// Moving raises stepOffset to 0.75 for climbing and turns the sphere into a small
				// kinematic trigger, so walking is driven by the controller rather than the
				// rigidbody.
				mainCharController.stepOffset = 0.75f;
				
				mainCharController.radius =0.35f;
				mainCharController.height =0.7f;
				
				charBoxCollider.isTrigger = true;
				rigidbody.isKinematic = true;
				charBoxCollider.radius = 0.2f;
				charBoxCollider.center = new Vector3(0f, -0.2f, 0f);
				
				charMoveVec.x=0;
				charMoveVec.z=0;
			}
			
			_isMoving = value;
		}
		get
		{
			return _isMoving;
		}
	}
	bool justJustJustCanRotate;
	bool justJustCanRotate;
	bool justCanRotate;
		
	
	#endregion frame update
	#region move character
	
	float teleportInit = -1;
	Vector3 charPosAtPortal = Vector3.zero;
	bool springStep;
	bool hasMovedForTP;
	int rotateUnJam;
	
	public void MoveCharacter(MOVE_DIRECTION dir)
	{
		
		reason = string.Empty;
		if(skipMove)
		{
			reason = "skipmove ordered";
			skipMove=false;
			return;
		}
		if(justRotated)
		{
			justRotated = false;
		}
		if(mainScript.isDragging || mainScript.beingRotated)
		{
			// A blocked call only counts. The first call returns with the count at 1; the second
			// reaches 2, resets it and force-clears the drag and rotation flags before moving.
			rotateUnJam ++;
			reason = "mainscript is rotating or dragging";
			if(rotateUnJam < 2)
			{
				return;
			}
			rotateUnJam=0;
			mainScript.isRotating=false;
			mainScript.isDragging=false;
			mainScript.beingRotated = false;
		}
		mainScript.preDrag=false;
		mainScript.inputDown=false;
		if(cantMove)
		{
			reason = "cantmove=true";
			return;
		}
		if(Time.time-charMoveTime < 0.1f)
		{
			reason = "Time.time-charMoveTime<0.18f";
			return;
		}
		
		// teleportInit starts at -1, so this gate cannot block before any teleport.
		if(Time.time-teleportInit < 1f)
		{
			reason = "teleporting";
			return;
		}
		
		if(invokingFinish)
		{
			StopCoroutine(finishLevel());
			invokingFinish=false;
		}
		
		//Character falling
		
		Vector3 direction;
		
		// After a springboard launch the airborne velocity check is skipped once and inAir is
		// re-checked 0.3 s later. Otherwise being airborne with a speed above 1 rejects the move.
		if(springStep == false)
		{
			if(isInAir())
			{
				var vel = mainCharController.velocity;
				if(vel.sqrMagnitude > 1f)
				{
					reason = "inair with vel>1";
					return;
				}
			}
		}
		else
		{
			springStep = false;
			Invoke("delayedInAirCheck", 0.3f);
		}
		
		if(mustMoveToTeleportAgain)
		{
			hasMovedForTP = true;
		}
		
		// Within 0.25 s of the last move the previous target is kept, so quick presses chain from
		// cell to cell. After that the target re-syncs to where the character stands.
		if(Time.time - charMoveTime > 0.25f)
		{
			charPos = transform.position;
		}
		direction = charPos;
		
		
		switch(dir)
		{
			case MOVE_DIRECTION.FORWARD:
				direction = new Vector3(0, 0, 1);
				char_orientTarget = new Vector3(0f, 0f, 0f);
				break;

			case MOVE_DIRECTION.BACK:
				direction = new Vector3(0, 0, -1);
				char_orientTarget = new Vector3(0f, 180f, 0f);
				break;

			case MOVE_DIRECTION.LEFT:
				direction = new Vector3(1, 0, 0);
				char_orientTarget = new Vector3(0f, 90f, 0f);
				break;
			
			case MOVE_DIRECTION.RIGHT:
				direction = new Vector3(-1, 0, 0);
				char_orientTarget = new Vector3(0f, -90f, 0f);
				break;
			
			case MOVE_DIRECTION.BACK_RIGHT:
				direction = new Vector3(-1, 0, -1);
				char_orientTarget = new Vector3(0f, 270f, 0f);
				break;

			case MOVE_DIRECTION.BACK_LEFT:
				direction = new Vector3(1, 0, -1);
				char_orientTarget = new Vector3(0f, 90f, 0f);
				break;

			case MOVE_DIRECTION.FORWARD_RIGHT:
				direction = new Vector3(-1, 0, 1);
				char_orientTarget = new Vector3(0f, -45f, 0f);
				break;
			
			case MOVE_DIRECTION.FORWARD_LEFT:
				direction = new Vector3(1, 0, 1);
				char_orientTarget = new Vector3(0f, 45f, 0f);
				break;
		}

		// Probes the destination cell from one unit above it, 3 units down. From charPos (2,1,0)
		// moving LEFT the ray starts at (3,2,0). No ground, or a collectable or finish more than
		// 1.5 below, rejects the move.
		if(preventFall)
		{	
			
			if(!Physics.Raycast(charPos + direction + (Vector3.up), Vector3.down, out RCH, 3))
			{
				//cant fall off cliffs
				return;
			}
			else if(RCH.collider.tag == "CollectableItem" || RCH.collider.tag == "Finish")
			{
				if(RCH.distance > 1.5f)
				{
					reason = "preventing fall";
					return;
				}
			}
		}
		
		// Within 0.15 s of the last move, any ground at all below the next cell is enough.
		if(Time.time-charMoveTime < 0.15f)
		{
			if(!Physics.Raycast(charPos + direction + (Vector3.up), Vector3.down))
			{
				//cant fall off cliffs
				reason = "preventing fall 2";
				return;
			}
		}
		bool movingOverItem = false;
		bool overFinish = false;
		isUnder=false;
		
		// Low probe at a third of a unit height. A clear path or a collectable or switch counts as
		// passable.
		Ray ray = new Ray(transform.position + Vector3.up/3, direction);
		
		if(Physics.Raycast(ray, out RCH2, 1.25f))
		{
			if(RCH2.collider.tag == "CollectableItem"
				|| RCH2.collider.tag == "Switch"
				)
			{
				movingOverItem = true;
			}
		}
		else
		{
			
			movingOverItem=true;
		}
		
		// Set before the remaining checks, so a later rejection still leaves the character in
		// moving mode until Update's 0.35 s timeout.
		charMoveTime = Time.time;
		isMoving = true;
		ray = new Ray(transform.position + Vector3.up*0.8f, direction);
		
		
		// Chest-height probe. A hit blocks the move unless the low probe was passable or the hit
		// is one of the listed walk-through tags. A clear path sets overFinish.
		if(Physics.Raycast(ray, out RCH, 1))
		{
			if(!movingOverItem)
			{
				if(
					RCH.collider.tag != "Finish"
					&& RCH.collider.tag != "CollectableItem"
					&& RCH.collider.tag != "Springboard"
					&& RCH.collider.tag != "Portal"
					&& RCH.collider.tag != "Switch"
				)
				{
					return;
				}
			}
		}
		else
		{
			overFinish = true;
		}
		
		// Ground probe for the target cell, starting 2 units above it, or 3 above the attached
		// platform plus the step.
		Vector3 ray_offset = transform.position + direction;
		if(isAttached)
		{
			ray_offset = attachedTransform.position + direction + Vector3.up;
		}
		nRay = new Ray((ray_offset+ Vector3.up*2),Vector3.down);
		
		if(Physics.Raycast(nRay, out RCH, 1*10))
		{
			inAir=false;
			
			if(mainScript.currentTheme == galaxyThemeManager.galaxyTheme.CORE)
			{
				// On the CORE theme the same texture-coordinate region that inLava tests rejects
				// the move.
				if(RCH.textureCoord.y < 0.25f)
				{
					if(RCH.textureCoord.x > 0.85f)
					{
						print("inLAVA!!!");
						reason = "in lava";
						return;
					}
                }
			}
			
			// Unattached: springboards hold still for 0.15 s and play JUMP_SPRING, a platform
			// within 3 gets an attach attempt, and anything else is a plain step.
			if(!isAttached)
			{
				if(RCH.collider.tag == "Springboard")
				{
					holdPositionTime = 0.15f;
					charAnim = CHARACTER_ANIM.JUMP_SPRING;
				}
				else if(RCH.collider.tag == "MovingPlatform" && RCH.distance < 3f)
				{
					tryAttach(RCH.collider.transform);
					
					
					charAnim = CHARACTER_ANIM.STEP;
				}
				else
				{
					charAnim = CHARACTER_ANIM.STEP;
				}
			}
			else
			{
				if(isAttached == true)
				{
					// Attached: a platform below switches the parent to it. A collectable is
					// looked past with a layer-0 cast for a platform underneath, and anything else
					// detaches.
					if(RCH.collider.tag == "MovingPlatform" && RCH.distance < 4)
					{
						attachedTransform = RCH.collider.transform;
						charAnim = CHARACTER_ANIM.STEP;
					}
					else if(RCH.collider.tag == "CollectableItem")
					{
						if(Physics.Raycast(nRay, out RCH2, 1*10, defaultLayerMask))
						{
							if(RCH2.collider.tag == "MovingPlatform" && RCH2.distance < 4)
							{
								attachedTransform = RCH2.collider.transform;
								charAnim = CHARACTER_ANIM.STEP;
							}
							else
							{
								isAttached = false;
								charAnim = CHARACTER_ANIM.STEP;
							}
						}
					}
					else
					{
						isAttached=false;
						charAnim = CHARACTER_ANIM.STEP;
					}
				}
			}
				
		}
		else
		{
			// No ground: the character detaches, gets a shorter 10-step budget and the normal fall
			// delay. It only steps off the edge when neither preventFall nor inAir is set.
			if(isAttached == true)
			{
				isAttached = false;
			}
			
			steps2Take = 10;
			maxSteps = 10;
			fallDelayTime = fallDelay;
			if(preventFall)
			{
				return;
			}
			if(inAir)
			{
				return;
			}
			charAnim = CHARACTER_ANIM.STEP;
		}
		
		// True when the low probe was passable but the chest-height probe hit something, meaning
		// an overhang. The mesh is squashed and stepOffset lowered to fit under it.
		bool underItem = movingOverItem && !overFinish; 
		
		if(underItem)
		{
			isUnder=true;
			characterMesh.transform.localScale = new Vector3(1.1f,1.1f,0.9f);
			mainCharController.stepOffset = 0.2f;
		}
		else
		{
			isUnder=false;
			characterMesh.transform.localScale = new Vector3(1f,1f,1f);
		}
		
		charIsMovingTime = Time.time;
		fallDelayTime = 0;
		steps2Take= 20/walkSpeed;
		maxSteps = 20/walkSpeed;
		holdPositionTime = 0;
		
		if(!isAttached)
		{
			// Only unattached moves shift the target cell. Attached characters are carried by
			// Update's centring on attachedTransform.
			charPos += direction; //not attached
			if(RCH.collider != null)
			{
				if(mainScript.currentTheme == galaxyThemeManager.galaxyTheme.TRON)
				{
					if(RCH.collider.gameObject.layer == 0)
					{
						if(RCH.collider.tag == "Untagged")
						{
							// On the TRON theme, untagged layer-0 ground gets a walk indicator at
							// the point below the next cell.
							Ray ray2 = new Ray(transform.position + direction + Vector3.up, Vector3.down);
							if(Physics.Raycast(ray2, out RCH, 3))
							{
								mainScript.USER_INTERFACE.showWalkIndicator(RCH.point);
							}
						}
					}
				}
			}
		}
		
		mainScript.stepsTaken++;
		// Plays whatever clip the AudioSource last received, usually the step clip set by the STEP
		// animation.
		audio.Play();
		
		// Restarted on every move, so only one overlap check runs, 0.25 s after the latest step.
		CancelInvoke("checkForOverlap");
		Invoke("checkForOverlap", 0.25f);
		
		
	}
	/// <summary>
	/// Text describing why the latest MoveCharacter call returned early; empty after a completed
	/// move.
	/// </summary>
	string reason = string.Empty;
	
	void checkForOverlap()
	{
		mainScript.checkOverlapping();
	}

	#endregion move character
	#region char updates
	
	//charPos variable which sets up var based on localisation within LevelContainer
	public Vector3 charPos
	{		
		get
		{
			return char_position;
		}
		// Rounds x and z but not y, so (2.4, 1.3, -1.6) becomes (2, 1.3, -2). It also resets the
		// moving time and motion vector and caches the point in levelContainer space, so Update's
		// target follows the container when it moves.
		set
		{
			old_charPos = char_position;
			char_position = new Vector3(Mathf.Round(value.x),value.y,Mathf.Round(value.z));
			charIsMovingTime = Time.time;
			charMoveVec = Vector3.zero;
			charPos_local = mainScript.levelContainer.transform.InverseTransformPoint(char_position);
		}
	}
	bool step = false;
	Vector3 cPos;
	
	/// <summary>
	/// Destroys the given object half a second after the coroutine starts.
	/// </summary>
	IEnumerator deleteSphere(object o)
	{
		yield return new WaitForSeconds(0.5f);
		Destroy((UnityEngine.Object)o);
	}
	
	void Update()
	{
		if(teleporting)
		{
			teleport();
		}
		if(inFinish)
		{
			// A lerp factor of 1 snaps the character to half a unit above the finish object every
			// frame.
			transform.position = Vector3.Lerp(transform.position, mainScript.levelEndObject.transform.position + (Vector3.up/2), 1f);
		}
		if(confirmFall)
		{
			if(Time.time - fallStartTime > 0.1)
			{
			isInAir();
			}
		}

		// While frozen, neither gravity nor Move runs.
		if(Time.time-dontUpdateCharStart < dontUpdateCharTime)
		{
			return;
		}
		
		// 0.35 s without a new move ends the move and clears horizontal motion.
		if(Time.time-charIsMovingTime > 0.35f)
		{
			if(isMoving)
			{
				isMoving=false;
			}

			charMoveVec.x=0;
			charMoveVec.z=0;
		}

		if(nwAntennaCheck)
		{
			
			if(Time.time-charIsMovingTime > 0.3f)
			{
				antennaCollider.checkIfUnder();
				nwAntennaCheck=false;
			}
		}
		
		// After more than 0.25 s in the air outside a camera turn, a grounded, stopped controller
		// that is not moving down faster than 0.1 clears inAir.
		if(mainScript.beingRotated == false && inAir && Time.time - inAirSince > 0.25f)
		{
			if(!isMoving && mainCharController.isGrounded)
			{

				var mvel = mainCharController.velocity;

				if(mvel.y > -0.1f)
				{
					inAir=false;
				}
			}
			
		}
		else
		{
			
			// Ends the springboard state on the first grounded frame at least 1 s after launch and
			// restores the parent saved in Start.
			if(checkForGround && Time.time-springboardTime > 1)
			{
				if(mainCharController.isGrounded)
				{
					if(springboard == true)
					{
						springboard = false;
					}
					checkForGround=false;
					transform.parent = charParent;
					
				}
			}
			
			if(mainScript.vertRotate || (mainScript.vertDrag && transform.rotation.IsValid() || Time.time-mainScript.vertDragCancelTime < 1))
			{
				rotationQuat = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(Vector3.left) , Time.deltaTime * 20);
				if(rotationQuat.IsValid())
				{
					transform.rotation = rotationQuat;
				}
			}
			if(springboard == false)
			{
				
				if(Time.time-charMoveTime > 0.3f)
				{
					// Camera rotation or drag freezes everything below, gravity and Move included,
					// unless a move happened within 0.3 s or a springboard is active.
					if(mainScript.beingRotated || mainScript.isRotating || mainScript.isDragging || mainScript.vertDrag || mainScript.preDrag)
					{
						return;
					}
				}
			}
			
			Vector3 localCharOrient = character_orient.transform.localEulerAngles;
			
			
			// Turning eases at 10 per second normally and at 30 within 0.5 s of a camera rotation.
			if(Time.time-mainScript.rotateTime > 0.5f)
			{				
				localCharOrient.x = Mathf.LerpAngle(localCharOrient.x, char_orientTarget.x, Time.deltaTime * 10);
				localCharOrient.y = Mathf.LerpAngle(localCharOrient.y, char_orientTarget.y, Time.deltaTime * 10);
				localCharOrient.z = Mathf.LerpAngle(localCharOrient.z, char_orientTarget.z, Time.deltaTime * 10);
				
				rotationSpeed = 10;
			}
			else
			{
				localCharOrient.x = Mathf.LerpAngle(localCharOrient.x, char_orientTarget.x, Time.deltaTime * 30);
				localCharOrient.y = Mathf.LerpAngle(localCharOrient.y, char_orientTarget.y, Time.deltaTime * 30);
				localCharOrient.z = Mathf.LerpAngle(localCharOrient.z, char_orientTarget.z, Time.deltaTime * 30);
				
				rotationSpeed = 30;
			}
			
			if(isMoving || Time.time-mainScript.rotateTime < 1)
			{
				rotationSpeed  = Mathf.Clamp(Time.deltaTime * rotationSpeed, 0.01f, 100);
				rotationQuat = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(Vector3.left), rotationSpeed);
				if(rotationQuat.IsValid())
				{
					transform.rotation = rotationQuat;
				}
			}
			
			character_orient.transform.localEulerAngles = localCharOrient;
			
			//move character
			
			
			if(!isAttached)
			{
				if(isMoving || justRespawned)
				{
					if(mainScript.isRotating)
					{
						charMoveVec.x=charMoveVec.z=0;
					}
					else
					{
						Vector3 charPos_current = transform.position;
						charPos_current.y = 0;
						Vector3 charPos_target = mainScript.levelContainer.transform.TransformPoint(charPos_local);
						charPos_target.y = 0;

						// Per-frame step toward the target cell. With walkSpeed 1 at 60 fps it is
						// 1/20 * 1.67 ≈ 0.083 units. The budget of 20 falls by 1.67 per frame and
						// runs out after 12 frames, about one cell.
						Vector3 distFractionVector = -(charPos_current - charPos_target).normalized/maxSteps;
						distFractionVector *= Time.deltaTime*100;
						if(Time.time-charIsMovingTime > holdPositionTime)
						{
							if(steps2Take > 0)
							{
								steps2Take-=Time.deltaTime*100;
							}
							else
							{
								distFractionVector = Vector3.zero;
							}
							charMoveVec.x = distFractionVector.x;
							charMoveVec.z = distFractionVector.z;
						}
						
						// Once the budget is nearly spent, each frame removes a fifth of the
						// remaining offset to charPos, which absorbs rounding and drift.
						if(Time.time-charIsMovingTime > 0.1f && Time.time-teleportInit > 1 && steps2Take <=1)
						{
							distFractionVector = -(transform.position - charPos)/5f;
							charMoveVec.x = distFractionVector.x;
							charMoveVec.z = distFractionVector.z;
						}
					}
				}
			}
			else
			{
				//nudge towards centre of attached platform
				float attachLerp = Mathf.Clamp01((Time.time - attachedTransform_time-0.02f)*3);
				Vector3 newPos = Vector3.Lerp(transform.position, attachedTransform.position + Vector3.up, attachLerp);
				newPos.y = Mathf.Lerp(newPos.y, attachedTransform.position.y + 1, Time.deltaTime*2);
				transform.position = newPos;
				return;
			}
			
			////////////////////////////
			//character endStates
			if(levelEndCharAnim)
			{
				
				// The glow rises over the first second. The alpha fade starts after 1 s, so at 1.5
				// s alpha is 1 - 0.75 = 0.25. The mesh hides once the face alpha drops below 0.1,
				// about 1.6 s in.
				float levelEndCharLerp = Mathf.Clamp01(Time.time-levelEndCharAnimTime)*1.5f;
				
				float levelEndCharLerp2 = Mathf.Clamp01(Time.time-levelEndCharAnimTime-1)*1.5f;
				
				characterMesh.renderer.materials[0].SetFloat("_Illuminance",levelEndCharLerp*2);
				characterMesh.renderer.materials[0].SetFloat("_Alpha",1-levelEndCharLerp2);
				characterMesh.renderer.materials[0].SetFloat("_FXalpha",0);
				
				characterMesh.renderer.materials[0].SetTextureOffset("_FxTex", new Vector2(0, Time.time));
				
				faceColor2.a = 1-levelEndCharLerp2;
				faceColor1.a = 1-levelEndCharLerp;
				
				faceColor2.r = Mathf.Clamp01(faceColor2.r+Time.deltaTime*10);
				faceColor2.g = faceColor2.r;
				faceColor2.b = faceColor2.r;
				
				characterMesh.renderer.materials[1].SetColor("_Color", faceColor1);
				characterMesh.renderer.materials[1].SetColor("_ColorFace", faceColor2);
				
				if(faceColor2.a < 0.1f)
				{
					characterMesh.renderer.enabled = false;
				}
				return;
			}
			else if(startAnim)
			{
				// Intro fade. The glow and face come in over the first second, and the body alpha
				// starts 0.7 s after levelStartCharAnimTime.
				float levelStartCharAnimLerp = Mathf.Clamp01((Time.time-levelStartCharAnimTime));
				float levelStartCharAnimLerp2 = Mathf.Clamp01((Time.time-levelStartCharAnimTime-0.7f)*1.5f);
				
				fxMATS[0].SetFloat("_Illuminance",Mathf.Clamp01(levelStartCharAnimLerp*2));
				
				fxMATS[0].SetFloat("_Alpha",Mathf.Clamp01(levelStartCharAnimLerp2*2));
				fxMATS[1].SetColor("_ColorFace", new Color (1, 1, 1, (levelStartCharAnimLerp)));
				
				
				fxMATS[0].SetFloat("_FXalpha",Mathf.Clamp01((levelStartCharAnimLerp-0.2f)*2)/5);
				
				fxMATS[0].SetTextureOffset("_FxTex", new Vector2(0, Time.time*2));
			}
		}
		
		// Gravity waits fallDelayTime after the last movement and 0.1 s after a camera rotation,
		// and is paused while springY is 5 or more. It adds 0.75 * deltaTime per frame to the
		// per-frame displacement and resets it on ground.
		if(Time.time-charIsMovingTime > fallDelayTime)
		{
			if(springY < 5)
			{
				if(Time.time-mainScript.rotateTime > 0.1f)
				{
					
					if(!mainCharController.isGrounded)
					{
						charMoveVec.y -= 0.75f * Time.deltaTime;
					}
					else
					{
						charMoveVec.y = 0;
					}
				}
			}
		}
		
		// extraY adds a one-off upward push that decays by 5 per second back to 0.
		charMoveVec.y += extraY*Time.deltaTime;
		if(extraY <= 0)
		{
			extraY = 0;
		}
		else
		{
			extraY-=Time.deltaTime*5;
		}
		
		
		if(_springboard)
		{
			// Decays springY by about a sixth per frame at 60 fps: 8, 6.67, 5.56, 4.63. Gravity
			// resumes after the third frame, while the lift keeps adding until springY falls below
			// 0.1.
			springY = Mathf.Lerp(springY, 0, Time.deltaTime * 10);
			if(springY > 0.1f)
			{
				charMoveVec.y += springY*Time.deltaTime;
			}
		}
		// Reached while attached only when the airborne branch above was taken, so vertical motion
		// stays off on a platform.
		if(isAttached)
		{
			charMoveVec.y = 0;
		}
		mainCharController.Move(charMoveVec);
	}
	#endregion char updates
}
