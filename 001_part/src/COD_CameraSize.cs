/*
 * At start, screens narrower than 3:2 get an orthographic size of 15 / aspect, for example 11.25
 * at 4:3.
 */
using UnityEngine;

[System.Serializable]
public class COD_CameraSize : MonoBehaviour {
	
	public float aRat;
	
	public virtual void  Start (){
		float screenWidth = Screen.width;
		float screenHeight = Screen.height;
		aRat = (screenWidth / screenHeight);
		if(aRat < 1.5f){
			GetComponent<Camera>().orthographicSize = 15 / aRat;
		}
	}
}
