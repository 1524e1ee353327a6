/*
 * Moves the kat between two linked warp points through a chain of coroutines. EnterWarp locks the
 * kat's controls and slides it into the booth, then starts Warp, which hides it, teleports it and
 * steers the camera; ReleaseKat then walks it out and restores control. GlassChange animates the
 * glass mesh of either booth alongside these steps. Pause and Enable hold every kMod-scaled timer
 * and every wait on stopped, and the destination uses katDisable to stay off layer 0 until the kat
 * has left.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class COD_WarpPoint : MonoBehaviour
{
	
	public GameObject destination;
	private COD_WarpPoint destinationScr;
	public int exitDir;
	public bool autoActivate;
	public Color colour;
	
	private Transform roof;
	
	private COD_Animator katAnimator;
	private COD_KatMovement kat;
	private bool katEntering;
	private bool stopped;
	private float kMod;
	
	private GameObject cameraObj;
	private COD_CameraControl cameraScr;

	public LayerMask katLayer;
	
	public ParticleSystem flash;
	public Transform glass;
	
	public bool queueFlip;
	
	private MeshFilter glassMeshFilter;
	private Mesh glassMesh;
	
	public COD_WarpPoint()
	{
		// kMod starts at 1 so timers run at normal speed, and Pause sets it to 0 to freeze them.
		kMod = 1;
	}
	
	public void Start ()
	{
		kMod = 1;
		
		if (autoActivate)
		{
			transform.tag = "Interactive";
		}
		
		// Start needs destination to carry a COD_WarpPoint, a child named Roof, and glass with a
		// MeshFilter.
		destinationScr = (COD_WarpPoint) destination.GetComponent(typeof(COD_WarpPoint));
		
		roof = transform.FindChild("Roof");
		roof.renderer.material.color = colour;
		
		glassMeshFilter = (MeshFilter)glass.GetComponent(typeof(MeshFilter));
		glassMesh = glassMeshFilter.mesh;
	}

	public IEnumerator GlassChange (float target)
	{
		
		// Vertices 2 and 3 move together toward target at 4 units per second, so going from 2.15
		// to 0 takes about 0.54 s. MoveTowards lands exactly on target, which ends the loop.
		Vector3[] vertices = glassMesh.vertices;
		float currentPos = vertices[2].y;
		
		while (currentPos != target)
		{
			currentPos = Mathf.MoveTowards(currentPos, target, 4 * Time.deltaTime);
			vertices[2].y = currentPos;
			vertices[3].y = currentPos;
			glassMesh.vertices = vertices;
			
			yield return null;
		}
		
		vertices[2].y = target;
		vertices[3].y = target;
		glassMesh.vertices = vertices;
	}
	
	public IEnumerator EnterWarp (COD_KatMovement katObj)
	{
		
		kat = katObj;
		kat.currentVehicle = gameObject;
		kat.canPulse = false;
		kat.canMove = false;
		kat.target = Vector3.zero;
		kat.katBusy = true;
		kat.acting = false;
		
		katAnimator = (COD_Animator) kat.GetComponent(typeof(COD_Animator));
		cameraObj = GameObject.FindGameObjectWithTag("MainCamera");
		cameraScr = (COD_CameraControl) cameraObj.GetComponent(typeof(COD_CameraControl));
		
		StartCoroutine(GlassChange(0));
		
		float t = 0;
		while (t < 0.75f)
		{
			t += Time.deltaTime * kMod;
			yield return null;
		}
		
		kat.acting = true;
		
		// The kat walks when it is within half a unit of the standing height y - 1 and jumps
		// otherwise; with the warp at y 5, a kat at y 4 walks and one at y 3 jumps.
		if (kat.transform.position.y < transform.position.y - 1.5f || kat.transform.position.y > transform.position.y - 0.5f)
		{
			print(kat.transform.position.y);
			print(transform.position.y);
			katAnimator.Jump( 0.35f );
		}
		else
		{
			katAnimator.Walk();
		}

		Vector3 kStart = kat.transform.position;
		Vector3 katPos = new Vector3(transform.position.x-0.5f, transform.position.y-1, 0);
		float progress = 0;
		
		while(kat.transform.position != katPos)
		{
		
			// Lerp clamps frac to 1, so after 0.5 s the kat sits exactly on katPos and the loop
			// exits.
			float frac = progress / 0.5f;
			Vector3 katPosition = kat.transform.position;
			katPosition.x = Mathf.Lerp(kStart.x, katPos.x, frac);
			katPosition.y = Mathf.Lerp(kStart.y, katPos.y, frac);
			kat.transform.position = katPosition;
		
			progress += Time.deltaTime;
		    yield return null;
		
		}
		StartCoroutine(Warp());
	}

	public void LinkedButton()
	{
		transform.tag = "Interactive";
	}
	
	public void ButtonDown() { LinkedButton(); }
	
	public void Pause()
	{
		stopped = true;
		kMod = 0;
	}
	
	public void Enable()
	{
		stopped = false;
		kMod = 1;
	}

	public IEnumerator Warp ()
	{
		
		katAnimator.Pause();
		
		StartCoroutine(GlassChange(2.15f));
		
		kat.currentVehicle = gameObject;
		
		kat.warping = true;

		cameraScr.hijacked = true;
		
		queueFlip = false;
		float exitMod = 0;
		
		// An exitMod of 0 sets the exit target at the destination's x and -1 sets it one unit
		// left, so the kat, arriving at x - 0.5, walks half a unit right or left. An exitDir of 0
		// follows the kat's own direction, and any other exitDir flips the kat to match it.
		if (destinationScr.exitDir != 0)
		{
			if (destinationScr.exitDir == 1)
			{
				exitMod = 0;
			}
			else
			{
				exitMod = -1;
			}
			if (destinationScr.exitDir != kat.direction)
			{
				queueFlip = true;
			}
		}
		else
		{
			if (kat.direction == 1)
			{
				exitMod = 0;
			}
			else
			{
				exitMod = -1;
			}
		}
		
		kat.acting = false;
		
		float t = 0;
		while (t < 0.5f)
		{
			t += Time.deltaTime * kMod;
			yield return null;
		}
		
		// Even after the timer ends, the teleport waits here for as long as Pause is in effect.
		while(stopped)
		{
			yield return null;
		}
		
		flash.Emit(5);
		
		kat.renderer.enabled = false;
		
		kat.transform.position = new Vector3(destination.transform.position.x-0.5f, destination.transform.position.y-1, 0);
		
		kat.katBusy = false;
		
		if (queueFlip)
		{
			kat.Flip();
		}
		
		t = 0;
		yield return new WaitForSeconds (1);
		
		cameraScr.LerpTo(new Vector3(destination.transform.position.x-0.5f, destination.transform.position.y-1, 0), 1);
		// Takes the destination off layer 0 until WaitForKat finds the kat gone.
		destinationScr.katDisable();
		
		while (t < 2)
		{
			t += Time.deltaTime * kMod;
			yield return null;
		}

		while(stopped)
		{
			yield return null;
		}
		
		destinationScr.flash.Emit(5);
		
		kat.renderer.enabled = true;
		
		t = 0;
		while (t < 1)
		{
			t += Time.deltaTime * kMod;
			yield return null;
		}

		while(stopped)
		{
			yield return null;
		}
		
		StartCoroutine(ReleaseKat(new Vector3(destination.transform.position.x + exitMod, destination.transform.position.y-1, 0)));
		
	}
	
	public IEnumerator ReleaseKat (Vector3 tgt)
	{
		
		katAnimator.Walk();
		
		while(kat.transform.position != tgt)
		{
			
			kat.transform.position = Vector3.MoveTowards(kat.transform.position, tgt, 2 * Time.deltaTime);
			yield return null;
		}
		
		StartCoroutine(destinationScr.GlassChange(0));
		katAnimator.Pause();
		
		float t = 0;
		while (t < 0.25f)
		{
			t += Time.deltaTime * kMod;
			yield return null;
		}
		
		katAnimator.Unpause();
		// target is set to where the kat now stands, replacing the zero vector set in EnterWarp.
		kat.target = kat.transform.position;
		kat.warping = false;
		kat.interacting = false;
		kat.currentVehicle = null;
		kat.canMove = true;
		kat.canPulse = true;

	}
	
	public void katDisable()
	{
		gameObject.layer = 1;
		StartCoroutine(WaitForKat());
	}
	
	public IEnumerator WaitForKat ()
	{
		// Six rays from z -20 along +z cover a 3 by 2 grid from x - 1 to x + 1 and from y to y -
		// 1; any hit on katLayer retries through katDisable after 0.5 s.
		if (	Physics.Raycast(new Vector3(transform.position.x - 1, transform.position.y, -20), Vector3.forward, 30, katLayer) ||
					Physics.Raycast(new Vector3(transform.position.x, transform.position.y, -20), Vector3.forward, 30, katLayer) ||
					Physics.Raycast(new Vector3(transform.position.x + 1, transform.position.y, -20), Vector3.forward, 30, katLayer) ||
					Physics.Raycast(new Vector3(transform.position.x - 1, transform.position.y-1, -20), Vector3.forward, 30, katLayer) ||
					Physics.Raycast(new Vector3(transform.position.x, transform.position.y-1, -20), Vector3.forward, 30, katLayer) ||
					Physics.Raycast(new Vector3(transform.position.x + 1, transform.position.y-1, -20), Vector3.forward, 30, katLayer)
			)
		{
			yield return new WaitForSeconds (0.5f);
			katDisable();
		}
		else
		{
			StartCoroutine(GlassChange(2.15f));
			gameObject.layer = 0;
		}
	}
				
}
