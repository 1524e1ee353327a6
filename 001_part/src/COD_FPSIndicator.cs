using UnityEngine;

[System.Serializable]
public class COD_FPSIndicator : MonoBehaviour {
	
	private float updateInterval;
	private float accum;
	private float frames;
	private float timeleft;
	private string fpsString;
	
	public COD_FPSIndicator() {
		updateInterval = 0.5f;
	}
	
	public void Start() {
		timeleft = updateInterval;
	}
	
	// Update is called once per frame
	public void Update () {
		timeleft -= Time.deltaTime;
		// Averages per-frame rates scaled by timeScale, so a paused frame, with no delta, counts 0.
		accum += Time.deltaTime > 0 ? Time.timeScale / Time.deltaTime : 0;
		++frames;
		
		// Interval ended - update GUI text and start new interval
		if (timeleft <= 0.0) {
			fpsString = "FPS: " + (accum / frames).ToString("f2");	
			timeleft = updateInterval;
			accum = 0.0F;
			frames = 0;
		}
	}
	
	public void OnGUI(){
		GUI.Label(new Rect(Screen.width - 78, 7, 100, 50), fpsString);
	}
}
