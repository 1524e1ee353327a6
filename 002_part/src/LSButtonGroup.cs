/*
 * Places up to eight panels in two rows of four, at y 25 and -8, set symmetrically about the
 * centre. The spacing grows with a gap taken from the screen width.
 */
using UnityEngine;

public class LSButtonGroup : MonoBehaviour {
	public UIPanel b1;
	public UIPanel b2;
	public UIPanel b3;
	public UIPanel b4;
	public UIPanel b5;
	public UIPanel b6;
	public UIPanel b7;
	public UIPanel b8;

	void Start(){
		float buttonWidth = 120f * Utilities.heightP;
		float screenWidth = Utilities.aRat * Utilities.uiCam.height;
		// The gap is the screen width minus one button width, split into six and converted back to
		// height-percent units by dividing by heightP.
		float gap = (screenWidth - buttonWidth) / 6f / Utilities.heightP;

		if (b1 != null){
			b1.offset = new Vector2(-45f - 1.5f * gap, 25f);
			b1.Regenerate();
		}

		if (b2 != null){
			b2.offset = new Vector2(-15f - gap / 2f, 25f);
			b2.Regenerate();
		}

		if (b3 != null){
			b3.offset = new Vector2(15f + gap / 2f , 25f);
			b3.Regenerate();
		}

		if (b4 != null){
			b4.offset = new Vector2(45f + 1.5f * gap, 25f);
			b4.Regenerate();
		}

		if (b5 != null){
			b5.offset = new Vector2(-45f - 1.5f * gap, -8f);
			b5.Regenerate();
		}

		if (b6 != null){
			b6.offset = new Vector2(-15f - gap / 2f, -8f);
			b6.Regenerate();
		}

		if (b7 != null){
			b7.offset = new Vector2(15f + gap / 2f , -8f);
			b7.Regenerate();
		}

		if (b8 != null){
			b8.offset = new Vector2(45f + 1.5f * gap, -8f);
			b8.Regenerate();
		}
	}
}
