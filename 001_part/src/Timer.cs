/*
 * Each Update stores the real time since the last Update in Utilities.deltaTime, unaffected by the
 * timescale.
 */
using System;
using UnityEngine;
[Serializable]
public class Timer : MonoBehaviour {
	private float lastTime;
	public virtual void Update() {
		Utilities.deltaTime = Time.realtimeSinceStartup - lastTime;
		lastTime = Time.realtimeSinceStartup;
	}
}
