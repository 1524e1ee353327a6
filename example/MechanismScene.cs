using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A level's mechanisms, one grid character each (design.md, "Level files"). An object larger than a cell
/// stands on the cell of its character and covers the cells right of and above it, which the file leaves `.`:
/// a door (d) is one cell wide and two high, a pressure plate (p) two cells wide, a moving platform (m) four,
/// a warp (w) two wide and three high, lightning (z) and the white queen (q) two high.
/// Buttons and plates target every door, platform and warp of the level, wired as the characters come:
/// a wall button lists them all, a plate holds one COD_PressurePlate per target, and a warp answers their
/// ButtonDown itself (COD_WarpPoint.LinkedButton). With no button or plate in the
/// level, platforms and warps work from the start (autoEnable, autoActivate).
/// </summary>
public static partial class Scenes
{
	/// <summary>Triggers the Kat walks through (boosters, lightning, suction): a layer none of her sensors see.</summary>
	public const int TriggerLayer = 1;
	/// <summary>The layers a platform takes while carrying the Kat (13) or travelling empty (15).</summary>
	const int RideLayer = 13, TravelLayer = 15;

	/// <summary>The level being built and what its buttons and plates are wired to so far.</summary>
	static Transform mechLevel;
	static List<GameObject> mechTargets = new List<GameObject>();
	static List<COD_Button> mechButtons = new List<COD_Button>();
	static List<GameObject> mechPlates = new List<GameObject>();
	static List<COD_MovingPlatform> mechPlatforms = new List<COD_MovingPlatform>();
	static List<COD_WarpPoint> mechWarps = new List<COD_WarpPoint>();
	static List<Vector3> mechEnds = new List<Vector3>();

	static void Mechanism(char ch, int col, int row, LevelFile file, Transform interactive, Transform terrain, Font font)
	{
		if (mechLevel != interactive)
		{
			mechLevel = interactive;
			mechTargets.Clear(); mechButtons.Clear(); mechPlates.Clear(); mechPlatforms.Clear(); mechWarps.Clear(); mechEnds.Clear();
		}
		Vector3 at = Cell(col, row);
		switch (ch)
		{
			case 'b':
			{
				// Pressed into the wall behind it: it slides toward +x (flip) when the wall is on its right.
				GameObject b = Kit.Quad("Button", interactive, at, 1, 1, "Interactive");
				GameObject press = Kit.Quad("Press", b.transform, new Vector3(0, 0, -0.1f), 0.3f, 0.6f, collider: false);
				COD_Button button = Kit.Add<COD_Button>(b, x =>
				{
					x.flip = CellAt(file, col + 1, row) == '#';
					x.button = press.transform;
					x.onMat = Kit.Art("ButtonOn");
					x.targets = mechTargets.ToArray();
				});
				mechButtons.Add(button);
				AddControl();
				break;
			}
			case 'p':
			{
				// Walked on as ground; it looks one row up at both its cells for a Block.
				GameObject p = Cells("Plate", interactive, col, row, 2, 1, "Terrain");
				mechPlates.Add(p);
				foreach (GameObject t in mechTargets) PlateFor(p, t);
				if (mechTargets.Count == 0) PlateFor(p, null);
				AddControl();
				break;
			}
			case 'd':
			{
				// Two leaves, one cell each: the lower sinks into the floor, the upper rises into the ceiling.
				GameObject d = Kit.Make("Door", interactive, at);
				Door[] leaves =
				{
					new Door { @object = Kit.Quad("Lower", d.transform, Vector3.zero, 1, 1, "Terrain").transform, offset = new Vector3(0, -1, 0) },
					new Door { @object = Kit.Quad("Upper", d.transform, new Vector3(0, 1, 0), 1, 1, "Terrain").transform, offset = new Vector3(0, 1, 0) },
				};
				Kit.Add<COD_DoubleDoor>(d, x => x.doors = leaves);
				AddTarget(d);
				break;
			}
			case 'm':
			{
				// Four cells wide from its left cell, as its pulses probe x..x+3; no children (a child counts as a rider).
				bool auto = mechButtons.Count + mechPlates.Count == 0;
				GameObject m = Cells("Platform", interactive, col, row, 4, 1, auto ? "Interactive" : "Terrain");
				COD_MovingPlatform mp = Kit.Add<COD_MovingPlatform>(m, x =>
				{
					x.autoEnable = auto;
					x.endPoint = at;
					x.katMask = 1 << KatLayer;
					x.layerMask = (1 << WorldLayer) | (1 << WaterLayer) | (1 << RideLayer) | (1 << TravelLayer);
					x.recoverMask = (1 << WorldLayer) | (1 << RideLayer) | (1 << TravelLayer);
					x.enabledMatH = Kit.Art("PlatformOnH"); x.disabledMatH = Kit.Art("PlatformOffH");
					x.enabledMatV = Kit.Art("PlatformOnV"); x.disabledMatV = Kit.Art("PlatformOffV");
				});
				mechPlatforms.Add(mp);
				AddTarget(m);
				PairEnd(mechPlatforms.Count - 1);
				break;
			}
			case 'M':
				mechEnds.Add(at);
				PairEnd(mechEnds.Count - 1);
				break;
			case 'w':
			{
				// Two wide and three high over the Kat's cells, so she is led to half a unit left of and one
				// below its centre; its glass rises from the floor, 2.15 high when open.
				bool auto = mechButtons.Count + mechPlates.Count == 0;
				GameObject w = Plate("Warp", interactive, new Vector3(col + 1, row + 1.5f, 0), 2, 3, auto ? "Interactive" : "BG");
				Plate("Roof", w.transform, new Vector3(0, 1.25f, -0.1f), 2, 0.5f, collider: false);
				GameObject glass = Plate("Glass", w.transform, new Vector3(0, -1.5f, -0.2f), 2, 2.15f, collider: false);
				Mesh g = glass.GetComponent<MeshFilter>().sharedMesh;
				g.vertices = g.vertices.Select(v => v + new Vector3(0, 2.15f / 2, 0)).ToArray();
				g.RecalculateBounds();
				COD_WarpPoint warp = Kit.Add<COD_WarpPoint>(w, x =>
				{
					x.autoActivate = auto;
					x.exitDir = CellAt(file, col + 2, row) == '#' ? -1 : CellAt(file, col - 1, row) == '#' ? 1 : 0;
					x.colour = new Color(0.5f, 0.8f, 1, 1);
					x.katLayer = 1 << KatLayer;
					x.glass = glass.transform;
					x.flash = Kit.Make("Flash", w.transform, new Vector3(0, 0, -0.3f), typeof(ParticleSystem)).particleSystem;
				});
				// Linked in pairs, in reading order.
				mechWarps.Add(warp);
				if (mechWarps.Count % 2 == 0)
				{
					COD_WarpPoint a = mechWarps[mechWarps.Count - 2];
					a.destination = w;
					warp.destination = a.gameObject;
				}
				else warp.destination = w;
				AddTarget(w);
				break;
			}
			case 's':
			{
				GameObject s = TriggerQuad("Booster", interactive, at, 1, 1);
				// The indicator is made first, so its text has a mesh when the booster's Start writes the bonus.
				UIText text = Text<UIText>("Bonus", s.transform, new Vector3(0, 1, -0.1f), font, 0.8f, 3);
				Kit.Add<COD_ScoreBooster>(s, x => { x.score = 100; x.indicator = text; });
				break;
			}
			case 'z':
				TriggerQuad("Lightning", interactive, at + new Vector3(0, 0.5f, 0), 1, 2).AddComponent<Lightning>();
				break;
			case 'u':
				// A draught: it lifts the free bodies in it (gravity is 9.81, its push 35).
				Kit.Add<COD_SuctionZone>(TriggerQuad("Suction", interactive, at, 1, 1), x => x.direction = new Vector3(0, 1, 0));
				break;
			case 'q':
			{
				GameObject q = Plate("WhiteQueen", interactive, at + new Vector3(0, 0.5f, 0), 1, 2, collider: false);
				Kit.Add<COD_WhiteQueen>(q, x =>
				{
					x.triggerDistance = 4;
					x.walkFrames = Enumerable.Range(0, 6).Select(i => new Texture2D(64, 64) { name = "QueenWalk" + i }).ToArray();
					x.idleFrames = Enumerable.Range(0, 3).Select(i => new Texture2D(64, 64) { name = "QueenIdle" + i }).ToArray();
				});
				break;
			}
			case '~':
			{
				GameObject water = Kit.Quad("Water", terrain, at, 1, 1, "Water");
				water.layer = WaterLayer;
				water.collider.isTrigger = true;
				water.AddComponent<COD_Water>();
				break;
			}
			default: break;
		}
	}

	/// <summary>The file's character at (col, row), '.' outside the grid.</summary>
	static char CellAt(LevelFile file, int col, int row)
	{
		int i = file.rows.Count - 1 - row;
		return i < 0 || i >= file.rows.Count || col < 0 || col >= file.rows[i].Length ? '.' : file.rows[i][col];
	}

	/// <summary>An object on cell (col, row) covering w by h cells from it: a quad mesh and a box, scale one.</summary>
	static GameObject Cells(string name, Transform parent, int col, int row, float w, float h, string tag)
	{
		GameObject go = Kit.Make(name, parent, Cell(col, row), typeof(MeshFilter), typeof(MeshRenderer));
		go.tag = tag;
		Mesh m = Mesh.Quad();
		m.vertices = m.vertices.Select(v => new Vector3(v.x * w + (w - 1) / 2, v.y * h + (h - 1) / 2, 0)).ToArray();
		m.RecalculateBounds();
		go.GetComponent<MeshFilter>().sharedMesh = m;
		go.renderer.sharedMaterial = Kit.Art(name);
		Kit.Add<BoxCollider>(go, b => { b.center = new Vector3((w - 1) / 2, (h - 1) / 2, 0); b.size = new Vector3(w, h, 1); });
		return go;
	}

	static GameObject TriggerQuad(string name, Transform parent, Vector3 at, float w, float h)
	{
		GameObject go = Kit.Quad(name, parent, at, w, h);
		go.layer = TriggerLayer;
		go.collider.isTrigger = true;
		return go;
	}

	/// <summary>One more COD_PressurePlate on the plate object, for one target (null: none yet).</summary>
	static void PlateFor(GameObject plate, GameObject target)
	{
		COD_PressurePlate first = plate.GetComponent<COD_PressurePlate>();
		if (first != null && first.target == null) { first.target = target; return; }
		Kit.Add<COD_PressurePlate>(plate, x => { x.target = target; x.onMat = Kit.Art("PlateOn"); x.offMat = Kit.Art("PlateOff"); });
	}

	/// <summary>A door, platform or warp: every button and plate so far targets it.</summary>
	static void AddTarget(GameObject t)
	{
		mechTargets.Add(t);
		foreach (COD_Button b in mechButtons) b.targets = mechTargets.ToArray();
		foreach (GameObject p in mechPlates) PlateFor(p, t);
	}

	/// <summary>A button or plate: platforms and warps now wait for the level's buttons.</summary>
	static void AddControl()
	{
		foreach (COD_MovingPlatform p in mechPlatforms) { p.autoEnable = false; p.gameObject.tag = "Terrain"; }
		foreach (COD_WarpPoint w in mechWarps) { w.autoActivate = false; w.gameObject.tag = "BG"; }
	}

	/// <summary>The i-th platform ends at the i-th M, in reading order; it moves along the one axis they differ on.</summary>
	static void PairEnd(int i)
	{
		if (i >= mechPlatforms.Count || i >= mechEnds.Count) return;
		COD_MovingPlatform p = mechPlatforms[i];
		p.endPoint = mechEnds[i];
		Vector3 d = p.endPoint - p.transform.position;
		p.xDir = d.x > 0 ? 1 : d.x < 0 ? -1 : 0;
		p.yDir = d.y > 0 ? 1 : d.y < 0 ? -1 : 0;
	}
}
