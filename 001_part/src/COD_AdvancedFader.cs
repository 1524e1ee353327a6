/*
 * Fades the alpha of a GUITexture, or of the renderer's material when mesh is set, toward a target
 * value and then runs an optional callback. Start reads the starting alpha. Fade sets whether the
 * object can be hit, stores the speed, target and callback, and starts FadeProcess, which moves
 * alpha each frame. Alpha stays in a field between fades, so each fade picks up where the last one
 * stopped.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class COD_AdvancedFader : MonoBehaviour {

	public bool mesh;
	private bool fade;
	private float alpha;
	private float speed;
	private float target;
	private Boo.Lang.ICallable postProcess;
	
	private float lastTime;
	private float currentTime;
	private float deltaTime;
	
	
	public COD_AdvancedFader(){
		speed = 1f;
	}
	
	public void Start(){
		if(!mesh){
			// The GUI version is stretched over the whole screen.
			alpha = guiTexture.color.a;
			guiTexture.pixelInset = new Rect(0, 0, Screen.width, Screen.height);
		} else {
			alpha = renderer.material.color.a;
			// A mesh that starts fully transparent also starts with its collider off.
			if(alpha == 0)
				collider.enabled = false;
		}
	}
	
	public void Fade(float tgt, float spd, Boo.Lang.ICallable func, bool col){
		// Without a mesh, col picks the layer: layer 2 is Unity's Ignore Raycast layer and 0 is
		// Default. With a mesh, col turns the collider on or off.
		if(!mesh)
			if(!col)
				gameObject.layer = 2;
			else
				gameObject.layer = 0;
		else 
			if(!col)
				collider.enabled = false;
			else 
				collider.enabled = true;

		speed = spd;
		target = tgt;
		postProcess = func;
		StartCoroutine(FadeProcess());
	}
	
	public IEnumerator FadeProcess (){
		fade = true;
		
		// Real time is used, so the fade still runs when Time.timeScale is 0.
		lastTime = Time.realtimeSinceStartup;
		
		while(fade){
			
			currentTime = Time.realtimeSinceStartup;
			deltaTime = currentTime - lastTime;
			
			if(!mesh)
				guiTexture.color = new Color(guiTexture.color.r, guiTexture.color.g, guiTexture.color.b, alpha);
			else 
				renderer.material.color = new Color(renderer.material.color.r, renderer.material.color.g, renderer.material.color.b, alpha);
			
			// MoveTowards never goes past target, so the equality test below is reached. For
			// example, going from 0 to 0.5 at speed 1 takes about 0.5 s.
			alpha = Mathf.MoveTowards(alpha, target, speed*deltaTime);
			
			if(alpha == target){
				fade = false;
				// The callback runs before the last colour write below. A callback that calls Fade
				// starts a new coroutine while this one is finishing.
				if(postProcess != null)
					postProcess.Call(new object[0]);
			}
			
			lastTime = currentTime;
			
			yield return null;
		}
		
		// The loop wrote the alpha from before the last step, so this write sets the exact target.
		if(!mesh)
			guiTexture.color = new Color(guiTexture.color.r, guiTexture.color.g, guiTexture.color.b, target);
		else 
			renderer.material.color = new Color(renderer.material.color.r, renderer.material.color.g, renderer.material.color.b, target);
	}
}
