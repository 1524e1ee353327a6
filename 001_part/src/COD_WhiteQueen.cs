/*
 * A sprite character that faces the COD_KatMovement object until it comes within triggerDistance
 * of a reference point. Then it walks to the x of COD_EndLevel, waits for kat.katEnabled, emits
 * two flare particles and destroys itself. Frames come from the walk or idle texture arrays on a
 * timer, and facing flips by rewriting the mesh UVs. With no COD_EndLevel it removes itself at
 * start.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class COD_WhiteQueen : MonoBehaviour
{
	//Object Control
	private Material mat;
	
	//Detection
	public Transform reference;
	/// <summary>
	/// Measured from the reference's position, or from the start position when no reference is set.
	/// </summary>
	public float triggerDistance;
	private Vector3 refPoint;
	private COD_KatMovement kat;
	private bool triggered;
	private COD_EndLevel end;
	/// <summary>
	/// Keeps its own y and z, so the walk is horizontal.
	/// </summary>
	private Vector3 endPoint;
	
	//Animation
	private float frameTimer;
	public Texture2D[] walkFrames;
	public Texture2D[] idleFrames;
	private Texture2D[] currentFrameset;
	private int currentFrame;
	private float rate;
	private Mesh mesh;
	private Vector2[] uvs;
	private int direction = 1;
	
	public void Start ()
	{
		mesh = ((MeshFilter)gameObject.transform.GetComponent(typeof(MeshFilter))).mesh;
		// Mesh.uv returns a copy, so SetDirection edits this array and assigns it back.
		uvs = mesh.uv; //Reference uvs
		
		if(reference != null) refPoint = reference.transform.position;
		else refPoint = transform.position;
		
		kat = (COD_KatMovement)FindObjectOfType(typeof(COD_KatMovement));
		end = (COD_EndLevel)FindObjectOfType(typeof(COD_EndLevel));
		mat = renderer.material;
		
		if(end == null) Destroy(gameObject);
		else endPoint = new Vector3(end.transform.position.x,transform.position.y,transform.position.z);
		
		Idle();
	}
	
		// Per Frame
		//===========
	public void Update ()
	{
		if(kat != null && !triggered)
		{
			// A queen left of the kat faces -1.
			if(transform.position.x - kat.transform.position.x <0) SetDirection(-1);
			else SetDirection(1);
			
			float distance = Vector3.Distance(kat.transform.position,refPoint);
			
			if(distance < triggerDistance)
			{
				triggered = true;
				StartCoroutine(WalkToEnd());
			}
		}
		
		//Animate
		frameTimer += Time.deltaTime;
		if(frameTimer > rate)
		{
			if(currentFrameset.Length > 0)
			{
				Animate();
				frameTimer = 0;
			}
		}
	}
		
	public void SetDirection(int dir)
	{
		if(direction != dir)
		{
			if(dir == 1)
			{
				//normal
				
				uvs[0] = new Vector2(0,0); 
				uvs[1] = new Vector2(1,0);
				uvs[2] = new Vector2(0,1); 
				uvs[3] = new Vector2(1,1);
				mesh.uv = uvs;	
				
				direction = 1;	
				
				
			}
			else 
			{
				//flip
				uvs[0] = new Vector2(1,0); 
				uvs[1] = new Vector2(0,0);
				uvs[2] = new Vector2(1,1); 
				uvs[3] = new Vector2(0,1);
				mesh.uv = uvs;	
				
				direction = -1;		
				
			}	
		}
	}
		
		
	public void Walk()
	{
		currentFrameset = walkFrames;	
		currentFrame = 0;
		// Six frames in 0.3 s is 0.05 s per frame; idle uses 0.5/3 ≈ 0.167 s.
		rate = 0.3f/6;
	}
	
		
	public void Idle()
	{
		currentFrameset = idleFrames;	
		currentFrame = 0;
		rate = .5f/3;
	}
	
		
	public void Animate()
	{
		mat.mainTexture = currentFrameset[currentFrame];
		
		// Wraps after the last index, e.g. length 6 at frame 5 (greater than 4) returns to 0.
		if(currentFrame > currentFrameset.Length - 2) currentFrame = 0;
		else currentFrame += 1;	//Increase current frame	
	}
	
		
	public IEnumerator WalkToEnd()
	{
		if(transform.position.x - endPoint.x <0) SetDirection(-1);
		else SetDirection(1);
		
		Walk();
		
		// MoveTowards lands exactly on endPoint at 7 units per second, which ends the loop.
		while(transform.position != endPoint)
		{
			transform.position = Vector3.MoveTowards(transform.position, endPoint, 7 * Time.deltaTime);
			yield return null;
		}
		
		Idle();
		
		yield return new WaitForSeconds(.3f);
		
		while(!kat.katEnabled) yield return null;
		
		end.flare.Emit(2);
		Destroy(gameObject);
		
	}

	
}
