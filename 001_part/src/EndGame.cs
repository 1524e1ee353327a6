/*
 * End loads level 0 through the scene's COD_LoadManager, and does nothing when none was found.
 */
using UnityEngine;

[System.Serializable]
public class EndGame : MonoBehaviour
{
	private COD_LoadManager loadMgr;
	
	public void Start()
	{
		loadMgr = FindObjectOfType(typeof(COD_LoadManager)) as COD_LoadManager;
	}
	
	public void End()
	{
		if(loadMgr != null)
			loadMgr.LoadLevel(0);
	}
}
