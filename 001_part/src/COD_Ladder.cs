/*
 * Controls a placeable ladder that scans below and above its position with paired raycasts to find
 * a foot and a landing, then animates an extender mesh between them and lets a character climb it.
 * Deploy sets rGround and rTarget and raises expand. Update then grows the extender until both
 * ends reach those values, marks the ladder deployed and collapses the main mesh with HideMain. A
 * failed scan frees the placement and retries through Redeploy. Climbing runs KatEnter, Climb,
 * CheckDismount (repeated while blocked) and Dismount in that order, sharing kat, katAnimator and
 * katTarget, while Pause and Enable scale climb speed.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
public class COD_Ladder : MonoBehaviour
{
	private COD_ItemPlacement placementScr;
	/// <summary>
	/// Number of rows the upward scan may test. Deploy resets it to 6, then lowers it by the
	/// downward row where ground was found, so a deeper foot leaves fewer rows above.
	/// </summary>
	private int limit;
	private RaycastHit rayHit1;
	private RaycastHit rayHit2;
	public LayerMask layerMask;
	/// <summary>
	/// Set by Deploy after a successful scan. While true, Update moves the extender toward rGround
	/// and rTarget each frame.
	/// </summary>
	private bool expand;
	/// <summary>
	/// Local y of the extender's lower edge: -0.5 minus the downward row index where ground was
	/// found, e.g. ground at j=2 gives -2.5.
	/// </summary>
	private float rGround;
	/// <summary>
	/// Local y of the extender's upper edge: 1.5 plus the upward row index of the landing.
	/// </summary>
	private float rTarget;
	public bool deployed;
	/// <summary>
	/// World position the character climbs to: the ladder position raised by the landing row index.
	/// Dismount aims three units above it.
	/// </summary>
	public Vector3 katTarget;
	private Transform labels;
	public bool climbing;
	private bool goingUp;
	/// <summary>
	/// Slots 0 and 1 are written, so both bridge arrays need at least two entries. Deploy locks the
	/// stored bridges and Release unlocks them.
	/// </summary>
	public Transform[] lowerBridges;
	public Transform[] upperBridges;
	/// <summary>
	/// When true, Start marks the ladder deployed at once and Deploy does nothing.
	/// </summary>
	public bool preplaced;
	/// <summary>
	/// Multiplier on climb speed. Pause sets 0, which stalls Climb's MoveTowards without ending its
	/// loop, and Enable restores 1.
	/// </summary>
	private float speed = 1;
	private COD_KatMovement kat;
	private COD_Animator katAnimator;
	private COD_KatTrigger katTrigger;
	public Transform hide;
	public Material hValid;
	public Material hInvalid;
	public Material hNormal;
	public Material eGhost;
	public Transform extender;

	public void Start () {
		// Only non-preplaced ladders prepare their meshes and retract the extender; preplaced ones
		// count as already deployed.
		if(preplaced==false)
		{
		labels=transform.FindChild("Labels");
		placementScr=(COD_ItemPlacement)transform.GetComponent(typeof(COD_ItemPlacement));
		// MeshFilter.mesh gives this object its own mesh instance, and vertices returns a copy, so
		// the shifted array must be assigned back before bounds are recalculated.
		Mesh mesh = ((MeshFilter)transform.GetComponent(typeof(MeshFilter))).mesh;
		Vector3[] vertices = mesh.vertices;
		for(int i=0;i<vertices.Length;i++)
			vertices[i].z=vertices[i].z+1;
		mesh.vertices=vertices;       
	    mesh.RecalculateBounds();
	    
		extender.renderer.enabled=false;
		// Retracts the extender to zero height before any deploy.
		StartCoroutine(Undeploy());
		}
		else
		deployed=true;
		climbing=false;
	}

	public IEnumerator Undeploy()
	{   
		Mesh rmesh = ((MeshFilter)extender.GetComponent(typeof(MeshFilter))).mesh;
		Vector3[] rvertices = rmesh.vertices;
		// Both edges move toward y=0 at 3 units per second. MoveTowards lands exactly on 0, so the
		// exact comparison ends the loop. Vertices 3 and 1 copy 2 and 0 so each edge stays level.
		while(rvertices[2].y!=0 || rvertices[0].y!=0)
			{
			rvertices[2].y = Mathf.MoveTowards (rvertices[2].y, 0, 3*Time.deltaTime);
			rvertices[3].y=rvertices[2].y;
			rvertices[0].y = Mathf.MoveTowards (rvertices[0].y, 0, 3*Time.deltaTime);
			rvertices[1].y=rvertices[0].y;
			rmesh.vertices = rvertices;       
			rmesh.RecalculateBounds();
			
			float height=rvertices[2].y-rvertices[0].y;
			Vector2 scale=extender.renderer.material.mainTextureScale;
			// The texture repeats once per two units of height, so its vertical scale per world
			// unit stays constant as the mesh changes size.
			scale.y=height/2;
			extender.renderer.material.mainTextureScale=scale;
			
			// Offset moves toward 0 at 1.5 per second and wraps back to 1 on reaching it, so the
			// texture keeps scrolling while the mesh animates.
			float offsetY=Mathf.MoveTowards (extender.renderer.material.mainTextureOffset.y, 0, 1.5f*Time.deltaTime);
			Vector2 offset=extender.renderer.material.mainTextureOffset;
			offset.y=offsetY;
			extender.renderer.material.mainTextureOffset=offset;
			
			if(extender.renderer.material.mainTextureOffset.y==0)
				{
				Vector2 reset=extender.renderer.material.mainTextureOffset;
				reset.y=1;
				extender.renderer.material.mainTextureOffset=reset;
				}
			
			yield return null;
			}
		extender.renderer.enabled=false;
	}

	public IEnumerator HideMain()
	{
		Mesh rmesh = ((MeshFilter)transform.GetComponent(typeof(MeshFilter))).mesh;
		Vector3[] rvertices = rmesh.vertices;
		// Slides vertices 1 and 3 to x=-0.5 at 3 units per second. ShowMain runs the same motion
		// toward x=1.5. The loop tests only vertex 1.
		while(rvertices[1].x!=-0.5f)
			{
			rvertices[3].x = Mathf.MoveTowards (rvertices[3].x, -0.5f, 3*Time.deltaTime);
			rvertices[1].x = Mathf.MoveTowards (rvertices[1].x, -0.5f, 3*Time.deltaTime);
			rmesh.vertices = rvertices;       
			rmesh.RecalculateBounds();
			yield return null;
			}
	}

	public IEnumerator ShowMain()
	{
		Mesh rmesh = ((MeshFilter)transform.GetComponent(typeof(MeshFilter))).mesh;
		Vector3[] rvertices = rmesh.vertices;
		while(rvertices[1].x!=1.5f)
			{
			rvertices[3].x = Mathf.MoveTowards (rvertices[3].x, 1.5f, 3*Time.deltaTime);
			rvertices[1].x = Mathf.MoveTowards (rvertices[1].x, 1.5f, 3*Time.deltaTime);
			rmesh.vertices = rvertices;       
			rmesh.RecalculateBounds();
			yield return null;
			}
	}

	public void GhostChange(bool valid)
	{
		// Chooses the valid or invalid material for the hide renderer. GhostRemove restores the
		// normal one.
		if(valid)
		hide.renderer.material=hValid;
		else
		hide.renderer.material=hInvalid;
	}

	public void GhostRemove()
	{
		hide.renderer.material=hNormal;
	}

	public void HideAll()
	{
		hide.renderer.material=eGhost;	
		// Sets the extender's alpha to 0.5 alongside the ghost material on hide.
		Color color=extender.renderer.material.color;
		color.a=0.5f;
		extender.renderer.material.color=color;
	}

	public IEnumerator Deploy()
	{
		if(preplaced==false){
		extender.renderer.enabled=true;
		placementScr=(COD_ItemPlacement)transform.GetComponent(typeof(COD_ItemPlacement));
		// Marks the placement in use for the scan. It is cleared again only if the scan fails.
		placementScr.inUse=true;
		bool validGround=false;
		bool complete=false;
		bool abort=false;
		limit=6;
		
		Mesh mesh = ((MeshFilter)extender.GetComponent(typeof(MeshFilter))).mesh;
	    Vector3[] vertices = mesh.vertices;
	    
	    // Downward scan. Row j lies j+1 units below the ladder. Each ray starts 10 units back on z
	    // and runs 20 forward, crossing the ladder's plane: one ray at column x, one at x+1. Rows
	    // where both miss are skipped, and if all six miss, validGround stays false.
	    for(int j=0;j<limit;j++)
	    	{
	    	Physics.Raycast(new Vector3(transform.position.x,transform.position.y-(j+1), transform.position.z- 10),Vector3.forward, out rayHit1, 20, layerMask);
	    	Physics.Raycast(new Vector3(transform.position.x+1,transform.position.y-(j+1), transform.position.z- 10),Vector3.forward, out rayHit2, 20, layerMask);
	    
	    	// A hit under only one column means the foot would straddle an edge, so the ground is
	    	// rejected.
	    	if(rayHit1.collider!=null && rayHit2.collider==null)
	    	{
	    	limit=6;
	    	validGround=false;
	    	break;
	    	}
	    	else if(rayHit1.collider==null && rayHit2.collider!=null)
	    	{
	    	limit=6;
	    	validGround=false;
	    	break;
	    	}
	    	else if(rayHit1.collider!=null && rayHit2.collider!=null)
	    		{
	    		// Ground counts only if each hit is Terrain that is neither a moving platform nor
	    		// a child of a double door, or is an object named Bridge.
	    		if((rayHit1.collider.tag=="Terrain" && rayHit1.collider.GetComponent(typeof(COD_MovingPlatform))==null &&
	    		(rayHit1.collider.transform.parent==null || rayHit1.collider.transform.parent.GetComponent(typeof(COD_DoubleDoor))==null)) || rayHit1.collider.name=="Bridge")
	    			if((rayHit2.collider.tag=="Terrain" && rayHit2.collider.GetComponent(typeof(COD_MovingPlatform))==null &&
	    		(rayHit2.collider.transform.parent==null || rayHit2.collider.transform.parent.GetComponent(typeof(COD_DoubleDoor))==null)) || rayHit2.collider.name=="Bridge")
	    			{
	    			// Records which bridges carry the foot. A single bridge under both columns is
	    			// stored once.
	    			if(rayHit1.collider.name=="Bridge" && rayHit2.collider.name=="Bridge")
	    			if(rayHit1.collider!=rayHit2.collider)
	    				{
	    				lowerBridges[0]=rayHit1.collider.transform;
	    				lowerBridges[1]=rayHit2.collider.transform;
	    				}
	    				else
	    				{
	    				lowerBridges[0]=rayHit1.collider.transform;
	    				lowerBridges[1]=null;
	    				}
	    			else if(rayHit1.collider.name=="Bridge" && rayHit2.collider.name!="Bridge")
	    				{
	    				lowerBridges[0]=rayHit1.collider.transform;
	    				lowerBridges[1]=null;
	    				}
	    				else if(rayHit1.collider.name!="Bridge" && rayHit2.collider.name=="Bridge")
	    				{
	    				lowerBridges[0]=rayHit2.collider.transform;
	    				lowerBridges[1]=null;
	    				}
	    				else
	    				{
	    				lowerBridges[0]=null;
	    				lowerBridges[1]=null;
	    				}
	    			validGround=true;
	    			// Worked example: ground at j=2 gives limit 6-2=4 upward rows and rGround
	    			// -2.5.
	    			limit=limit-j;
	    			rGround=-0.5f-j;
	    			break;
	    			}
	    			else
	    			{
	    	    	limit=6;
	    	    	validGround=false;
	    	    	break;
	    			}
	    		else
	    			{
	    	    	limit=6;
	    	    	validGround=false;
	    	    	break;
	    			}
	    		}
	    	}
	    
		if(validGround==true)
			{
			// Upward scan. Row i is tested at y+i+2. Once abort or complete is set, later rows are
			// skipped even though the loop keeps counting.
			for(int i=0;i<limit;i++)
				if(complete==false)
				if(abort==false)
				{
					Physics.Raycast(new Vector3(transform.position.x,transform.position.y+i+2, transform.position.z- 10),Vector3.forward, out rayHit1, 20, layerMask);
				Physics.Raycast(new Vector3(transform.position.x+1,transform.position.y+i+2, transform.position.z- 10),Vector3.forward, out rayHit2, 20, layerMask);
			if(rayHit1.collider!=null)
				{
				// A non-bridge item, bounds, moving platform or double-door part in either column
				// aborts the whole scan rather than skipping the row.
				if(rayHit1.collider.tag=="Item" && rayHit1.collider.name!="Bridge")
				abort=true;
				if(rayHit1.collider.tag=="Bounds")
					abort=true;
				if(rayHit1.collider.GetComponent(typeof(COD_MovingPlatform)))
				abort=true;
				if(rayHit1.collider.transform.parent!=null)
				if(rayHit1.collider.transform.parent.GetComponent(typeof(COD_DoubleDoor)))
				abort=true;
				}
			if(rayHit2.collider!=null)
				{
				if(rayHit2.collider.tag=="Item" && rayHit2.collider.name!="Bridge")
				abort=true;
				if(rayHit2.collider.tag=="Bounds")
				abort=true;
				if(rayHit2.collider.GetComponent(typeof(COD_MovingPlatform)))
				abort=true;
				if(rayHit2.collider.transform.parent!=null)
				if(rayHit2.collider.transform.parent.GetComponent(typeof(COD_DoubleDoor)))
				abort=true;
				}
			// A hit under both columns is a candidate landing. Rows where only one ray or neither
			// hits are passed over.
			if(rayHit1.collider!=null && rayHit2.collider!=null)
			{
			if((rayHit1.collider.name=="Bridge" && rayHit2.collider.name=="Bridge"))
	    	if(rayHit1.collider!=rayHit2.collider)
	    		{
	    		upperBridges[0]=rayHit1.collider.transform;
	    		upperBridges[1]=rayHit2.collider.transform;
	    		}
	    		else
	    		{
	    		upperBridges[0]=rayHit1.collider.transform;
	    		upperBridges[1]=null;
	    		}
	    		else if(rayHit1.collider.name=="Bridge" && rayHit2.collider.name!="Bridge")
	    			{
	    			upperBridges[0]=rayHit1.collider.transform;
	    			upperBridges[1]=null;
	    			}
	    			else if(rayHit1.collider.name!="Bridge" && rayHit2.collider.name=="Bridge")
	    			{
	    			upperBridges[0]=rayHit2.collider.transform;
	    			upperBridges[1]=null;
	    			}
	    			else
	    			{
	    			upperBridges[0]=null;
	    			upperBridges[1]=null;
	    			}
	    			
					RaycastHit rayHit3;
					RaycastHit rayHit4;
					RaycastHit rayHit5;
					RaycastHit rayHit6;
					
					// The two rows above the landing must be free of Terrain and Bounds to leave
					// room to stand.
					Physics.Raycast(new Vector3(transform.position.x,transform.position.y+i+3, transform.position.z- 10),Vector3.forward, out rayHit3, 20, layerMask);
					Physics.Raycast(new Vector3(transform.position.x+1,transform.position.y+i+3, transform.position.z- 10),Vector3.forward, out rayHit4, 20, layerMask);
					Physics.Raycast(new Vector3(transform.position.x,transform.position.y+i+4, transform.position.z- 10),Vector3.forward, out rayHit5, 20, layerMask);
					Physics.Raycast(new Vector3(transform.position.x+1,transform.position.y+i+4, transform.position.z- 10),Vector3.forward, out rayHit6, 20, layerMask);
				
				if(rayHit3.collider!=null)
					if(rayHit3.collider.tag=="Terrain" || rayHit3.collider.tag=="Bounds")
					abort=true;
				if(rayHit4.collider!=null)
					if(rayHit4.collider.tag=="Terrain" || rayHit4.collider.tag=="Bounds")
					abort=true;
				if(rayHit5.collider!=null)
					if(rayHit5.collider.tag=="Terrain" || rayHit5.collider.tag=="Bounds")
					abort=true;
				if(rayHit6.collider!=null)
					if(rayHit6.collider.tag=="Terrain" || rayHit6.collider.tag=="Bounds")
					abort=true;
		
				if(abort==false)
					{
					// Worked example with rGround -2.5 and a landing at i=1: rTarget is 2.5,
					// collider height is 2.5+2.5=5, and the centre is 1.25-1.25=0, so the collider
					// spans from foot to top.
					rTarget=1.5f+i;
					katTarget=transform.position;
					katTarget.y=katTarget.y+i;
					
					BoxCollider bcol = transform.collider as BoxCollider;  
					Vector3 size=bcol.size;
					size.y=rTarget+Mathf.Abs(rGround);
					bcol.size=size;
					Vector3 center=bcol.center;
					center.y=rTarget/2-Mathf.Abs(rGround)/2;
					bcol.center=center;
	    
	    			complete=true;
	    
	    			Vector3 labelPos=labels.transform.localPosition;
	    			// Labels follow the collider's centre, one unit lower.
	    			labelPos.y=-1+rTarget/2 - Mathf.Abs(rGround)/2;
	    			labels.transform.localPosition=labelPos;
	    			
	    			// These locks stay until Release.
	    			foreach(Transform l in lowerBridges)
	    			if(l!=null)
					{
					COD_ItemPlacement bScr = (COD_ItemPlacement)l.GetComponent(typeof(COD_ItemPlacement));
					bScr.locked=true;
					}
	    			
	    			foreach(Transform l2 in upperBridges)
	    			if(l2!=null)
					{
					COD_ItemPlacement b2Scr = (COD_ItemPlacement)l2.GetComponent(typeof(COD_ItemPlacement));
					b2Scr.locked=true;
					}
	    				}
					}
				}
			}
			
			// A failed scan frees the placement and tries again after half a second.
			if(complete==false)
			{
			placementScr.inUse=false;
			StartCoroutine(Redeploy());
			}
			else if(complete==true)
			{
			// Update starts extending 0.75 s after a successful scan.
			yield return new WaitForSeconds(0.75f);
			expand=true;
			}
			}
	}

	public IEnumerator Redeploy()
	{
		// Retries only while the item is neither dragged nor selected, so failed deploys repeat
		// every half second until one succeeds or the item is picked up.
		yield return new WaitForSeconds(0.5f);
		
		if(placementScr.dragging==false && placementScr.selected==false)
			StartCoroutine(Deploy());
	}

	public IEnumerator KatEnter(COD_KatMovement katScr)
	{
	climbing=true;
	kat=katScr;
	// Takes control of the character: clears its movement target, marks it acting, sets zPos -2
	// and records this ladder as its vehicle.
	kat.target=Vector3.zero;
	kat.acting=true;
	katAnimator=(COD_Animator)kat.transform.GetComponent(typeof(COD_Animator));
	kat.zPos=-2;
	kat.currentVehicle=gameObject;
	yield return new WaitForSeconds(0.75f);

	float frac=0;
	float progress=0;
	Vector3 sPos=kat.transform.position;
	// Foot height is ladder y + rGround + 0.5, i.e. the ladder y minus the downward row index. A
	// character more than 0.05 off that height jumps over; otherwise it walks if more than 0.05
	// away horizontally.
	float dy=Mathf.Abs(kat.transform.position.y-(transform.position.y+rGround+0.5f));
	if(dy > 0.05f)
	{
	katAnimator.Jump(0.5f);
	// Lerp clamps frac at 1, so after 0.5 s x equals the ladder's x exactly and the loop ends.
	while(kat.transform.position.x!=transform.position.x)
		{
		frac=(progress/0.5f);
		kat.transform.position=Vector3.Lerp(sPos, new Vector3(transform.position.x,kat.transform.position.y,kat.transform.position.z),frac);
		progress+=Time.deltaTime;
		yield return null;
		}
	}
	else
		{
		float dx=Mathf.Abs(kat.transform.position.x-transform.position.x);
		if(dx > 0.05f)
		{
		katAnimator.Walk();
		while(kat.transform.position.x!=transform.position.x)
			{
			frac=(progress/0.5f);
			kat.transform.position=Vector3.Lerp(sPos, new Vector3(transform.position.x,kat.transform.position.y,kat.transform.position.z),frac);
			progress+=Time.deltaTime;
			yield return null;
			}
		}
	}
		kat.acting=false;

			// Mounting waits until the character is enabled again.
			while(!kat.katEnabled)
			yield return null;

	kat.acting=true;
	katAnimator.Mount();
	yield return new WaitForSeconds(0.75f);

	kat.acting=false;
	katAnimator.Climb();
	StartCoroutine(Climb());
	}

	public IEnumerator Climb()
	{
	goingUp=true;
	Vector3 sPos=kat.transform.position;
	// Only y changes, toward katTarget.y, at 2.5 units per second times speed.
	Vector3 ePos=new Vector3(kat.transform.position.x,katTarget.y,kat.transform.position.z);
	while(kat.transform.position!=ePos)
		{
		kat.transform.position=Vector3.MoveTowards(kat.transform.position, ePos, 2.5f*speed*Time.deltaTime);
		yield return null;
		}

	goingUp=false;
	// The animator stays frozen at the top until Dismount unfreezes it.
	katAnimator.frozen=true;
	CheckDismount();
	}

	public void CheckDismount()
	{
	// Tests the same two rows and columns that Deploy required clear above the landing. Here any
	// collider on layerMask blocks, not only Terrain and Bounds.
	bool collision=Physics.Raycast(new Vector3(kat.transform.position.x,kat.transform.position.y+3, transform.position.z- 10),Vector3.forward, 20, layerMask);
	if(!collision)
	collision=Physics.Raycast(new Vector3(kat.transform.position.x+1,kat.transform.position.y+3, transform.position.z- 10),Vector3.forward, 20, layerMask);
	if(!collision)
	collision=Physics.Raycast(new Vector3(kat.transform.position.x,kat.transform.position.y+4, transform.position.z- 10),Vector3.forward, 20, layerMask);
	if(!collision)
	collision=Physics.Raycast(new Vector3(kat.transform.position.x+1,kat.transform.position.y+4, transform.position.z- 10),Vector3.forward, 20, layerMask);

	// When all four rays miss, Dismount runs. Otherwise RepeatCheck checks again after the next
	// physics step, repeating until clear.
	if(!collision)
		{
		StartCoroutine(Dismount());
		return;
		}
	else
		StartCoroutine(RepeatCheck());
	}

	public IEnumerator RepeatCheck()
	{
	yield return new WaitForFixedUpdate();
	CheckDismount();
	}

	public IEnumerator Dismount()
	{
	kat.acting=true;
	katAnimator.frozen=false;
	katAnimator.Dismount();

	// Moves the character to three units above katTarget, the first row checked clear, at 10 units
	// per second.
	while(kat.transform.position!=new Vector3(katTarget.x, katTarget.y+3,kat.transform.position.z))
		{
		kat.transform.position=Vector3.MoveTowards(kat.transform.position, new Vector3(katTarget.x, katTarget.y+3,kat.transform.position.z), 10*Time.deltaTime);
		yield return null;
		}

	// Setting the target to the landing spot keeps the character in place. Its z, movement and
	// vehicle state then return to normal.
	kat.target=kat.transform.position;
	katAnimator.Pause();
	kat.acting=false;
	climbing=false;
	kat.zPos=0;
	Vector3 katPos=kat.transform.position;
	katPos.z=0;
	kat.transform.position=katPos;
	kat.canMove=true;
	kat.currentVehicle=null;
	kat.canPulse=true;
	}

	public void Update()
	{
	if(expand==true)
		{
		extender.renderer.enabled=true;
		Mesh mesh = ((MeshFilter)extender.GetComponent(typeof(MeshFilter))).mesh;
		Vector3[] vertices = mesh.vertices;
		// Edges move toward rTarget and rGround at 3 units per second scaled by
		// Utilities.physicsModifier. Texture scale and scrolling match Undeploy.
		vertices[2].y=Mathf.MoveTowards(vertices[2].y, rTarget, 3*Utilities.physicsModifier*Time.deltaTime);
		vertices[3].y=vertices[2].y;
		vertices[0].y=Mathf.MoveTowards(vertices[0].y, rGround, 3*Utilities.physicsModifier*Time.deltaTime);
		vertices[1].y=vertices[0].y;
		mesh.vertices=vertices;
		mesh.RecalculateBounds();
		
		float height=vertices[2].y-vertices[0].y;
		Vector2 scale=extender.renderer.material.mainTextureScale;
		scale.y=height/2;
		extender.renderer.material.mainTextureScale=scale;
			
		float offsetY=Mathf.MoveTowards (extender.renderer.material.mainTextureOffset.y, 0, 1.5f*Time.deltaTime);
		Vector2 offset=extender.renderer.material.mainTextureOffset;
		offset.y=offsetY;
		extender.renderer.material.mainTextureOffset=offset;
			
		if(extender.renderer.material.mainTextureOffset.y==0)
			{
			Vector2 reset=extender.renderer.material.mainTextureOffset;
			reset.y=1;
			extender.renderer.material.mainTextureOffset=reset;
			}
		
		// Exact equality is reached because MoveTowards stops on its target. Only then is the
		// ladder flagged deployed and the main mesh collapsed.
		if(vertices[2].y==rTarget && vertices[0].y==rGround)
			{
			expand=false;
			deployed=true;
			StartCoroutine(HideMain());
			}
		}
	}

	public void Pause()
	{
	// Freezes the animation only while climbing up. Speed 0 also halts Climb in place.
	if(goingUp==true)
	katAnimator.frozen=true;
	speed=0;
	}

	public void Enable()
	{
	if(goingUp==true)
	katAnimator.frozen=false;
	speed=1;
	}

	public void Release()
	{
	// Undoes the bridge locks set by a successful Deploy, then refunds the item through its
	// placement script.
	foreach(Transform l in lowerBridges)
	    	if(l!=null)
			{
			COD_ItemPlacement bScr = (COD_ItemPlacement)l.GetComponent(typeof(COD_ItemPlacement));
			bScr.locked=false;
			}
	    			
	foreach(Transform l2 in upperBridges)
	    if(l2!=null)
		{
		COD_ItemPlacement b2Scr = (COD_ItemPlacement)l2.GetComponent(typeof(COD_ItemPlacement));
		b2Scr.locked=false;
		}	

	placementScr.Refund();
	}
}
