/*
 * At start, sets the material's alpha to 0.85 and keeps its colour.
 */
using UnityEngine;

[System.Serializable]
public class MenuExit : MonoBehaviour {
    public void Start() {
		renderer.material.color = new Color (transform.renderer.material.color.r, transform.renderer.material.color.g, transform.renderer.material.color.b, 0.85f);
    }
}
