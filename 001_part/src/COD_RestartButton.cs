/*
 * A button that reloads the current scene. It sets skipIntro first, so the level manager begins
 * its start sequence straight away and the intro does not play.
 */
using UnityEngine;

[System.Serializable]
public class COD_RestartButton : MonoBehaviour {

	//--Variables-----

	private COD_LoadManager loadManager;




	//--Methods Standard-----

	public virtual void Start () {
		loadManager = GameObject.Find("LoadManager").GetComponent<COD_LoadManager>();
	}
	
	public virtual void Interact(){
		loadManager.skipIntro = true;
		loadManager.LoadLevel(Application.loadedLevel);
	}

}
