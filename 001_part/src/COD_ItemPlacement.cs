/*
 * Lets the player drag an item across a half-unit grid, test each footprint cell with raycasts,
 * and then either drop it or send it back. Placement builds the footprint. Update moves the item
 * by the pointer's change since LateUpdate's last record and colours it valid or invalid. Drop
 * settles the item or returns it to its last safe spot or to its spawner. Select and Deselect
 * drive dragging and the label menu. Dropped items wait in the UI manager's move list until
 * FinaliseMove restores their physics, while Refund moves them to its deletion list.
 */
using UnityEngine;
using System.Collections.Generic;

public class COD_ItemPlacement : MonoBehaviour
{
	/// <summary>
	/// Price paid when the item was spawned; Suicide and FinaliseMove hand it back through Replace,
	/// so the level's cost total drops by the same amount.
	/// </summary>
	public float val=0;
	public bool wasHalf=false;
	public bool wasFree=false;
	
	private COD_ItemStats stats;
	public bool dragging=false;
	public bool selected=false;
	public bool firstSpawn=true;
	private Ray ray;

	public RaycastHit hit;
	
	private Vector2 hitPoint;
	private Vector2 targetPoint;
	private Vector2 mousePosition;
	
	private COD_InputManager inputMgr;
	public COD_UIMgr uiMgr;
	public COD_SpawnItem spawner;
	
	private bool placeable;
	private int sizeX;
	private int sizeY;
	/// <summary>
	/// Footprint cell offsets from the item's position, built by Placement; rayArray holds one
	/// entry per cell at the same index, 1 for free and 0 for blocked.
	/// </summary>
	private List<Vector2> sizeArray;
	private List<int> rayArray;
	private int rayCollisions;
	
	public bool placeInKat=false;
	private Vector3 lastPos;
	private Vector3 offset;
	private Vector3 fixedPos;
	private Vector3 deltaPos;
	public LayerMask layerMask;
	public Vector3 initR;
	
	public bool inUse=false;
	public bool locked=false;
	public bool katNeeds=false;
	
	public bool prePlaced=false;
	private Vector3 spawnPosition;
	
	private Transform labels;
	private Vector3 clickPos;
	private bool menuShow;
	private bool menuHide;
	public bool ladder=false;
	
	/// <summary>
	/// Last accepted position. The zero vector means there is none yet, and then a failed Drop
	/// destroys the item.
	/// </summary>
	private Vector3 lastSafe;
	
	/// <summary>
	/// Child marker left at the old spot while the item is moved; Select detaches it and
	/// FinaliseMove parents it back.
	/// </summary>
	private Transform ghost;
	private bool firstPlace=true;
	
	public Material normalMat;
	public Material validMat;
	public Material invalidMat;
	
	public void Start ()
	{
		lastPos = new Vector3(0,0,0);
		inputMgr = (COD_InputManager)GameObject.Find("InputManager").GetComponent(typeof(COD_InputManager));
		uiMgr = (COD_UIMgr)GameObject.FindWithTag("LevelUI").GetComponent(typeof(COD_UIMgr));
		stats = (COD_ItemStats)transform.GetComponent(typeof(COD_ItemStats));
		ghost = transform.FindChild("Ghost");
		ghost.gameObject.SetActive(false);
		labels = transform.FindChild("Labels");
		
		// Items spawned from the inventory stay invisible and non-colliding until the first drag
		// shows them; pre-placed items look up their inventory spawner and build a footprint at
		// once.
		if(!prePlaced)
		{
			renderer.enabled = false;
			collider.enabled = false;
		}
		else
		{
			spawnPosition = transform.position;
			Transform tchk = uiMgr.transform.Find("Inventory/" + stats.spawnerID);
			spawner = (COD_SpawnItem)tchk.GetComponent(typeof(COD_SpawnItem));
			Placement();
		}
		
		if(stats.itemName == "Ladder")
			ladder=true;
	}
	

	public void Update ()
	{
		if(selected)
		{
			mousePosition = inputMgr.currentCam.camera.ScreenToWorldPoint(new Vector3(inputMgr.cP.x, inputMgr.cP.y, 0));
			if(!firstSpawn)
			{
				// Later drags snap the target to a cell centre: a pointer at x 3.7 gives 3.5.
				targetPoint.x = Mathf.Floor(mousePosition.x) + .5f;
				targetPoint.y = Mathf.Floor(mousePosition.y) + .5f;
				
				// A drag starts only when the pointer is above the bottom 15% of the screen,
				// computed in integer maths (height 1080 gives 150 px). The offset keeps the grab
				// point under the pointer instead of jumping the item's centre onto it.
				if(!dragging && inputMgr.cP.y > Screen.height/100*15)
				{
					ray = inputMgr.currentCam.camera.ScreenPointToRay(new Vector3(inputMgr.cP.x, inputMgr.cP.y, 0));
					float xVal = transform.position.x - targetPoint.x;
					float yVal = transform.position.y - targetPoint.y;
					offset = new Vector3(xVal, yVal, 0);
					dragging=true;
				}
			}
			else
			{
				// The first spawn can snap to whole units on each axis and takes its offset from
				// the item's stats.
				if(stats.snapWholeX)
					targetPoint.x = Mathf.Round(mousePosition.x);
				else
					targetPoint.x = Mathf.Floor(mousePosition.x) + .5f;
					
				if(stats.snapWholeY)
					targetPoint.y = Mathf.Round(mousePosition.y);
				else
					targetPoint.y = Mathf.Floor(mousePosition.y) + .5f;
				
				ray = inputMgr.currentCam.camera.ScreenPointToRay(new Vector3(inputMgr.cP.x, inputMgr.cP.y, 0));
				offset = stats.baseOffset;
				dragging=true;
			}
		}
		// Once the item is 1 unit or more from where it was clicked, the label menu closes.
		float distance = Vector2.Distance(new Vector2(clickPos.x,clickPos.y), new Vector3(transform.position.x,transform.position.y)); 
		if(distance >= 1)
		{
			if(!menuHide)
			{
				menuHide = true;
				menuShow = false;
			}		
		}
		
		if(dragging)
		{
			// The item's own colliders are off while dragging, so footprint rays do not hit the
			// item itself.
			collider.enabled = false;
			Component[] cols = GetComponentsInChildren(typeof(Collider));
			foreach(Collider col in cols)
				col.enabled=false;
			
			if(rigidbody != null && !stats.isKinematic)
			{
				rigidbody.interpolation = RigidbodyInterpolation.None;
				rigidbody.isKinematic = true;
			}
			// Moves by the change in target since LateUpdate stored lastPos, then snaps each axis
			// to a cell centre: from x 2.5, with lastPos 2.5 and fixedPos 3.5, delta 1 gives
			// floor(3.5)+0.5 = 3.5.
			fixedPos = targetPoint + (Vector2)offset;
			deltaPos = fixedPos - lastPos;
			
			Vector3 posX = transform.position;
			posX.x = Mathf.Floor(transform.position.x + deltaPos.x) + .5f;
			transform.position = posX;
			Vector3 posY = transform.position;
			posY.y = Mathf.Floor(transform.position.y + deltaPos.y) + .5f;
			transform.position = posY;

			transform.eulerAngles = initR;
		
			for(int i=0; i<sizeArray.Count; i++)
			{
				Vector2 pos = sizeArray[i];

				// Each cell is tested by a ray from z -5 along the item's forward axis. Background
				// or water means free, a Player hit counts as free only when placeInKat is set,
				// and anything else blocks. A cell whose ray hits nothing keeps its earlier value.
				ray = new Ray(new Vector3(transform.position.x + pos.x, transform.position.y + pos.y, -5), transform.forward);
				if(Physics.Raycast (ray, out hit, 100, layerMask))
					if(hit.collider.tag=="BG" || hit.collider.tag=="Water")
						rayArray[i]=1;
					else if(hit.collider.tag=="Player")
					{
						if(placeInKat)
							rayArray[i]=1;
						else
							rayArray[i]=0;
					}
					else
						rayArray[i]=0;
			}
			
			CheckCollisions();
			
			
			// The item is hidden while below y 3.
			if(transform.position.y < 3)
				renderer.enabled=false;
			else
				renderer.enabled=true;
			
			if(placeable)
			{
				renderer.material = validMat;
				transform.SendMessage("GhostChange", true, SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				renderer.material = invalidMat;
				transform.SendMessage("GhostChange", false, SendMessageOptions.DontRequireReceiver);
			}
			
			// Releasing the pointer ends the drag.
			if(!inputMgr.inputDown)
				Drop();
		}
		// Keeps the next drag's delta relative to the item's real position.
		if(!dragging)
			fixedPos = transform.position;
		
		// The label menu scales toward full size or flat at 10 units per second.
		if(menuShow)
			labels.transform.localScale = Vector3.MoveTowards(labels.transform.localScale, new Vector3(1,1,1), 10 * Time.deltaTime);
		if(menuHide)
			labels.transform.localScale = Vector3.MoveTowards(labels.transform.localScale, new Vector3(0,0,1), 10 * Time.deltaTime);
	}
	
 	public void LateUpdate ()
	{
		// Runs after every Update, so next frame's deltaPos is the target's movement since this
		// frame.
		lastPos = fixedPos;
	}
	
	public void CheckCollisions()
    {
		// Placeable only when every cell is free, that is when the 1s sum to the list length; an
		// empty footprint sums to 0 = 0 and counts as placeable. An item with a
		// COD_Katapult_GCheck must also pass its GroundCheck.
		int count=0;
		foreach(int i in rayArray)
			count += i;
		if(count == rayArray.Count)
			placeable = true;
		else
			placeable = false;
		
		COD_Katapult_GCheck kchk = (COD_Katapult_GCheck)transform.GetComponent(typeof(COD_Katapult_GCheck));
		if(kchk != null)
		{
			if(!kchk.GroundCheck())
				placeable = false;
		}
	}
	
	public void Placement()
	{
		float negVal = -.5f;
		
		stats = (COD_ItemStats)transform.GetComponent(typeof(COD_ItemStats));
		
		sizeX = (int)stats.size.x;
		sizeY = (int)stats.size.y;
		sizeArray = new List<Vector2>();
		rayArray = new List<int>();
		
		// Ball cells start one unit lower-left, so size 2x2 gives x and y in -1..0. For Block,
		// (int)-.5f truncates to 0 and y < size-.5 stops at size-1, so it covers 0..size-1 like
		// the default, only in row order.
		if(stats.itemName == "Ball")
		{
			for(int y=-1; y<sizeY-1; y++)
				for(int x=-1; x<sizeX-1; x++)
					sizeArray.Add(new Vector2(x,y));
		}
		else if(stats.itemName == "Block")
		{
			for(int y=(int)negVal; y<sizeY-.5f; y++)
				for(int x=(int)negVal; x<sizeX-.5f; x++)
					sizeArray.Add(new Vector2(x,y));
		}
		else
		{
			for(int x=0; x<sizeX; x++)
				for(int y=0; y<sizeY; y++)
					sizeArray.Add(new Vector2(x,y));
		}
				
		//add 0 ray per sizeArray Vector
		for(int i=0; i<sizeArray.Count; i++)
			rayArray.Add(0);
			
		// A freshly spawned item follows the pointer straight away.
		if(!prePlaced)
		{
			selected = true;
			dragging = true;
		}
	}
	

	
	public void Drop ()
	{
		// Puts z back to 0 after the spawner's -3.
		Vector3 temp = transform.position;
		temp.z = 0;
		transform.position = temp;
		
		dragging=false;
		selected=false;
		
		collider.enabled=true;
		firstSpawn=false;
		
		foreach(Collider col in GetComponentsInChildren(typeof(Collider)))
			col.enabled=true;
		
		targetPoint = transform.position;
			
		// A blocked drop, or one released in the bottom 15% of the screen, sends the item back to
		// lastSafe, or back to the spawner if it never had one.
		if(!placeable || inputMgr.cP.y < Screen.height/100*15)
		{
			if(lastSafe == new Vector3(0,0,0))
				Suicide();
			else
			{
				transform.position = lastSafe;
				renderer.enabled = true;
			}
		}
		
		renderer.material = normalMat;
		transform.SendMessage("GhostRemove", SendMessageOptions.DontRequireReceiver);

		// Katapult items rest at z -0.5.
		if(transform.GetComponent(typeof(COD_Katapult)))
		{
			Vector3 temp2 = transform.position;
			temp2.z = -.5f;
			transform.position = temp2;
		}

		lastSafe = transform.position;
		
		// The item is listed only once in the move list, ready for FinaliseMove.
		if(!uiMgr.moveList.Contains(this))
			uiMgr.moveList.Add(this);
	}
	
	public void FinaliseMove()
	{
		// Restores the physics that dragging switched off, unless the stats mark the item as
		// kinematic.
		if(rigidbody != null && !stats.isKinematic)
		{
			rigidbody.isKinematic = false;
			rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
			rigidbody.WakeUp();
		}
		transform.SendMessage("GhostRemove", SendMessageOptions.DontRequireReceiver);
		
		lastSafe = transform.position;
		
		if(ladder)
		{
			COD_Ladder lScript = (COD_Ladder)transform.GetComponent(typeof(COD_Ladder));
			StartCoroutine(lScript.Deploy());
		}
		
		// A katapult that fails its ground check is undone. On first placement it goes back to the
		// spawner at the price paid. After a move it is tried at the ghost's old position and, if
		// still not grounded, destroyed with a full refund.
		if(transform.GetComponent(typeof(COD_Katapult)))
		{
			COD_Katapult_GCheck kchk = (COD_Katapult_GCheck)transform.GetComponent(typeof(COD_Katapult_GCheck));
			if(!kchk.GroundCheck())
			{
				if(firstPlace)
				{
					spawner.Replace((int)val, wasHalf, wasFree);
					if(ghost.parent != transform)
						GameObject.Destroy(ghost.gameObject);
						
					GameObject.Destroy(gameObject);
				}
				else
				{
					transform.position = ghost.position;
					if(!kchk.GroundCheck())
					{
						spawner.FullRefund();
						if(ghost.parent != transform)
							GameObject.Destroy(ghost.gameObject);
							
						GameObject.Destroy(gameObject);
					}
				}
			}
		}
		// The ghost goes back under the item at its origin, hidden, for the next move.
		firstPlace=false;
		ghost.parent = transform;
		ghost.transform.localPosition = new Vector3(0,0,0);
		ghost.gameObject.SetActive(false);
	}
	
	public void Select()
	{
		// Picking works only while the UI manager is open; otherwise clickPos is set far away, so
		// Update closes the menu and Deselect does not toggle it.
		if(uiMgr.open)
		{
			clickPos = transform.position;
			if(!inUse && !locked && !katNeeds)
			{
				lastSafe = transform.position;
				// From the second move on, the ghost marks the old spot. On a moving platform the
				// ghost stays with the platform, while the item is detached and put on layer 0.
				if(!firstPlace)
				{
					ghost.gameObject.SetActive(true);
					if(transform.parent != null && transform.parent.GetComponent(typeof(COD_MovingPlatform)))
					{
						ghost.parent = transform.parent;
						transform.parent = null;
						transform.gameObject.layer = 0;
					}
					else
						ghost.parent = null;
				}
				selected=true;

			}

		}
		else
			clickPos = new Vector3(-1000, -1000, -1000);
	}
	
	public void Deselect()
	{
		// A release within 1 unit of the click counts as a tap and toggles the label menu.
		float distance = Vector2.Distance(new Vector2(clickPos.x,clickPos.y), new Vector3(transform.position.x,transform.position.y));
		if(distance < 1)
		{
			if(selected && !inUse && !locked && !katNeeds)
			{
				if(!menuShow)
				{
					menuHide = false;
					menuShow = true;
				}
				else
				{
					menuShow = false;
					menuHide = true;
				}
			}
		}
		
		// An unselected ladder toggles its menu too, unless its climbing flag is set.
		if(ladder && !selected)
		{
			COD_Ladder lScript = (COD_Ladder)transform.GetComponent(typeof(COD_Ladder));
			if(!lScript.climbing)
			{
				if(!menuShow)
				{
					menuHide = false;
					menuShow = true;
				}
				else
				{
					menuShow = false;
					menuHide = true;
				}
			}
		}
		selected=false;
	}
	
	public void CloseMenu()
	{
		if(!menuHide)
		{
			menuHide = true;
			menuShow = false;
		}
	}
	
	public void Refund()
	{
		// Hands a free credit back, shows the ghost and hides the item. The item stays in the
		// scene until Delete, having moved from the move list to the deletion list.
		spawner.FullRefund();
		
		ghost.gameObject.SetActive(true);
		transform.SendMessage("HideAll", SendMessageOptions.DontRequireReceiver);
		renderer.enabled=false;
		collider.enabled=false;
		
		Rigidbody rb = (Rigidbody)transform.GetComponent(typeof(Rigidbody));
		if(rb != null)
			rb.isKinematic = true;
		
		if(uiMgr.moveList.Contains(this))
			uiMgr.moveList.Remove(this);
		uiMgr.deletionList.Add(this);
	}
	
	public void Delete()
	{
		GameObject.Destroy(ghost.gameObject);
		GameObject.Destroy(gameObject);
	}
	
	public void Suicide()
	{
		// A ghost still parented to the item is destroyed along with it; a detached ghost needs
		// its own Destroy. The spawner gets back the credit and the cost of the original spawn.
		if(ghost.parent != transform)
			GameObject.Destroy(ghost.gameObject);
		
		GameObject.Destroy(gameObject);
		spawner.Replace((int)val, wasHalf, wasFree);
	}
}
