/*
 * Level exit trigger. When Enter runs with the kat, it disables the kat's controls and the level
 * UI, then moves the kat to a point below and to the left of the exit. It then hides the kat,
 * optionally emits flare particles, and asks the level manager to end the level. Update separately
 * pulses the alpha of an optional background. Subclasses such as Abduction override Start, Enter
 * and EnterProcess and share the protected state.
 */
using UnityEngine;
using System.Collections;

public class COD_EndLevel : MonoBehaviour {
  protected GameObject levelMgrObj;
  protected COD_LevelManager levelMgr;
  protected bool triggered;
  
  protected float alpha;
  protected float alphaTarget;
  protected bool fade;
  
  public Transform bg;
  public ParticleSystem flare;

  protected bool entering = false;
  protected Vector3 endPos;
  protected COD_KatMovement kat;
  protected COD_Animator katAnim;

  protected COD_UIMgr levelUI;

  public virtual void Start () {
    triggered = false;
    levelMgrObj = GameObject.FindGameObjectWithTag("LevelManager");
    levelMgr = (COD_LevelManager) levelMgrObj.GetComponent(typeof(COD_LevelManager));
  
    // Half a unit left of and one unit below the exit. Enter replaces z with the kat's z so that
    // the exact position check in EnterProcess can finish.
    endPos = new Vector3(transform.position.x - 0.5f, transform.position.y - 1, 0);
	}

	public virtual IEnumerator Enter(COD_KatMovement nkat) {
	  // The flag is never cleared here, so only the first entry acts. Enter and EnterProcess are
	  // iterators and run only when started as coroutines.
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
      
      var yDiff = Mathf.Abs(kat.transform.position.y - endPos.y);

      if(yDiff == 0)
	      katAnim.Walk();
	    else
        katAnim.Jump(0.4f);
    
      endPos.z = kat.transform.position.z;
	    StartCoroutine(EnterProcess());
    }
	}

	public virtual IEnumerator EnterProcess() {
    var progress = 0.0f;
    var sPos = kat.transform.position;
  
    while(kat.transform.position != endPos) {
      // Dividing by 0.5 makes the move take about half a second before Lerp clamps at endPos.
      var frac = progress / 0.5f;
      kat.transform.position = Vector3.Lerp(sPos, endPos, frac);
      progress += 1 * Time.deltaTime;
      yield return null;
    }
  
    katAnim.Pause();
    yield return new WaitForSeconds(0.5f);
  
    kat.renderer.enabled = false;
    
    // Emits two particles only when a flare is assigned.
    if(flare != null)
      flare.Emit(2);
      
    yield return new WaitForSeconds(2);
    levelMgr.EndLevel();
  }
	/// <summary>
	/// Empty hooks that subclasses may override.
	/// </summary>
	public virtual void Pause() {
	}
	public virtual void UnPause() {
	}

	public virtual void Update () {
	  if(bg != null) {
  	  alpha = Mathf.MoveTowards(alpha, alphaTarget, 0.5f * Time.deltaTime);
  	  
  	  // Alpha starts at 0 with a target of 0, so the first frame sets the target to 0.2. After
  	  // that it swings between 0.2 and 0.75 at 0.5 per second, about 1.1 s per leg.
  	  if(alpha == alphaTarget)
  	    if(fade) {
  	      fade = false;
  	      alphaTarget = 0.75f;
  	    } else {
  	      fade = true;
  	      alphaTarget = 0.2f;
  	    }
      
      var temp = bg.renderer.material.color;
  	  temp.a = alpha;
  	  bg.renderer.material.color = temp;
    }
	}
}
