using UnityEngine;

///////////////////////////////////////////////////////////
/// COD_RotateItem.cs
/// 
/// This class communicates rotation signals to COD_Katapult.cs script.
///



[System.Serializable]
public class COD_RotateItem : MonoBehaviour {
	private COD_Katapult pScr;
	
	// Use this for initialization
	public virtual void  Start (){
		// Requires the script two levels up (grandparent) to carry COD_Katapult; otherwise pScr
		// stays null and Down throws.
		pScr = (COD_Katapult)this.transform.parent.parent.GetComponent(typeof(COD_Katapult)); // Fetch parent script
		
	}//End Start
	
	public virtual void  Down (){
		// Fires once per press; Up does nothing, so holding the button never repeats the rotation.
		pScr.Rotate(); // When button is pressed, tell the main script to rotate the play map
		
	}//End Down
	
	public virtual void  Up (){
		
		
	}//End Up
	
	
}//End Class
