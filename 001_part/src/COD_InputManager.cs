/*
 * Turns mouse input (Windows editor, Windows player, OSX editor) or iPhone touch into a tracked
 * pointer position and per-frame drag delta, and routes presses to scene objects. On a press it
 * first raycasts through this object's own camera against uiMask. Only when that misses and no
 * game target is held does it raycast through the MainCamera-tagged camera against gameMask, then
 * send messages chosen by the hit's tag and any COD_ItemPlacement. Mouse release, or AbortTouch
 * for touch, sends the matching release messages and clears the targets and the selection.
 * zoomLevel stays within 0.5–1, is passed to COD_CameraControl.ZoomControl and is loaded from
 * PlayerPrefs in Start.
 */
using UnityEngine;

[System.Serializable]
public class COD_InputManager : MonoBehaviour
{
	//THE FINGER
	public Vector2 cP; //Current Pos
	/// <summary>
	/// Previous position minus current, so dragging right gives a negative x; the touch path keeps
	/// the same sign by negating FixDelta.
	/// </summary>
	public Vector2 dP; //Delta Pos
	/// <summary>
	/// Pixels per world unit: screen height over the orthographic view height, e.g. 768 px over
	/// orthographicSize 5 (10 units) gives 76.8.
	/// </summary>
	private float ppu;
	/// <summary>
	/// dP divided by ppu, so the drag is in world units.
	/// </summary>
	public Vector2 nDP; //Normalized Delta Pos
	public bool inputDown;
	/// <summary>
	/// Set in Start to every layer except layer 10.
	/// </summary>
	public int layerMask;
	//Camera Raycasting
	public Ray uiRay;
	public RaycastHit uiHit;
	public Transform uiTarget;
	public Vector3 rayPoint;
	public LayerMask uiMask;
	public Ray gameRay;
	public RaycastHit gameHit;
	public Transform gameTarget;
	public LayerMask gameMask;
	/// <summary>
	/// Item whose menu stays open after selection; it is closed when a later press hits UI or a
	/// different game object.
	/// </summary>
	private COD_ItemPlacement lastItem;
	public GameObject currentCam;
	private COD_CameraControl currentCamScr;
	private float aRat;
	public float currentWidth;
	/// <summary>
	/// Item selected by the current press; it is deselected on release or abort.
	/// </summary>
	private COD_ItemPlacement selectedItem;

	[System.NonSerialized]
	public static float posUnit;
	public float zoomLevel;
	/// <summary>
	/// Captured when a second finger lands, so the pinch zoom is relative to the zoom and finger
	/// spread at that moment.
	/// </summary>
	private float initialZoomLevel;
	private float initialTouchDistance;
	private float touchDistance;

	private GUIElement guiHit;
	private Transform guiTarget;
	private GUILayer guiLayer;
	private Vector2 impact;
	private Vector2 exit;
	public float currentTime;
	/// <summary>
	/// realtimeSinceStartup from the previous Update, giving Utilities.deltaTime a frame time
	/// unaffected by timeScale.
	/// </summary>
	public float lastTime;
	
	
	// Initialize
	//============
	public void Start ()
	{
		// 1 << 10 is 1024; inverting it leaves every bit set except bit 10.
		layerMask = 1 << 10;
		layerMask = ~layerMask;
		
		//Get references
		guiLayer = (GUILayer)gameObject.GetComponent(typeof(GUILayer));
		
		// The main camera receives Select, Deselect and zoom, while this object's own camera is
		// used only for UI rays.
		currentCam = GameObject.FindGameObjectWithTag("MainCamera");
		currentCamScr = (COD_CameraControl)currentCam.GetComponent(typeof(COD_CameraControl));
		
		float width = Screen.width;
		float height = Screen.height;
		aRat = width/height;
		// Visible world width, e.g. 1024x768 gives an aspect of 1.333, and with orthographicSize 5
		// that is 13.33 units.
		currentWidth = aRat*(camera.orthographicSize*2);
		
		ppu = height/((camera.orthographicSize*2));
		
		posUnit = height/100;
		
		// Defaults to 1, the top of the clamp range.
		if (PlayerPrefs.HasKey("ZoomLevel")) zoomLevel = PlayerPrefs.GetFloat("ZoomLevel"); else zoomLevel = 1;
	}
	

	// Per Frame
	//===========
	public void Update ()
	{
		
		// Measured in real time so FixDelta can compare the touch's own delta time against the
		// real frame length.
		Utilities.deltaTime =  Time.realtimeSinceStartup - lastTime;
			lastTime = Time.realtimeSinceStartup;
		
		// Mouse
		//-------
		if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.OSXEditor)
		{	

			//Every Frame (If Clicked, move stuff in real time)
			//-------------
			if (inputDown)
			{
					// Runs before the press check, so the press frame computes no delta; the next
					// frame measures from the cP stored at the press.
					dP.x = cP.x - Input.mousePosition.x;
					dP.y = cP.y - Input.mousePosition.y;
				
					nDP = dP / ppu;
					
					//Tells us the last position we clicked at, to reference the NEXT frame's delta position
					cP = Input.mousePosition;
			}
					
			//Click
			if(Input.GetMouseButtonDown(0))
			{
				inputDown = true;
				
				//Store Current Position ONLY
				cP = Input.mousePosition;
				
				//Camera to object raycasting
				
				//UI
				//--
				uiRay = camera.ScreenPointToRay(cP);
				// Ray length is 100 world units. A UI hit takes priority and the game ray is then
				// skipped.
				if (Physics.Raycast(uiRay, out uiHit, 100, uiMask))
				{
					uiTarget = uiHit.transform;
					rayPoint = uiHit.point;
					if(uiTarget.tag == "UI") uiTarget.SendMessage("Interact");
					
					// Pressing UI closes any open item menu.
					if(lastItem != null)
					{
						lastItem.CloseMenu();
						lastItem = null;
					}
				}	
				//Game obj
				//--
				else {
				    // The game is only raycast when no target is held from an unreleased press.
				    if (gameTarget == null)
					{
						gameRay = currentCam.camera.ScreenPointToRay(cP);
						if (Physics.Raycast(gameRay, out gameHit, 100, gameMask))
						{
							gameTarget = gameHit.collider.transform;
							
							// ItemExtra colliders redirect to their parent, so child parts act as
							// the item itself.
							if(gameHit.collider.tag == "ItemExtra") gameTarget = gameHit.collider.transform.parent;
							
							if(lastItem != null)
							{
								// Pressing the same item again keeps its menu open.
								if(gameTarget.transform != lastItem.transform)
								{
									lastItem.CloseMenu();
									lastItem = null;
								}
							}
							
							
							//BG - .
							if(gameTarget.collider.transform.tag == "BG" || gameTarget.collider.transform.tag == "Terrain" || gameTarget.collider.transform.tag == "Bounds"|| gameTarget.collider.transform.tag == "Player" || gameTarget.collider.transform.tag == "ItemBase")
							{
								// Mouse y counts up from the screen bottom, e.g. posUnit 7.68
								// gives a 115.2 px edit zone.
								if(cP.y <= posUnit*15)//pos is in edit zone. Dont select!
								{
									
								}
								else if((COD_ItemPlacement)gameTarget.collider.transform.GetComponent(typeof(COD_ItemPlacement)))
								{
									
								}
								else
								{
									// Only backgrounds without a COD_ItemPlacement start a camera
									// Select, which pairs with Deselect on release.
									currentCam.SendMessage("Select");
								}
							}
							// Player flips on any hit, even inside the edit zone.
							if(gameTarget.collider.transform.tag == "Player") gameTarget.SendMessage("Flip");
							
							//Items - .
							if(gameTarget.collider.transform.tag == "Item"||(COD_ItemPlacement)gameTarget.collider.transform.GetComponent(typeof(COD_ItemPlacement)))
							{
								if(cP.y <= posUnit*15)//pos is in edit zone. Dont select!
								{
									
								}
								else
								{
									// Looked up on gameTarget, which is the parent when an
									// ItemExtra was hit.
									selectedItem = ((COD_ItemPlacement)gameTarget.transform.GetComponent(typeof(COD_ItemPlacement)));
									if(selectedItem)
									{
										selectedItem.Select();
										lastItem = selectedItem;
										
										// An in-use object named Ball also flips when selected.
										if(gameTarget.collider.transform.name == "Ball" && selectedItem.inUse) gameTarget.collider.transform.SendMessage("Flip");
									}
								}
							}
							
							//Other Objects
							if(gameTarget.collider.transform.tag == "UI") gameTarget.SendMessage("Down");
							
						}
						
					}
				}

			}
			
			//Release
			if(Input.GetMouseButtonUp(0))
			{
				inputDown = false;

				//Stops pointer animations
				exit = Input.mousePosition;

				// Receives the release position; DontRequireReceiver lets targets without an Up
				// method accept it.
				if(uiTarget != null) uiTarget.SendMessage("Up",exit, SendMessageOptions.DontRequireReceiver);
				
				if(gameTarget != null)
				{
					// Uses the same tag list as the press, so Deselect reaches the camera even
					// when the press was in the edit zone and sent no Select.
					if(gameTarget.collider.transform.tag == "BG" || gameTarget.collider.transform.tag == "Terrain" || gameTarget.collider.transform.tag == "Bounds"|| gameTarget.collider.transform.tag == "Player" || gameTarget.collider.transform.tag == "ItemBase")
					{
							currentCam.SendMessage("Deselect",SendMessageOptions.DontRequireReceiver);
					}
					if(gameTarget.collider.transform.tag == "UI") gameTarget.SendMessage("Up");
				}

				uiTarget = null;
				// Clearing gameTarget lets the next press raycast again.
				gameTarget = null;	
				if(selectedItem != null) selectedItem.Deselect();
				selectedItem = null;
			}

			
			//Camera Zooming

			
			if(Input.GetKey("e"))
			{
					// At 0.25 per second, going from 1 to 0.5 takes two seconds of holding e; r
					// reverses it.
					zoomLevel -= 0.25f * Time.deltaTime;

					zoomLevel = Mathf.Clamp(zoomLevel,0.5f,1);
					
					currentCamScr.ZoomControl(zoomLevel);
			}
			
			if(Input.GetKey("r"))
			{
				
				zoomLevel += 0.25f * Time.deltaTime;

				zoomLevel = Mathf.Clamp(zoomLevel,0.5f,1);
					
				currentCamScr.ZoomControl(zoomLevel);
			}
		}

		
		
		
		
		
		// Touch
		//-------
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			// Only the first touch drives the pointer.
			if (Input.touchCount > 0)
			{
				// If any finger presses..
				if (Input.GetTouch(0).phase == TouchPhase.Began)
				{
					inputDown = true;

					//Store Current Position ONLY
					cP = Input.GetTouch(0).position;

					//reset delta position
					
					dP = new Vector2(0,0);
					
					nDP = dP / ppu;
					
					
					//Camera to object raycasting
					
					//UI
					
					uiRay = camera.ScreenPointToRay(cP);
					if (Physics.Raycast(uiRay, out uiHit, 100, uiMask))
					{
						uiTarget = uiHit.transform;
						rayPoint = uiHit.point;
						
						if(uiTarget.tag == "UI") uiTarget.SendMessage("Interact");
						
						if(lastItem != null)
						{
							lastItem.CloseMenu();
							lastItem = null;
						}
					}	
					
					//Game obj
					
					else {
					    if (gameTarget == null)
						{
							gameRay = currentCam.camera.ScreenPointToRay(cP);
							if (Physics.Raycast(gameRay, out gameHit, 100, gameMask))
							{
								gameTarget = gameHit.collider.transform;
								
								if(gameHit.collider.tag == "ItemExtra") gameTarget = gameHit.collider.transform.parent;
								
								if(lastItem != null)
								{
									if(gameTarget.transform != lastItem.transform)
									{
										lastItem.CloseMenu();
										lastItem = null;
									}
								}
								
								//BG - .
								if(gameTarget.collider.transform.tag == "BG" || gameTarget.collider.transform.tag == "Terrain" || gameTarget.collider.transform.tag == "Bounds"|| gameTarget.collider.transform.tag == "Player")
								{
									if(cP.y <= posUnit*15)//pos is in edit zone. Dont select!
									{
										
									}
									else
									{
										currentCam.SendMessage("Select");
									}
								}
								//Items - .
								if(gameTarget.collider.transform.tag == "Item")
								{
									if(cP.y <= posUnit*15)//pos is in edit zone. Dont select!
									{
										
									}
									else
									{
										selectedItem = ((COD_ItemPlacement)gameTarget.transform.GetComponent(typeof(COD_ItemPlacement)));
										if(selectedItem)
										{
											selectedItem.Select();
											lastItem = selectedItem;
											
											if(gameTarget.collider.transform.name == "Ball" && selectedItem.inUse) gameTarget.collider.transform.SendMessage("Flip");
										}
									}
								}
								
								//Other Objects
								if(gameTarget.collider.transform.tag == "Player") gameTarget.SendMessage("Flip");
								if(gameTarget.collider.transform.tag == "UI") gameTarget.SendMessage("Down");
								
							}
						}
					}
					

				}


				if (Input.GetTouch(0).phase == TouchPhase.Moved)
				{

					// Negated so dP, like the mouse path, is previous minus current.
					dP = -FixDelta(Input.GetTouch(0));
					
					nDP = dP / ppu;
					
					cP = Input.GetTouch(0).position;
				}

				if (Input.GetTouch(0).phase == TouchPhase.Stationary)
				{
					// Handled like Moved, so dP is refreshed every frame the finger is down.
					dP = -FixDelta(Input.GetTouch(0));
					
					nDP = dP / ppu;
					
					cP = Input.GetTouch(0).position;
				}
				
				
				if (Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetTouch(0).phase == TouchPhase.Canceled)
				{
					// Ending or cancelling the first touch releases exactly as a mouse release
					// does.
					AbortTouch();
				}
			}
			
			//Zooming
			if(Input.touchCount == 2)
			{
				if(Input.GetTouch(1).phase == TouchPhase.Began)
				{
					// Baseline finger spread and zoom for the pinch that follows.
					initialTouchDistance = Vector2.Distance(Input.GetTouch(0).position,Input.GetTouch(1).position);//Finds the startign pinch distance apart
					initialZoomLevel = zoomLevel;
					
					// Releases the first finger's press so the pinch neither drags nor keeps a
					// selection.
					AbortTouch();
					
					
				}
				
				
				if(Input.GetTouch(1).phase == TouchPhase.Ended ||Input.GetTouch(1).phase == TouchPhase.Canceled)
				{
						// Zoom is saved when either finger lifts.
						PlayerPrefs.SetFloat("ZoomLevel",zoomLevel);
				}
				
				if(Input.GetTouch(0).phase == TouchPhase.Ended ||Input.GetTouch(0).phase == TouchPhase.Canceled)
				{
					PlayerPrefs.SetFloat("ZoomLevel",zoomLevel);	
				}
				
				// Example: screen height 768, start spread 300 px, now 400 px gives
				// (300-400)/768*0.5 ≈ -0.065; from 1 that gives 0.935, so spreading the fingers
				// lowers zoomLevel.
				touchDistance = (initialTouchDistance - Vector2.Distance(Input.GetTouch(0).position,Input.GetTouch(1).position))/Screen.height*0.5f;
				zoomLevel = initialZoomLevel + touchDistance;
				
				zoomLevel = Mathf.Clamp(zoomLevel,0.5f,1);
				
				currentCamScr.ZoomControl(zoomLevel);
				
			}
		}	
		
		
	}
			
		
	// Fix Touch Delta issues.
	//========================
	public Vector2 FixDelta(Touch touch)
	{

		//Variable Frame Rate Monitor Fix (If Variance increases, assign velocity instead of delta position)
			float deltaFactor = Utilities.deltaTime/touch.deltaTime;
			// A zero touch.deltaTime gives Infinity or NaN (0/0), so the factor falls back to 1.
			if (float.IsNaN (deltaFactor) || float.IsInfinity(deltaFactor)) deltaFactor = 1;
			// E.g. a 0.033 s real frame over a 0.0167 s touch delta gives a factor of about 2,
			// doubling the reported movement.
			return touch.deltaPosition * deltaFactor;
	}
	
	/// <summary>
	/// Shared by touch release and pinch start; it mirrors the mouse release but uses the last cP
	/// as the exit point.
	/// </summary>
	public void AbortTouch()
	{
		inputDown = false;
		
		dP = new Vector2(0,0);
		nDP = new Vector2(0,0);
		
		//Stops pointer animations
		exit = cP;
		
		if(uiTarget != null) uiTarget.SendMessage("Up",exit, SendMessageOptions.DontRequireReceiver);
		
		if(gameTarget != null)
		{
			if(gameTarget.collider.transform.tag == "BG" || gameTarget.collider.transform.tag == "Terrain" || gameTarget.collider.transform.tag == "Bounds"|| gameTarget.collider.transform.tag == "Player")
			{
				currentCam.SendMessage("Deselect");
			}
			if(gameTarget.collider.transform.tag == "UI") gameTarget.SendMessage("Up");
		}
		
		uiTarget = null;
		gameTarget = null;	
		if(selectedItem != null) selectedItem.Deselect();
		selectedItem = null;
		
	}
}
