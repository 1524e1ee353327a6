using UnityEngine;

[System.Serializable]
public class COD_Exit_Cancel : MonoBehaviour {
	private COD_UIMgr pScr;
	public virtual void  Start (){
		pScr = (COD_UIMgr)transform.parent.parent.GetComponent(typeof(COD_UIMgr));
	}
	
	public virtual void  Interact (){
		// In a level the manager's HideExit hides the dialog and undoes the menu's pause.
		if(pScr != null){
			pScr.HideExit();
		}
		transform.parent.gameObject.SetActive(false);
		
	}
}
