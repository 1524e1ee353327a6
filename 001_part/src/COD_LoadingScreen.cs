using UnityEngine;

[System.Serializable]
public class COD_LoadingScreen : MonoBehaviour
{
	
	private bool loaded;

		// Initialize
		//============
	public void Awake ()
	{
		// Forced on in Awake so the splash is drawn before the first Update.
		renderer.enabled = true;
		loaded = false;
	}
	
	public void Start ()
	{

	}
	
		// Per Frame
		//===========
	public void Update ()
	{
		// The first Update only sets the flag; the object is destroyed on the second, so one frame
		// renders.
		if(loaded)
		{
			Destroy(gameObject);
			loaded = false;
		}
		//Delay 2 frames to force splash art to show
		loaded = true;
	}
	
	
	public void Loaded ()
	{
		
	}
}
