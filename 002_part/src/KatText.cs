/*
 * Resizes its background panel to maxWidth after each text change.
 */
using UnityEngine;

public class KatText : UIText {
	public UIPanel bg;
	public UIPanel left;

	public override void ChangeText(string newText){
		base.ChangeText(newText);
		bg.width = maxWidth;
		bg.Regenerate();
		left.Regenerate();
	}
}
