/*
 * Runs the grandparent UI manager's CloseInventory coroutine on this button's own component when
 * interacted with.
 */
using UnityEngine;

[System.Serializable]
public class COD_Button_CloseInventory : MonoBehaviour {
	private COD_UIMgr pScr;
	public virtual void  Start (){
		pScr = (COD_UIMgr)transform.parent.parent.GetComponent(typeof(COD_UIMgr));
	}
	
	public virtual void  Interact (){
		StartCoroutine(pScr.CloseInventory());
	}
}
