/*
 * Holds a public width value and has no behaviour of its own.
 */
using UnityEngine;

[System.Serializable]
public class COD_ButtonStats : MonoBehaviour {
	public float width;
}
