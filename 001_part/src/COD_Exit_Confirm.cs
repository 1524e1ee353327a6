using UnityEngine;

[System.Serializable]
public class COD_Exit_Confirm : MonoBehaviour {
	private COD_ExitGame pScr;
	public virtual void  Start (){
		pScr = ((COD_ExitGame) (object) this.transform.parent.GetComponent(typeof(COD_ExitGame)));
	}
	
	public virtual void  Interact (){
		// When not exiting the app, the dialog's parent receives Quit, ignored if no receiver
		// exists.
		if(!pScr.exitApp){
			pScr.transform.parent.SendMessage("Quit", SendMessageOptions.DontRequireReceiver);
		}
		else {
			Application.Quit();
		}
		
	}
}
