/*
 * While held, moves the slider along x by minus the input manager's nDP each frame, clamps it to
 * 0..maxWorld and applies position / maxWorld as the live volume. Up ends the loop, after which
 * Slide saves the final fraction.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class VolumeSlider : MonoBehaviour {
	
	public VolumeControl volControl;
	
	private bool down;
	private COD_InputManager iMgr;
	private float frac;
	
	public virtual void  Start (){
		iMgr = (COD_InputManager)FindObjectOfType(typeof(COD_InputManager));
	}
	
	public virtual void  Interact (){
		print("Down");
		down = true;
		StartCoroutine(Slide());
	}
	
	public virtual void  Up (){
		down = false;
	}
	
	public virtual IEnumerator Slide (){
		while (down) {
			Vector3 sliderPos = transform.localPosition;
			sliderPos.x = transform.localPosition.x - iMgr.nDP.x;
			transform.localPosition = sliderPos;
			sliderPos = transform.localPosition;
			sliderPos.x = Mathf.Clamp(transform.localPosition.x, 0, volControl.maxWorld);
			transform.localPosition = sliderPos;
			// At x 3 with a maxWorld of 4, the volume is 0.75.
			frac = transform.localPosition.x / volControl.maxWorld;
			volControl.SetVolume(frac);
			yield return null;
		}
		print("End");
		frac = transform.localPosition.x / volControl.maxWorld;
		volControl.SaveVolume(frac);
	}
}
