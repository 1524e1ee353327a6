using UnityEngine;

[System.Serializable]
public class COD_Exit_Cancel : MonoBehaviour {
	private COD_UIMgr pScr;
	public virtual void  Start (){
		pScr = ((COD_UIMgr) (object) this.transform.parent.parent.GetComponent(typeof(COD_UIMgr)));
	}
	
	public virtual void  Interact (){
		// Hides the dialog first; the flag is cleared only if a manager was found.
		transform.parent.gameObject.SetActive(false);
		if(pScr != null){
			pScr.exitMenu = false;
		}
		
	}
}
