/*
 * Starts Rescue on any entering collider that has a COD_KatMovement, and ignores other colliders.
 */
using UnityEngine;

[System.Serializable]
public class Lightning : MonoBehaviour {

	private COD_KatMovement kat;

	public virtual void OnTriggerEnter (Collider col) {
		kat = (COD_KatMovement) col.transform.GetComponent(typeof(COD_KatMovement));
		if( kat != null )
			StartCoroutine( kat.Rescue() );
	}
}
