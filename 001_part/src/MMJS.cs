/*
 * Runs the main menu. Each screen is a Transform shown by moving it to y 0 and hidden at y -4000.
 * Moving between screens fades the fader to 0.5 with col set, swaps the positions in the callback,
 * and then fades back to 0. Options and the exit and wipe prompts switch instantly without a fade.
 * Escape opens the exit prompt, and ClearData wipes PlayerPrefs and reloads scene 0.
 */
using UnityEngine;

[System.Serializable]
public class MMJS : MonoBehaviour {

	public COD_AdvancedFader fader;
	public Transform mm;
	public Transform ls;
	public Transform op;
	public Transform exit;
	public Transform credits;
	public Transform clearSave;

	/// <summary>
	/// Wraps an Action as the Boo ICallable that COD_AdvancedFader.Fade accepts. It ignores the
	/// arguments and returns null.
	/// </summary>
	private class FadeCallback : Boo.Lang.ICallable {
		private System.Action action;

		public FadeCallback(System.Action action){
			this.action = action;
		}

		public object Call(object[] args){
			action();
			return null;
		}
	}

	public void Start(){
		// Fades the overlay away at a quarter speed, so a fully opaque overlay takes 4 s of real
		// time.
		fader.Fade(0, 0.25f, null, false);
		exit.gameObject.SetActive(false);
		clearSave.gameObject.SetActive(false);
	}

	public void Update(){
		// Escape is only checked while the exit prompt is hidden.
		if(!exit.gameObject.activeInHierarchy)
			if(Input.GetKeyDown(KeyCode.Escape))
				ShowExit();		
	}

	public void ToLS(){
		// The screens are swapped only after the fade reaches 0.5. The callback then starts the
		// fade back with col false.
		fader.Fade(0.5f, 1, new FadeCallback(delegate{
			op.transform.position = new Vector3(op.transform.position.x, -4000, op.transform.position.z);
			mm.transform.position = new Vector3(mm.transform.position.x, -4000, mm.transform.position.z);
			credits.transform.position = new Vector3(credits.transform.position.x, -4000, credits.transform.position.z);
			ls.transform.position = new Vector3(ls.transform.position.x, 0, ls.transform.position.z);
			fader.Fade(0, 1, null, false);
		}), true);
	}
	
	public void ToOptions(){
		// Only the options screen moves, so it shows over whichever screen is current.
		op.transform.position = new Vector3(op.transform.position.x, 0, op.transform.position.z);
	}
	
	public void HideOptions(){
		op.transform.position = new Vector3(op.transform.position.x, -4000, op.transform.position.z);
	}
	
	public void ToMain(){
		fader.Fade(0.5f, 1, new FadeCallback(delegate{
			ls.transform.position = new Vector3(ls.transform.position.x, -4000, ls.transform.position.z);
			credits.transform.position = new Vector3(credits.transform.position.x, -4000, credits.transform.position.z);
			op.transform.position = new Vector3(op.transform.position.x, -4000, op.transform.position.z);
			mm.transform.position = new Vector3(mm.transform.position.x, 0, mm.transform.position.z);
			fader.Fade(0, 1, null, false);
		}), true);
	}

	public void ToCredits(){
		fader.Fade(0.5f, 1, new FadeCallback(delegate{
			mm.transform.position = new Vector3(mm.transform.position.x, -4000, mm.transform.position.z);
			ls.transform.position = new Vector3(ls.transform.position.x, -4000, ls.transform.position.z);
			op.transform.position = new Vector3(op.transform.position.x, -4000, op.transform.position.z);
			credits.transform.position = new Vector3(credits.transform.position.x, 0, credits.transform.position.z);
			fader.Fade(0, 1, null, false);
		}), true);
	}
	
	public void ShowExit(){
		exit.gameObject.SetActive(true);
	}
	
	public void HideExit(){
		exit.gameObject.SetActive(false);
	}

	public void ClearDataPrompt(){
		clearSave.gameObject.SetActive(true);
	}

	public void HideWipe(){
		clearSave.gameObject.SetActive(false);
	}

	public void ClearData(){
		PlayerPrefs.DeleteAll();
		// Reloading scene 0 makes every component read the cleared PlayerPrefs again.
		Application.LoadLevel(0);
	}
	
	public void QuitGame(){
		Application.Quit();
	}
}
