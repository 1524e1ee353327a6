using UnityEngine;

[System.Serializable]
public class COD_Exit_Confirm : MonoBehaviour {
	private COD_ExitGame pScr;
	public virtual void  Start (){
		pScr = (COD_ExitGame)transform.parent.GetComponent(typeof(COD_ExitGame));
	}
	
	public virtual void  Interact (){
		// When not exiting the app, the dialog's parent receives QuitGame, ignored if no receiver
		// exists.
		if(!pScr.exitApp){
			pScr.transform.parent.SendMessage("QuitGame", SendMessageOptions.DontRequireReceiver);
		}
		else {
			Application.Quit();
		}
		
	}
}
