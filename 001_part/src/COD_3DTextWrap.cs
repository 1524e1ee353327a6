/*
 * An empty component with no fields and no behaviour of its own.
 */
using UnityEngine;

[System.Serializable]
public class COD_3DTextWrap : MonoBehaviour {
}
