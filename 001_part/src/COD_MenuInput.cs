/*
 * Turns mouse input on Windows platforms, and the first touch on Android, into press, drag and
 * release messages. On a press it hit-tests the GUILayer first, and only when no GUI element is
 * hit does it raycast from this camera into the scene. It then picks targets by tag. While input
 * is held, it records each frame's movement in pixels (dP), the same movement in world units
 * (nDP), and a running total of movement (totalDelta). Other components, such as VolumeSliderMM,
 * read dP and nDP from this instance.
 */
using UnityEngine;

[System.Serializable]
public class COD_MenuInput : MonoBehaviour
{
	//Somewhere to store the original impact on mouse down
	private Vector2 impact;
	//Where the mouse was released
	private Vector2 exit;
	private bool inputDown;
	/// <summary>
	/// Movement since last frame in pixels, taken as previous minus current position, so dragging
	/// right gives a negative x.
	/// </summary>
	public Vector2 dP;
	/// <summary>
	/// Pointer position from the previous frame, in screen pixels.
	/// </summary>
	public Vector2 cP;
	/// <summary>
	/// dP divided by ppu, giving movement in world units.
	/// </summary>
	public Vector2 nDP;
	/// <summary>
	/// On Windows, this is set to the last nDP at release; on Android, it is set on every Moved
	/// frame.
	/// </summary>
	public Vector2 nVel;
	/// <summary>
	/// Screen pixels per world unit of the orthographic camera: a 600 pixel high screen with
	/// orthographicSize 5 gives 60.
	/// </summary>
	private float ppu;
	[System.NonSerialized]
	public static float totalDelta = 0;
	//GUI and 3D meshinput stuff
	private GUIElement guiHit;
	private Transform guiTarget;
	private GUILayer guiLayer;
	private Ray meshRay;
	private RaycastHit meshHit;
	private Transform meshTarget;
	
	public void Start()
	{
		Time.timeScale = 1;
		guiLayer = (GUILayer)transform.GetComponent(typeof(GUILayer));
		
		var h = Screen.height;
		ppu = h/(camera.orthographicSize*2);
	}
	
	public void Update()
	{
//PC
//----------------------------------------------
		if (Application.platform == RuntimePlatform.WindowsEditor ||
    			Application.platform == RuntimePlatform.WindowsPlayer ||
    			Application.platform == RuntimePlatform.WindowsWebPlayer)
		{
			// Drag is measured before the press check, so nothing is measured on the press frame;
			// the first measured frame compares against the cP stored at the press.
			if(inputDown == true)
			{
					dP.x = (cP.x - Input.mousePosition.x);
					dP.y = (cP.y - Input.mousePosition.y);
					
					totalDelta += Mathf.Abs(dP.x);
					totalDelta += Mathf.Abs(dP.y);
					
					cP = Input.mousePosition;
					
					nDP.x = dP.x / ppu;
					nDP.y = dP.y / ppu;
			}
			if(Input.GetMouseButtonDown(0))
			{
				totalDelta = 0;
				
				cP = Input.mousePosition;
				
				nVel = new Vector2(0,0);
				
				inputDown = true;
				
				//GUI first
				guiHit = guiLayer.HitTest(Input.mousePosition);
				
				impact = Input.mousePosition;
				
				if(guiHit != null)
				{
					guiTarget = guiHit.transform;
	
					if(guiTarget.tag == "UIInteract")
						guiTarget.SendMessage("Down", impact, SendMessageOptions.DontRequireReceiver);
				}
				else
				{
					guiTarget = null;
				
				//Mesh second
					meshRay = camera.ScreenPointToRay(cP);
				
					// The ray reaches 10000 units. Interactive targets get Down, and UI targets
					// get Interact at the press. Both use SendMessage's default options, while the
					// Up messages don't require a receiver.
					if(Physics.Raycast(meshRay, out meshHit, 10000))
					{
						meshTarget = meshHit.transform;
					
						if(meshTarget.collider.transform.tag == "Interactive")
							meshTarget.SendMessage("Down", impact);
						
						if(meshTarget.collider.transform.tag == "UI")
							meshTarget.SendMessage("Interact", impact);
					}
					else
						meshTarget = null;
				}
			}
			
			if(Input.GetMouseButtonUp(0))
			{
				// nVel is copied from nDP before nDP is cleared below.
				nVel = nDP;
				
				exit = Input.mousePosition;
				
				if(guiTarget != null)
				{
					if(guiTarget.tag == "UIInteract")
						guiTarget.SendMessage("Up", exit, SendMessageOptions.DontRequireReceiver);
					
					guiTarget = null;
				}
				
				if(meshTarget != null)
				{
					if(meshTarget.collider.transform.tag == "Interactive" || meshTarget.collider.transform.tag == "UI")
						meshTarget.SendMessage("Up", exit, SendMessageOptions.DontRequireReceiver);
							
					meshTarget = null;
				}
				
				inputDown = false;
				dP = new Vector2(0,0);
				nDP = new Vector2(0,0);
				totalDelta = 0;
			}
		}
//END OF PC
//----------------------------------------------


//ANDROID
//---------------------------------	
		if(Application.platform == RuntimePlatform.Android && Input.touchCount > 0)
		{

			// Only touch 0 is read; each phase branch updates the same state as the mouse path.
			if (Input.GetTouch(0).phase == TouchPhase.Began)
			{
				totalDelta = 0;
				
				cP = Input.GetTouch(0).position;
				
				dP = new Vector2(0,0);
				
				nVel = new Vector2(0,0);
				
				nDP = new Vector2(0,0);
				
				//GUI first
				guiHit = guiLayer.HitTest(cP);
				
				impact = cP;
				
				if(guiHit != null)
				{
					guiTarget = guiHit.transform;
	
					if(guiTarget.tag == "UIInteract")
						guiTarget.SendMessage("Down", impact, SendMessageOptions.DontRequireReceiver);
				}
				else
				{
				guiTarget = null;
				//Mesh second
					meshRay = camera.ScreenPointToRay(cP);
					
					if(Physics.Raycast(meshRay, out meshHit, 10000))
					{
						meshTarget = meshHit.transform;
					
						if(meshTarget.collider.transform.tag == "Interactive")
							meshTarget.SendMessage("Down", impact);
						if(meshTarget.collider.transform.tag == "UI")
							meshTarget.SendMessage("Interact", impact);
					}
					else
						meshTarget = null;
				}
			}
			
			// Moved frames add to totalDelta and set nVel. Stationary frames below do neither.
			if(Input.GetTouch(0).phase == TouchPhase.Moved)
			{
				dP =  -FixDelta(Input.GetTouch(0));
				
				totalDelta += Mathf.Abs(dP.x);
				totalDelta += Mathf.Abs(dP.y);
				
				cP = Input.GetTouch(0).position;
					
				nDP.x = dP.x / ppu;
				nDP.y = dP.y / ppu;
				
				nVel = nDP;
			}
			
			if(Input.GetTouch(0).phase == TouchPhase.Stationary)
			{
				dP =  -FixDelta(Input.GetTouch(0));				
				
				cP = Input.GetTouch(0).position;
					
				nDP.x = dP.x / ppu;
				nDP.y = dP.y / ppu;
			}
			
			// exit uses cP, the last recorded position, rather than the touch's current position.
			if(Input.GetTouch(0).phase == TouchPhase.Ended ||
					Input.GetTouch(0).phase == TouchPhase.Canceled)
			{
				
				exit = cP;
				if(guiTarget != null)
				{
					if(guiTarget.tag == "UIInteract")
						guiTarget.SendMessage("Up", exit, SendMessageOptions.DontRequireReceiver);
					
					guiTarget = null;
				}
				
				if(meshTarget != null)
				{
					if(meshTarget.collider.transform.tag == "Interactive" || meshTarget.collider.transform.tag == "UI")
						meshTarget.SendMessage("Up", exit, SendMessageOptions.DontRequireReceiver);
							
					meshTarget = null;
				}
				
				dP = new Vector2(0,0);
				nDP = new Vector2(0,0);
				totalDelta = 0;
			}
		}
	}	
	
	//this function is used to fix delta measurements for touch input
	public Vector2 FixDelta(Touch touch)
	{
		// Scales the touch's movement to this frame's length. With Time.deltaTime 0.016 and
		// touch.deltaTime 0.032, the factor is 0.5, which halves deltaPosition. A touch.deltaTime
		// of zero gives NaN or infinity, and the factor then falls back to 1.
		var ftl = Time.deltaTime / touch.deltaTime;
	if (float.IsNaN(ftl) || float.IsInfinity(ftl)) ftl = 1;
	return touch.deltaPosition * ftl;
	}
}
