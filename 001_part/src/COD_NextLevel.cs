/*
 * A button that loads the next scene. Start finds the level manager by tag and the load manager by
 * name. Interact passes the level manager's nextLevel, which is the loaded index plus one, to the
 * load manager.
 */
using UnityEngine;

[System.Serializable]
public class COD_NextLevel : MonoBehaviour {

	//--Variables-----
	private GameObject levelMgrObj;
	private COD_LevelManager levelMgr;

	private COD_LoadManager loadManager;



	//--Methods Standard-----

	public virtual void Start () {
		
		levelMgrObj = GameObject.FindGameObjectWithTag("LevelManager");

		loadManager = GameObject.Find("LoadManager").GetComponent<COD_LoadManager>();

		levelMgr = levelMgrObj.GetComponent<COD_LevelManager>();
	}
	
	public virtual void Interact(){
		loadManager.LoadLevel(levelMgr.nextLevel);
	}
}
