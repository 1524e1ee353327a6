/*
 * Forwards an interaction to the grandparent UI manager's Back, passing this button's parent
 * panel.
 */
using UnityEngine;

[System.Serializable]
public class COD_Button_Back : MonoBehaviour {
	
	private COD_UIMgr pScr;
	public virtual void  Start (){
		pScr = (COD_UIMgr)transform.parent.parent.GetComponent(typeof(COD_UIMgr));
	}
	
	public virtual void  Interact (){
		pScr.Back(transform.parent.gameObject);
	}
}
