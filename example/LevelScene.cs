using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Scenes 1..N: a level read from DIR/N.txt (design.md, "Level files"), with the level prefabs.
/// Cell (col, row) spans col..col+1 and row..row+1, the bottom row 0, so the Kat's sensors, snapped to
/// half units, look through cell centres; the Kat and the end stand on their bottom-left cell.
/// Cameras: the game camera (MainCamera) looks along +z at the level; the UI camera named InputManager
/// looks along -z at the LevelUI (which its script turns half round) and the intro; the UICamera, in
/// screen pixels and lowest, holds the load manager's panels.
/// </summary>
public static partial class Scenes
{
	/// <summary>Layers: the world (terrain, Kat, items, bounds), flip markers (no footing, no landing), water,
	/// the level UI, the level's background (BG: no footing, no landing).</summary>
	public const int WorldLayer = 0, MarkerLayer = 2, WaterLayer = 4, UILayer = 8, BGLayer = 9, KatLayer = 10;

	/// <summary>A level file: key=value lines (intro= once a page), then `grid` and the rows, the top row first.</summary>
	public class LevelFile
	{
		public Dictionary<string, string> values = new Dictionary<string, string>();
		public List<string> intro = new List<string>();
		public List<string> rows = new List<string>();

		public static LevelFile Read(string path)
		{
			LevelFile f = new LevelFile();
			bool grid = false;
			foreach (string raw in File.ReadAllLines(path))
			{
				string line = raw.TrimEnd();
				if (grid) { f.rows.Add(line); continue; }
				if (line.Trim() == "grid") { grid = true; continue; }
				int eq = line.IndexOfAny(new[] { '=', ':' });
				if (eq < 0) continue;
				string key = line.Substring(0, eq).Trim(), value = line.Substring(eq + 1).Trim();
				if (key == "intro") f.intro.Add(value);
				else f.values[key] = value;
			}
			while (f.rows.Count > 0 && f.rows[f.rows.Count - 1].Trim() == "") f.rows.RemoveAt(f.rows.Count - 1);
			return f;
		}

		public string Get(string key, string otherwise) { return values.TryGetValue(key, out string v) ? v : otherwise; }

		/// <summary>The count of an item in `items` (e.g. "block 2, bridge 1"), 0 when not granted.</summary>
		public int Item(string name)
		{
			foreach (string part in Get("items", "").Split(','))
			{
				string[] w = part.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				if (w.Length == 2 && w[0].Equals(name, StringComparison.OrdinalIgnoreCase)) return int.Parse(w[1]);
			}
			return 0;
		}
	}

	/// <summary>The centre of cell (col, row).</summary>
	public static Vector3 Cell(int col, int row) { return new Vector3(col + 0.5f, row + 0.5f, 0); }

	static bool IsLevel(int index) { return levelsDir != null && File.Exists(Path.Combine(levelsDir, index + ".txt")); }

	static void Level(int index)
	{
		LevelFile file = LevelFile.Read(Path.Combine(levelsDir, index + ".txt"));
		Font font = new Font { name = "Font" };

		Kit.Make("Timer", null, Vector3.zero, typeof(Timer));
		GameObject uiCam = Kit.Make("UICamera", null, new Vector3(0, 0, -1000), typeof(Camera), typeof(UICamera));
		uiCam.GetComponent<UICamera>().screenSize = true;
		uiCam.camera.depth = -1;

		// 40 by 22.5 units: the UI manager's layout (bar at 21.5, inventory at 2.5, a 40-unit width).
		GameObject input = Kit.Make("InputManager", null, new Vector3(0, 11.25f, -1), typeof(Camera), typeof(GUILayer));
		input.transform.rotation = Quaternion.Euler(0, 180, 0);
		input.camera.orthographicSize = 11.25f;
		input.camera.depth = 1;
		input.camera.cullingMask = 1 << UILayer;
		Kit.Add<COD_InputManager>(input, m =>
		{
			m.uiMask = 1 << UILayer;
			// A block placed in mid-air sits on the falling layer (COD_Blocks) until it lands: still movable.
			m.gameMask = (1 << WorldLayer) | (1 << WaterLayer) | (1 << BGLayer) | (1 << FallingLayer) | (1 << KatLayer);
		});

		GameObject cam = Kit.Make("GameCamera", null, new Vector3(0, 0, -10), typeof(Camera), typeof(COD_CameraControl));
		cam.tag = "MainCamera";
		cam.camera.orthographicSize = 10;
		cam.camera.cullingMask = ~(1 << UILayer);
		Kit.Quad("Background", cam.transform, new Vector3(0, 0, 30), 50, 25, collider: false);

		GameObject fader = Kit.Quad("LevelFader", null, new Vector3(0, 11.25f, -2), 40, 22.5f, "Fader");
		fader.layer = UILayer;
		fader.renderer.sharedMaterial.color = new Color(0, 0, 0, 0);
		Kit.Add<COD_AdvancedFader>(fader, f => f.mesh = true);

		GameObject lmObj = Kit.Make("LevelManager", null, Vector3.zero);
		lmObj.tag = "LevelManager";
		// The background sits behind the cells; the script sizes its box to the level plus three rows.
		GameObject bg = Kit.Make("Background", lmObj.transform, new Vector3(0, 0, 5), typeof(BoxCollider));
		bg.tag = "BG";
		bg.layer = BGLayer;
		Transform interactive = Kit.Make("Interactive", lmObj.transform, Vector3.zero).transform;
		Transform terrain = Kit.Make("Terrain", lmObj.transform, Vector3.zero).transform;

		COD_LevelManager lm = lmObj.AddComponent<COD_LevelManager>();
		lm.optimalTime = float.Parse(file.Get("optimalTime", "60"), System.Globalization.CultureInfo.InvariantCulture);
		lm.baseScore = int.Parse(file.Get("baseScore", "1000"));
		lm.katDirection = int.Parse(file.Get("dir", "1"));
		lm.blockN = file.Item("block");
		lm.bridgeN = file.Item("bridge");
		lm.katapultN = file.Item("katapult");
		lm.ladderN = file.Item("ladder");
		lm.ballN = file.Item("ball");
		lm.levelHeight = file.rows.Count;
		lm.levelWidth = file.rows.Count == 0 ? 0 : file.rows.Max(r => r.Length);
		lm.katPrefab = KatPrefab();
		lm.levelUIPrefab = LevelUIPrefab(font);
		lm.loadManagerPrefab = LoadManagerPrefab();

		for (int i = 0; i < file.rows.Count; i++)
		{
			int row = file.rows.Count - 1 - i;
			for (int col = 0; col < file.rows[i].Length; col++)
			{
				char ch = file.rows[i][col];
				switch (ch)
				{
					case '#': Kit.Quad("Terrain", terrain, Cell(col, row), 1, 1, "Terrain"); break;
					case 'K': lm.katSpawn = Cell(col, row); break;
					case 'X': End(file.Get("end", "Plain"), interactive, col, row); break;
					case 'f':
						GameObject flip = Kit.Make("Flip", terrain, Cell(col, row), typeof(BoxCollider));
						flip.tag = "Flip";
						flip.layer = MarkerLayer;
						flip.collider.isTrigger = true;
						break;
					case 'l': PPLadder(interactive, file, col, row); break;
					// b p d m M w s z q u ~: the mechanisms (MechanismScene.cs).
					default: Mechanism(ch, col, row, file, interactive, terrain, font); break;
				}
			}
		}
		Bounds(lmObj.transform, Math.Max(lm.levelWidth, 50), Math.Max(lm.levelHeight, 25) + 3);
		if (file.intro.Count > 0) Intro(file.intro, font);
	}

	/// <summary>
	/// Walls tagged Bounds round the level's canvas (at least 50 by 28, the size the camera script measures
	/// a smaller level by), deep enough in z to meet the camera's rays at z 8 that find its limits.
	/// </summary>
	static void Bounds(Transform parent, float w, float h)
	{
		Transform group = Kit.Make("Bounds", parent, Vector3.zero).transform;
		Vector3[] at = { new Vector3(-0.5f, h / 2, 8), new Vector3(w + 0.5f, h / 2, 8), new Vector3(w / 2, -0.5f, 8), new Vector3(w / 2, h + 0.5f, 8) };
		Vector3[] size = { new Vector3(1, h + 2, 20), new Vector3(1, h + 2, 20), new Vector3(w + 2, 1, 20), new Vector3(w + 2, 1, 20) };
		for (int i = 0; i < 4; i++)
			Kit.Add<BoxCollider>(Kit.Make("Bound", group, at[i]), b => b.size = size[i]).gameObject.tag = "Bounds";
	}

	/// <summary>
	/// The level's end on cell (col, row): two cells wide and three high, so the Kat, led to half a unit left
	/// of and one below its centre, stands on the same cell. Its sensors see it as the item "End".
	/// </summary>
	static void End(string kind, Transform parent, int col, int row)
	{
		GameObject end = Kit.Quad("End", parent, new Vector3(col + 1, row + 1.5f, 0), 2, 3, "Item");
		Kit.Add<COD_ItemStats>(end, s => s.itemName = "End");
		Type type = kind == "Plain" ? typeof(COD_EndLevel) : typeof(COD_EndLevel).Assembly.GetType(kind);
		COD_EndLevel script = (COD_EndLevel)end.AddComponent(type);
		script.flare = Kit.Make("Flare", end.transform, Vector3.zero, typeof(ParticleSystem)).particleSystem;
		// Children in the end's own units (it is 2 by 3): the glow behind it that pulses; the Kat is led
		// onto its bottom-left cell. The computer's screen and sparks; the abduction's two beams over the
		// Kat and the flash that hides her; idle frames for the ship and the final scene's figure.
		script.bg = Kit.Quad("Glow", end.transform, new Vector3(0, 0, 0.1f), 1.5f, 1.2f, collider: false).transform;
		Vector3 kat = Cell(col, row);
		Texture2D[] idle = Enumerable.Range(0, 4).Select(i => new Texture2D(64, 64) { name = kind + i }).ToArray();
		if (script is Computer c)
		{
			c.katPos = kat;
			c.screen = Kit.Quad("Screen", end.transform, new Vector3(0, 0.15f, -0.1f), 0.6f, 0.25f, collider: false).transform;
			c.particles = Kit.Make("Sparks", end.transform, new Vector3(0, 0.15f, -0.2f), typeof(ParticleSystem)).particleSystem;
		}
		if (script is Abduction a)
		{
			a.katPos = kat;
			a.idleFrames = idle;
			a.beamMat = Kit.Art("Beam");
			a.beam = Kit.Quad("Beam", end.transform, new Vector3(0, 0, -0.1f), 1, 1, collider: false).transform;
			a.beam2 = Kit.Quad("Beam2", end.transform, new Vector3(0, 0, -0.2f), 0.6f, 1, collider: false).transform;
			a.fader = Kit.Quad("Flash", end.transform, new Vector3(0, 0, -0.3f), 2, 1.5f, collider: false).transform;
			a.fader.renderer.sharedMaterial.color = new Color(1, 1, 1, 0);
		}
		if (script is FinalEnd f)
		{
			f.katPos = kat;
			f.idleFrames = idle;
		}
	}

	/// <summary>Leo's pages, in front of the level UI: his face, the monitor and speech box, the typed text, Next, Back and Skip.</summary>
	static void Intro(List<string> pages, Font font)
	{
		GameObject root = Kit.Make("Intro", null, new Vector3(0, 11.25f, -3));
		root.layer = UILayer;
		root.transform.rotation = Quaternion.Euler(0, 180, 0);
		Transform t = root.transform;
		Plate("Backdrop", t, new Vector3(0, 0, 0.5f), 40, 22.5f);
		GameObject leo = Plate("Leo", t, new Vector3(-13, 3, 0), 10, 10, collider: false);
		GameObject eyes = Plate("Eyes", leo.transform, new Vector3(0, 2, -0.1f), 6, 2, collider: false);
		GameObject mouth = Plate("Mouth", leo.transform, new Vector3(0, -2, -0.1f), 4, 2, collider: false);
		GameObject monitor = Plate("Monitor", t, new Vector3(12, 4, 0), 12, 9, collider: false);
		Transform box = Kit.Make("SpeechBox", t, new Vector3(6, -2, -0.1f)).transform;
		UIPanel boxBg = Kit.Panel("Bg", box, 0, 10, 3, UIPanel.Anchor.Arbitrary, UIPanel.Pivot.Top_Left, Vector2.zero, false, units: UIPanel.Units.Pixels);
		UIPanel boxLeft = Kit.Panel("Left", box, 0, 1, 3, UIPanel.Anchor.Arbitrary, UIPanel.Pivot.Top_Right, Vector2.zero, false, units: UIPanel.Units.Pixels);
		KatText boxText = Text<KatText>("BoxText", box, new Vector3(0, 0, -0.1f), font, 0.8f, 10);
		boxText.bg = boxBg;
		boxText.left = boxLeft;
		LeoText leoText = Text<LeoText>("LeoText", t, new Vector3(-17, -5, -0.1f), font, 1, 34);
		GameObject next = Plate("Next", t, new Vector3(15, -9, -0.2f), 5, 2, "UI");
		GameObject back = Plate("Back", t, new Vector3(9, -9, -0.2f), 5, 2, "UI");
		GameObject skip = Plate("Skip", t, new Vector3(-15, -9, -0.2f), 5, 2, "UI");

		COD_LevelIntro intro = root.AddComponent<COD_LevelIntro>();
		intro.dialogue = pages.Select(Page).ToArray();
		foreach (FieldInfo f in typeof(COD_LevelIntro).GetFields())
			if (f.FieldType == typeof(Texture2D) && !f.IsNotSerialized) f.SetValue(intro, new Texture2D(64, 64) { name = f.Name });
		intro.frameTime = 0.1f;
		intro.leoText = leoText;
		intro.leoEyes = eyes.transform;
		intro.leoMouth = mouth.transform;
		intro.monitor = monitor.transform;
		intro.speechbox = box;
		intro.speechBoxText = boxText;
		intro.nextButton = next.transform;
		intro.backButton = back.transform;
		Kit.Add<SimpleMessenger>(next, m => { m.target = t; m.message = "Next"; });
		Kit.Add<SimpleMessenger>(back, m => { m.target = t; m.message = "Prev"; });
		Kit.Add<COD_EndIntro>(skip, e => e.mgr = intro);
	}

	/// <summary>One intro line as Leo's page: `TEXT`, or `EYES MOUTH ICON | TEXT | MONITOR TEXT`, the last part optional.</summary>
	static LeoDialogue Page(string line)
	{
		string[] p = line.Split('|');
		if (p.Length < 2) return new LeoDialogue { text = line, monitorText = "", eyes = Emotions.Happy, mouth = Emotions.Happy, monitor = MonitorIcons.kat_neutral };
		string[] face = p[0].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		return new LeoDialogue
		{
			eyes = Enum.Parse<Emotions>(face[0]),
			mouth = Enum.Parse<Emotions>(face[1]),
			monitor = Enum.Parse<MonitorIcons>(face[2]),
			text = p[1].Trim(),
			monitorText = p.Length > 2 ? p[2].Trim() : ""
		};
	}

	/// <summary>A flat w by h plate with a blank texture (its mesh sized, not its scale, so children keep theirs) and a thin box.</summary>
	static GameObject Plate(string name, Transform parent, Vector3 local, float w, float h, string tag = "Untagged", bool collider = true)
	{
		GameObject go = Kit.Make(name, parent, local, typeof(MeshFilter), typeof(MeshRenderer));
		go.tag = tag;
		Mesh m = Mesh.Quad();
		m.vertices = m.vertices.Select(v => new Vector3(v.x * w, v.y * h, 0)).ToArray();
		m.RecalculateBounds();
		go.GetComponent<MeshFilter>().sharedMesh = m;
		go.renderer.sharedMaterial = Kit.Art(name);
		if (collider) Kit.Add<BoxCollider>(go, b => b.size = new Vector3(w, h, 0.1f));
		return go;
	}

	/// <summary>A UIText (or LeoText, KatText) that stays where it is put, in world units.</summary>
	static T Text<T>(string name, Transform parent, Vector3 local, Font font, float height, float maxWidth) where T : UIText
	{
		GameObject go = Kit.Make(name, parent, local, typeof(MeshFilter), typeof(MeshRenderer));
		return Kit.Add<T>(go, x =>
		{
			x.text = "";
			x.font = font;
			x.height = height;
			x.maxWidth = maxWidth;
			x.wrap = true;
			x.anchor = UIText.Anchor.Arbitrary;
		});
	}
}
