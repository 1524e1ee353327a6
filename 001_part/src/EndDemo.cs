/*
 * Button actions: BuyGame opens a fixed URL, and Exit loads scene index 0.
 */
using UnityEngine;

[System.Serializable]
public class EndDemo : MonoBehaviour {
	public virtual void  BuyGame (){
		Application.OpenURL("market://details?id=com.GarroNor.Kat");
	}
	
	public virtual void  Exit (){
		Application.LoadLevel(0);
	}
}
