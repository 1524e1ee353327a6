using UnityEngine;

////////////////////////////////////////////
/// COD_RigidBody.cs
/// 
///This class checks if rigid body is moving
///


[System.Serializable]
public class COD_RigidBody : MonoBehaviour { 
	
	bool moved = true;
	Rigidbody rBody; 
	Vector3 position; // Object position
	Vector3 lastPosition; // Last position val
	public bool sleeping; 
	// Use this for initialization
	//
	//Run 2x per second for performance
	public virtual void  Start (){
		
		rBody = (Rigidbody)this.transform.GetComponent(typeof(Rigidbody)); // Get RigidBody
		InvokeRepeating("CheckMovement", 0, 0.5f); // Run check movement every half second, start straight away
		
		
	}//Start
	
	public virtual void  CheckMovement (){
		
		position = this.transform.position; // store current position
		// Exact Vector3 equality within Unity's small tolerance, so any drift between two checks
		// half a second apart counts as moving.
		if(position == lastPosition) // If position equals last position
			sleeping = true; // It's stopped
		else // Otherwise
			sleeping=false; // Not stopped
    	// Re-read after the compare so the next check measures the following half second.
    	lastPosition = this.transform.position; // Store current position at the last position
	}//CheckMovement
	
	
	
}//CODRigidBody
