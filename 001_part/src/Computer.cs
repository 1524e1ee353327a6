/*
 * Plays the end-of-level sequence at a computer. It cuts the UI and the kat's control, moves the
 * kat onto katPos, then plays a button press and particle bursts. It then fades the screen red and
 * ends the level. Enter does the setup and hands off to EnterProcess, which runs the timed steps.
 * The inherited entering flag makes repeat entries do nothing.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
public class Computer : COD_EndLevel {

	public Vector3 katPos;

	public Transform screen;
	public ParticleSystem particles;

	/// <summary>
	/// Replaces the base Start without calling it, and only looks up the level manager by tag.
	/// </summary>
	public override void Start () {
		levelMgr = (COD_LevelManager) GameObject.FindGameObjectWithTag("LevelManager").GetComponent(typeof(COD_LevelManager));
	}
	
	/// <summary>
	/// Only the first call does anything.
	/// </summary>
	public override IEnumerator Enter (COD_KatMovement nkat) {
		if(!entering) {
			entering = true;
			
			levelUI = (COD_UIMgr) FindObjectOfType(typeof(COD_UIMgr));			
			if(levelUI != null) {
				levelUI.started = false;
				StartCoroutine( levelUI.Ended() );

			}

			kat = nkat;
			kat.katEnabled = false;
			kat.acting = false;
			kat.target = Vector3.zero;

			katAnim = (COD_Animator) kat.GetComponent(typeof(COD_Animator));
			
			kat.canPulse = false;
			kat.canMove  = false;
			kat.acting   = false;
			
			
			yield return new WaitForSeconds(0.5f);

			float xDiff = Mathf.Abs( kat.transform.position.x - katPos.x );
			float yDiff = Mathf.Abs( kat.transform.position.y - katPos.y );

			// Walks only when x is off by more than 0.1 and y matches exactly. Any y offset jumps.
			// If x is within 0.1 and y matches, no animation starts.
			if( xDiff > 0.1f ) {
				if( yDiff == 0 )
					katAnim.Walk();
				else
					katAnim.Jump(0.4f);
			} else if( yDiff != 0 )
				katAnim.Jump(0.4f);

			// z is copied after the x/y checks, so the move changes only x and y and can reach
			// katPos exactly.
			katPos.z = kat.transform.position.z;
			StartCoroutine( EnterProcess() );
		}
	}

	public override IEnumerator EnterProcess () {
		float progress = 0;
		Vector3 sPos   = kat.transform.position;

		while( kat.transform.position != katPos ) {

			// Progress grows by deltaTime, so frac reaches 1 after about one second. Lerp clamps
			// it, which puts the kat on katPos and ends the loop.
			float frac = progress / 1;

			kat.transform.position = Vector3.Lerp( sPos, katPos, frac );
			progress += 1 * Time.deltaTime;
			yield return null;
		}

		katAnim.Pause();

		yield return new WaitForSeconds(0.5f);
		
		katAnim.Button();

		yield return new WaitForSeconds(0.5f);

		// Three bursts of 75 particles, 0.05 s apart, 225 in all.
		particles.Emit(75);
		yield return new WaitForSeconds(0.05f);
		particles.Emit(75);
		yield return new WaitForSeconds(0.05f);
		particles.Emit(75);

		Vector3 screenColor = new Vector3(screen.renderer.material.color.r, screen.renderer.material.color.g, screen.renderer.material.color.b);
		// Moves RGB in a straight line at 3 units per second. From white the distance is about
		// 1.28, so this takes roughly 0.43 s. Alpha is kept.
		while( screenColor != new Vector3(0.9f, 0.1f, 0.1f) ) {
			screenColor = Vector3.MoveTowards( screenColor, new Vector3(0.9f, 0.1f, 0.1f), 3 * Time.deltaTime );
			screen.renderer.material.color = new Color( screenColor.x, screen.renderer.material.color.g, screen.renderer.material.color.b );
			screen.renderer.material.color = new Color( screen.renderer.material.color.r, screenColor.y, screen.renderer.material.color.b );
			screen.renderer.material.color = new Color( screen.renderer.material.color.r, screen.renderer.material.color.g, screenColor.z );
			yield return null;
		}

		// Not awaited, so the pulsing keeps running after EndLevel.
		StartCoroutine( ScreenPulsate() );
		yield return new WaitForSeconds(3);

		levelMgr.EndLevel();
	}

	/// <summary>
	/// Loops forever between (0.3,0.1,0.1) and (0.9,0.1,0.1) at 1 unit per second. Each leg covers
	/// 0.6, so a full cycle takes about 1.2 s.
	/// </summary>
	public virtual IEnumerator ScreenPulsate () {
		Vector3 screenColor = new Vector3(screen.renderer.material.color.r, screen.renderer.material.color.g, screen.renderer.material.color.b);
		while( true ) {
			while( screenColor != new Vector3(0.3f, 0.1f, 0.1f) ) {				
				screenColor = Vector3.MoveTowards( screenColor, new Vector3(0.3f, 0.1f, 0.1f), 1 * Time.deltaTime );
				screen.renderer.material.color = new Color( screenColor.x, screen.renderer.material.color.g, screen.renderer.material.color.b );
				screen.renderer.material.color = new Color( screen.renderer.material.color.r, screenColor.y, screen.renderer.material.color.b );
				screen.renderer.material.color = new Color( screen.renderer.material.color.r, screen.renderer.material.color.g, screenColor.z );
				yield return null;
			}
			while( screenColor != new Vector3(0.9f, 0.1f, 0.1f) ) {
				screenColor = Vector3.MoveTowards( screenColor, new Vector3(0.9f, 0.1f, 0.1f), 1 * Time.deltaTime );
				screen.renderer.material.color = new Color( screenColor.x, screen.renderer.material.color.g, screen.renderer.material.color.b );
				screen.renderer.material.color = new Color( screen.renderer.material.color.r, screenColor.y, screen.renderer.material.color.b );
				screen.renderer.material.color = new Color( screen.renderer.material.color.r, screen.renderer.material.color.g, screenColor.z );					
				yield return null;
			}
			yield return null;
		}
	}
}
