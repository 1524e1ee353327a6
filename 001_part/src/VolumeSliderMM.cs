/*
 * Drags a volume knob along its local x axis while pressed, applies the volume live, and saves it
 * once the press ends.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class VolumeSliderMM : MonoBehaviour
{
	public VolumeControl volControl;
	private bool down;
	private COD_MenuInput iMgr;
	private float frac;
	
	public void Start()
	{
		iMgr = (COD_MenuInput)FindObjectOfType(typeof(COD_MenuInput));
	}
	
	public void Interact()
	{
		down = true;
		StartCoroutine(Slide());
	}
	
	public void Up()
	{
		down = false;
	}
	
	public IEnumerator Slide()
	{
		// Each frame moves the knob by the input's nDP.x and clamps x to the range 0 to maxWorld.
		// It then sets the volume to x / maxWorld, so with maxWorld 2 and x 0.5 that gives 0.25.
		while(down)
		{
			// nDP is previous minus current position, so subtracting it moves the knob with the
			// pointer.
			float newX = transform.localPosition.x - iMgr.nDP.x;
			Vector3 position = transform.localPosition;
			position.x = newX;
			transform.localPosition = position;
			print(iMgr.dP.x);
			float clampedX = Mathf.Clamp(transform.localPosition.x, 0, volControl.maxWorld);
			position = transform.localPosition;
			position.x = clampedX;
			transform.localPosition = position;
			
			frac = transform.localPosition.x / volControl.maxWorld;
			volControl.SetVolume(frac);
			yield return null;
		}
	
		// After Up clears down, the final fraction is saved once.
		frac = transform.localPosition.x / volControl.maxWorld;
		volControl.SaveVolume(frac);
	}
}
