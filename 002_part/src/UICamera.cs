using UnityEngine;

/// <summary>
/// Publishes screen and DPI values to Utilities in Awake, so other scripts' Start methods can read
/// them.
/// </summary>
public class UICamera : MonoBehaviour {
	//value for testing on windows builds
	public float testDPI;
	
	float dpi;
	public bool screenSize; //is the global value to be matched to the screen size?
	
	public float height;
	public float width;
	
	public float aRat;
	
	void Awake(){
		if (Application.platform == RuntimePlatform.WindowsPlayer){
			// On the Windows player the DPI comes from testDPI.
			dpi = Mathf.Clamp(testDPI, 72, 480);
		}else{
			dpi = Mathf.Clamp(Screen.dpi, 72, 480);
		}
		
		float sHeight = Screen.height;
		float sWidth = Screen.width;
		
		aRat = sWidth / sHeight;
		
		if (screenSize){
			// In screen-size mode one world unit equals one pixel.
			camera.orthographicSize = sHeight / 2f;
			height = camera.pixelHeight;
			width = camera.pixelWidth;
		}else{
			height = 2f * camera.orthographicSize;
			width = height * aRat;
		}
		
		Utilities.aRat = aRat;
		// Scale is 1 at 160 dpi; for example 240 dpi gives 1.5.
		Utilities.scale = 1 * (this.dpi / 160f); //1.0 for 800, 1.5 for HD
		Utilities.dpi = dpi;
		Utilities.dpc = dpi / 2.54f;
		// widthP and heightP are one percent of the camera view in world units.
		Utilities.widthP = width/100;
		Utilities.heightP = height/100;
		Utilities.uiCam = this;
	}
}
