/*
 * Calls StartGame on the UI manager cached from the grandparent in Start when interacted with.
 */
using UnityEngine;

[System.Serializable]
public class COD_Button_StartGame : MonoBehaviour {
	private COD_UIMgr pScr;
	public virtual void  Start (){
		pScr = (COD_UIMgr)transform.parent.parent.GetComponent(typeof(COD_UIMgr));
	}
	
	public virtual void  Interact (){
		pScr.StartGame();
	}
}
