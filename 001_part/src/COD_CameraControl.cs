/*
 * Drives an orthographic camera over a level. Setup finds the managers and the kat, centres on the
 * kat and raycasts outward to find the walls that bound movement, and it must finish before Update
 * does anything. Each frame Update slides the Background child in proportion to the camera's
 * progress across the level. Unless the camera is hijacked or not released, Update also eases it
 * toward targetPos, which drag input feeds while selected and the kat feeds while tracking. LerpTo
 * and ToKat take over movement in coroutines and hand control back through hijacked and released,
 * and every target is clamped to limits that InitialPosition derives from the raycast bounds and
 * the current zoom.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class COD_CameraControl : MonoBehaviour {
	private GameObject levelManagerObj;
	private COD_LevelManager levelManager;

	private GameObject inputManagerObj;
	private COD_InputManager inputManager;
	
	private float ppu;
	private Vector2 normDelta;
	
	/// <summary>
	/// Set at the end of Setup; Update skips every frame until it is true.
	/// </summary>
	public bool initialised;
	
	private Transform background;
	
	/// <summary>
	/// Clamp range for the camera centre, rebuilt by InitialPosition from the bounds and the
	/// current view size.
	/// </summary>
	private float topLimit;
	private float rightLimit;
	private float leftLimit;
	private float botLimit;
	
	/// <summary>
	/// World coordinates of the walls hit by Setup's raycasts; a ray that hits nothing leaves its
	/// bound unchanged.
	/// </summary>
	private float leftBound;
	private float rightBound;
	private float topBound;
	private float botBound;
	
	/// <summary>
	/// Point Update eases the camera toward; it is clamped to the limits each frame.
	/// </summary>
	public Vector3 targetPos;
	
	private float distance;
	
	public bool selected;
	
	
	public float aRat;
	private float currentWidth;
	
	private float lerpSpeed = 0.5f;
	
	public bool moving;
	
	public bool trackingKat;
	public Transform kat;
	
	/// <summary>
	/// LerpTo and StopProcess raise hijacked, and ToKat clears and then sets released; Update moves
	/// the camera only when hijacked is false and released is true.
	/// </summary>
	public bool hijacked;
	public bool released;
	
	/// <summary>
	/// Gate for Select and TrackKat, set by Initialise.
	/// </summary>
	public bool unlocked;
	
	public float zoomFactor = 1;
	
	/// <summary>
	/// Camera-centre range over which progressX and progressY run from 0 to 100.
	/// </summary>
	private float bgMaxY;
	private float bgMaxX;
	
	private float bgMinX;
	private float bgMinY;
	
	private float progressX;
	private float progressY;
	
	/// <summary>
	/// Background local position at progress 0 and at progress 100.
	/// </summary>
	private float bgPosMinX;
	private float bgPosMaxX;
	
	private float bgPosMinY;
	private float bgPosMaxY;
	
	/// <summary>
	/// Needs an object tagged LevelManager, one named InputManager and a COD_KatMovement in the
	/// scene, because it dereferences each of them without a check.
	/// </summary>
	public virtual void  Setup (){
		// Move relevent objects to transform variables
		background = this.transform.FindChild("Background");
		levelManagerObj = GameObject.FindGameObjectWithTag("LevelManager");
	    levelManager = (COD_LevelManager)levelManagerObj.GetComponent(typeof(COD_LevelManager));
	    inputManagerObj = GameObject.Find("InputManager");
	    inputManager = (COD_InputManager)inputManagerObj.GetComponent(typeof(COD_InputManager));
	    // Sets variables for camera control
	    ppu = Screen.height / GetComponent<Camera>().orthographicSize;
		float screenWidth = Screen.width;
		float screenHeight = Screen.height;
		aRat = (screenWidth / screenHeight);
		// A saved zoom scales the base orthographic size of 10, so a ZoomLevel of 1.5 gives a size
		// of 15.
		if(PlayerPrefs.HasKey("ZoomLevel")){
			zoomFactor = PlayerPrefs.GetFloat("ZoomLevel");
			GetComponent<Camera>().orthographicSize = 10 * zoomFactor;
		}
		
		// Visible world width is the aspect ratio times the view height; at 16:9 and size 10 that
		// is 1.78 * 20 = 35.6.
		currentWidth = aRat * (GetComponent<Camera>().orthographicSize * 2);
		// Calculates proper camera boundaries based on level width and height
		if((levelManager.levelHeight) >= 25){
	       bgMaxY = (levelManager.levelHeight + 3) - GetComponent<Camera>().orthographicSize;
	   }
	    else {
			bgMaxY = (28 - GetComponent<Camera>().orthographicSize);
		}
		
		// The bottom of the range rises to one half-height only when the level height less 3
		// exceeds the whole view height.
		if(((levelManager.levelHeight) - 3) > (GetComponent<Camera>().orthographicSize * 2)){
	       bgMinY = (0 + GetComponent<Camera>().orthographicSize);
	   }
	    else {
			bgMinY = 0;
		}
	    // Always centers in new levels, because default max is 50
		if(levelManager.levelWidth >= 50){
			bgMaxX = levelManager.levelWidth - (currentWidth / 2);
		} else {
			bgMaxX = 50 - (currentWidth / 2);
		}
		bgMinX = (0 + (currentWidth / 2));
		
		//Calculate background limits
		
		bgPosMinX = (50 - currentWidth) / 2;
		bgPosMaxX = ((currentWidth - 50) / 2);
		
		// The vertical pair follows the same pattern, using 25 and the view height.
		bgPosMinY = (25 - (GetComponent<Camera>().orthographicSize * 2)) / 2;
		bgPosMaxY = (((GetComponent<Camera>().orthographicSize * 2) - 25) / 2);
		
		kat = ((COD_KatMovement)Object.FindObjectOfType(typeof(COD_KatMovement))).transform;
		// Centres on the kat one axis at a time and keeps the camera's own z.
		transform.position = new Vector3(kat.position.x, transform.position.y, transform.position.z);
		transform.position = new Vector3(transform.position.x, kat.position.y, transform.position.z);
		// Rays start at z = 8 from the camera centre and reach up to 1000 units in each of the
		// four directions.
		RaycastHit hit;
		
		if(Physics.Raycast(new Vector3(transform.position.x, transform.position.y, 8), Vector3.left, out hit, 1000)){
			leftBound = hit.point.x;
		}
		if(Physics.Raycast(new Vector3(transform.position.x, transform.position.y, 8), Vector3.right, out hit, 1000)){
			rightBound = hit.point.x;
		}
		if(Physics.Raycast(new Vector3(transform.position.x, transform.position.y, 8), Vector3.up, out hit, 1000)){
			topBound = hit.point.y;
		}
		if(Physics.Raycast(new Vector3(transform.position.x, transform.position.y, 8), Vector3.down, out hit, 1000)){
			botBound = hit.point.y;
		}
		// InitialPosition needs the bounds found above, and initialised is set last so Update does
		// nothing until the limits exist.
		InitialPosition();
		initialised = true;
	}
	
	/// <summary>
	/// Unlocks Select and TrackKat and lets Update move the camera again.
	/// </summary>
	public virtual void  Initialise (){
		unlocked = true;
		hijacked = false;
	}
	
	/// <summary>
	/// Freezes Update's movement until hijacked is cleared, as Initialise and the end of
	/// LerpProcess do.
	/// </summary>
	public virtual void  StopProcess (){
		hijacked = true;
	}
	
	public virtual void  Update (){
		if(initialised){
			// Gives pixels per world unit, since the view is 2 * orthographicSize units tall; at
			// 1080 pixels and size 10 that is 54.
			ppu = Screen.height / (2 * GetComponent<Camera>().orthographicSize);
			// progressX is the camera's position across bgMinX..bgMaxX as a percentage, and the
			// next line maps it linearly onto bgPosMinX..bgPosMaxX; at 50 percent the background
			// sits at local x 0.
			progressX = ((transform.position.x - bgMinX) / (bgMaxX - bgMinX) * 100);
			float bgDispX = bgPosMinX + bgPosMaxX * (progressX / 100) * 2;
			background.localPosition = new Vector3 (bgDispX, background.localPosition.y, background.localPosition.z);
	        
			// Applies the same mapping vertically; the background keeps moving even while the
			// camera is hijacked.
			progressY = ((transform.position.y - bgMinY) / (bgMaxY - bgMinY) * 100);
			float bgDispY = bgPosMinY + bgPosMaxY * (progressY / 100) * 2;
			background.localPosition = new Vector3 (background.localPosition.x, bgDispY, background.localPosition.z);
	        if(!hijacked && released){
				// Shifts position of camera and calculates the rate of change to move cameras
				if(selected) {
					// Converts the drag delta from pixels to world units; with ppu at 54, a
					// 108-pixel drag moves the target 2 units.
					normDelta.x = inputManager.dP.x / ppu;
					normDelta.y = inputManager.dP.y / ppu;
					targetPos.x += normDelta.x;
					targetPos.y += normDelta.y;
					
				}
				if(trackingKat) {
					// The factor 30 * deltaTime is 0.5 at 60 frames per second, so the target
					// closes half its gap to the kat each frame.
					targetPos.x = Mathf.Lerp(targetPos.x, kat.transform.position.x, 30 * Time.deltaTime);
					targetPos.y = Mathf.Lerp(targetPos.y, kat.transform.position.y, 30 * Time.deltaTime);
				}
				// Clamping after both inputs keeps the target inside the limits whatever drives
				// it.
				targetPos.x = Mathf.Clamp(targetPos.x, leftLimit, rightLimit);
				targetPos.y = Mathf.Clamp(targetPos.y, botLimit, topLimit);
				// distance is measured before this frame's step, so the snap below fires once the
				// camera was already within 0.01 of the target.
				distance = Vector3.Distance(transform.position, targetPos);
				// Simple error checking to prevent processing errors being output
				if (distance > 0){
					// Eases at lerpSpeed, which Select sets to 10 and kat tracking sets to 3.
					transform.position = Vector3.Lerp(transform.position, targetPos, lerpSpeed * Time.deltaTime);
					// Snaps to the target so lerping never runs on with ever smaller values
					if(distance < 0.01f) {
						distance = 0;
						transform.position = targetPos;
					}
				}
	        }
		}
	}
	
	
	/// <summary>
	/// Drag control starts only when the camera is unlocked and not following the kat, and
	/// resetting targetPos stops the camera from jumping to an old target.
	/// </summary>
	public virtual void  Select (){
		if(!trackingKat && unlocked){
			selected = true;
			
			moving = true;
			targetPos = transform.position;
			lerpSpeed = 10.0f;
		}
	}
	
	/// <summary>
	/// Has no effect unless Select ran first.
	/// </summary>
	public virtual void  Deselect (){
		if(selected){
			selected = false;
			moving = false;
		}
	}
	
	/// <summary>
	/// Must run after the bounds exist, and again whenever orthographicSize changes, because the
	/// limits depend on the view size.
	/// </summary>
	public virtual void  InitialPosition (){
		targetPos = transform.position;
		currentWidth = aRat * (GetComponent<Camera>().orthographicSize * 2);
		// Calculates camera boundaries
		leftLimit = leftBound + (currentWidth / 2.00f);
		rightLimit = rightBound - (currentWidth / 2.00f);
		// Vertically the camera may pass each wall by 3 * zoomFactor; with size 10, zoom 1 and
		// topBound 40, topLimit is 40 - 10 + 3 = 33.
		topLimit = (topBound - GetComponent<Camera>().orthographicSize) + (3 * zoomFactor);
		botLimit = (botBound) + (GetComponent<Camera>().orthographicSize) - (3 * zoomFactor);
		// Moves to the new initilised position instantly
		targetPos.x = Mathf.Clamp(targetPos.x, leftLimit, rightLimit);
		targetPos.y = Mathf.Clamp(targetPos.y, botLimit, topLimit);
		
		transform.position = new Vector3(targetPos.x, transform.position.y, transform.position.z);
		transform.position = new Vector3(transform.position.x, targetPos.y, transform.position.z);
	}
	
	/// <summary>
	/// Returns target moved inside the current limits with the camera's z, and does not move the
	/// camera.
	/// </summary>
	public virtual Vector3  GetPosition (Vector3 target){
		Vector3 tmp = target;
		tmp.z = transform.position.z;
		// Clamps the new position of the camera to the boundaries
		tmp.x = Mathf.Clamp(tmp.x, leftLimit, rightLimit);
		tmp.y = Mathf.Clamp(tmp.y, botLimit, topLimit);
		return tmp;
	}
	
	/// <summary>
	/// An argument of 1 starts following the kat and any other value stops it; both do nothing
	/// while the camera is locked.
	/// </summary>
	public virtual void  TrackKat (int tracking){
		if(tracking == 1){
			// Tracks kat, only if camera is unlocked
			if(unlocked){
				// A ray at z = 8 from the camera to the kat checks for a collider in between; a
				// miss leaves hit.collider null.
				Vector3 startPoint = new Vector3(transform.position.x, transform.position.y, 8);
				Vector3 endPoint = new Vector3(kat.transform.position.x, kat.transform.position.y, 8);
				float distToKat = Vector2.Distance(new Vector2(transform.position.x, transform.position.y), new Vector2(kat.transform.position.x, kat.transform.position.y));
				RaycastHit hit;			
				Physics.Raycast(startPoint,endPoint-startPoint,out hit,distToKat);
				// With a clear line, or with the camera already on the kat, tracking starts at
				// once; otherwise ToKat first moves the camera there at a fixed speed.
				if(hit.collider==null || (transform.position.x == kat.transform.position.x && transform.position.y == kat.transform.position.y)){
					trackingKat = true;
					moving = true;
					lerpSpeed = 3;
				}
				else {
					StartCoroutine(ToKat(distToKat));
				}
			}
		}
		else if(unlocked){
			// Stopping restores the drag easing speed of 10.
			trackingKat = false;
			moving = false;
			lerpSpeed = 10;
		}
	}
	
	/// <summary>
	/// Hijacks the camera so Update stops moving it, then animates it to the clamped end over time
	/// seconds.
	/// </summary>
	public virtual void  LerpTo (Vector3 end, float time){
		hijacked = true;
		Vector3 clampEnd = GetPosition(end);
		
		StartCoroutine(LerpProcess(transform.position, clampEnd, time));
	}
	
	public virtual IEnumerator LerpProcess (Vector3 start, Vector3 end, float time){
		float currentTime = 0;
		float perc = 0;
		while(perc < 1){
	        // perc is read before currentTime advances, and currentTime is clamped to time, so the
	        // last pass lands exactly on perc 1; with a time of 1 at 60 frames per second this
	        // takes about 61 passes.
	        perc = currentTime / (time);
			float xPos = Mathf.Lerp(start.x, end.x, perc);
			transform.position = new Vector3(xPos, transform.position.y, transform.position.z);
			float yPos = Mathf.Lerp(start.y, end.y, perc);
			transform.position = new Vector3(transform.position.x, yPos, transform.position.z);
			currentTime += Time.deltaTime;
			currentTime = Mathf.Clamp(currentTime, 0, time);
			yield return null;
		}
		// Syncing targetPos before handing back control keeps Update from pulling the camera back
		// to its old target.
		targetPos = transform.position;
		hijacked = false;
	}
	
	public virtual IEnumerator ToKat (float initDist){
		float distance = initDist;
		// Clearing released suspends Update's movement for the whole move.
		released = false;
		// The target is read from the kat again each frame so a moving kat is followed, and each
		// axis advances at most 75 units per second.
		while(distance > 0.1f){
			targetPos.x = kat.transform.position.x;
			targetPos.y = kat.transform.position.y;
			targetPos.x = Mathf.Clamp(targetPos.x, leftLimit, rightLimit);
			targetPos.y = Mathf.Clamp(targetPos.y, botLimit, topLimit);
			float newPosX = Mathf.MoveTowards(transform.position.x, targetPos.x, 75 * Time.deltaTime);
			transform.position = new Vector3(newPosX, transform.position.y, transform.position.z);
			float newPosY = Mathf.MoveTowards(transform.position.y, targetPos.y, 75 * Time.deltaTime);
			transform.position = new Vector3(transform.position.x, newPosY, transform.position.z);
			distance = Vector2.Distance(new Vector2(transform.position.x, transform.position.y), new Vector2(targetPos.x, targetPos.y));
			yield return null;
		}
		// On arrival Update takes control back and keeps following the kat at lerpSpeed 3.
		released = true;
		trackingKat = true;
		moving = true;
		lerpSpeed = 3;
	}
	
	/// <summary>
	/// Rebuilds the limits for the new size and snaps the camera inside them at once.
	/// </summary>
	public virtual void  ZoomControl (float newFactor){
		zoomFactor = newFactor;
		GetComponent<Camera>().orthographicSize = 10 * zoomFactor;
		
		currentWidth = aRat * (GetComponent<Camera>().orthographicSize * 2);
		InitialPosition();
	}
}
