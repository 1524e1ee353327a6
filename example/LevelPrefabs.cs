using System.Linq;
using UnityEngine;

/// <summary>The prefabs a level's scripts instantiate: the Kat, the LevelUI (the load manager's is in LoadManagerPrefab.cs).</summary>
public static partial class Scenes
{
	static readonly string[] katAnimations = { "Walk", "Idle", "Jump", "Fall", "Mount", "Climb", "Dismount", "Button", "Freefall", "Landing", "Swim" };

	/// <summary>
	/// The Kat: two cells wide and high, standing on her bottom-left cell (her position is its centre). Her
	/// sensors sit where FlipKat puts them facing right: the cells just ahead at her feet (FWSense), above
	/// (UFWSense) and below (LFWSense), and two further on (FW2Sense, UFW2Sense); their rays run along +z
	/// from in front of the level.
	/// </summary>
	static GameObject KatPrefab()
	{
		GameObject kat = Kit.Make("Kat", null, Vector3.zero, typeof(MeshFilter), typeof(MeshRenderer));
		kat.tag = "Player";
		kat.layer = KatLayer;
		Material mat = Kit.Art("Kat");
		kat.renderer.sharedMaterial = mat;
		Mesh body = Body("KatBody", 2), ball = Body("KatBall", 1);
		kat.GetComponent<MeshFilter>().sharedMesh = body;
		Kit.Add<BoxCollider>(kat, b => { b.size = new Vector3(2, 2, 1); b.center = new Vector3(0.5f, 0.5f, 0); });
		Kit.Add<Rigidbody>(kat, r => { r.isKinematic = true; r.useGravity = false; });
		Transform t = kat.transform;
		Kit.Make("FWSense", t, new Vector3(2, 0, -5));
		Kit.Make("UFWSense", t, new Vector3(2, 1, -5));
		Kit.Make("LFWSense", t, new Vector3(2, -1, -5));
		Kit.Make("FW2Sense", t, new Vector3(4, 0, -5));
		Kit.Make("UFW2Sense", t, new Vector3(4, 1, -5));
		Transform js = Kit.Make("JumpSensors", t, Vector3.zero).transform;
		Kit.Make("JSF1", js, new Vector3(2, 0, -5));
		Kit.Make("JSF2", js, new Vector3(3, 0, -5));
		Kit.Make("JSU1", js, new Vector3(2, 1, -5));
		Kit.Make("JSU2", js, new Vector3(3, 1, -5));
		ParticleSystem flash = Kit.Make("Flash", t, new Vector3(0.5f, 0.5f, -1), typeof(ParticleSystem)).particleSystem;

		COD_Animator anim = Kit.Add<COD_Animator>(kat, a =>
		{
			a.katMat = mat;
			a.fps = 12;
			a.animations = katAnimations.Select(n => new KatAnim
			{
				repeating = n == "Walk" || n == "Idle" || n == "Climb" || n == "Swim" || n == "Freefall",
				frames = Enumerable.Range(0, n == "Jump" ? 7 : n == "Fall" ? 10 : 4).Select(i => new Texture2D(64, 64) { name = n + i }).ToArray(),
			}).ToArray();
		});
		COD_KatMovement move = Kit.Add<COD_KatMovement>(kat, k =>
		{
			// The sensors also see the background (an open cell) and flip markers; the footing and landing
			// probes do not, so there an open cell is no hit. Water is only the water layer.
			k.allMask = (1 << WorldLayer) | (1 << MarkerLayer) | (1 << WaterLayer) | (1 << BGLayer);
			k.layerMask = (1 << WorldLayer) | (1 << WaterLayer);
			k.jumpMask = 1 << WorldLayer;
			k.waterLayers = 1 << WaterLayer;
			k.largeMesh = body;
			k.smallMesh = ball;
			k.normalMat = mat;
			k.cball = Kit.Art("CannonBall");
			k.flash = flash;
		});
		Kit.Add<COD_KatTrigger>(kat, k => { k.kMove = move; k.kAnim = anim; });
		return Engine.MakePrefab(kat);
	}

	/// <summary>A quad of n by n cells over the Kat's cells, from her bottom-left cell's centre.</summary>
	static Mesh Body(string name, float n)
	{
		Mesh m = Mesh.Quad();
		m.name = name;
		m.vertices = m.vertices.Select(v => new Vector3(v.x * n + 0.5f, v.y * n + 0.5f, 0)).ToArray();
		m.RecalculateBounds();
		return m;
	}

	/// <summary>
	/// The LevelUI, in the UI camera's units (40 by 22.5, y 0 at the bottom), laid out as COD_UIMgr moves it:
	/// the upper bar with Options, Restart, the HUD time and Start/Build/Resume (hidden above the bar until
	/// they slide down); the inventory slots; the options panel, controls, exit and restart dialogs, end screen
	/// and tutorial prompt. The manager is added last so the dialogs' own Starts run before it hides them.
	/// </summary>
	static GameObject LevelUIPrefab(Font font)
	{
		GameObject ui = Kit.Make("LevelUI", null, Vector3.zero);
		ui.tag = "LevelUI";
		ui.layer = UILayer;
		Transform t = ui.transform;

		Transform bar = Kit.Make("UpperBar", t, new Vector3(0, 23, 0)).transform;
		Plate("Bar", bar, Vector3.zero, 40, 3);
		Kit.Add<SimpleMessenger>(Plate("Options", bar, new Vector3(-15.5f, 0, -0.5f), 2.75f, 1.5f, "UI"), m => { m.target = t; m.message = "OpenMenu"; });
		Kit.Add<COD_Button_Restart>(Plate("Restart", bar, new Vector3(-9, 0, -0.5f), 2.75f, 1.5f, "UI"), null);
		Kit.Add<COD_Button_StartGame>(Plate("Start", bar, new Vector3(13, 3, -0.5f), 2.75f, 1.5f, "UI"), null);
		Kit.Add<COD_Button_OpenInventory>(Plate("Build", bar, new Vector3(13, 3, -0.5f), 2.75f, 1.5f, "UI"), null);
		Kit.Add<COD_Button_CloseInventory>(Plate("Resume", bar, new Vector3(13, 3, -0.5f), 2.75f, 1.5f, "UI"), null);
		GameObject time = Kit.Make("Time", bar, new Vector3(3, 0, -0.5f), typeof(MeshRenderer));
		Kit.Add<TextMesh>(time, m => { m.text = "Time: 0:00"; m.anchor = TextAnchor.MiddleCenter; });
		time.AddComponent<COD_Timer>();

		Transform inventory = Kit.Make("Inventory", t, new Vector3(0, -1.5f, 0)).transform;
		// Item1..Item5 hold blocks, bridges, katapults, balls, ladders (COD_InvButtonMgr); each slot's
		// item prefab (COD_SpawnItem.object) and cost are in ItemPrefabs.cs.
		string[] items = { "Block", "Bridge", "Katapult", "Ball", "Ladder" };
		for (int i = 0; i < 5; i++)
		{
			GameObject slot = Plate("Item" + (i + 1), inventory, new Vector3(-10 + 5 * i, 0, -0.5f), 5, 4, "UI");
			UIText q = Text<UIText>("Quantity", slot.transform, new Vector3(1.5f, 1.5f, -0.1f), font, 0.8f, 2);
			UIText c = Text<UIText>("Cost", slot.transform, new Vector3(-2, -1, -0.1f), font, 0.8f, 3);
			string name = items[i];
			Kit.Add<COD_SpawnItem>(slot, s => { s.itemName = name; s.qDisp = q; s.cDisp = c; s.@object = ItemPrefab(name); s.cost = ItemCost(name); });
			Kit.Add<COD_ButtonStats>(slot, s => s.width = 5);
		}
		inventory.gameObject.AddComponent<COD_InvButtonMgr>();

		// The pause menu: Resume, Controls, Exit and the volume bar, whose knob slides along a track from the
		// bar's left end. The bar's VolumeControl is added after COD_Options, so its Start (which measures
		// the bar a frame later) waits for the panel's first opening instead of being cut off when it hides.
		GameObject options = Plate("Options", t, new Vector3(0, 11.25f, -2), 20, 14);
		Kit.Add<COD_Button_Resume>(Plate("MenuResume", options.transform, new Vector3(0, 4.5f, -0.1f), 8, 2, "UI"), null);
		Kit.Add<COD_Button_Controls>(Plate("MenuControls", options.transform, new Vector3(0, 1.5f, -0.1f), 8, 2, "UI"), null);
		Kit.Add<COD_Button_ExitGame>(Plate("MenuExit", options.transform, new Vector3(0, -1.5f, -0.1f), 8, 2, "UI"), null);
		GameObject volBar = Plate("VolumeBar", options.transform, new Vector3(0, -4.5f, -0.1f), 12, 0.5f, collider: false);
		GameObject knob = Plate("VolumeKnob", Kit.Make("VolumeTrack", options.transform, new Vector3(-6, -4.5f, -0.2f)).transform, Vector3.zero, 1, 1.5f, "UI");
		options.AddComponent<COD_Options>();
		Kit.Add<VolumeSlider>(knob, k => k.volControl = Kit.Add<VolumeControl>(volBar, v => v.pointer = knob.transform));
		// The level's music: the MusicManager the volume bar finds and sets.
		Kit.Make("Music", t, Vector3.zero, typeof(AudioSource), typeof(MusicManager));

		// The controls screen: the pages side by side one UICamera width apart (widthP * 100: the level's
		// UICamera is screen-sized), a list of their buttons under firstButton 2.2 apart that drops down
		// when its header (dropDownBG) is tapped, the two arrows, and Prev, Next and Close.
		GameObject controlsObj = Plate("Controls", t, new Vector3(0, 11.25f, -2.5f), 40, 22.5f);
		Transform ct = controlsObj.transform, strip = Kit.Make("Pages", ct, new Vector3(0, 0, -0.1f)).transform;
		GameObject list = Plate("PageList", ct, new Vector3(0, 10, -0.2f), 14, 2.4f, "UI");
		Plate("PageListBg", list.transform, new Vector3(0, 6, 0.05f), 14, 15.2f, collider: false);
		Transform first = Kit.Make("PageButtons", ct, new Vector3(0, 9.4f, -0.3f)).transform;
		string[,] pages = { { "Walking", "Kat walks by herself: she climbs steps, leaps gaps and turns at walls. Tap her to turn her." }, { "Building", "Tap Build to pause and place items from the inventory; Resume to play on." }, { "Camera", "Drag to look around; E and R zoom in and out." } };
		InstructionsPage[] instructions = new InstructionsPage[pages.GetLength(0)];
		for (int i = 0; i < instructions.Length; i++)
		{
			GameObject page = Plate(pages[i, 0] + "Page", strip, new Vector3(i * Screen.width, -2, 0), 30, 12, collider: false);
			Kit.Add<TextMesh>(Kit.Make("Text", page.transform, new Vector3(0, 0, -0.1f), typeof(MeshRenderer)), m => { m.text = pages[i, 1]; m.anchor = TextAnchor.MiddleCenter; });
			GameObject button = Plate(pages[i, 0], first, new Vector3(0, -2.2f * i, 0), 12, 2, "UI");
			int n = i;
			Kit.Add<IntMessenger>(button, m => { m.target = ct; m.message = "ChangePage"; m.val = n; });
			instructions[i] = new InstructionsPage { button = button.transform, page = page.transform };
		}
		Kit.Add<BoolMessenger>(list, m => { m.target = ct; m.message = "DropDown"; m.val = true; });
		Kit.Add<SimpleMessenger>(Plate("PrevPage", ct, new Vector3(-15, -9.5f, -0.2f), 5, 2, "UI"), m => { m.target = ct; m.message = "Back"; });
		Kit.Add<SimpleMessenger>(Plate("NextPage", ct, new Vector3(15, -9.5f, -0.2f), 5, 2, "UI"), m => { m.target = ct; m.message = "Next"; });
		Kit.Add<SimpleMessenger>(Plate("CloseControls", ct, new Vector3(16, 9.5f, -0.2f), 5, 2, "UI"), m => { m.target = ct; m.message = "Close"; });
		Transform arrow1 = Plate("Arrow1", ct, new Vector3(-6, 8, -0.4f), 1, 1, collider: false).transform;
		Transform arrow2 = Plate("Arrow2", ct, new Vector3(6, 8, -0.4f), 1, 1, collider: false).transform;
		Controls controls = Kit.Add<Controls>(controlsObj, c =>
		{
			c.pages = instructions; c.dropDownBG = list.transform; c.firstButton = first; c.page = strip; c.indicator1 = arrow1; c.indicator2 = arrow2;
		});

		GameObject exit = Plate("ExitDialog", t, new Vector3(0, 11.25f, -3), 20, 8);
		Kit.Add<TextMesh>(Kit.Make("ExitText", exit.transform, new Vector3(0, 2, -0.1f), typeof(MeshRenderer)), m => m.anchor = TextAnchor.MiddleCenter);
		Kit.Add<COD_Exit_Confirm>(Plate("ExitConfirm", exit.transform, new Vector3(-4, -2, -0.1f), 6, 2, "UI"), null);
		Kit.Add<COD_Exit_Cancel>(Plate("ExitCancel", exit.transform, new Vector3(4, -2, -0.1f), 6, 2, "UI"), null);
		exit.AddComponent<COD_ExitGame>();

		GameObject restart = Plate("RestartDialog", t, new Vector3(0, 11.25f, -3), 20, 8);
		Kit.Add<TextMesh>(Kit.Make("RestartText", restart.transform, new Vector3(0, 2, -0.1f), typeof(MeshRenderer)), m => { m.text = "Restart this level?"; m.anchor = TextAnchor.MiddleCenter; });
		Kit.Add<COD_RestartButton>(Plate("RestartConfirm", restart.transform, new Vector3(-4, -2, -0.1f), 6, 2, "UI"), null);
		Kit.Add<SimpleMessenger>(Plate("RestartCancel", restart.transform, new Vector3(4, -2, -0.1f), 6, 2, "UI"), m => { m.target = t; m.message = "HideRestart"; });

		// The end screen: its texts and stars (COD_FadeScore, grown from nothing) and buttons first, so their
		// Starts run before COD_EndScreen's hides them and the screen.
		GameObject end = Plate("EndScreen", t, new Vector3(0, 11.25f, -3), 24, 18);
		string[] lines = { "BaseScore", "Deductions", "Bonuses", "FinalScore" };
		UIText[] texts = lines.Select((n, i) => Text<UIText>(n, end.transform, new Vector3(-8, 7 - 2 * i, -0.1f), font, 1, 16)).ToArray();
		foreach (UIText x in texts) x.gameObject.AddComponent<COD_FadeScore>();
		Transform[] stars = Enumerable.Range(0, 4).Select(i => Plate("Star" + (i + 1), end.transform, new Vector3(-4.5f + 3 * i, -2, -0.1f), 2, 2, collider: false).transform).ToArray();
		foreach (Transform s in stars) Kit.Add<COD_FadeScore>(s.gameObject, f => f.hasAlpha = true);
		Kit.Add<COD_QuitButton>(Plate("QuitLevel", end.transform, new Vector3(-7, -6.5f, -0.1f), 6, 2, "UI"), null);
		Kit.Add<COD_RestartButton>(Plate("RestartLevel", end.transform, new Vector3(0, -6.5f, -0.1f), 6, 2, "UI"), null);
		Kit.Add<COD_NextLevel>(Plate("NextLevel", end.transform, new Vector3(7, -6.5f, -0.1f), 6, 2, "UI"), null);
		Kit.Add<COD_EndScreen>(end, e =>
		{
			e.baseScore = texts[0]; e.deductions = texts[1]; e.bonuses = texts[2]; e.finalScore = texts[3];
			e.star1 = stars[0]; e.star2 = stars[1]; e.star3 = stars[2]; e.star4 = stars[3];
		});

		// The prompt's buttons go through the manager: Yes opens the controls (hiding the prompt), No hides it.
		GameObject tut = Plate("TutorialPrompt", t, new Vector3(0, 11.25f, -3.5f), 20, 8);
		Kit.Add<SimpleMessenger>(Plate("TutorialYes", tut.transform, new Vector3(-4, -2, -0.1f), 6, 2, "UI"), m => { m.target = t; m.message = "Controls"; });
		Kit.Add<SimpleMessenger>(Plate("TutorialNo", tut.transform, new Vector3(4, -2, -0.1f), 6, 2, "UI"), m => { m.target = t; m.message = "HideTut"; });
		tut.SetActive(false);

		GameObject overlay = Kit.Make("Overlay", null, Vector3.zero, typeof(MeshFilter), typeof(MeshRenderer));
		overlay.GetComponent<MeshFilter>().sharedMesh = Mesh.Quad();
		overlay.renderer.sharedMaterial = Kit.Art("Overlay");
		overlay.renderer.sharedMaterial.color = new Color(1, 1, 1, 0.1f);
		Kit.Add<COD_UIMgr>(ui, m =>
		{
			m.exit = exit;
			m.restart = restart;
			m.endScreen = end.transform;
			m.tutPrompt = tut.transform;
			m.overlayPrefab = Engine.MakePrefab(overlay);
		});
		controls.uiMgr = ui.GetComponent<COD_UIMgr>();
		return Engine.MakePrefab(ui);
	}
}
