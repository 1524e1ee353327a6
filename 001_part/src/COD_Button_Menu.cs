/*
 * Provides an Interact method for this button whose body performs no action.
 */
using UnityEngine;

[System.Serializable]
public class COD_Button_Menu : MonoBehaviour {
	public virtual void  Interact (){

	}
}
