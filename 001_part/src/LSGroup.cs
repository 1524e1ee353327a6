/*
 * Reports presses and releases on the group background to LSManager as the start and end of a
 * drag.
 */
using UnityEngine;

[System.Serializable]
public class LSGroup : MonoBehaviour {
	
	public LSManager mgr;
	
	public void Down(Vector2 impact){
		mgr.Drag ();
	}
	
	public void Up (Vector2 exit){
		mgr.EndDrag ();
	}
}
