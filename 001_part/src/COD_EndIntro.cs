/*
 * Passes an interaction on to the linked intro manager's EndIntro.
 */
using UnityEngine;

[System.Serializable]
public class COD_EndIntro : MonoBehaviour {

	public COD_LevelIntro mgr;

	public virtual void Interact() {
		mgr.EndIntro();
	}
}
