/*
 * A button that loads scene index 0 through the load manager, which Start finds by name.
 */
using UnityEngine;

[System.Serializable]
public class COD_QuitButton : MonoBehaviour {

	//--Variables-----

	private COD_LoadManager loadManager;




	//--Methods Standard-----

	public virtual void Start () {
		loadManager = GameObject.Find("LoadManager").GetComponent<COD_LoadManager>();
	}
	
	public virtual void Interact(){
		loadManager.LoadLevel(0);
	}
}
