/*
 * Pops an element in from nothing. Hide shrinks it to zero scale, and FadeIn can set the material
 * alpha to the target, then lets Update grow the scale toward 1 at 3 units per second.
 */
using UnityEngine;

[System.Serializable]
public class COD_FadeScore : MonoBehaviour {

	//Variables-----
	private bool fading;
	public bool hasAlpha;




	//--Methods Standard-----

	public virtual void Hide(){
		transform.localScale = new Vector3(0,0,0);
	}












	//--Publics-----

	public virtual void FadeIn(float target){
		if(hasAlpha){
			Color color = renderer.material.color;
			color.a = target;
			renderer.material.color = color;
		}
		fading = true;
	}


	public virtual void Update(){
		if(fading){
			transform.localScale = Vector3.MoveTowards(transform.localScale, new Vector3(1,1,1), 3 * Time.deltaTime);
			// Vector3.MoveTowards returns the target exactly once it is in reach, so this equality
			// check does end the growth.
			if(transform.localScale == new Vector3(1,1,1)){
				fading = false;
			}
		}
	}
}
