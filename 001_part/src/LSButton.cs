/*
 * A level-select button. Start reads the level's unlock flag and score from PlayerPrefs, marks the
 * earned star children, and builds one or two digit labels from prefab using the atlas tables
 * below. It then waits until Utilities.uiPanels is empty before giving the button a random tilt.
 * Down and Up tell a tap apart from a drag: both report to LSManager so the page strip follows the
 * finger, and only a short, unlocked tap loads the level.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class LSButton : MonoBehaviour {

	public int level;
	public LSManager mgr;
	private Vector2 impact;
	private bool doubleDigit;
	private COD_LoadManager loadMgr;
	public GameObject prefab;
	public Material labelMat;
	public Material lockedLabelMat;
	public Material earnedStar;
	private bool locked;
	private Transform star1;
	private Transform star2;
	private Transform star3;
	private Transform star4;
	public Material lockedPaw;

	/// <summary>
	/// The width-to-height ratio of each digit glyph, indexed by digit value. A label's width is
	/// its height times this ratio, so digit 1 at height 34.5 is about 23.9 wide.
	/// </summary>
	[System.NonSerialized]
	public static float[] numRat = new float[]{
		0.82f,
		0.69333f,
		0.78666f,
		0.78666f,
		0.85333f,
		0.77333f,
		0.81333f,
		0.78f,
		0.84f,
		0.80666f
	};

	/// <summary>
	/// The atlas source rectangle of each digit, indexed by digit value and read into
	/// UIPanel.texInfo.
	/// </summary>
	[System.NonSerialized]
	public static Rect[] numRect = new Rect[]{
		new Rect(121, 300, 123, 150),
		new Rect(0, 0, 104, 150),
		new Rect(104, 0, 118, 150),
		new Rect(222, 0, 118, 150),
		new Rect(340, 0, 128, 150),
		new Rect(0, 150, 116, 150),
		new Rect(116, 150, 122, 150),
		new Rect(238, 150, 117, 150),
		new Rect(354, 150, 126, 150),
		new Rect(0, 300, 121, 150)
	};

	IEnumerator Start () {
		// Needs a scene object named LoadManager with a COD_LoadManager component.
		loadMgr = (COD_LoadManager)GameObject.Find("LoadManager").GetComponent(typeof(COD_LoadManager));
		
		// Needs children named S1 to S4.
		star1 = transform.FindChild("S1");
		star2 = transform.FindChild("S2");
		star3 = transform.FindChild("S3");
		star4 = transform.FindChild("S4");
		
		// GetInt returns 0 for a missing key, so any level that was never unlocked counts as
		// locked and its stars are hidden.
		if (PlayerPrefs.GetInt("Level_" + level.ToString() + "_Unlocked") != 1){
			locked = true;
			star1.gameObject.SetActive(false);
			star2.gameObject.SetActive(false);
			star3.gameObject.SetActive(false);
			star4.gameObject.SetActive(false);
		}
		
		// Stars need more than a quarter, half and three quarters of 10000 points, and the fourth
		// needs at least 10000. For example, a score of 6000 gives a ratio of 0.6, which earns
		// stars 1 and 2.
		float maxScore = 10000f;
		float score = PlayerPrefs.GetInt("Level_" + level.ToString() + "_Score");
		float ratio = score/maxScore;
		
		if(ratio > 0.25f){
			star1.renderer.material = earnedStar;
			if(ratio > 0.50f){
				star2.renderer.material = earnedStar;
				if(ratio > 0.75f){
					star3.renderer.material = earnedStar;
					if(ratio >= 1)
						star4.renderer.material = earnedStar;
				}
			}
		}
		
		
		int a = 0;
		int b = 0;

		// A two-digit level is split into tens in a and units in b, so 27 gives a=2 and b=7. A
		// level of 100 or more keeps only its last two digits: 123 shows as 23.
		if (level < 10){
			a = level;	
			doubleDigit = false;
		}else{
			b = level % 10;
			a = level / 10 % 10;
			doubleDigit = true;
		}

		if(!doubleDigit){
			// A single digit is centred and 34.5 tall.
			UIPanel prefabLabel = ((GameObject)GameObject.Instantiate (prefab, Vector3.zero, Quaternion.identity)).GetComponent(typeof(UIPanel)) as UIPanel;
			prefabLabel.transform.parent = transform;
			prefabLabel.relativeToParent = true;
			prefabLabel.scaleToParent = true;
			
			// Each label is set to local z -10, off the plane of the button.
			prefabLabel.transform.localPosition = new Vector3(prefabLabel.transform.localPosition.x, prefabLabel.transform.localPosition.y, -10);
			prefabLabel.pivot = UIPanel.Pivot.Centre;
			prefabLabel.anchor = UIPanel.Anchor.Centre;
			prefabLabel.offset = new Vector2(0, 3.4f);
			prefabLabel.offsetY = UIPanel.Units.Pixels;
			prefabLabel.height = 34.5f;
			prefabLabel.width = 34.5f * numRat[a];
			prefabLabel.atlas = true;
			prefabLabel.texInfo = numRect[a];
			if(locked)
				prefabLabel.renderer.material = lockedLabelMat;
			else
				prefabLabel.renderer.material = labelMat;
		} else {
			// Two digits are each 30 tall. The tens digit pivots on its right edge and the units
			// digit on its left, so they meet at the centre.
			UIPanel prefabLabel = ((GameObject)GameObject.Instantiate (prefab, Vector3.zero, Quaternion.identity)).GetComponent(typeof(UIPanel)) as UIPanel;
			UIPanel prefabLabel2 = ((GameObject)GameObject.Instantiate (prefab, Vector3.zero, Quaternion.identity)).GetComponent(typeof(UIPanel)) as UIPanel;
			
			prefabLabel.transform.parent = transform;
			prefabLabel.relativeToParent = true;
			prefabLabel.scaleToParent = true;
			
			prefabLabel.transform.localPosition = new Vector3(prefabLabel.transform.localPosition.x, prefabLabel.transform.localPosition.y, -10);
			prefabLabel.pivot = UIPanel.Pivot.Right;
			prefabLabel.anchor = UIPanel.Anchor.Centre;
			prefabLabel.offset = new Vector2(0, 3.4f);
			prefabLabel.offsetY = UIPanel.Units.Pixels;
			prefabLabel.height = 30;
			prefabLabel.width = 30 * numRat[a];
			prefabLabel.atlas = true;
			prefabLabel.texInfo = numRect[a];
			
			prefabLabel2.transform.parent = transform;
			prefabLabel2.relativeToParent = true;
			prefabLabel2.scaleToParent = true;
			
			prefabLabel2.transform.localPosition = new Vector3(prefabLabel2.transform.localPosition.x, prefabLabel2.transform.localPosition.y, -10);
			prefabLabel2.pivot = UIPanel.Pivot.Left;
			prefabLabel2.anchor = UIPanel.Anchor.Centre;
			prefabLabel2.offset = new Vector2(0, 3.4f);
			prefabLabel2.offsetY = UIPanel.Units.Pixels;
			prefabLabel2.height = 30;
			prefabLabel2.width = 30 * numRat[b];
			prefabLabel2.atlas = true;
			prefabLabel2.texInfo = numRect[b];

			if(locked){
				prefabLabel.renderer.material = lockedLabelMat;
				prefabLabel2.renderer.material = lockedLabelMat;
			} else {
				prefabLabel.renderer.material = labelMat;
				prefabLabel2.renderer.material = labelMat;
			}
		}
		
		// The unlock flag is read again here to swap the button's own material.
		if (PlayerPrefs.GetInt("Level_" + level.ToString() + "_Unlocked") != 1)
			renderer.material = lockedPaw;

		// Waits one frame at a time until the shared uiPanels list is empty, so the tilt is
		// applied after that list has drained.
		while(Utilities.uiPanels.Count > 0)
			yield return null;
		
		// The int overload of Random.Range excludes its maximum, so the tilt is from -10 to 9
		// degrees.
		transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, transform.localEulerAngles.z + Random.Range(-10, 10));
	}
	
	public void Down(Vector2 imp){
		// The press position is stored so Up can measure how far the finger moved.
		impact = imp;
		mgr.Drag ();
	}

	public void Up (Vector2 exit){
		// A release within Screen.height/20 (integer division, so 54 px on a 1080-high screen)
		// counts as a tap.
		if(!locked)
			if(Vector2.Distance(impact, exit) < Screen.height/20)
				loadMgr.LoadLevel(level);
		// EndDrag runs even when a level loads or the button is locked, so the page always snaps.
		mgr.EndDrag ();
	}
}
