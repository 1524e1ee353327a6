/*
 * Plays an abduction ending for a level. The kat is moved onto katPos, two beam materials fade in,
 * and a fader object fades to opaque and back. The kat and this object are hidden while the fader
 * is opaque, then the level manager ends the level. It reuses the entry guard, kat disabling and
 * levelMgr field from COD_EndLevel, but replaces the target position and the finishing sequence.
 * Idle runs on its own for the object's lifetime, cycling texture frames.
 */
using UnityEngine;
using System.Collections;

public class Abduction : COD_EndLevel {
  public Vector3 katPos;
  private float beamAlpha = 0;
  private float beam2Alpha = 0;
  public Material beamMat;
  public Transform beam;
  public Transform beam2;
  public Transform fader;
  public Texture2D[] idleFrames;

  /// <summary>
  /// Does not call the base Start, so endPos stays unset; this class moves the kat to katPos
  /// instead. The UV rewrite swaps u between 0 and 1 on the first four vertices, so the mesh needs
  /// at least four UVs.
  /// </summary>
  public override void Start() {
    levelMgr = (COD_LevelManager) GameObject.FindGameObjectWithTag("LevelManager").GetComponent(typeof(COD_LevelManager));

    Mesh mesh = ((MeshFilter) transform.GetComponent(typeof(MeshFilter))).mesh;
    Vector2[] uv = mesh.uv;
    uv[0] = new Vector2(1, 0);
    uv[1] = new Vector2(0, 0);
    uv[2] = new Vector2(1, 1);
    uv[3] = new Vector2(0, 1);
    mesh.uv = uv;

    StartCoroutine(Idle());
  }

  public virtual IEnumerator Idle() {
    var frameTime = 0.0f;
    var currentFrame = 0;

    while(true) {
      frameTime += Time.deltaTime;

      // Switches frame about six times per second. Resetting frameTime to zero rather than
      // subtracting drops the overshoot, so the real rate runs slightly under six. With four
      // frames the index goes 0, 1, 2, 3, 0, because it wraps once it passes Length - 2.
      if(frameTime > 1.0f / 6.0f) {
        if(currentFrame > idleFrames.Length - 2)
          currentFrame = 0;
        else
          currentFrame++;

        renderer.material.mainTexture = idleFrames[currentFrame];
        frameTime = 0;
      }
      
      yield return null;
    }
  }

	public override IEnumerator Enter(COD_KatMovement nkat) {
	  if(!entering) {
      entering = true;
  	  levelUI = (COD_UIMgr) FindObjectOfType(typeof(COD_UIMgr));

  	  if(levelUI != null) {
        levelUI.started = false;
	      StartCoroutine(levelUI.Ended());
	    }
	  
	    kat = nkat;
      kat.katEnabled = false;
      kat.acting = false;
      kat.target = Vector3.zero;
  		katAnim = (COD_Animator) kat.GetComponent(typeof(COD_Animator));
      kat.canPulse = false;
      kat.canMove = false;
      kat.acting = false;
	  
      yield return new WaitForSeconds(0.5f);
      
	    // Walks only when the move is purely horizontal and jumps whenever the heights differ. It
	    // does neither if x is within 0.1 and y matches exactly.
	    var xDiff = Mathf.Abs(kat.transform.position.x - katPos.x);
      var yDiff = Mathf.Abs(kat.transform.position.y - katPos.y);
      
      if(xDiff > 0.1f) {
  	    if(yDiff == 0)
  	      katAnim.Walk();
  	    else
          katAnim.Jump(0.4f);
      } else
  	    if(yDiff != 0)
          katAnim.Jump(0.4f);
    
      // Copying z lets the kat reach katPos exactly, which the equality loop in EnterProcess needs
      // in order to stop.
      katPos.z = kat.transform.position.z;
  	  StartCoroutine(EnterProcess());
    }
	}
  public override IEnumerator EnterProcess() {
    var progress = 0.0f;
    var sPos = kat.transform.position;
  
    // Lerp clamps frac at 1, so after about one second the kat lands exactly on katPos and the
    // loop ends.
    while(kat.transform.position != katPos) {
      var frac = progress / 1;
      kat.transform.position = Vector3.Lerp(sPos, katPos, frac);
      progress += 1 * Time.deltaTime;
      yield return null;
    }
  
    if(kat.direction != 1)
      kat.Flip();
  
    katAnim.Pause();
  
    yield return new WaitForSeconds(0.5f);
    var alpha = 0.0f;
  
    // Beam one reaches 0.75 alpha in about 0.75 s, beam two reaches 0.25 in about 1 s, and the
    // fader becomes opaque in about 0.2 s.
    while(alpha < 0.75f) {
      alpha += 1 * Time.deltaTime;
      beam.renderer.material.SetColor("_TintColor", new Vector4(0.05f, 1, 0, alpha));
      yield return null;
    }
    
    alpha = 0.0f;
    
    while(alpha < 0.25f) {
      alpha += 0.25f * Time.deltaTime;
      beam2.renderer.material.SetColor("_TintColor", new Vector4(0.3f, 0.9f, 0.1f, alpha));
      yield return null;
    }

    alpha = 0.0f;

    while(alpha < 1) {
      alpha += 5 * Time.deltaTime;
      var temp = fader.renderer.material.color;
      temp.a = alpha;
      fader.renderer.material.color = temp;
      yield return null;
    }
    
    // Hidden while the fader is fully opaque, and both beams are reset to zero alpha here. The
    // fade back out then shows the scene without the kat or the beams.
    renderer.enabled = false;
    kat.renderer.enabled = false;
    beam.renderer.material.SetColor("_TintColor", new Vector4(0.35f, 1, 0, 0));
    beam2.renderer.material.SetColor("_TintColor", new Vector4(0.35f, 1, 0, 0));
    
    while(alpha > 0) {
      alpha -= 2 * Time.deltaTime;
      var temp = fader.renderer.material.color;
      temp.a = alpha;
      fader.renderer.material.color = temp;
      yield return null;
    }
  
    yield return new WaitForSeconds(2);
    levelMgr.EndLevel();
  }
}
