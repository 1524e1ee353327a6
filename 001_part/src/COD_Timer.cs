/*
 * Shows elapsed time on the attached TextMesh as minutes and zero-padded seconds. UpdateTime does
 * nothing until Start has found the TextMesh.
 */
using UnityEngine;

[System.Serializable]
public class COD_Timer : MonoBehaviour {

	private int fixedTime;
	private int minutes;
	private int seconds;
	private TextMesh textMesh;

	public virtual void Start () {
		textMesh = GetComponent(typeof(TextMesh)) as TextMesh;
	}


	public virtual void UpdateTime(float time){
		if (textMesh != null) {
			// For example, 125.7 seconds floors to 125, which is 2 minutes and 5 seconds, so the
			// text reads "Time: 2:05".
			fixedTime = (int)Mathf.Floor(time);
			minutes = Mathf.FloorToInt(fixedTime / 60);
			seconds = fixedTime % 60;
			textMesh.text = "Time: " + minutes + ":" + seconds.ToString("00");
		}
	}
}
