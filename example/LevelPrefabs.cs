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
		// item prefab (COD_SpawnItem.object) and cost are the items' part, set with the items.
		string[] items = { "Block", "Bridge", "Katapult", "Ball", "Ladder" };
		for (int i = 0; i < 5; i++)
		{
			GameObject slot = Plate("Item" + (i + 1), inventory, new Vector3(-10 + 5 * i, 0, -0.5f), 5, 4, "UI");
			UIText q = Text<UIText>("Quantity", slot.transform, new Vector3(1.5f, 1.5f, -0.1f), font, 0.8f, 2);
			UIText c = Text<UIText>("Cost", slot.transform, new Vector3(-2, -1, -0.1f), font, 0.8f, 3);
			string name = items[i];
			Kit.Add<COD_SpawnItem>(slot, s => { s.itemName = name; s.qDisp = q; s.cDisp = c; });
			Kit.Add<COD_ButtonStats>(slot, s => s.width = 5);
		}
		inventory.gameObject.AddComponent<COD_InvButtonMgr>();

		GameObject options = Plate("Options", t, new Vector3(0, 11.25f, -2), 20, 14);
		Kit.Add<COD_Button_Resume>(Plate("Resume", options.transform, new Vector3(0, 3, -0.1f), 8, 2, "UI"), null);
		Kit.Add<COD_Button_Controls>(Plate("Controls", options.transform, new Vector3(0, 0, -0.1f), 8, 2, "UI"), null);
		Kit.Add<COD_Button_ExitGame>(Plate("Exit", options.transform, new Vector3(0, -3, -0.1f), 8, 2, "UI"), null);
		options.AddComponent<COD_Options>();
		Kit.Make("Controls", t, new Vector3(0, 11.25f, -2.5f));

		GameObject exit = Plate("ExitDialog", t, new Vector3(0, 11.25f, -3), 20, 8);
		Kit.Add<TextMesh>(Kit.Make("ExitText", exit.transform, new Vector3(0, 2, -0.1f), typeof(MeshRenderer)), m => m.anchor = TextAnchor.MiddleCenter);
		Kit.Add<COD_Exit_Confirm>(Plate("ExitConfirm", exit.transform, new Vector3(-4, -2, -0.1f), 6, 2, "UI"), null);
		Kit.Add<COD_Exit_Cancel>(Plate("ExitCancel", exit.transform, new Vector3(4, -2, -0.1f), 6, 2, "UI"), null);
		exit.AddComponent<COD_ExitGame>();

		GameObject restart = Plate("RestartDialog", t, new Vector3(0, 11.25f, -3), 20, 8);
		Kit.Add<TextMesh>(Kit.Make("RestartText", restart.transform, new Vector3(0, 2, -0.1f), typeof(MeshRenderer)), m => { m.text = "Restart this level?"; m.anchor = TextAnchor.MiddleCenter; });
		Kit.Add<COD_RestartButton>(Plate("RestartConfirm", restart.transform, new Vector3(-4, -2, -0.1f), 6, 2, "UI"), null);
		Kit.Add<SimpleMessenger>(Plate("RestartCancel", restart.transform, new Vector3(4, -2, -0.1f), 6, 2, "UI"), m => { m.target = t; m.message = "HideRestart"; });

		GameObject end = Kit.Make("EndScreen", t, new Vector3(0, 11.25f, -3));
		end.SetActive(false);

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
		return Engine.MakePrefab(ui);
	}
}
