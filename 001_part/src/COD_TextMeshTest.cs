/*
 * On start, sets this object's TextMesh to a fixed string; Update does nothing.
 */
using System;
using UnityEngine;
[Serializable]
public class COD_TextMeshTest : MonoBehaviour {
	public virtual void Start() {
		var tm1 = (TextMesh) transform.GetComponent(typeof(TextMesh));
		tm1.text = "Derpy herpy derpy doo :D";
	}
	public virtual void Update() {
	}
}
