/*
 * Plays a paged dialogue before a level. Each page sets the monitor picture, an optional speech
 * box line, the speaker's eyes and resting mouth, and then starts the spoken text. Start waits one
 * frame and shows page 0. When there are no pages, it starts the level sequence at once and
 * destroys this object. Next and Prev move currentPage and rerun PageProcess through ChangePage.
 * Update animates the mouth separately from the pages, stepping through frames while leoText is
 * playing. EndIntro fades out, hands over to the level manager and removes the intro.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class COD_LevelIntro : MonoBehaviour
{
	private Transform bG;
	private COD_AdvancedFader fader;
	private COD_LevelManager levelMgr;
	private float currentWidth = 0;
		//index of the LeoDialogue
	private int currentPage;
	
	/// <summary>
	/// Prev sets this flag so the next page skips the 0.65 second pause after the speech box
	/// appears. PageProcess clears it when it finishes.
	/// </summary>
	private bool skipDelays = false;
	/// <summary>
	/// True from the start of PageProcess until it finishes.
	/// </summary>
	private bool playing = false;

	public LeoDialogue[] dialogue;
	public Transform nextButton;
	public Transform backButton;
	public Texture2D eyes_happy;
	public Texture2D eyes_suprised;
	public Texture2D eyes_angry;
	public Texture2D eyes_annoyed;
	public Texture2D eyes_wink;
	
	public Texture2D mouth_happy;
	public Texture2D mouth_suprised;
	public Texture2D mouth_angry;
	public Texture2D mouth_annoyed;
	public Texture2D mouth_wink;
	public Texture2D mouth_Half;
	public Texture2D mouth_Open;
	public Texture2D blank;
	
	public Texture2D kat_neutral;
	public Texture2D kat_happy;
	public Texture2D kat_unimpressed;
	public Texture2D kat_smug;
	public Texture2D kat_smug2;
	public Texture2D kat_angry;
	public Texture2D kat_suprised;
	public Texture2D kat_queen;
	public Texture2D kat_queen2;
	public Texture2D kat_couple;
	public Texture2D kat_tired;
	/// <summary>
	/// Seconds each mouth frame is held before Update advances frame.
	/// </summary>
	public float frameTime;
	private float cTime;
	[System.NonSerialized]
	public Texture2D currentMouth;
	[System.NonSerialized]
	public int frame;

	public LeoText leoText;
	public Transform leoMouth;
	public Transform leoEyes;
	public Transform monitor;
	public Transform speechbox;
	public KatText speechBoxText;
	
	private Renderer[] speechboxRenderers; 
	
	public void Awake()
	{
		// Awake needs an object tagged Fader that carries a COD_AdvancedFader.
		fader = (COD_AdvancedFader)GameObject.FindGameObjectWithTag("Fader").GetComponent(typeof(COD_AdvancedFader));
		levelMgr = Object.FindObjectOfType(typeof(COD_LevelManager)) as COD_LevelManager;
		// Resting mouth used until a page sets its own.
		currentMouth = mouth_happy;
	}
	
	public IEnumerator Start()
	{
		speechboxRenderers = speechbox.GetComponentsInChildren<Renderer>();
		// The first page is shown one frame after Start begins.
		yield return null;
		currentPage  = 0;
		if(dialogue.Length > 0)
			ChangePage();
		else
		{
			//nothing to see, just hide intro
			if(levelMgr != null)
			levelMgr.InitiateSequence();
			Destroy(gameObject);
		}
	}
	
	public void ChangePage()
	{
		// A page still waiting on its speech box pause is abandoned here, so an older page can't
		// overwrite the textures of the new one.
		StopAllCoroutines();
		StartCoroutine(PageProcess());
	}

	public IEnumerator PageProcess()
	{
		playing = true;
		// The back button is hidden on page 0.
		if(currentPage  < 1)
			backButton.gameObject.SetActive(false);
		else
			backButton.gameObject.SetActive(true);
			
		// The next button is hidden on the last page; with 3 pages, currentPage 2 is greater than
		// 1, so it hides.
		if(currentPage > dialogue.Length - 2)
			nextButton.gameObject.SetActive(false);
		else
			nextButton.gameObject.SetActive(true);
		
		LeoDialogue newDialogue = dialogue[currentPage];
		// With no monitor text, the speech box renderers are switched off, but the speech box
		// object stays active.
		if(newDialogue.monitorText.Length < 1)
		{
			for(int i = 0; i < speechboxRenderers.Length; i++)
			{
				speechboxRenderers[i].renderer.enabled = false;
			}
		}
		
		// An icon with no matching branch leaves the previous monitor texture in place.
		MonitorIcons icon = newDialogue.monitor;
		if(icon == MonitorIcons.blank)
		{
			monitor.renderer.material.mainTexture = blank;
		}
		else if(icon == MonitorIcons.kat_neutral)
		{
			monitor.renderer.material.mainTexture = kat_neutral;
		}
		else if(icon == MonitorIcons.kat_happy)
		{
			monitor.renderer.material.mainTexture = kat_happy;
		}
		else if(icon == MonitorIcons.kat_smug)
		{
			monitor.renderer.material.mainTexture = kat_smug;
		}
		else if(icon == MonitorIcons.kat_smug2)
		{
			monitor.renderer.material.mainTexture = kat_smug2;
		}
		else if(icon == MonitorIcons.kat_unimpressed)
		{
			monitor.renderer.material.mainTexture = kat_unimpressed;
		}
		else if(icon == MonitorIcons.kat_suprised)
		{
			monitor.renderer.material.mainTexture = kat_suprised;
		}
		else if(icon == MonitorIcons.kat_angry)
		{
			monitor.renderer.material.mainTexture = kat_angry;
		}
		else if(icon == MonitorIcons.kat_tired)
		{
			monitor.renderer.material.mainTexture = kat_tired;
		}
		else if(icon == MonitorIcons.kat_queen)
		{
			monitor.renderer.material.mainTexture = kat_queen;
		}
		else if(icon == MonitorIcons.kat_queen2)
		{
			monitor.renderer.material.mainTexture = kat_queen2;
		}
		else if(icon == MonitorIcons.kat_couple)
		{
			monitor.renderer.material.mainTexture = kat_couple;
		}
		
		if(newDialogue.monitorText.Length > 0)
		{
			speechbox.gameObject.SetActive(true);
			speechBoxText.ChangeText(newDialogue.monitorText);
			for(int i = 0; i < speechboxRenderers.Length; i++)
			{
				speechboxRenderers[i].renderer.enabled = true;
			}
			// A new speech box line holds the rest of the page for 0.65 seconds of
			// Utilities.deltaTime before the speaker changes, unless skipDelays is set.
			if(!skipDelays)
			{
				var time = 0.0f;
				while(time < 0.65f)
				{
					time += Utilities.deltaTime;
					yield return null;
				}
			}
		}
		
		// An Emotions value with no branch leaves the eyes unchanged.
		Emotions eyes = newDialogue.eyes;
		if(eyes == Emotions.Angry)
			leoEyes.renderer.material.mainTexture = eyes_angry;
		else if(eyes == Emotions.Suprised)
			leoEyes.renderer.material.mainTexture = eyes_suprised;
		else if(eyes == Emotions.Annoyed)
			leoEyes.renderer.material.mainTexture = eyes_annoyed;
		else if(eyes == Emotions.Wink)
			leoEyes.renderer.material.mainTexture = eyes_wink;
		else if(eyes == Emotions.Happy)
			leoEyes.renderer.material.mainTexture = eyes_happy;
		
		// Only currentMouth changes here; Update copies it onto leoMouth on frames 0 and 4.
		Emotions mouth = newDialogue.mouth;
		if(mouth == Emotions.Angry)
			currentMouth = mouth_angry;
		else if(mouth == Emotions.Suprised)
			currentMouth = mouth_suprised;
		else if(mouth == Emotions.Annoyed)
			currentMouth = mouth_annoyed;
		else if(mouth == Emotions.Wink)
			currentMouth = mouth_wink;
		else if(mouth == Emotions.Happy)
			currentMouth = mouth_happy;
		
		//Everything is loaded and ready to go.
		//Start speaking
		leoText.ChangeText(newDialogue.text);
		skipDelays = false;
		playing = false; 
	}

	public void Update()
	{
		int currentFrame = frame;
		if(currentFrame == 0)
			leoMouth.renderer.material.mainTexture = currentMouth;
		else if(currentFrame == 1)
			leoMouth.renderer.material.mainTexture = mouth_Half;
		else if(currentFrame == 2)
			leoMouth.renderer.material.mainTexture = mouth_Open;
		else if(currentFrame == 3)
			leoMouth.renderer.material.mainTexture = mouth_Half;
		else if(currentFrame == 4)
			leoMouth.renderer.material.mainTexture = currentMouth;
		
		cTime += Utilities.deltaTime;
		// Each time cTime passes frameTime, frame advances while it is below 4 and leoText is
		// playing; otherwise it returns to 0. During speech the mouth therefore cycles
		// 0,1,2,3,4,0, and it rests on frame 0 afterwards.
		if(cTime > frameTime)
		{
			cTime = 0.0f;
			if(frame < 4 && leoText.isPlaying)
				frame++;
			else
				frame = 0;
		}
	}
	
	public void Next()
	{
		// currentPage is not range checked here; PageProcess hides the next button on the last
		// page.
		currentPage++;
		ChangePage();
	}
	
	public void Prev()
	{
		currentPage--;
		//so they flip through pictures quickly
		skipDelays = true;
		ChangePage();
	}
	
	public void EndIntro()
	{
		// Calls Fade with 1 and 2.0 and a callback. When the callback runs, it starts the level
		// sequence, destroys the intro and calls Fade again with 0 and 0.5.
		fader.Fade(1.0f, 2.0f, new CallbackCallable(() =>
		{
			levelMgr.InitiateSequence();
			Destroy(gameObject);
			fader.Fade(0.0f, 0.5f, null, false);
		}), true);
	}

	/// <summary>
	/// Wraps a delegate as a Boo ICallable so it can be passed to Fade; Call ignores its arguments
	/// and returns null.
	/// </summary>
	private sealed class CallbackCallable : Boo.Lang.ICallable
	{
		private readonly System.Action action;

		public CallbackCallable(System.Action action)
		{
			this.action = action;
		}

		public object Call(object[] args)
		{
			action();
			return null;
		}
	}
}
