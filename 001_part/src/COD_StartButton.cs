/*
 * When interacted with, opens level select through MMJS if the Level_2_Unlocked preference is 1 or
 * levelSelect is set; otherwise it loads level 1 through LoadManager.
 */
using UnityEngine;

[System.Serializable]
public class COD_StartButton : MonoBehaviour
{
	public bool levelSelect;
	private MMJS menuMgr;
	public COD_LoadManager loadMgr;
	
	public void Start()
	{
		menuMgr = (MMJS)GameObject.Find("UI").GetComponent(typeof(MMJS));
		loadMgr = (COD_LoadManager)GameObject.Find("LoadManager").GetComponent(typeof(COD_LoadManager));
	}
		
	
	public void Interact(Vector2 impact)
	{
		if(PlayerPrefs.GetInt("Level_2_Unlocked") == 1 || levelSelect)
			menuMgr.ToLS();
		else
			loadMgr.LoadLevel(1);
	}
}
