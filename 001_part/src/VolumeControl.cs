/*
 * Shows and stores the music volume as a fraction from 0 to 1. Start reads the saved Volume, waits
 * one frame, takes the renderer width as maxWorld, then places the pointer in proportion to the
 * volume.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class VolumeControl : MonoBehaviour {
	
	public float maxWorld;
	private float volume;
	private MusicManager audioPlayer;
	public Transform pointer;
	
	public virtual IEnumerator Start (){
		audioPlayer = (MusicManager)Object.FindObjectOfType(typeof(MusicManager));
		volume = PlayerPrefs.GetFloat("Volume");
		yield return null;
		maxWorld = this.renderer.bounds.size.x;
		SetPointer();
	}
	
	public virtual void  SetPointer (){
		// With maxWorld 4 and a volume of 0.5, the pointer sits at local x 2.
		float newPos = maxWorld * volume;
		Vector3 pointerPos = pointer.transform.localPosition;
		pointerPos.x = newPos;
		pointer.transform.localPosition = pointerPos;
	}
	
	public virtual void  SetVolume (float vol){
		if(audioPlayer != null)
			audioPlayer.SetVolume(vol);
	}
	
	/// <summary>
	/// SetVolume only applies a value, while this method also remembers it and persists it.
	/// </summary>
	public virtual void  SaveVolume (float vol){
		volume = vol;
		SetVolume(volume);
		PlayerPrefs.SetFloat("Volume", volume);
	}
}
