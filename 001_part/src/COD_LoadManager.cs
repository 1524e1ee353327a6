/*
 * Runs level changes behind a fade made by two UI panels, the left and the right. On every level
 * load, and once from Awake for the first scene, it resets the Utilities modifiers and timescale
 * and sits one unit past the UI camera's z. For levels above 0 it fades the panels from opaque to
 * clear; for level 0 it hides them. LoadLevel fades out any MusicManager, fades the panels to
 * opaque and then loads the level.
 */
using System;
using System.Collections;
using UnityEngine;
[Serializable]
public class COD_LoadManager : MonoBehaviour {
	public bool debug;
	private GameObject cameraObj;
	private COD_CameraControl cameraScr;
	private UICamera uiCamera;
	private float alpha;
	private bool fade = false;
	private bool fadeOut;
	private int targetLevel;
	public bool loading;
	public bool skipIntro;
	private float lastTime;
	private float currentTime;
	private float deltaTime;
	public UIPanel left;
	public UIPanel right;
	public virtual void Awake() {
		OnLevelWasLoaded(Application.loadedLevel);
	}
	public virtual void OnLevelWasLoaded(int level) {
		// In debug mode the object is not kept across loads, so each scene uses its own copy.
		if (!debug) DontDestroyOnLoad(transform.gameObject);
		Utilities.menuModifier = 0;
		Utilities.buildModifier = 0;
		Utilities.UpdateTimescale();
		uiCamera = (UICamera) FindObjectOfType(typeof(UICamera));
		transform.position = new Vector3(0, 0, uiCamera.transform.position.z + 1);
		Screen.sleepTimeout = -1;
		left.Regenerate();
		right.Regenerate();
		if (level > 0) {
			var stored = PlayerPrefs.GetInt("CurrentLevel");
			// Only the highest level reached is stored; with 3 stored, loading level 2 leaves 3.
			if (level > stored) PlayerPrefs.SetInt("CurrentLevel", level);
			StartCoroutine(Fade(0, false, 0));
			right.collider.enabled = false;
			left.collider.enabled = false;
		} else {
			right.collider.enabled = false;
			left.collider.enabled = false;
			right.renderer.enabled = false;
			left.renderer.enabled = false;
		}
		loading = false;
	}
	public virtual void LoadLevel(int level) {
		var mm = (MusicManager) FindObjectOfType(typeof(MusicManager));
		if (mm != null) StartCoroutine(mm.EndPlaying());
		StartCoroutine(Fade(1, true, level));
	}
	/// <summary>
	/// Sets alpha and the Load call; both fade directions share the state, so starting a second
	/// Fade while one runs makes them fight over it.
	/// </summary>
	public virtual IEnumerator Fade(float tgt, bool load, int lvl) {
		// The fade starts at the other end: a target of 0 starts fully opaque at 1.
		alpha = 1 - tgt;
		right.collider.enabled = true;
		left.collider.enabled = true;
		var rc = right.renderer.material.color;
		rc.a = alpha;
		right.renderer.material.color = rc;
		var lc = left.renderer.material.color;
		lc.a = alpha;
		left.renderer.material.color = lc;
		right.renderer.enabled = true;
		left.renderer.enabled = true;
		yield return null;
		// The start time is read after one yielded frame, so the first step does not count the
		// time spent before it.
		lastTime = Time.realtimeSinceStartup;
		while (alpha != tgt) {
			currentTime = Time.realtimeSinceStartup;
			deltaTime = currentTime - lastTime;
			var rc2 = right.renderer.material.color;
			rc2.a = alpha;
			right.renderer.material.color = rc2;
			var lc2 = left.renderer.material.color;
			lc2.a = alpha;
			left.renderer.material.color = lc2;
			// Moves alpha by elapsed real seconds, so a full fade takes about one second even when
			// the timescale is zero, and it stops exactly on the target.
			alpha = Mathf.MoveTowards(alpha, tgt, deltaTime);
			lastTime = currentTime;
			yield return null;
		}
		if (load) Load(lvl);
		else {
			left.collider.enabled = false;
			right.collider.enabled = false;
			right.renderer.enabled = false;
			left.renderer.enabled = false;
		}
	}
	public virtual void Load(int level) {
		Application.LoadLevel(level);
	}
}
