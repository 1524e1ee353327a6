/*
 * Fades the global listener volume in from its current level to the saved "Volume" preference on
 * start. EndPlaying fades it out to zero, and SetVolume sets it at once. Both fades take about one
 * second of real time. currentVol is shared, so a fade-out begins from wherever the fade-in
 * stopped.
 */
using System;
using System.Collections;
using UnityEngine;
[Serializable]
public class MusicManager : MonoBehaviour {
	private AudioSource audioSource;
	private AudioListener audioListener;
	private float maxVol;
	private float currentVol;
	public virtual void Start() {
		audioSource = (AudioSource) GetComponent(typeof(AudioSource));
		audioListener = (AudioListener) GetComponent(typeof(AudioListener));
		StartCoroutine(StartPlaying());
	}
	public virtual IEnumerator StartPlaying() {
		AudioListener.volume = currentVol;
		maxVol = PlayerPrefs.GetFloat("Volume");
		audioSource.Play();
		float frac = 0;
		float progress = 0;
		var lTime = Time.realtimeSinceStartup;
		while (currentVol != maxVol) {
			var dTime = Time.realtimeSinceStartup - lTime;
			// frac is the real seconds counted up to the last frame, so with maxVol 0.8, half a
			// second in gives 0.4; Lerp clamps past one second.
			frac = (progress / 1);
			progress += dTime;
			currentVol = Mathf.Lerp(0, maxVol, frac);
			AudioListener.volume = currentVol;
			lTime = Time.realtimeSinceStartup;
			yield return null;
		}
		AudioListener.volume = maxVol;
	}
	public virtual IEnumerator EndPlaying() {
		// COD_LoadManager runs this coroutine on itself, so this call stops only a fade-in still
		// running here.
		StopAllCoroutines();
		var sVol = currentVol;
		float frac = 0;
		float progress = 0;
		var lTime = Time.realtimeSinceStartup;
		while (currentVol != 0) {
			var dTime = Time.realtimeSinceStartup - lTime;
			frac = (progress / 1);
			progress += dTime;
			currentVol = Mathf.Lerp(sVol, 0, frac);
			AudioListener.volume = currentVol;
			lTime = Time.realtimeSinceStartup;
			yield return null;
		}
		AudioListener.volume = 0;
	}
	public virtual void SetVolume(float vol) {
		currentVol = vol;
		maxVol = vol;
		AudioListener.volume = maxVol;
	}
}
