/*
 * Sets up a confirmation dialog: it tints its material to 90 percent opacity, fills ExitText with
 * a quit-app or quit-level prompt chosen by exitApp, then hides itself until shown.
 */
using UnityEngine;

[System.Serializable]
public class COD_ExitGame : MonoBehaviour {
	private TextMesh text;
	public bool exitApp;

	public virtual void  Start (){
		Color tint = transform.renderer.material.color;
		tint.a = 0.9f;
		transform.renderer.material.color = tint;
		text = (this.transform.FindChild("ExitText").GetComponent(typeof(TextMesh)) as TextMesh);
		if(exitApp)
			text.text = "Are you sure you want to exit?";
		else
			text.text = "Quit level and return to main menu?";
		this.gameObject.SetActive(false);
	}
}
