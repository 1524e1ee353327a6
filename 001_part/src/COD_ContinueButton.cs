/*
 * Loads the level stored under the CurrentLevel preference when interacted with, and re-reads that
 * value each time the button is enabled.
 */
using UnityEngine;

[System.Serializable]
public class COD_ContinueButton : MonoBehaviour
{
	private int currentLevel;
	public COD_LoadManager loadMgr;

	public void OnEnable()
	{
		Start();
	}
	
	public void Start()
	{
		currentLevel = PlayerPrefs.GetInt("CurrentLevel");
		GameObject loadobj = GameObject.Find("LoadManager");
		// If no object named LoadManager exists, loadMgr keeps whatever was assigned in the
		// inspector.
		if(loadobj != null)
		loadMgr = (COD_LoadManager)loadobj.GetComponent(typeof(COD_LoadManager));
	}
		
	
	public void Interact(Vector2 impact)
	{
		loadMgr.LoadLevel(currentLevel);
	}
}
