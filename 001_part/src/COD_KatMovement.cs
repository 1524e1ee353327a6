/*
 * Moves a grid-snapped walker one cell at a time and decides each step by raycasting along +z from
 * child sensor transforms. Update walks toward target, and whenever the transform reaches target
 * it calls SensorPulse. SensorPulse snaps the sensors to half-unit x positions and sorts the hits
 * into ground, obstruction and item results. It then sets the next target, starts an interaction
 * (button, platform, ladder, ball, katapult, warp, end), or tries LeapPulse jumps in a fixed
 * order, whose LeapProcess coroutine lerps the jump. Update also switches to rigidbody freefall
 * when nothing is underneath, and a position-sleep timer then starts Land. Flags such as canPulse,
 * canMove, katEnabled, katapulting and currentVehicle are shared by all these methods, and the
 * Enter/KatEnter calls hand this instance to other components.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class COD_KatMovement : MonoBehaviour
{

	/// <summary>
	/// Found in Start through the "LevelManager" tag; levelScr holds that object's COD_LevelManager
	/// component.
	/// </summary>
	GameObject levelMgr;
	COD_LevelManager levelScr;
	
	/// <summary>
	/// Set in Start from the Collider component cast to BoxCollider. It is 2x2 with centre y 0.5
	/// while grounded, and 1.25x1.25 with centre y 0.125 during freefall.
	/// </summary>
	[System.NonSerialized]
	public BoxCollider katCollider;
		
	/// <summary>
	/// Child transforms found by name in Start. SensorPulse snaps their world x to a half unit
	/// before casting along +z, and FlipKat moves their local x to the other side of the Kat when
	/// direction changes.
	/// </summary>
	Transform forwardSensor;
	Transform upperSensor;
	Transform lowerSensor;
	
	/// <summary>
	/// Second-column sensors; CheckItems casts from forwardSensor2 to see whether a ball seen only
	/// by the upper sensor also fills the next column.
	/// </summary>
	Transform forwardSensor2;
	Transform upperSensor2;
	
	/// <summary>
	/// Parent of the four jump sensors; in this component they are repositioned only by FlipKat.
	/// </summary>
	Transform jsGroup;
	Transform jumpSensorFwd;
	Transform jumpSensorFwd2;
	Transform jumpSensorUpper;
	Transform jumpSensorUpper2;
	
	/// <summary>
	/// Filled by SensorPulse; a miss leaves the struct holding its previous value, and the
	/// upper-sensor checks compare upperHit.collider with forwardHit.collider.
	/// </summary>
	RaycastHit forwardHit;
	RaycastHit upperHit;
	RaycastHit lowerHit;
	
	RaycastHit forwardHit2;
	RaycastHit upperHit2;
	
	Vector3 jumpStart;
	Vector3 jumpTarget;
	/// <summary>
	/// jumping is true only while LeapProcess lerps the transform; jumpProcess spans the whole
	/// coroutine from its first wait, and jumpPause covers the wind-up before the lerp.
	/// </summary>
	public bool jumping;
	bool jumpPause;
	public bool jumpProcess;
	
	/// <summary>
	/// Gate for Update's walking step; only SensorPulse sets it, and only while safeGround is true.
	/// </summary>
	public bool safeToMove;
	public bool safeGround;
	public bool obstructionUpper;
	public Transform itemUpper;
	public string itemUpperName;
	COD_ItemStats itemUpperScr;
	public bool obstructionForward;
	public Transform itemForward;
	public string itemForwardName;
	COD_ItemStats itemForwardScr;
	/// <summary>
	/// When true, SensorPulse's safe-ground branch allows a move even with an obstruction or item
	/// reported; SensorPulse itself only ever clears it.
	/// </summary>
	public bool safetyOverride;
	COD_ItemStats lowerItemScr;
	
	/// <summary>
	/// Set by EnableKat so that CheckItems skips the first pulse after enabling; the end of that
	/// SensorPulse clears it again.
	/// </summary>
	bool waitForSensor;
	
	/// <summary>
	/// Position after Start's mesh shift; Rescue teleports back here.
	/// </summary>
	Vector3 spawnPos;

	/// <summary>
	/// layerMask is used for footing, headroom and the ball probe, allMask for the sensor rays, and
	/// jumpMask for LeapPulse's landing-cell rays.
	/// </summary>
	public LayerMask layerMask;
	public LayerMask allMask;
	public LayerMask jumpMask;
	
	/// <summary>
	/// Also set by Update when the Kat starts falling freely. landed stays false until the sleep
	/// check triggers Land or another method resets it.
	/// </summary>
	public bool katapulting;
	public bool landed;
	/// <summary>
	/// Velocity saved by DisableKat during freefall and restored by EnableKat, so a paused fall
	/// resumes at the same speed.
	/// </summary>
	Vector3 lastVelocity;
	
	/// <summary>
	/// Set by CannonBall(true); Land and Rescue call CannonBall(false) when it is set or when the
	/// Kat is airborne.
	/// </summary>
	public bool inCBall;
	public bool warping;
	
	UnityScript.Lang.Array dependencies;
	
	/// <summary>
	/// Platform or warp point the Kat is attached to. While non-null, Enable/DisableKat forward to
	/// it through SendMessage, FixedUpdate skips the water check, and Update never starts freefall.
	/// </summary>
	public GameObject currentVehicle;
	
	/// <summary>
	/// Toggled by Flip; while set, the next SensorPulse runs FlipKat instead of sensing.
	/// </summary>
	bool queueFlip;
	
	public bool inWater;						// Kat encounters water while pulsing
	/// <summary>
	/// False when a water-layer ray one unit above the Kat hits something, true when it misses; set
	/// only inside SensorPulse's water block.
	/// </summary>
	public bool aboveSurface;
	public bool canFloat = true;				// Kat can float
	public bool canPaddle;						// Kat can swim
	RaycastHit waterHit;
	public LayerMask waterLayers;
	
	/// <summary>
	/// Walking speed in units per second; SensorPulse sets it to maxSpeed (5) whenever the forward
	/// or upper sensor hits BG.
	/// </summary>
	public float speed;
	float maxSpeed;								// Top speed
	float lowSpeed;
	/// <summary>
	/// Recomputed every walking frame from target.x and direction, with ±1000 as the open side.
	/// </summary>
	float min;									// Minimum position for KAT to move
	float max;									// Maximum position for KAT to move
	
	/// <summary>
	/// Only 1 and -1 are handled by Update and FlipKat.
	/// </summary>
	public int direction;						// KAT's current direction
	
	/// <summary>
	/// Update forces z to 0 each frame. LeapProcess and ClickButton set it to Vector3.zero so that
	/// the arrival test in Update fails while they run.
	/// </summary>
	public Vector3 target;						// KAT's movement destination
	
	public bool canPulse;						// Allows KAT to begin Sensor Pulses when ready
	public bool katEnabled;						// Is KAT moving?
	bool canEnable = true;
	public bool canMove = true;					// Allows the movement the Sensor Pulse has calculated
	/// <summary>
	/// Cleared when a sensed item is gone; while it is true, SensorPulse's safe-ground branch does
	/// not re-enable canMove.
	/// </summary>
	bool canPush;
	
	/// <summary>
	/// FixedUpdate writes this into transform.position.z every physics step.
	/// </summary>
	public float zPos;							// KAT's Z-position
	
	Vector3 position;
	
	/// <summary>
	/// Sleep detection used after freefall: every 0.1 s Update compares the position with
	/// lastPosition and sets sleeping when the two are equal.
	/// </summary>
	Vector3 lastPosition;
	public bool sleepCheck;
	public bool sleeping;
	float sleepTimer = 0.1f;
	
	/// <summary>
	/// acting makes LateUpdate count kTime; katBusy stops Flip from mirroring the UVs.
	/// </summary>
	public bool interacting;
	public bool possessed;
	public bool acting;
	public bool katBusy;

	COD_Animator animator;
	float jhspeed = 6.0f;
	float jvspeed = 6.0f;
	float js;
	float je;
	
	/// <summary>
	/// Swapped by CannonBall: smallMesh with cball while in the cannonball state, largeMesh with
	/// normalMat otherwise.
	/// </summary>
	public Mesh smallMesh;
	public Mesh largeMesh;
	public Material cball;
	public Material normalMat;
	MeshFilter meshFilter;
	
	/// <summary>
	/// flash emits 5 particles on leaving the cannonball state and on both sides of a Rescue. kTime
	/// accumulates in LateUpdate.
	/// </summary>
	public ParticleSystem flash;
	public float kTime;

	/// <summary>
	/// Wraps an Action&lt;COD_Ladder&gt; as a Boo ICallable so that LeapProcess can run EnterLadder
	/// after landing. Call casts args[0], so an empty array or a non-ladder argument throws.
	/// </summary>
	sealed class LadderCallback : Boo.Lang.ICallable
	{
		System.Action<COD_Ladder> action;
		
		public LadderCallback(System.Action<COD_Ladder> action)
		{
			this.action = action;
		}
		
		public object Call(object[] args)
		{
			action((COD_Ladder)args[0]);
			return null;
		}
	}

	/// <summary>
	/// Needs a BoxCollider, a MeshFilter, a COD_Animator, the named child sensors and an object
	/// tagged LevelManager. If any of these lookups returns null, the chained member access throws.
	/// </summary>
	public virtual void Start ()
	{
		katCollider = GetComponent(typeof(Collider)) as BoxCollider;
		meshFilter = GetComponent(typeof(MeshFilter)) as MeshFilter;
		dependencies = new UnityScript.Lang.Array();
			
		levelMgr = GameObject.FindGameObjectWithTag("LevelManager");
		levelScr = (COD_LevelManager)levelMgr.GetComponent(typeof(COD_LevelManager));

		animator = (COD_Animator)transform.GetComponent(typeof(COD_Animator));
		animator.Pause();
		
		forwardSensor = transform.FindChild("FWSense");
		upperSensor = transform.FindChild("UFWSense");
		lowerSensor = transform.FindChild("LFWSense");
		
		forwardSensor2 = transform.FindChild("FW2Sense");
		upperSensor2 = transform.FindChild("UFW2Sense");
		
		jsGroup = transform.FindChild("JumpSensors");
		jumpSensorFwd = jsGroup.transform.FindChild("JSF1");
		jumpSensorFwd2 = jsGroup.transform.FindChild("JSF2");
		jumpSensorUpper = jsGroup.transform.FindChild("JSU1");
		jumpSensorUpper2 = jsGroup.transform.FindChild("JSU2");
		
		maxSpeed = 5;
		lowSpeed = 1;
	
		canPulse = true;
		jumping = false;
		jumpPause = false;
		katapulting = false;
		landed = true;
		
		direction = 1;

		// Shifts every vertex of the mesh by -1 in z, for example a vertex at z 0 moves to -1, and
		// then recalculates the bounds so culling matches. CannonBall(false) repeats this shift
		// after restoring largeMesh.
		Mesh mesh = ((MeshFilter)transform.GetComponent(typeof(MeshFilter))).mesh;
		Vector3[] vertices = mesh.vertices;
		var i = 0;
		while (i < vertices.Length) {
			vertices[i].z = vertices[i].z - 1;
			i++;
		}
		mesh.vertices = vertices;
		mesh.RecalculateBounds();

		spawnPos =  transform.position;
	}
	
	/// <summary>
	/// Sets acting, and if a flip is queued it only runs FlipKat, which calls SensorPulse again
	/// after clearing queueFlip. Otherwise it resets the item results and safeGround so they
	/// reflect only this pulse. It then senses forward, upper and lower, handles water, sets target
	/// or tries leaps, and finally runs CheckItems. The early returns for a submerged Kat or a
	/// started leap skip CheckItems and leave waitForSensor set.
	/// </summary>
	public virtual void SensorPulse()
	{
		acting = true;
		if (queueFlip)
		{
			FlipKat();
		}
		else
		{
			itemForward = null;
			itemForwardScr = null;
			itemForwardName = null;
			itemUpper = null;
			itemUpperName = null;
			itemUpperScr = null;
			safeGround = false;
		
			COD_Ladder ladderScr;
			COD_MovingPlatform platformScr;
		
			// Snap the sensors to half-unit positions
			float snapFW = Mathf.Ceil(forwardSensor.transform.position.x) - 0.5f;
			// Example: x 3.2 gives Ceil 4 and so 3.5, while an exact x of 3.0 gives 3 and so 2.5;
			// whole numbers therefore snap down.
			Vector3 fwTemp = forwardSensor.transform.position;
			fwTemp.x = snapFW;
			forwardSensor.transform.position = fwTemp;
			
			float snapUFW = Mathf.Ceil(upperSensor.transform.position.x) - 0.5f;
			Vector3 uTemp = upperSensor.transform.position;
			uTemp.x = snapUFW;
			upperSensor.transform.position = uTemp;
		
			float snapFW2 = Mathf.Ceil(forwardSensor2.transform.position.x) - 0.5f;
			Vector3 f2Temp = forwardSensor2.transform.position;
			f2Temp.x = snapFW2;
			forwardSensor2.transform.position = f2Temp;
			
			float snapUFW2 = Mathf.Ceil(upperSensor2.transform.position.x) - 0.5f;
			Vector3 uf2Temp = upperSensor2.transform.position;
			uf2Temp.x = snapUFW2;
			upperSensor2.transform.position = uf2Temp;
		
			float snapLFW = Mathf.Ceil(lowerSensor.transform.position.x) - 0.5f;
			Vector3 tempL = lowerSensor.transform.position;
			tempL.x = snapLFW;
			lowerSensor.transform.position = tempL;
		
			// Forward Hit Detection
			if (Physics.Raycast(forwardSensor.transform.position, Vector3.forward, out forwardHit, 20, allMask))
			{
				// ITEM FORWARD
				if (forwardHit.collider.transform.tag == "Item")
				{
					// An item clears the forward obstruction. If the hit collider has no
					// COD_ItemStats, its parent is tried, so a child collider of a compound item
					// reports the parent's itemName.
					obstructionForward = false;
					itemForward = forwardHit.collider.transform;
					itemForwardScr = (COD_ItemStats)itemForward.GetComponent(typeof(COD_ItemStats));
					if (itemForwardScr)
						itemForwardName = itemForwardScr.itemName;
					else
					{
						itemForward = forwardHit.collider.transform.parent;
						itemForwardScr = (COD_ItemStats)itemForward.GetComponent(typeof(COD_ItemStats));
						if (itemForwardScr)
							itemForwardName = itemForwardScr.itemName;
					}
				}	
			
				// BOUNDS FORWARD
				if (forwardHit.collider.transform.tag == "BG")
				{
					// BG is open background: nothing blocks the way, and the override is dropped.
					obstructionForward = false;
					safetyOverride = false;
					speed = maxSpeed;
				}
			
				// UNCLIMBABLE OBJECTS
				if (forwardHit.collider.transform.tag != "BG" && forwardHit.collider.transform.tag != "Item" && forwardHit.collider.transform.tag != "Player")
				{
					// Every tag except BG, Item and Player blocks, with Water then exempted. A
					// Flip-tagged hit also counts as an obstruction in the same pulse that Flip
					// queues the turn.
					obstructionForward = true;
					safetyOverride = false;
					
					if (forwardHit.collider.transform.tag == "Water")
						obstructionForward = false;
				
					// A button starts ClickButton, which halts pulsing for about a second. A
					// moving platform is offered to ToPlatform, which only hands over if the
					// platform is paused or obstructed.
					if (forwardHit.collider.transform.tag == "Interactive")
					{
						// Check for button
						if (forwardHit.collider.gameObject.GetComponent(typeof(COD_Button)))
							StartCoroutine(ClickButton(true, (COD_Button)forwardHit.collider.transform.GetComponent(typeof(COD_Button))));
					
						// Check for moving platform
						if (forwardHit.collider.gameObject.GetComponent(typeof(COD_MovingPlatform)))
							ToPlatform((COD_MovingPlatform)forwardHit.collider.transform.GetComponent(typeof(COD_MovingPlatform)));
					}
				}
			
				// FLIP
				if (forwardHit.collider.transform.tag == "Flip")
					Flip();
			}	
			
			// Upper Forward Hit Detection
			if (Physics.Raycast(upperSensor.transform.position, Vector3.forward, out upperHit, 20, allMask))
			{
				// ITEM UPPER
				if (upperHit.collider.transform.tag == "Item")
				{
					// Same item lookup as the forward sensor, with the same parent fallback.
					obstructionUpper = false;
					itemUpper = upperHit.collider.transform;
					itemUpperScr = (COD_ItemStats)itemUpper.GetComponent(typeof(COD_ItemStats));
					if (itemUpperScr)
						itemUpperName = itemUpperScr.itemName;
					else
					{
						itemUpper = upperHit.collider.transform.parent;
						itemUpperScr = (COD_ItemStats)itemUpper.GetComponent(typeof(COD_ItemStats));
						if (itemUpperScr)
							itemUpperName = itemUpperScr.itemName;
					}
				}		
			
				// BOUNDS UPPER
				if (upperHit.collider.transform.tag == "BG")
				{
					// BG above also drops any item recorded above, although the item branch just
					// before could not have run for the same hit.
					obstructionUpper = false;
					itemUpper = null;
					itemUpperName = null;
					speed = maxSpeed;
				}
			
				// UNCLIMBABLE OBJECTS
				if (upperHit.collider.transform.tag != "BG" && upperHit.collider.transform.tag != "Item" && upperHit.collider.transform.tag != "Player")
				{
					// Any other tag blocks above, except Water or a collider carrying
					// COD_WarpPoint, so a warp point never blocks the upper sensor.
					obstructionUpper = true;
					itemUpper = null;
					itemUpperName = null;
					
					if (upperHit.collider.transform.tag == "Water" || upperHit.collider.transform.GetComponent(typeof(COD_WarpPoint)))
						obstructionUpper = false;
				
					if (upperHit.collider.transform.tag == "Interactive")
					{
						// Check for moving platform
						if (upperHit.collider.gameObject.GetComponent(typeof(COD_MovingPlatform)))
							ToPlatform((COD_MovingPlatform)upperHit.collider.transform.GetComponent(typeof(COD_MovingPlatform)));
					
						// Warp point fills both sensors
						if (upperHit.collider.transform == forwardHit.collider.transform)
						{
							// The same collider under both rays means a two-high object directly
							// ahead; a warp point there is entered at once.
							if (upperHit.collider.transform.GetComponent(typeof(COD_WarpPoint)))
								ToWarpChamber((COD_WarpPoint)upperHit.collider.transform.GetComponent(typeof(COD_WarpPoint)));
						}
						
						// Ladder is deployed, forward
						if (upperHit.collider.transform == forwardHit.collider.transform)
						{
							// A deployed ladder filling both rays is entered directly, without a
							// leap.
							if (forwardHit.collider.transform.GetComponent(typeof(COD_Ladder)))
							{
								ladderScr = (COD_Ladder)forwardHit.collider.transform.GetComponent(typeof(COD_Ladder));
								if (ladderScr.deployed)
									EnterLadder(ladderScr);
							}
						}
					}
				}
			}
					
			// Make sure item hit is still there, because object may vanish
			if (!itemForward)
			{
				// Unity's bool test on a destroyed object is false, so items destroyed since the
				// hit are dropped here too.
				itemForwardScr = null;
				if (canPush)
					canPush = false;
			}
		
			if (!itemUpper)
			{
				itemUpperScr = null;
				if (canPush)
					canPush = false;
			}

			// Lower Forward Hit Detection
			if (Physics.Raycast(lowerSensor.transform.position, Vector3.forward, out lowerHit, 20, allMask))
			{			
				// SAFE GROUND
				if (lowerHit.collider.transform.tag == "Terrain" || (lowerHit.collider.transform.tag == "Item" && !lowerHit.collider.transform.GetComponent(typeof(COD_EndLevel)) && !lowerHit.collider.transform.GetComponent(typeof(COD_Ball))&& !lowerHit.collider.transform.GetComponent(typeof(COD_Katapult))))
					safeGround = true;
					
				// MOVING PLATFORM
				if (lowerHit.collider.tag == "Interactive")
				{
					// The lower ray set safeGround just above when it hit Terrain, or an Item
					// without COD_EndLevel, COD_Ball and COD_Katapult. Here a paused platform
					// underneath is entered unless an interaction is already running.
					if (lowerHit.transform.GetComponent(typeof(COD_MovingPlatform)))
					{
						platformScr = (COD_MovingPlatform)lowerHit.transform.GetComponent(typeof(COD_MovingPlatform));
						if (!interacting && platformScr.paused)
							ToPlatform(platformScr);
					}
				}
			}
			
			///////////
			// WATER //
			///////////
			
			if (inWater && !jumping)
			{
				// Two rays along +z from z -5 at x+0.5, one and two units up. A hit at y+1 means
				// the Kat is submerged. If nothing is at y+2 it floats up one cell. A non-Water
				// hit at y+2 stops floating and paddles forward when clear. Water at y+2 keeps
				// floating.
				if (canPulse && animator.animID != "Swim")
					animator.Swim();
				if (Physics.Raycast(new Vector3((transform.position.x + 0.5f),(transform.position.y + 1),-5), Vector3.forward, 20, waterLayers))
				{
					aboveSurface = false;
					canPaddle = false;
					if (!Physics.Raycast(new Vector3((transform.position.x + 0.5f),(transform.position.y + 2),-5), Vector3.forward, out waterHit, 20, waterLayers))
					{
						canFloat = true;
						target = new Vector3(transform.position.x, (transform.position.y + 1), transform.position.z);
					}
					else if (waterHit.collider.transform.tag != "Water")
					{
						canFloat = false;
						canPaddle = true;
						if (!obstructionForward && !itemForward && !obstructionUpper && !itemUpper)
							target = new Vector3((Mathf.Ceil(transform.position.x) - 0.5f + direction), transform.position.y, transform.position.z);
					}
					else
					{
						canFloat = true;
						canPaddle = false;
						target = new Vector3(transform.position.x, (transform.position.y + 1), transform.position.z);
					}
				}
				else
				{
					// The y+1 ray misses, so the Kat is at the surface and paddles one cell along
					// direction when nothing is ahead.
					aboveSurface = true;
					canPaddle = true;
					canFloat = false;
					if (!obstructionForward && !itemForward && !obstructionUpper && !itemUpper)
						target = new Vector3((Mathf.Ceil(transform.position.x) - 0.5f + direction), transform.position.y, transform.position.z);
				}
			}
				
			//////////////
			// SAFE LEAP//
			//////////////
			
			// Standing on safe ground			
			if (safeGround)
			{
				// && binds tighter than ||, so safetyOverride alone is enough to move, even in
				// water or with something ahead.
				if (!obstructionForward && !itemForward && !obstructionUpper && !itemUpper && !inWater || safetyOverride)
				{
					safeToMove = true;
					if (!canMove && !canPush)
						canMove = true;
				
					// Walking off a platform releases it and detaches the transform before the new
					// target is set.
					if (currentVehicle != null)
					{
						if (currentVehicle.GetComponent(typeof(COD_MovingPlatform)))
						{
							COD_MovingPlatform cPlatScr = (COD_MovingPlatform)currentVehicle.GetComponent(typeof(COD_MovingPlatform));
							cPlatScr.KatEscape();
							transform.parent = null;
							currentVehicle = null;
						}
					}
															
					// Next cell centre along direction; for example x 2.5 with direction 1 gives
					// Ceil 3, so 2.5 + 1 = 3.5.
					target = new Vector3((Mathf.Ceil(transform.position.x) - 0.5f + direction), transform.position.y, transform.position.z);
				}
				else
					safeToMove = false;
			}
		
			// Leap rules: blocked at both heights tries two cells ahead and two up, forward only
			// tries one up, and upper only tries two up. A submerged Kat returns before trying,
			// and a failed leap falls through to the later checks.
			if ((obstructionForward || itemForward) && obstructionUpper)
			{
				if (inWater && !aboveSurface)
					return;
			
				if (LeapPulse(2,2,0.5f,0.5f, false))
					return;
			}
		
			if (obstructionForward && !obstructionUpper)
			{
				if (inWater && !aboveSurface)
					return;
			
				if (LeapPulse(2,1,0.5f,0.5f, false))
					return;
			}
		
			if (obstructionUpper && !obstructionForward)
			{
				if (inWater && !aboveSurface)
					return;
			
				if (LeapPulse(2,2,0.5f,0.5f, false))
					return;
			}
		
			// No ground, nothing ahead and no vehicle: the candidates are tried in order and the
			// first one that starts wins. They are level at 3 and 4, down 1 at 2, up 1 at 3, down
			// 1 at 3, then down 2 and down 3 at 2. The candidates with jumpDown true play Fall
			// instead of Jump.
			if (!safeGround && !obstructionForward && !obstructionUpper && !itemForward && !itemUpper && currentVehicle == null)
			{
				if (inWater && !aboveSurface)
					return;
			
				if (LeapPulse(3,0,0.5f,0.5f, false))
					return;
				
				if (LeapPulse(4,0,0.5f,0.5f, false))
					return;
			
				if (LeapPulse(2,-1,0.4f,0.35f, true))
					return;
			
				if (LeapPulse(3,1,0.5f,0.5f, false))
					return;
			
				if (LeapPulse(3,-1,0.4f,0.45f, false))
					return;
			
				if (LeapPulse(2,-2,0.5f,0.45f, true))
					return; 
			
				if (LeapPulse(2,-3,0.5f,0.45f, true))
					return;
			}
		
			// Runs before waitForSensor is cleared, so the first pulse after EnableKat skips its
			// item actions.
			CheckItems();
			
			if (waitForSensor)
				waitForSensor = false;
		}
	}
		
	/// <summary>
	/// Acts on the item names found by this pulse, but only while enabled and not waiting on the
	/// first pulse. Each case is an independent if, so more than one action can start in a single
	/// call.
	/// </summary>
	public virtual void CheckItems()
	{
		// Check Forward Sensor
		if (itemForward != null || itemUpper != null)
		{
			if (katEnabled && !waitForSensor)
			{
				// A block filling both sensors is climbed two cells up, and a block only ahead one
				// cell up. A bridge ahead climbs one and a bridge above climbs two.
				if (itemForwardName == "Block" && itemUpperName == "Block" && itemForward == itemUpper)
					LeapPulse(2,2,0.5f,0.5f, false);
					
				if (itemForwardName == "Block" && itemUpperName != "Block")
					LeapPulse(2,1,0.5f,0.5f,false);
				
				if (itemForwardName == "Bridge")
					LeapPulse(2,1,0.5f,0.5f,false);
					
				if (itemUpperName == "Bridge")
					LeapPulse(2,2,0.5f,0.5f,false);

				// A ball filling both sensors is entered unless COD_Ball reports it used.
				if (itemForwardName == "Ball" && itemUpperName == "Ball" && itemForward == itemUpper)
				{	
					COD_Ball ballScr = (COD_Ball)itemForward.GetComponent(typeof(COD_Ball));	
					if (!ballScr.ballUsed)
						EnterBall(ballScr);
				}
				
				if (itemForwardName != "Ball" && itemUpperName == "Ball")
				{
					// A ball seen only by the upper sensor counts as ahead when the layerMask ray
					// from the next column hits the same transform.
					if (Physics.Raycast(forwardSensor2.transform.position, Vector3.forward, out forwardHit2, 20, layerMask))
					{
						if (forwardHit2.collider.transform == itemUpper)
						{
							itemForwardName = "Ball";
							itemForward = itemUpper;
							COD_Ball ballScr = (COD_Ball)itemForward.GetComponent(typeof(COD_Ball));	
							if (!ballScr.ballUsed)
								EnterBall(ballScr);
						}
					}
				}
								
				// A ball only ahead is entered when nothing obstructs above.
				if (itemForwardName == "Ball" && itemUpperName != "Ball" && !obstructionUpper)
				{
					COD_Ball ballScr = (COD_Ball)itemForward.GetComponent(typeof(COD_Ball));	
					if (!ballScr.ballUsed)
						EnterBall(ballScr);
				}
				
				// A katapult in either layout is entered unless it is already firing; both checks
				// can match the same katapult in one call.
				if (itemForwardName == "Katapult" && itemUpperName == "Katapult")
				{
					COD_Katapult kPultScr = (COD_Katapult)itemForward.GetComponent(typeof(COD_Katapult));	
					if (!kPultScr.firing)
						EnterKPult(kPultScr);
				}
				
				if (itemUpperName != "Katapult" && itemForwardName == "Katapult")
				{
					COD_Katapult kPultScr = (COD_Katapult)itemForward.GetComponent(typeof(COD_Katapult));	
					if (!kPultScr.firing)
						EnterKPult(kPultScr);
				}
			
				// An end object under either sensor starts its Enter coroutine with this instance.
				// The component is taken from itemUpper when only the upper sensor saw it.
				if (itemForwardName == "End" && itemUpperName == "End")
				{
					COD_EndLevel endScr = (COD_EndLevel)itemForward.GetComponent(typeof(COD_EndLevel));
					StartCoroutine(endScr.Enter(this));
				}
				
				if (itemUpperName != "End" && itemForwardName == "End")
				{
					COD_EndLevel endScr = (COD_EndLevel)itemForward.GetComponent(typeof(COD_EndLevel));
					StartCoroutine(endScr.Enter(this));
				}
				
				if (itemForwardName != "End" && itemUpperName == "End")
				{
					COD_EndLevel endScr = (COD_EndLevel)itemUpper.GetComponent(typeof(COD_EndLevel));
					StartCoroutine(endScr.Enter(this));
				}

				// A ladder filling both sensors is entered only when it is deployed.
				if (itemForwardName == "Ladder" && itemUpperName == "Ladder")
				{
					COD_Ladder ladderScr = (COD_Ladder)itemForward.GetComponent(typeof(COD_Ladder));
					if (ladderScr.deployed)
						EnterLadder(ladderScr);
				}
			}
		}
	}
		
	/// <summary>
	/// True swaps in the small mesh and cball material. False restores the large mesh and material,
	/// sets the UVs mirrored for direction -1, reapplies Start's -1 z vertex shift and emits the
	/// flash. The UV writes assume the mesh has at least four UVs.
	/// </summary>
	public virtual void CannonBall(bool yes)
	{
		if (yes)
		{	
			meshFilter.mesh = smallMesh;
			renderer.material = cball;
			inCBall = true;
		}
		else
		{
			meshFilter.mesh = largeMesh;
			renderer.material = normalMat;
			
			Mesh mesh = meshFilter.mesh;
        	Vector2[] uv = mesh.uv;
			
			// Direction -1 swaps u on each pair, for example uv[0] (0,0) becomes (1,0), mirroring
			// the texture horizontally; Flip and FlipKat use the same two layouts.
			if (direction == -1)
			{
         		uv[0] = new Vector2(1, 0);
         		uv[1] = new Vector2(0, 0);
         		uv[2] = new Vector2(1, 1);
         		uv[3] = new Vector2(0, 1);
        	
        		mesh.uv = uv;
			}
			else
			{	
        		uv[0] = new Vector2(0, 0);
         		uv[1] = new Vector2(1, 0);
         		uv[2] = new Vector2(0, 1);
         		uv[3] = new Vector2(1, 1);
    	
        		mesh.uv = uv;
			}
			
			Mesh mesh2 = ((MeshFilter)transform.GetComponent(typeof(MeshFilter))).mesh;
			Vector3[] vertices = mesh2.vertices;
			var i = 0;
			while (i < vertices.Length) {
				vertices[i].z = vertices[i].z - 1;
				i++;
			}
			mesh2.vertices = vertices;
			mesh2.RecalculateBounds();
				
			flash.Emit(5);
			inCBall = false;
		}
	}

	/// <summary>
	/// Tries a jump x cells ahead and y cells up (negative y means down) by probing grid cells with
	/// +z rays from z-8. It returns true when it started a leap or directly entered a platform,
	/// ball, katapult, warp or end. It returns false when the landing is refused or the Kat is
	/// disabled or already jumping. A walk animation is paused even when the result is false.
	/// </summary>
	public virtual bool LeapPulse(int x, int y, float animTime, float duration, bool jumpDown)
	{
		if (!animator.paused && animator.animID == "Walk")
			animator.Pause();

		RaycastHit fwd, fwdDown, fwdUp, fwdUp2;
		fwd = new RaycastHit();
		fwdDown = new RaycastHit();
		fwdUp = new RaycastHit();
		fwdUp2 = new RaycastHit();
		RaycastHit f, f2, f3, f4;
		f = new RaycastHit();
		f2 = new RaycastHit();
		f3 = new RaycastHit();
		f4 = new RaycastHit();
	
		Boo.Lang.ICallable postJump = null;
		COD_Ladder ladderScr = null;
		COD_Ball ballScr = null;
		COD_Katapult kPultScr = null;
		COD_WarpPoint warpScr = null;
		COD_EndLevel endScr = null;

		if (katEnabled && !jumping)
		{
			// Determine snap positions accounting for direction
			Vector3 front, s1, lead, plead, leapTarget, above, pabove;
			// The landing area is two columns wide (front and s1) and two rows tall (lower row and
			// lead/plead above). Example at x 2.5 with x 2: direction 1 gives front 4.5 and s1 5.5
			// and lands at 4.5, while direction -1 gives front 1.5 and s1 0.5 and lands at 0.5.
			// above and pabove probe headroom two rows up.
			if (direction == 1)
			{
				front = new Vector3(transform.position.x + x, transform.position.y + y, transform.position.z - 8);
				s1 = new Vector3(transform.position.x + x + 1, transform.position.y + y, transform.position.z - 8);
				lead = new Vector3(transform.position.x + x, transform.position.y + 1 + y, transform.position.z - 8);
				plead = new Vector3(transform.position.x + x + 1, transform.position.y + 1 + y, transform.position.z - 8);
				leapTarget = front;
				above = new Vector3(transform.position.x + 1, transform.position.y + 2, transform.position.z - 8);
				pabove = new Vector3(transform.position.x, transform.position.y + 2, transform.position.z - 8);
			}
			else
			{
				front = new Vector3(transform.position.x - x + 1, transform.position.y + y, transform.position.z - 8);
				s1 = new Vector3(transform.position.x - x, transform.position.y + y, transform.position.z - 8);
				lead = new Vector3(transform.position.x - x + 1, transform.position.y + 1 + y, transform.position.z - 8);
				plead = new Vector3(transform.position.x - x, transform.position.y + 1 + y, transform.position.z - 8);
				leapTarget = s1;
				above = new Vector3(transform.position.x, transform.position.y + 2, transform.position.z - 8);
				pabove = new Vector3(transform.position.x + 1, transform.position.y + 2, transform.position.z - 8);
			}
		
			// Set up snap targets for empty space checks
			Physics.Raycast(front, Vector3.forward, out fwd, 20, jumpMask);
			Physics.Raycast(s1, Vector3.forward, out fwdDown, 20, jumpMask);
			Physics.Raycast(lead, Vector3.forward, out fwdUp, 20, jumpMask);
			Physics.Raycast(plead, Vector3.forward, out fwdUp2, 20, jumpMask);

			// Check footing vs empty space
			if (Physics.Raycast(new Vector3(front.x, front.y - 1, front.z), Vector3.forward, out f, 20, layerMask) && Physics.Raycast(new Vector3(s1.x, s1.y - 1, s1.z), Vector3.forward, out f2, 20, layerMask))
			{
				// Enter paused moving platforms, otherwise exclude them
				if (f.collider.tag == "Interactive")
				{
					// A paused moving platform as footing is entered at once without leaping; any
					// other Interactive footing refuses.
					if (f.collider.GetComponent(typeof(COD_MovingPlatform)))
					{
						COD_MovingPlatform cPlat = (COD_MovingPlatform)f.collider.GetComponent(typeof(COD_MovingPlatform));
						if (cPlat.paused) {
							ToPlatform(cPlat);
							return true;
						}
					}
					return false;
				}
				
				// Don't jump onto objects with rigidbodies
				if (f.rigidbody != null && f.transform.tag != "Interactive" && f.transform.tag != "BG")
				{
					// Rigidbody footing refuses only while its COD_RigidBody is awake. A rigidbody
					// without that component is accepted.
					COD_RigidBody rb = (COD_RigidBody)f.transform.GetComponent(typeof(COD_RigidBody));
					if (rb != null)
					{
						if (!rb.sleeping)
							return false;
					}
				}
				if (f2.rigidbody != null && f2.transform.tag != "Interactive" && f.transform.tag != "BG")
				{
					COD_RigidBody rb2 = (COD_RigidBody)f2.transform.GetComponent(typeof(COD_RigidBody));
					if (rb2 != null)
					{
						if (!rb2.sleeping)
							return false;
					}
				}
				
				// No going over or into blocks
				if (f.collider.tag == "Item" && f.collider.GetComponent(typeof(COD_ItemStats)))
				{
					// An item whose COD_ItemStats marks it not jumpable refuses the landing in
					// either footing cell.
					COD_ItemStats itemScr = (COD_ItemStats)f.collider.GetComponent(typeof(COD_ItemStats));
					if (!itemScr.jumpable)
						return false;
				}

				if (f2.collider.tag == "Item" && f2.collider.GetComponent(typeof(COD_ItemStats)))
				{
					COD_ItemStats itemScr = (COD_ItemStats)f2.collider.GetComponent(typeof(COD_ItemStats));
					if (!itemScr.jumpable)
						return false;
				}
				
				// No going into Map, arena blocks, water
				if (f.collider.tag == "Bounds" || f.collider.tag == "Water" || f.collider.tag == "BG" || f2.collider.tag == "Bounds" || f2.collider.tag == "Water" || f2.collider.tag == "BG")
				{
					// Footing on Bounds, Water or BG in either column refuses the jump.
					return false;
				}
			
				// Check upper jump
				if (y > 1)
					if (Physics.Raycast(above, Vector3.forward, out f3, 20, layerMask) || Physics.Raycast(pabove, Vector3.forward, out f4, 20, layerMask))
					{
						// One of the targets has something on it
						if (f3.collider != null)
							if (f3.collider.transform.tag == "Item")
							{
								// For climbs of two or more rows, headroom above must be clear or
								// hold only a ball or katapult item. Since || short-circuits,
								// pabove is cast only when above misses, and f4 otherwise stays
								// default with a null collider.
								if (!f3.collider.transform.GetComponent(typeof(COD_Ball)) && !f3.collider.transform.GetComponent(typeof(COD_Katapult)))
									return false;
							}
							else
								return false;
						if (f4.collider != null)
							if (f4.collider.transform.tag == "Item")
							{
								if (!f4.collider.transform.GetComponent(typeof(COD_Ball)) && !f4.collider.transform.GetComponent(typeof(COD_Katapult)))
									return false;
							}
							else
								return false;
					}
				
				// Standard pulse
				if (fwd.collider != null && fwdDown.collider != null && fwdUp.collider != null && fwdUp2.collider != null)
				{
					// All four landing cells are occupied. A deployed ladder leaps and then enters
					// through the callback. A ball (or a ball parent), katapult, warp or end is
					// entered directly without moving, and anything else refuses.
					ladderScr = (COD_Ladder)fwd.collider.GetComponent(typeof(COD_Ladder));
					ballScr = (COD_Ball)fwd.collider.GetComponent(typeof(COD_Ball));
					kPultScr = (COD_Katapult)fwd.collider.GetComponent(typeof(COD_Katapult));
					warpScr = (COD_WarpPoint)fwd.collider.GetComponent(typeof(COD_WarpPoint));
					endScr = (COD_EndLevel)fwd.collider.GetComponent(typeof(COD_EndLevel));
					
					// If it's part of a ball, use the ball itself
					if (!ballScr && !kPultScr && !ladderScr && fwd.collider.transform.parent != null && fwd.collider.transform.parent.GetComponent(typeof(COD_Ball)))
						ballScr = (COD_Ball)fwd.collider.transform.parent.GetComponent(typeof(COD_Ball));
	
					if (ladderScr && ladderScr.deployed)
						postJump = new LadderCallback(EnterLadder);
					else
					{
						if (ballScr)
						{
							EnterBall(ballScr);
							return true;
						}
						if (kPultScr)
						{
							EnterKPult(kPultScr);
							return true;
						}
						if (warpScr)
						{
							ToWarpChamber(warpScr);
							return true;
						}
						if (endScr)
						{
							StartCoroutine(endScr.Enter(this));
							return true;
						}
						return false;
					}
				}
				// Jump up and forward into a ladder or platform
				else if (fwd.collider == null && fwdUp.collider == null && (fwdDown.collider != null || fwdUp2.collider != null))
				{
					// Upper-front and front are empty but the far column holds something. A
					// katapult, ball or warp there is entered directly, a ladder or end lets the
					// leap go ahead with no callback, and anything else refuses.
					if (fwdDown.collider != null)
					{
						kPultScr = (COD_Katapult)fwdDown.collider.GetComponent(typeof(COD_Katapult));
						ballScr = (COD_Ball)fwdDown.collider.GetComponent(typeof(COD_Ball));
						warpScr = (COD_WarpPoint)fwdDown.collider.GetComponent(typeof(COD_WarpPoint));
							
						// If it's part of a ball, use the ball itself
						if (!ballScr && !kPultScr && fwdDown.collider.transform.parent != null && fwdDown.collider.transform.parent.GetComponent(typeof(COD_Ball)))
							ballScr = (COD_Ball)fwdDown.collider.transform.parent.GetComponent(typeof(COD_Ball));
							
						if (kPultScr)
						{
							EnterKPult(kPultScr);
							return true;
						}
						if (ballScr)
						{
							EnterBall(ballScr);
							return true;
						}
						if (warpScr)
						{
							ToWarpChamber(warpScr);
							return true;
						}
						
						if (!fwdDown.collider.GetComponent(typeof(COD_Ladder)) && !fwdDown.collider.GetComponent(typeof(COD_EndLevel)))
							return false;
					}
					else
						return false;
				}
				// Jump down and forward onto a platform, katty or ball
				else if (fwdDown.collider == null && fwdUp2.collider == null && (fwd.collider != null || fwdUp.collider != null))
				{
					// The far column is empty. The leap goes ahead only when front holds an end,
					// ladder, katapult or ball, with no callback.
					if (fwd.collider != null)
					{
						if (!fwd.collider.GetComponent(typeof(COD_EndLevel)) && !fwd.collider.GetComponent(typeof(COD_Ladder)) && !fwd.collider.GetComponent(typeof(COD_Katapult)) && !fwd.collider.GetComponent(typeof(COD_Ball)))
							return false;
					}
					else
						return false;
				}
				else if (fwd.collider != null || fwdDown.collider != null || fwdUp.collider != null || fwdUp2.collider != null)
					return false;
				
				// The coroutine only begins here, so true is returned before any movement; all
				// four cells empty also reaches this line.
				StartCoroutine(LeapProcess(leapTarget, postJump, ladderScr, ballScr, kPultScr, animTime, duration, jumpDown));
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Timeline: 0.25 s wind-up, then the Jump or Fall animation, 0.3 × animTime, then the lerp
	/// over duration seconds. For 0.5/0.5 the Kat lands about 0.9 s after the call. Mathf.Lerp
	/// clamps, so the final frame sets y exactly to tgt.y.
	/// </summary>
	public virtual IEnumerator LeapProcess(Vector3 tgt, Boo.Lang.ICallable postJump, COD_Ladder ladder, COD_Ball ball, COD_Katapult kPult, float animTime, float duration, bool jumpDown)
	{
		
		acting = true;
		
		// Leaving a platform mid-leap releases it first so the transform is not carried during the
		// lerp.
		if (currentVehicle != null)
		{
			if (currentVehicle.GetComponent(typeof(COD_MovingPlatform)))
			{
				COD_MovingPlatform cPlat = (COD_MovingPlatform)currentVehicle.GetComponent(typeof(COD_MovingPlatform));
				cPlat.KatEscape();
				currentVehicle = null;
				transform.parent = null;
			}
		}
			
		// Vector3.zero keeps the arrival test in Update false, so no pulse runs during the
		// wind-up.
		target = Vector3.zero;
		jumpPause = true;
		jumpProcess = true;
		katBusy = true;
		
		yield return new WaitForSeconds(0.25f);
		if (jumpDown)
			animator.Fall(animTime);
		else
			animator.Jump(animTime);
		yield return new WaitForSeconds(3*animTime/10);

		Vector3 jumpStart = transform.position;
		jumping = true;
		canPulse = false;
		jumpPause = false;
		// The trigger collider lets the lerp pass through geometry. Update's freefall test
		// requires a non-trigger collider, so a fall cannot start mid-flight.
		collider.isTrigger = true;

		float progress = 0;
		float frac = 0;
		
		while (frac < 1)
		{
			frac = progress/duration;
			
			Vector3 tPos = transform.position;
			tPos.y = Mathf.Lerp (jumpStart.y, tgt.y, frac);
			transform.position = tPos;
				
			Vector3 tempX = transform.position;
			tempX.x = Mathf.Lerp (jumpStart.x, tgt.x, frac);
			transform.position = tempX;

			progress += Time.deltaTime;
			yield return null;
		}
	
		// Fix position upon landing
		Vector3 landPos = transform.position;
		landPos.x = tgt.x;
		transform.position = landPos;
		
		acting = false;
		// Making target equal the position lets Update treat the Kat as arrived and pulse on the
		// next frame.
		target = transform.position;
		jumping = false;
		jumpProcess = false;
		collider.isTrigger = false;
	
		if (!canMove)
			canMove = true;
		
		// With the ladder callback, canPulse stays false and EnterLadder takes over. Otherwise
		// pulsing resumes only if the Kat is still enabled.
		if (postJump != null)
		{

			if (ladder != null)
				postJump.Call(new object[] { ladder });
		}
		else
		{
			if (katEnabled)
				canPulse = true;
		}
	}
	
	public virtual void Update()
	{
		Vector3 position;
		
		// Set destination Z to zero
		target.z = 0;
	
		// Move towards target
		if (safeToMove && transform.position != target && canMove && !katapulting)
		{
			// Walking step: for example speed 5, direction 1 and a 0.02 s frame move 0.1 units,
			// clamped at target.x so the Kat stops exactly on it. A step that passes the bound
			// moves target.x to the new x instead.
			katBusy = true;
			if (animator.animID != "Walk" && !inWater)
				animator.Walk();
			if (animator.paused)
				animator.Unpause();
			
			if (direction == 1)
			{
				min = -1000;
				max = target.x;
			}
			else if (direction == -1)
			{
				min = target.x;
				max = 1000;
			}
			
			position = transform.position;
			position.x = position.x + speed * direction * Time.deltaTime;
			if (direction == 1)
			{
				if (!(position.x <= max))
				{
					target.x = position.x;
					max = position.x;
				}
			}
			else
			{
				if (!(position.x >= min))
				{
					target.x = position.x;
					min = target.x;
				}
			}
			position.x = Mathf.Clamp(position.x, min, max);
			transform.position = position;
		}
	
		// Move in water if safe
		if (inWater && !katapulting && !jumping && transform.position != target)
		{
			// Floating rises 2 units per second up to target.y. Paddling, submerged or at the
			// surface, moves 1 unit per second with the same bound handling as walking.
			if (!aboveSurface)
			{
				if (canFloat)
				{
					position = transform.position;
					position.y = position.y + 2 * Time.deltaTime;
					position.y = Mathf.Clamp(position.y, -1000, target.y);
					transform.position = position;
				}
				else
				{
					if (direction == 1)
					{
						min = -1000;
						max = target.x;
					}
					else
					{
						min = target.x;
						max = 1000;
					}
					
					position = transform.position;
					position.x = position.x + direction * Time.deltaTime;
					if (direction == 1)
					{
						if (!(position.x <= max))
						{
							target.x = position.x;
							max = position.x;
						}
					}
					else
					{
						if (!(position.x >= min))
						{
							target.x = position.x;
							min = target.x;
						}
					}
					position.x = Mathf.Clamp(position.x, min, max);
					transform.position = position;
				}
			}
			
			if (aboveSurface)
			{
				if (direction == 1)
				{
					min = -1000;
					max = target.x;
				}
				else
				{
					min = target.x;
					max = 1000;
				}
				
				position = transform.position;
				position.x = position.x + direction * Time.deltaTime;
				if (direction == 1)
				{
					if (!(position.x <= max))
					{
						target.x = position.x;
						max = position.x;
					}
				}
				else
				{
					if (!(position.x >= min))
					{
						target.x = position.x;
						min = target.x;
					}
				}
				position.x = Mathf.Clamp(position.x, min, max);
				transform.position = position;
			}
		}
		
		// Vector3 == compares approximately, so near-equal positions count as arrived. Both
		// 0.6-unit down rays, at x-0.125 and x+1.125, must miss for freefall. Freefall hands the
		// body to gravity, shrinks the collider and marks katapulting so the sleep check can end
		// the fall through Land.
		if (transform.position == target)
		{	
			acting = false;
			if (!animator.paused && animator.animID == "Walk")
				animator.Pause();

			// Ungrounded
			if (!Physics.Raycast(new Vector3(transform.position.x - 0.125f, transform.position.y, transform.position.z), Vector3.down, 0.6f))
			if (!Physics.Raycast(new Vector3(transform.position.x + 1.125f, transform.position.y, transform.position.z), Vector3.down, 0.6f))
			if (!rigidbody.useGravity && !jumping && !jumpProcess &&currentVehicle == null && collider.enabled == true && !collider.isTrigger && !inWater && !katapulting && landed)
			{
				rigidbody.useGravity = true;
				rigidbody.isKinematic = false;
				rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
				collider.isTrigger = false;
				
				Vector3 nsx = katCollider.size;
				nsx.x = 1.25f;
				katCollider.size = nsx;
				
				Vector3 nsy = katCollider.size;
				nsy.y = 1.25f;
				katCollider.size = nsy;
				
				Vector3 nsc = katCollider.center;
				nsc.y = 0.125f;
				katCollider.center = nsc;
				
				canPulse = false;
				landed = false;
				acting = true;
				sleeping = false;
				sleepCheck = true;
				katapulting = true;
				animator.Freefall();
			}
			katBusy = false;
			
			// Continuous pulses
			if (canPulse && katEnabled)
					SensorPulse();
		}
		
		// Landing from katapult
		if (katapulting)
			if (sleeping && !landed)
			{
				// Sleeping and not yet landed means the fall has settled; landed blocks a second
				// Land, and the timer is reset for the next fall.
				landed = true;
				sleepCheck = false;
				sleepTimer = 0.1f;
				StartCoroutine(Land(true));
			}
		
		///////////////////
		// KAPULT SLEEPER//
		///////////////////
		if (sleepCheck && katEnabled)
		{
			// Example: a body that has not moved in the last 0.1 s is marked sleeping. Any change
			// clears sleeping, and the check restarts the timer.
			if (sleepTimer <= 0)
			{
				if (transform.position == lastPosition)
					sleeping = true;
				else
					sleeping = false;
				
				lastPosition = transform.position;
				sleepTimer = 0.1f;
			}
			else
			{
				// The clamp keeps the countdown within 0–1, so the next frame reaches the
				// comparison branch once the countdown hits zero.
				sleepTimer -= 1 * Time.deltaTime;
				sleepTimer = Mathf.Clamp(sleepTimer, 0, 1);
			}
		}
		else
			sleeping = false;
	}
	
	/// <summary>
	/// Waits 0.2 s for the landing animation unless in cannonball form, then restores kinematic
	/// grid movement and the 2x2 collider. It glides at 3 units per second to the snapped cell, for
	/// example (3.2, 1.7) to (3.5, 1.5). It then waits for katEnabled before leaving cannonball
	/// form and resuming pulses.
	/// </summary>
	public virtual IEnumerator Land (bool anim)
	{
		if (anim && !inCBall)
			yield return new WaitForSeconds(0.2f);
		
		lastVelocity = Vector3.zero;
		rigidbody.isKinematic = true;
		rigidbody.useGravity = false;
		rigidbody.interpolation = RigidbodyInterpolation.None;
		
		Vector3 ns = katCollider.size;
		ns.x = 2;
		katCollider.size = ns;
		
		Vector3 ny = katCollider.size;
		ny.y = 2;
		katCollider.size = ny;
				
		Vector3 nsc = katCollider.center;
		nsc.y = 0.5f;
		katCollider.center = nsc;
		
		target.x = Mathf.Ceil(transform.position.x) - 0.5f;
		target.y = Mathf.Ceil(transform.position.y) - 0.5f;
		target.z = 0;

		while (transform.position != target)
		{			
			transform.position = Vector3.MoveTowards(transform.position, target, 3 * Time.deltaTime);
			yield return null;
		}
		
		acting = false;
		
		while (!katEnabled)
			yield return null;
		
		if (inCBall)
			CannonBall(false);
			
		katapulting = false;
		canPulse = true;
	}
	
	public virtual void FixedUpdate ()
	{	
		// Pins z every physics step, because Update and the glides target z 0.
		Vector3 posZ = transform.position;
		posZ.z = zPos;
		transform.position = posZ;
		
		if (currentVehicle == null)
		{
			// Overlap sphere of radius 1 around the Kat's centre (x+0.5, y+0.5), restricted to
			// layer 4 only. Entering water is ignored while a leap runs, but leaving always clears
			// every water flag.
			int waterMask = 1 << 4;
		
			Collider[] hitColliders = Physics.OverlapSphere(new Vector3((transform.position.x + 0.5f), (transform.position.y + 0.5f), transform.position.z), 1, waterMask);
			if (hitColliders.Length > 0)
			{
				if (!jumpProcess)
					inWater = true;
			}
			else
			{
				inWater = false;
				canFloat = false;
				canPaddle = false;
				aboveSurface = false;
			}
		} 
	}
	
	/// <summary>
	/// Like Land, but snaps two cells below the current cell, for example y 4.3 gives Ceil 5 and so
	/// 2.5. It glides at 5 units per second and resumes pulsing without waiting for katEnabled.
	/// </summary>
	public virtual IEnumerator HitWater ()
	{
		rigidbody.isKinematic = true;
		rigidbody.useGravity = false;
		rigidbody.interpolation = RigidbodyInterpolation.None;
		lastVelocity = Vector3.zero;
		canMove = false;
		
		katapulting = false;
		landed = true;
		sleepCheck = false;
		canMove = false;
		
		Vector3 ns = katCollider.size;
		ns.x = 2;
		katCollider.size = ns;
		
		Vector3 ny = katCollider.size;
		ny.y = 2;
		katCollider.size = ny;
				
		Vector3 nsc = katCollider.center;
		nsc.y = 0.5f;
		katCollider.center = nsc;
		
		target.x = Mathf.Ceil(transform.position.x) - 0.5f;
		target.y = Mathf.Ceil(transform.position.y) - 2.5f;
		target.z = 0;

		while (transform.position != target)
		{
			transform.position = Vector3.MoveTowards(transform.position, target, 5 * Time.deltaTime);
			yield return null;
		}
		
		canMove = true;
		canPulse = true;
	}
	
	public virtual void LateUpdate ()
	{
		// kTime accumulates while enabled, and also while disabled if a coroutine still marks the
		// Kat as acting.
		if (katEnabled || acting)
			kTime += Time.deltaTime;
	}
	
	/// <summary>
	/// Called mid-freefall, it restores grid physics and snaps the transform straight to the cell
	/// without gliding. The platform takes over only when it is paused or obstructed; otherwise no
	/// other state changes.
	/// </summary>
	public virtual void ToPlatform (COD_MovingPlatform platform)
	{
		if (katapulting)
		{
			lastVelocity = Vector3.zero;
			rigidbody.isKinematic = true;
			rigidbody.useGravity = false;
			rigidbody.interpolation = RigidbodyInterpolation.None;
			
			Vector3 ns = katCollider.size;
			ns.x = 2;
			katCollider.size = ns;
		
			Vector3 ny = katCollider.size;
			ny.y = 2;
			katCollider.size = ny;
				
			Vector3 nsc = katCollider.center;
			nsc.y = 0.5f;
			katCollider.center = nsc;
				
			target.x = Mathf.Ceil(transform.position.x) - 0.5f;
			target.y = Mathf.Ceil(transform.position.y) - 0.5f;
			target.z = 0;
			transform.position = target;
			
			sleepCheck = false;
			katapulting = false;
			landed = true;
		}
		
		if (platform.paused || platform.obstructed)
		{
			canPulse = false;
			canMove = false;
			interacting = true;
			platform.KatEnter(this, direction);
		}
	}
	
	/// <summary>
	/// Recording the chamber as currentVehicle makes Enable/DisableKat forward to it and stops
	/// FixedUpdate's water check until AbortPlatform clears it.
	/// </summary>
	public virtual void ToWarpChamber (COD_WarpPoint chamber)
	{
		canPulse = false;
		canMove = false;
		interacting = true;
		currentVehicle = chamber.gameObject;
		StartCoroutine(chamber.EnterWarp(this));
	}
	
	/// <summary>
	/// Snaps both axes to cell centres, for example (4.1, 2.9) to (4.5, 2.5), and detaches. Setting
	/// target to the position makes the next Update pulse.
	/// </summary>
	public virtual void AbortPlatform ()
	{
		Vector3 newTempX = transform.position;
		newTempX.x = Mathf.Ceil(transform.position.x) - 0.5f;
		transform.position = newTempX;
		
		Vector3 newTempY = transform.position;
		newTempY.y = Mathf.Ceil(transform.position.y) - 0.5f;
		transform.position = newTempY;

		transform.parent = null;
		currentVehicle = null;
		interacting = false;
		target = transform.position;
		canPulse = true;
	}
	
	/// <summary>
	/// An already activated button does nothing. Otherwise the Kat halts, waits 0.5 s, animates and
	/// triggers the button, waits 0.5 s, then waits for katEnabled before setting target to the
	/// current position so Update pulses again.
	/// </summary>
	public virtual IEnumerator ClickButton (bool low, COD_Button button)
	{
		if (!button.activated)
		{
			canPulse = false;
			canMove = false;
			target = Vector3.zero;
			katBusy = true;
			acting = true;
			
			yield return new WaitForSeconds(0.5f);
			animator.Button();
			button.Interact();
			
			yield return new WaitForSeconds(0.5f);
			acting = false;
			katBusy = false;
			
			while (!katEnabled)
				yield return null;
			
			target = transform.position;
			canMove = true;
			canPulse = true;
		}
	}
	
	/// <summary>
	/// Disabling the collider lets the ball's entry coroutine move the Kat without contacts;
	/// pulsing stays off from here on.
	/// </summary>
	public virtual void EnterBall(COD_Ball ballScr)
	{
		if (!ballScr.ballUsed)
		{
			StartCoroutine(ballScr.KatEnter(this));
			canMove = false;
			canPulse = false;
			transform.collider.enabled = false;
		}
	}
	
	/// <summary>
	/// The firing check avoids entering a katapult mid-shot; movement and pulsing stay off.
	/// </summary>
	public virtual void EnterKPult(COD_Katapult kpultScr)
	{
		if (!kpultScr.firing)
		{
			StartCoroutine(kpultScr.Enter(this));
			canMove = false;
			canPulse = false;
		}
	}
	
	/// <summary>
	/// A ladder already being climbed is not re-entered.
	/// </summary>
	public virtual void EnterLadder(COD_Ladder ladderScr)
	{
		if (!ladderScr.climbing)
		{
			StartCoroutine(ladderScr.KatEnter(this));
			canMove = false;
			canPulse = false;
		}
	}
	
	/// <summary>
	/// Flashes and hides the Kat, restores grid physics if it is airborne, and after 0.5 s
	/// teleports it to spawnPos and shows it again. Since target equals the new position, pulsing
	/// resumes on the next Update.
	/// </summary>
	public virtual IEnumerator Rescue ()
	{	
		flash.Emit(5);
		renderer.enabled = false;
		canMove = false;
		canPulse = false;
		
		if (!landed)
		{
			lastVelocity = Vector3.zero;
			rigidbody.isKinematic = true;
			rigidbody.useGravity = false;
			rigidbody.interpolation = RigidbodyInterpolation.None;
			
			Vector3 ns = katCollider.size;
			ns.x = 2;
			katCollider.size = ns;
		
			Vector3 ny = katCollider.size;
			ny.y = 2;
			katCollider.size = ny;
				
			Vector3 nsc = katCollider.center;
			nsc.y = 0.5f;
			katCollider.center = nsc;
			
			sleepCheck = false;
			katapulting = false;
			landed = true;
			CannonBall(false);
		}
		
		yield return new WaitForSeconds(0.5f);
		target = spawnPos;
		transform.position = target;
		flash.Emit(5);
		renderer.enabled = true;
		canMove = true;
		canPulse = true;
	}
	
	/// <summary>
	/// Toggles the queued turn, so two Flips before the next pulse cancel out. When the Kat is not
	/// busy it also mirrors the UVs at once, choosing the layout from uv[0].
	/// </summary>
	public virtual void Flip ()
	{
		if (!queueFlip)
			queueFlip = true;
		else
			queueFlip = false;
			
		Mesh mesh = ((MeshFilter)transform.GetComponent(typeof(MeshFilter))).mesh;
        Vector2[] uv = mesh.uv;
		
		if (!katBusy)
		if (uv[0] == new Vector2(0, 0))
		{
         	uv[0] = new Vector2(1, 0);
         	uv[1] = new Vector2(0, 0);
         	uv[2] = new Vector2(1, 1);
         	uv[3] = new Vector2(0, 1);
        	
        	mesh.uv = uv;
		}
		else
		{	
         	uv[0] = new Vector2(0, 0);
         	uv[1] = new Vector2(1, 0);
         	uv[2] = new Vector2(0, 1);
         	uv[3] = new Vector2(1, 1);
    	
        	mesh.uv = uv;
		}		
	}
	
	/// <summary>
	/// Moves every sensor to the mirrored local x for the new direction, for example the forward
	/// sensors from 2 to -1 and the second column from 4 to -3. It also enables pulsing, sets the
	/// matching UV layout and pulses immediately.
	/// </summary>
	public virtual void FlipKat ()
	{
		if (direction == 1)
		{
			direction = -1;
			Vector3 locF = forwardSensor.transform.localPosition;
			locF.x = -1;
			forwardSensor.transform.localPosition = locF;
			Vector3 locU = upperSensor.transform.localPosition;
			locU.x = -1;
			upperSensor.transform.localPosition = locU;
			Vector3 locL = lowerSensor.transform.localPosition;
			locL.x = -1;
			lowerSensor.transform.localPosition = locL;
			
			Vector3 loc2F = forwardSensor2.transform.localPosition;
			loc2F.x = -3;
			forwardSensor2.transform.localPosition = loc2F;
			Vector3 loc2U = upperSensor2.transform.localPosition;
			loc2U.x = -3;
			upperSensor2.transform.localPosition = loc2U;
		
			Vector3 jsB = jsGroup.transform.localPosition;
			jsB.x = -4;
			jsGroup.transform.localPosition = jsB;
			Vector3 jsF1 = jumpSensorFwd.transform.localPosition;
			jsF1.x = 3;
			jumpSensorFwd.transform.localPosition = jsF1;
			Vector3 jsF2 = jumpSensorFwd2.transform.localPosition;
			jsF2.x = 2;
			jumpSensorFwd2.transform.localPosition = jsF2;
			Vector3 jsU1 = jumpSensorUpper.transform.localPosition;
			jsU1.x = 3;
			jumpSensorUpper.transform.localPosition = jsU1;
			Vector3 jsU2 = jumpSensorUpper2.transform.localPosition;
			jsU2.x = 2;
			jumpSensorUpper2.transform.localPosition = jsU2;
			
			canPulse = true;
			katEnabled = true;
			queueFlip = false;
			
			Mesh mesh = ((MeshFilter)transform.GetComponent(typeof(MeshFilter))).mesh;
        	Vector2[] uv = mesh.uv;

         	uv[0] = new Vector2(1, 0);
         	uv[1] = new Vector2(0, 0);
         	uv[2] = new Vector2(1, 1);
         	uv[3] = new Vector2(0, 1);
        	
        	mesh.uv = uv;
        	
        	SensorPulse();
		}
		else if (direction == -1)
		{
			direction = 1;
			
			Vector3 locF = forwardSensor.transform.localPosition;
			locF.x = 2;
			forwardSensor.transform.localPosition = locF;
			Vector3 locU = upperSensor.transform.localPosition;
			locU.x = 2;
			upperSensor.transform.localPosition = locU;
			Vector3 locL = lowerSensor.transform.localPosition;
			locL.x = 2;
			lowerSensor.transform.localPosition = locL;
			
			Vector3 loc2F = forwardSensor2.transform.localPosition;
			loc2F.x = 4;
			forwardSensor2.transform.localPosition = loc2F;
			Vector3 loc2U = upperSensor2.transform.localPosition;
			loc2U.x = 4;
			upperSensor2.transform.localPosition = loc2U;
		
			Vector3 jsB = jsGroup.transform.localPosition;
			jsB.x = 0;
			jsGroup.transform.localPosition = jsB;
			Vector3 jsF1 = jumpSensorFwd.transform.localPosition;
			jsF1.x = 2;
			jumpSensorFwd.transform.localPosition = jsF1;
			Vector3 jsF2 = jumpSensorFwd2.transform.localPosition;
			jsF2.x = 3;
			jumpSensorFwd2.transform.localPosition = jsF2;
			Vector3 jsU1 = jumpSensorUpper.transform.localPosition;
			jsU1.x = 2;
			jumpSensorUpper.transform.localPosition = jsU1;
			Vector3 jsU2 = jumpSensorUpper2.transform.localPosition;
			jsU2.x = 3;
			jumpSensorUpper2.transform.localPosition = jsU2;
			
			canPulse = true;
			katEnabled = true;
			queueFlip = false;
			
			Mesh mesh = ((MeshFilter)transform.GetComponent(typeof(MeshFilter))).mesh;
        	Vector2[] uv = mesh.uv;

        	uv[0] = new Vector2(0, 0);
         	uv[1] = new Vector2(1, 0);
         	uv[2] = new Vector2(0, 1);
         	uv[3] = new Vector2(1, 1);
    	
        	mesh.uv = uv;
        	
        	SensorPulse();
		}
	}
	
	/// <summary>
	/// With no vehicle, it resumes pulsing unless the Kat is airborne, and it makes the first pulse
	/// skip item actions. A paused freefall gets its body and saved velocity back. With a vehicle,
	/// only the vehicle receives "Enable".
	/// </summary>
	public virtual void EnableKat()
	{
		if (currentVehicle == null)
		{
			katEnabled = true;
		
			if (!katapulting)
				canPulse = true;
			waitForSensor = true;
		
			if (katapulting && !landed)
			{
				acting = true;
				rigidbody.isKinematic = false;
				rigidbody.velocity = lastVelocity;
			}
		}
		else
		{
			katEnabled = true;
			currentVehicle.SendMessage("Enable", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	/// <summary>
	/// With no vehicle, it stops pulsing, and a freefall is frozen by saving the velocity and
	/// making the body kinematic. With a vehicle, only the vehicle receives "Pause".
	/// </summary>
	public virtual void DisableKat()
	{
		if (currentVehicle == null)
		{
			katEnabled = false;
			canPulse = false;
			if (katapulting && !landed)
			{
				acting = false;
				lastVelocity = rigidbody.velocity;
				rigidbody.isKinematic = true;
			}
		}
		else
		{
			katEnabled = false;
			currentVehicle.SendMessage("Pause", SendMessageOptions.DontRequireReceiver);
		}
	}
}
