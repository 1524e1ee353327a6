/*
 * Runs the final level's end. On start it sets the quad's UVs and loops idle frames. When entered,
 * it cuts the UI and the kat's control, moves the kat to katPos and turns it to face direction 1.
 * It ends the level 2 s later.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class FinalEnd : COD_EndLevel {

	public Vector3 katPos;

	public Texture2D[] idleFrames;

	public override void Start () {

		levelMgr = (COD_LevelManager) GameObject.FindGameObjectWithTag("LevelManager").GetComponent(typeof(COD_LevelManager));

		Mesh charMesh = ((MeshFilter) transform.GetComponent(typeof(MeshFilter))).mesh;
		Vector2[] uvs = charMesh.uv;

		// Overwrites the first four UVs, so the mesh needs at least four vertices. u is 1 at
		// vertices 0 and 2 and 0 at vertices 1 and 3.
		uvs[ 0 ] = new Vector2( 1, 0 );
		uvs[ 1 ] = new Vector2( 0, 0 );
		uvs[ 2 ] = new Vector2( 1, 1 );
		uvs[ 3 ] = new Vector2( 0, 1 );

		charMesh.uv = uvs;

		StartCoroutine( Idle() );
	}

	public virtual IEnumerator Idle () {

		float frameTime = 0;
		int currentFrame = 0;
		while( true ) {
			frameTime += Time.deltaTime;
			// Advances about six frames a second. The index rises before drawing, so with 4 frames
			// the order is 1, 2, 3, 0, 1.
			if( frameTime > ( 1 / 6f ) ) {
				if( currentFrame > idleFrames.Length - 2 ) currentFrame = 0;
				else currentFrame++;
	
				renderer.material.mainTexture = idleFrames[ currentFrame ];
				frameTime = 0;
			}
			yield return null;
		}
	}
	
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

			if( xDiff > 0.1f ) {
				if( yDiff == 0 )
					katAnim.Walk();
				else
					katAnim.Jump(0.4f);
			} else if( yDiff != 0 )
				katAnim.Jump(0.4f);

			// Matching z lets the x/y move reach katPos exactly and end the loop.
			katPos.z = kat.transform.position.z;
			StartCoroutine( EnterProcess() );
		}
	}

	public override IEnumerator EnterProcess () {
		float progress = 0;
		Vector3 sPos   = kat.transform.position;

		while( kat.transform.position != katPos ) {

			float frac = progress / 1;

			kat.transform.position = Vector3.Lerp( sPos, katPos, frac );
			progress += 1 * Time.deltaTime;
			yield return null;
		}
		if( kat.direction != 1 ) kat.Flip();
		katAnim.Pause();
		
		yield return new WaitForSeconds(2);
		
		levelMgr.EndLevel();
	}
}
