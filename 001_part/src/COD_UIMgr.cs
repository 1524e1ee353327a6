/*
 * Runs the in-game interface: Start finds the upper bar, its buttons and five inventory slots,
 * spaces them by the screen width from COD_InputManager, and stretches an overlay mesh over the
 * level. Update slides the bar in after Initialise, then waits for StartGame to move the start
 * button away and start the level. After that it animates the inventory between two layouts,
 * following the opening, closing, open and closed flags that OpenInventory and CloseInventory set.
 * Menu, exit and restart panels raise Utilities.menuModifier by one when shown and lower it by one
 * when hidden, each followed by Utilities.UpdateTimescale. Panel swaps run inside fader callbacks
 * so they happen while the screen is covered.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class COD_UIMgr : MonoBehaviour
{
	private Transform upperBar;
	private Transform optionsButton;
	private Transform restartButton;
	private Transform startButton;
	private Transform resumeButton;
	private Transform buildButton;
	private COD_ButtonStats item1;
	private COD_ButtonStats item2;
	private COD_ButtonStats item3;
	private COD_ButtonStats item4;
	private COD_ButtonStats item5;
	private Transform closeButton;
	private COD_ButtonStats closeScr;
	private Transform inventory;
	private GameObject overlay;
	/// <summary>
	/// Inventory state flags: Start leaves only closed set, OpenInventory needs closed and sets
	/// opening, Update turns opening into open, CloseInventory needs open and sets closing, and
	/// Update turns closing into closed.
	/// </summary>
	public bool opening = false;
	public bool closing = false;
	public bool open = false;
	public bool closed = false;
	/// <summary>
	/// Set by StartGame; while true, Update moves the start and build buttons and then starts the
	/// level once both arrive.
	/// </summary>
	private bool hideStart = false;
	private bool uiOpened = false;
	private GameObject uiCamera;
	public COD_InputManager camScr;
	private GameObject gameCameraObj;
	private COD_CameraControl gameCamera;
	private float buttonGap;
	public GameObject kat;
	public COD_KatMovement katScr;
	/// <summary>
	/// Set by Initialise; while true, Update slides the upper bar and then the start button into
	/// place, then sets uiOpened.
	/// </summary>
	private bool uiOpening = false;
	private float posUnit;
	public GameObject overlayPrefab;
	public COD_LevelManager levelManager;
	public bool started;
	private Transform interactive;
	public COD_LoadManager loadManager;
	/// <summary>
	/// Set one frame after Start finishes, so the Escape and Menu keys are ignored until every
	/// reference has been found.
	/// </summary>
	private bool startupComplete = false;
	private COD_Timer timer;
	public float currentWidth;
	public GameObject exit;
	public bool exitMenu = false;
	public GameObject restart;
	private COD_AdvancedFader fader;
	private Transform options;
	public bool optionsMenu = false;
	private bool menuOpen = false;
	private Transform controls;
	public Transform endScreen;
	public Transform tutPrompt;
	/// <summary>
	/// Items refunded through Delete when the inventory closes; destroyed entries are skipped and
	/// the list is emptied afterwards.
	/// </summary>
	public List<COD_ItemPlacement> deletionList = new List<COD_ItemPlacement>();
	/// <summary>
	/// Items whose move is finalised when the inventory closes, before refunds run.
	/// </summary>
	public List<COD_ItemPlacement> moveList = new List<COD_ItemPlacement>();

	/// <summary>
	/// Wraps a System.Action as a Boo callable so the fader can run it; arguments are ignored and
	/// null is returned.
	/// </summary>
	private class Callback : Boo.Lang.ICallable
	{
		private System.Action action;

		public Callback(System.Action action)
		{
			this.action = action;
		}

		public object Call(object[] args)
		{
			action();
			return null;
		}
	}

	/// <summary>
	/// Runs as a coroutine: references are found first because the layout steps below read them.
	/// </summary>
	public virtual IEnumerator Start()
	{
		exit.gameObject.SetActive(false);
		restart.gameObject.SetActive(false);

		posUnit = COD_InputManager.posUnit;
		uiCamera = GameObject.Find("InputManager");
		timer = (COD_Timer)Object.FindObjectOfType(typeof(COD_Timer));
		camScr = (COD_InputManager)uiCamera.GetComponent(typeof(COD_InputManager));
		
		gameCameraObj = GameObject.FindWithTag("MainCamera");
		gameCamera = (COD_CameraControl)gameCameraObj.GetComponent(typeof(COD_CameraControl));
	
		fader = (COD_AdvancedFader)GameObject.FindGameObjectWithTag("Fader").GetComponent(typeof(COD_AdvancedFader));

		options = transform.FindChild("Options");
		controls = transform.FindChild("Controls");
		controls.gameObject.SetActive(false);


		interactive = levelManager.transform.FindChild("Interactive");

		upperBar = transform.FindChild("UpperBar");
		optionsButton = upperBar.FindChild("Options");
		restartButton = upperBar.FindChild("Restart");
		startButton = upperBar.FindChild("Start");
		buildButton = upperBar.FindChild("Build");
		resumeButton = upperBar.FindChild("Resume");
		inventory = transform.FindChild("Inventory");
		
		item1 = (COD_ButtonStats)inventory.transform.FindChild("Item1").GetComponent(typeof(COD_ButtonStats));
		item2 = (COD_ButtonStats)inventory.transform.FindChild("Item2").GetComponent(typeof(COD_ButtonStats));
		item3 = (COD_ButtonStats)inventory.transform.FindChild("Item3").GetComponent(typeof(COD_ButtonStats));
		item4 = (COD_ButtonStats)inventory.transform.FindChild("Item4").GetComponent(typeof(COD_ButtonStats));
		item5 = (COD_ButtonStats)inventory.transform.FindChild("Item5").GetComponent(typeof(COD_ButtonStats));

		currentWidth = camScr.currentWidth;
		// Example: with currentWidth 40, widthBar is (20 - 4.5 - 8.25)/3 ≈ 2.417, so the options
		// button sits at x ≈ -15.52 and restart at x ≈ -8.98.
		float widthBar = (currentWidth/2 - 1.5f*3 - 2.75f*3)/3;
		
		Vector3 pos = upperBar.transform.position;
		pos.y = 23;
		upperBar.transform.position = pos;
		pos = optionsButton.localPosition;
		pos.x = -10.6875f - widthBar*2;
		optionsButton.localPosition = pos;
		pos = restartButton.localPosition;
		pos.x = -6.5625f - widthBar;
		restartButton.localPosition = pos;
		pos = startButton.localPosition;
		pos.y = 3;
		startButton.localPosition = pos;
		pos = buildButton.localPosition;
		pos.y = 3;
		buildButton.localPosition = pos;
		pos = resumeButton.localPosition;
		pos.y = 3;
		resumeButton.localPosition = pos;
		pos = inventory.transform.localPosition;
		pos.y = -1.5f;
		inventory.transform.localPosition = pos;
		// Example: with currentWidth 40, buttonGap is 2.5 and the slots land at x -15, -7.5, 0,
		// 7.5 and 15, each 5 + buttonGap apart and centred on 0.
		buttonGap = (currentWidth-25)/6;
		pos = item1.transform.localPosition;
		pos.x = -10 - buttonGap * 2;
		item1.transform.localPosition = pos;
		pos = item2.transform.localPosition;
		pos.x = -5 - buttonGap;
		item2.transform.localPosition = pos;
		pos = item3.transform.localPosition;
		pos.x = 0;
		item3.transform.localPosition = pos;
		pos = item4.transform.localPosition;
		pos.x = 5 + buttonGap;
		item4.transform.localPosition = pos;
		pos = item5.transform.localPosition;
		pos.x = 10 + buttonGap * 2;
		item5.transform.localPosition = pos;

		//Set up the overlay plane to match the level dimensions
		if (overlay == null)
			overlay = (GameObject)Object.Instantiate(overlayPrefab, new Vector3(0, 0, 3.25f), Quaternion.identity);

		// Vertex 0 goes to the origin, vertices 1 and 3 move right by levelWidth+5, and vertices 2
		// and 3 move up by levelHeight+5, so the quad covers the level plus a margin.
		Mesh overlayMesh = ((MeshFilter)overlay.transform.GetComponent(typeof(MeshFilter))).mesh;

		Vector3[] vertices = overlayMesh.vertices;
		vertices[0] = new Vector2(0, 0);

		vertices[1].x += levelManager.levelWidth+5;
		vertices[3].x += levelManager.levelWidth+5;
		vertices[2].y += levelManager.levelHeight+5;
		vertices[3].y += levelManager.levelHeight+5;

		overlayMesh.vertices = vertices;

		// The texture repeats levelWidth+6 times across and levelHeight+6 times up; each axis is
		// written back separately because mainTextureScale returns a copy.
		Vector2 textureScale = overlay.renderer.material.mainTextureScale;
		textureScale.x = levelManager.levelWidth + 6;
		overlay.renderer.material.mainTextureScale = textureScale;
		textureScale = overlay.renderer.material.mainTextureScale;
		textureScale.y = levelManager.levelHeight + 6;
		overlay.renderer.material.mainTextureScale = textureScale;
		// Bounds must be recomputed after the vertex edits, or culling would still use the old
		// mesh size.
		overlayMesh.RecalculateBounds();
		//set the fader plane's X position to the game plane's X position
		pos = fader.transform.position;
		pos.x = transform.position.x;
		fader.transform.position = pos;

		// The inventory starts closed, which OpenInventory requires before it does anything.
		closed = true;
		open = false;
		opening = false;
		closing = false;

		// Waiting one frame before setting startupComplete keeps key handling in Update off during
		// setup.
		yield return null;
		startupComplete = true;
	}
	
	public virtual void Initialise()
	{
		uiOpening = true;
	}

	public virtual void Update()
	{	
		// The timer follows the kat's own time whenever a kat script is assigned.
		if (katScr != null)
		timer.UpdateTime(katScr.kTime);

		if(startupComplete)
		{
			// Escape shows the exit dialog and the Menu key opens options, but neither works while
			// a level is loading; the Menu key is also ignored while optionsMenu is set.
			if(Input.GetKeyDown(KeyCode.Escape) && !loadManager.loading)
			{
				ExitGame();
			}
			if(Input.GetKeyDown(KeyCode.Menu) && !loadManager.loading && !optionsMenu)
			{
				OpenMenu();
			}
		}
		Vector3 pos;
		Color color;
		if (uiOpening)
		{
			//we move the upper UI bar towards its position
			pos = upperBar.transform.localPosition;
			// MoveTowards returns the exact target once within one step, so the equality test
			// below is reached; at 6 units per second, going from 23 to 21.5 takes about 0.25 s.
			pos.y = Mathf.MoveTowards(pos.y, 21.5f, 6*Utilities.deltaTime);
			upperBar.transform.localPosition = pos;
			//if it is in position, we start moving the buttons
			if (upperBar.transform.localPosition.y == 21.5f)
			{
				//we move the UI buttons towards their position
				pos = startButton.transform.localPosition;
				// The start button travels from 3 to -3 at 6 units per second, about one second.
				pos.y = Mathf.MoveTowards(pos.y, -3, 6*Utilities.deltaTime);
				startButton.transform.localPosition = pos;
				if (startButton.transform.localPosition.y == -3)
				{
					//if they are in position, we stop all opening motions
					uiOpening = false;
					uiOpened = true;
				}
			}
		}
		else if (uiOpened)
		{
			// Inventory animation only runs after the level has started.
			if (started)
			{
				if (opening)
				{
					float newAlpha;
					// Alpha moves from 0.1 to 0.5 at 2 per second and the inventory moves from
					// -1.5 to 2.5 at 20 per second, both about 0.2 s; alpha is not part of the
					// finish test.
					if (overlay.renderer.material.color.a != 0.5f)
					{
						newAlpha = Mathf.MoveTowards(overlay.renderer.material.color.a, 0.5f, 2*Utilities.deltaTime);
						color = overlay.renderer.material.color;
						color.a = newAlpha;
						overlay.renderer.material.color = color;
					}
					if (inventory.transform.localPosition.y != 2.5f)
					{
						pos = inventory.transform.localPosition;
						pos.y = Mathf.MoveTowards(pos.y, 2.5f, 20*Utilities.deltaTime);
						inventory.transform.localPosition = pos;
					}
					if (buildButton.transform.localPosition.y != 3)
					{
						pos = buildButton.transform.localPosition;
						pos.y = Mathf.MoveTowards(pos.y, 3, 20*Utilities.deltaTime);
						buildButton.transform.localPosition = pos;
					}
					if (resumeButton.transform.localPosition.y != -3)
					{
						pos = resumeButton.transform.localPosition;
						pos.y = Mathf.MoveTowards(pos.y, -3, 20*Utilities.deltaTime);
						resumeButton.transform.localPosition = pos;
					}
					// Open is set only when the inventory, build and resume buttons have all
					// reached their targets.
					if (inventory.transform.localPosition.y == 2.5f && buildButton.transform.localPosition.y == 3 && resumeButton.transform.localPosition.y == -3)
					{
						opening = false;
						open = true;
					}
				}
				if (closing)
				{
					float newAlpha;
					// Closing mirrors opening: alpha returns to 0.1 and each part returns to its
					// starting y.
					if (overlay.renderer.material.color.a != 0.1f)
					{
						newAlpha = Mathf.MoveTowards(overlay.renderer.material.color.a, 0.1f, 2*Utilities.deltaTime);
						color = overlay.renderer.material.color;
						color.a = newAlpha;
						overlay.renderer.material.color = color;
					}
					if (inventory.transform.localPosition.y != -1.5f)
					{
						pos = inventory.transform.localPosition;
						pos.y = Mathf.MoveTowards(pos.y, -1.5f, 20*Utilities.deltaTime);
						inventory.transform.localPosition = pos;
					}
					if (buildButton.transform.localPosition.y != -3)
					{
						pos = buildButton.transform.localPosition;
						pos.y = Mathf.MoveTowards(pos.y, -3, 20*Utilities.deltaTime);
						buildButton.transform.localPosition = pos;
					}
					if (resumeButton.transform.localPosition.y != 3)
					{
						pos = resumeButton.transform.localPosition;
						pos.y = Mathf.MoveTowards(pos.y, 3, 20*Utilities.deltaTime);
						resumeButton.transform.localPosition = pos;
					}
					if (inventory.transform.localPosition.y == -1.5f && buildButton.transform.localPosition.y == -3 && resumeButton.transform.localPosition.y == 3)
					{
						closing = false;
						closed = true;
					}
				}
			}
			// Both buttons move 6 units at 6 per second; once both arrive, the level starts, every
			// child of Interactive gets LevelStart, and started enables the inventory branch
			// above.
			if (hideStart)
			{
				if (startButton.transform.localPosition.y != 3)
				{
					pos = startButton.transform.localPosition;
					pos.y = Mathf.MoveTowards(pos.y, 3, 6*Utilities.deltaTime);
					startButton.transform.localPosition = pos;
				}
				if (buildButton.transform.localPosition.y != -3)
				{
					pos = buildButton.transform.localPosition;
					pos.y = Mathf.MoveTowards(pos.y, -3, 6*Utilities.deltaTime);
					buildButton.transform.localPosition = pos;
				}
				if ((startButton.transform.localPosition.y == 3) && (buildButton.transform.localPosition.y == -3))
				{
					hideStart = false;
					levelManager.StartLevel();
					interactive.BroadcastMessage("LevelStart", SendMessageOptions.DontRequireReceiver);
					started = true;
				}
			}
		}
	}

	/// <summary>
	/// Freezes physics through physicsModifier, disables the kat, pauses interactive children and
	/// shows every katapult's trajectory; Update then finishes the opening animation.
	/// </summary>
	public virtual void OpenInventory()
	{
		//Proceed only if game has started and inventory is closed
		if (started && closed)
		{	
			Utilities.physicsModifier = 0;
			//Disable control of the katapult
			kat.SendMessage("DisableKat");
			interactive.BroadcastMessage("KatPaused", true, SendMessageOptions.DontRequireReceiver);
			//Find and show all trajectory lines
			COD_Katapult[] katapults = (COD_Katapult[])Object.FindObjectsOfType(typeof(COD_Katapult));
			foreach (COD_Katapult katapult in katapults)
				katapult.ShowTraj();

			gameCamera.TrackKat(0);
		
			//Start Opening UI
			opening = true;
			closed = false;
		}
	}

	/// <summary>
	/// Pending moves are finalised before refunds are processed; the kat is re-enabled and
	/// trajectories hidden only after one yield, in a later frame than the physics change.
	/// </summary>
	public virtual IEnumerator CloseInventory()
	{
		//Proceed only if inventory is open and game is running
		if (open && started)
		{
			MoveItems();
			RefundItems();
			Utilities.physicsModifier = 1;
			
			closing = true;
			open = false;
			yield return typeof(WaitForFixedUpdate);
			
			kat.SendMessage("EnableKat");
			interactive.BroadcastMessage("KatPaused", false, SendMessageOptions.DontRequireReceiver);
			COD_Katapult[] katapults = (COD_Katapult[])Object.FindObjectsOfType(typeof(COD_Katapult));
			foreach (COD_Katapult katapult in katapults)
				katapult.HideTraj();

			gameCamera.TrackKat(1);
		}
	}

	/// <summary>
	/// menuOpen blocks a second open; the time modifier rises at once, and the options panel
	/// appears only after the fade reaches 0.75.
	/// </summary>
	public virtual void OpenMenu()
	{
		if(!menuOpen)
		{
			Callback callback = new Callback(delegate()
			{
				options.gameObject.SetActive(true);
				fader.Fade(0, 5, null, false);
			});
			Utilities.menuModifier += 1;
			Utilities.UpdateTimescale();
			menuOpen = true;
			fader.Fade(0.75f, 5, callback, true);
		}
	}

	/// <summary>
	/// menuOpen and the modifier are reset only after the second fade finishes, so OpenMenu stays
	/// blocked until the whole close sequence ends.
	/// </summary>
	public virtual void Resume()
	{
		if(menuOpen == true)
		{
			fader.Fade(0.75f, 5, new Callback(delegate()
			{
				options.gameObject.SetActive(false);
				fader.Fade(0, 5, new Callback(delegate()
				{
					Utilities.menuModifier -= 1;
					Utilities.UpdateTimescale();
					menuOpen = false;
				}), false);
			}), true);
		}
	}
	/// <summary>
	/// Swaps the options panel for the controls panel under a full fade, hiding the tutorial prompt
	/// and sending Setup to the controls; menuOpen is not changed.
	/// </summary>
	public virtual void Controls()
	{
		fader.Fade(1, 5, new Callback(delegate()
		{
			options.gameObject.SetActive(false);
			HideTut();
			controls.gameObject.SetActive(true);
			controls.SendMessage("Setup");
			fader.Fade(0, 5, null, false);
		}), true);
	}
	/// <summary>
	/// With the menu open, this returns to the options panel; otherwise it hides the target and
	/// clears optionsMenu once the fade-out ends.
	/// </summary>
	public virtual void Back(GameObject tgt)
	{
		Callback callback;
		if(menuOpen)
		{
			callback = new Callback(delegate()
			{
				options.gameObject.SetActive(true);
				tgt.SetActive(false);
				fader.Fade(0, 5, null, false);
			});
		}
		else
		{
			callback = new Callback(delegate()
			{
				tgt.SetActive(false);
				fader.Fade(0, 5, new Callback(delegate()
				{
					optionsMenu = false;
				}), false);
			});
		}
		fader.Fade(1, 5, callback, true);
	}
	public virtual void ExitGame()
	{
		// The active check stops repeated Escape presses from raising menuModifier more than once;
		// HideExit has the matching check.
		if(!exit.gameObject.active)
		{
			exit.gameObject.SetActive(true);
			Utilities.menuModifier += 1;
			Utilities.UpdateTimescale();
		}
	}
	public virtual void QuitGame()
	{
		// Loads scene index 0 through the load manager.
		loadManager.LoadLevel(0);
	}
	public virtual void HideExit()
	{
		if(exit.gameObject.active == true)
		{
			Utilities.menuModifier -= 1;
			Utilities.UpdateTimescale();
		    exit.gameObject.SetActive(false);
		}
	}
	public virtual void RestartGame()
	{
		// Same guard as ExitGame, so the modifier is raised once per showing of the dialog.
		if(!restart.gameObject.active)
		{
			restart.gameObject.SetActive(true);
			Utilities.menuModifier += 1;
			Utilities.UpdateTimescale();
		}
	}
	public virtual void Restart()
	{
		// Reloads the currently loaded scene index.
		loadManager.LoadLevel(Application.loadedLevel);
	}
	public virtual void HideRestart()
	{
		if(restart.gameObject.active == true)
		{
		    restart.gameObject.SetActive(false);
			Utilities.menuModifier -= 1;
			Utilities.UpdateTimescale();
		}
	}
	/// <summary>
	/// The parameter hides the field of the same name; the passed camera component and its Camera
	/// are turned off while the screen is covered.
	/// </summary>
	public virtual void EndScreen(COD_CameraControl gameCamera)
	{
		fader.Fade(1, 5, new Callback(delegate()
		{
			endScreen.gameObject.SetActive(true);
			endScreen.SendMessage("ProcessScore");
			gameCamera.enabled = false;
			gameCamera.camera.enabled = false;
			fader.Fade(0, 5, null, false);
		}), true);
	}
	public virtual void StartGame()
	{
		// Only allowed once the opening animation has finished and before the level has started.
		if (uiOpened && !started)
		{         
			hideStart = true;
			uiOpening = false;
		}
	}
	public virtual void TutPrompt()
	{
		tutPrompt.gameObject.SetActive(true);
	}
	public virtual void HideTut()
	{
		tutPrompt.gameObject.SetActive(false);
	}
	public virtual void RefundItems()
	{
		foreach (COD_ItemPlacement itemScr in deletionList)
		{
			// Destroyed items compare equal to null in Unity, so they are skipped instead of
			// called.
			if (itemScr != null)
			{
				itemScr.Delete();
			}
		}
		deletionList.Clear();
	}
	public virtual void MoveItems()
	{
		foreach (COD_ItemPlacement itemScr in moveList)
		{
			// Each entry is finalised once, because the list is cleared after the loop.
			if (itemScr != null)
			{
				itemScr.FinaliseMove();
			}
		}
		moveList.Clear();
	}
	public virtual IEnumerator Ended()
	{
		float progress = 0;
		float frac = 0;
		float iStart = inventory.transform.position.y;
		float uStart = upperBar.transform.position.y;
		// The loop runs until the fraction reaches 1, where Lerp puts both parts on -2 and 26, so
		// this takes about one second.
		while (frac < 1)
		{
			// frac is computed before progress grows, so the first frame uses 0; Mathf.Lerp clamps
			// frac above 1, so the last pass lands exactly on -2 and 26.
			frac = progress/1;
			Vector3 pos = inventory.transform.position;
			pos.y = Mathf.Lerp(iStart, -2, frac);
			inventory.transform.position = pos;
			pos = upperBar.transform.position;
			pos.y = Mathf.Lerp(uStart, 26, frac);
			upperBar.transform.position = pos;
			progress += Utilities.deltaTime;
			yield return null;
		}
	}
}
