/*
 * Fades a GUITexture between alpha 0 and 0.5 each frame. Fade is ignored while a fade is already
 * running, and fading out disables the texture once it reaches 0.
 */
using UnityEngine;

[System.Serializable]
public class COD_Fader : MonoBehaviour {
	private float alpha;
	private float speed;
	private bool fadeIn;
	private bool fadeOut;
	
	public COD_Fader(){
		speed = 1f;
	}
	
	public void Start(){
		alpha = guiTexture.color.a;
	}
	
	public void Fade (int dir, float newSpeed){
		if(fadeIn == false && fadeOut == false){
			speed = newSpeed;
			if(dir == 1){
				// Fading out moves the object to layer 2, Unity's Ignore Raycast layer.
				gameObject.layer = 1;
				fadeIn = true;
				guiTexture.enabled = true;
			}else{
				gameObject.layer = 2;
				fadeOut = true;
			}
		}
	}
	
	public void Update(){
		guiTexture.color = new Color(guiTexture.color.r, guiTexture.color.g, guiTexture.color.b, alpha);
		
		if(fadeIn){
			alpha += speed*Time.deltaTime;
			// Clamping to 0 to 0.5 makes the exact equality tests reachable.
			alpha = Mathf.Clamp(alpha, 0f, 0.5f);
			if(alpha == 0.5f)
				fadeIn = false;
		}
		
		if(fadeOut){
			alpha -= speed*Time.deltaTime;
			alpha = Mathf.Clamp(alpha, 0f, 0.5f);
			if(alpha == 0f){
				fadeOut = false;
				guiTexture.enabled = false;
			}
		}
	}
}
