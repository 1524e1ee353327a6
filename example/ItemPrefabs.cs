using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The items the inventory slots spawn (COD_SpawnItem.object) and the preplaced ladder `l`. An item's
/// position is the centre of its pivot cell; its cells are the ones COD_ItemPlacement probes (Block,
/// Ladder, Bridge, Katapult from the pivot up and right, Ball the 2x2 below and left of it). Each has a
/// `Ghost` (the old spot while it moves) and `Labels` (hidden at scale 0 until a short tap) whose buttons,
/// tagged UI, are triggers so they never push a body. Labels sit off the half-unit lines the probes use.
/// </summary>
public static partial class Scenes
{
	/// <summary>Block landing targets (placement sees them, the block's fall probes do not) and falling blocks (COD_Blocks).</summary>
	public const int TargetLayer = 11, FallingLayer = 17;

	/// <summary>The items of slots Item1..Item5 (COD_InvButtonMgr), so spawnerID names an item's slot.</summary>
	static readonly string[] itemSlots = { "Block", "Bridge", "Katapult", "Ball", "Ladder" };

	/// <summary>What an item's cells are probed against while it moves (a cell is free where BG or Water is hit).</summary>
	static readonly int placeMask = (1 << WorldLayer) | (1 << WaterLayer) | (1 << BGLayer) | (1 << TargetLayer) | (1 << FallingLayer) | (1 << KatLayer);

	/// <summary>An item's price in its slot (COD_SpawnItem.cost).</summary>
	public static int ItemCost(string name)
	{
		switch (name) { case "Block": return 50; case "Bridge": return 100; case "Ladder": return 100; default: return 150; }
	}

	static GameObject ItemPrefab(string name)
	{
		switch (name)
		{
			case "Block": return Block();
			case "Bridge": return Bridge();
			case "Katapult": return Katapult();
			case "Ball": return Ball();
			default: return Ladder();
		}
	}

	/// <summary>A quad over w by h cells whose lower-left corner is (x, y) from the pivot.</summary>
	static Mesh Span(string name, float x, float y, float w, float h)
	{
		Mesh m = Mesh.Quad();
		m.name = name;
		m.vertices = m.vertices.Select(v => new Vector3(x + (v.x + 0.5f) * w, y + (v.y + 0.5f) * h, 0)).ToArray();
		m.RecalculateBounds();
		return m;
	}

	static GameObject Part(string name, Transform parent, Vector3 local, Mesh mesh)
	{
		GameObject go = Kit.Make(name, parent, local, typeof(MeshFilter), typeof(MeshRenderer));
		go.GetComponent<MeshFilter>().sharedMesh = mesh;
		go.renderer.sharedMaterial = Kit.Art(name);
		return go;
	}

	static BoxCollider Box(GameObject go, Vector3 center, Vector3 size)
	{
		return Kit.Add<BoxCollider>(go, b => { b.center = center; b.size = size; });
	}

	/// <summary>A label button: a 1x1 trigger tagged UI, tapped through the game camera.</summary>
	static GameObject Label(string name, Transform labels, float x)
	{
		GameObject b = Kit.Quad(name, labels, new Vector3(x, 0, 0), 1, 1, "UI");
		b.collider.isTrigger = true;
		return b;
	}

	/// <summary>The cells COD_ItemPlacement.Placement probes, for COD_ItemStats.sizeArray.</summary>
	static Vector2[] ProbeCells(string name, Vector2 size)
	{
		int d = name == "Ball" ? -1 : 0;
		List<Vector2> cells = new List<Vector2>();
		for (int x = d; x < size.x + d; x++)
			for (int y = d; y < size.y + d; y++)
				cells.Add(new Vector2(x, y));
		return cells.ToArray();
	}

	/// <summary>
	/// The parts every item shares: tag Item, stats, ghost, labels, placement. A fresh spawn lands its
	/// cells round the pointer: whole-unit snapping plus baseOffset for even sizes.
	/// </summary>
	static GameObject Item(string name, Mesh body, Mesh ghost, Vector2 size, Vector2 baseOffset, bool snap, bool jumpable, Vector3 labelsAt)
	{
		GameObject go = Kit.Make(name, null, Vector3.zero);
		go.tag = "Item";
		Material mat = Kit.Art(name);
		if (body != null)
		{
			go.AddComponent<MeshFilter>().sharedMesh = body;
			go.AddComponent<MeshRenderer>().sharedMaterial = mat;
		}
		Kit.Add<COD_ItemStats>(go, s =>
		{
			s.itemName = name; s.size = size; s.sizeArray = ProbeCells(name, size); s.baseOffset = baseOffset;
			s.snapWholeX = s.snapWholeY = snap; s.jumpable = jumpable; s.spawnerID = "Item" + (System.Array.IndexOf(itemSlots, name) + 1);
		});
		Part("Ghost", go.transform, Vector3.zero, ghost);
		Kit.Make("Labels", go.transform, labelsAt).transform.localScale = new Vector3(0, 0, 1);
		Kit.Add<COD_ItemPlacement>(go, p => { p.layerMask = placeMask; p.normalMat = mat; p.validMat = Kit.Art("Valid"); p.invalidMat = Kit.Art("Invalid"); });
		return go;
	}

	/// <summary>
	/// Block, 2x2: its fall probes run down from x-0.475 and x+1.475 (seeing platforms on their ride and
	/// travel layers too) and it rests half a unit above what they hit; Target reserves the landing cells
	/// while it falls (on a layer its own probes skip).
	/// </summary>
	static GameObject Block()
	{
		Mesh body = Span("Block", -0.5f, -0.5f, 2, 2);
		GameObject go = Item("Block", body, body, new Vector2(2, 2), new Vector2(-1, -1), true, true, new Vector3(0.5f, 2.25f, -1));
		Box(go, new Vector3(0.5f, 0.5f, 0), new Vector3(2, 2, 1));
		GameObject target = Part("Target", go.transform, Vector3.zero, body);
		target.tag = "ItemBase";
		target.layer = TargetLayer;
		Box(target, new Vector3(0.5f, 0.5f, 0), new Vector3(2, 2, 1)).enabled = false;
		Label("Delete", go.transform.Find("Labels"), 0).AddComponent<COD_DeleteItem>();
		Kit.Add<COD_Blocks>(go, b => { b.layerMask = (1 << WorldLayer) | (1 << RideLayer) | (1 << TravelLayer); b.katMask = 1 << KatLayer; b.target = target.transform; });
		return Engine.MakePrefab(go);
	}

	/// <summary>Bridge, 3x1: laid into a gap it is ground (the Kat walks on it, ladders and katapults stand on it); Left and Right are its ends.</summary>
	static GameObject Bridge()
	{
		Mesh body = Span("Bridge", -0.5f, -0.5f, 3, 1);
		GameObject go = Item("Bridge", body, body, new Vector2(3, 1), new Vector2(-1, 0), false, true, new Vector3(1, 1.25f, -1));
		Box(go, new Vector3(1, 0, 0), new Vector3(3, 1, 1));
		Transform t = go.transform;
		Mesh end = Span("End", -0.5f, -0.5f, 1, 1);
		GameObject left = Part("Left", t, new Vector3(0, 0, -0.1f), end), right = Part("Right", t, new Vector3(2, 0, -0.1f), end);
		Label("Delete", t.Find("Labels"), 0).AddComponent<COD_DeleteItem>();
		Kit.Add<COD_Bridge>(go, b =>
		{
			b.left = left.transform; b.right = right.transform;
			b.tValid = Kit.Art("Valid"); b.tInvalid = Kit.Art("Invalid"); b.tNormal = left.renderer.sharedMaterial;
			b.leftFlame = Kit.Make("LeftFlame", left.transform, Vector3.zero, typeof(ParticleSystem)).particleSystem;
			b.rightFlame = Kit.Make("RightFlame", right.transform, Vector3.zero, typeof(ParticleSystem)).particleSystem;
		});
		return Engine.MakePrefab(go);
	}

	/// <summary>
	/// Katapult, 6x2, on six cells of ground (COD_Katapult_GCheck). Its renderer is the trajectory line
	/// (the placement tints it); Base, Entry and the Barrel are children. The barrel turns on its pivot at
	/// the top middle, and FirePoint at its tip is where the Kat, curled to a 1.25 ball, leaves it: clear
	/// above the box. SecondaryCollider (ItemExtra: a tap selects the katapult) sits inside the box.
	/// </summary>
	static GameObject Katapult()
	{
		Mesh body = Span("Katapult", -0.5f, -0.5f, 6, 2), barrelMesh = Span("Barrel", -0.5f, 0, 1, 2.5f);
		GameObject go = Item("Katapult", null, body, new Vector2(6, 2), new Vector2(-3, -1), true, false, new Vector3(0.75f, 2.75f, -1));
		COD_ItemPlacement place = go.GetComponent<COD_ItemPlacement>();
		go.AddComponent<LineRenderer>().sharedMaterial = place.normalMat;
		Box(go, new Vector3(2.5f, 0.5f, 0), new Vector3(6, 2, 1));
		Transform t = go.transform;
		Part("Base", t, Vector3.zero, body);
		GameObject entry = Part("Entry", t, new Vector3(0, 0, -0.1f), Span("Entry", -0.5f, -0.5f, 2, 2));
		GameObject barrel = Part("Barrel", t, new Vector3(2.5f, 1.5f, -0.2f), barrelMesh);
		Transform fire = Kit.Make("FirePoint", barrel.transform, new Vector3(0, 2.5f, 0)).transform;
		GameObject sec = Kit.Make("SecondaryCollider", t, Vector3.zero);
		sec.tag = "ItemExtra";
		Box(sec, new Vector3(2.5f, 1, 0), new Vector3(2, 1, 0.5f));
		sec.AddComponent<COD_KatapultSecondary>();
		GameObject ghostBarrel = Part("GhostBarrel", t.Find("Ghost"), new Vector3(2.5f, 1.5f, -0.2f), barrelMesh);
		GameObject delete = Label("Delete", t.Find("Labels"), -0.5f);
		delete.AddComponent<COD_DeleteItem>();
		delete.AddComponent<COD_DeleteKatapult>();
		Label("Rotate", t.Find("Labels"), 0.75f).AddComponent<COD_RotateItem>();
		COD_Katapult_GCheck check = Kit.Add<COD_Katapult_GCheck>(go, g =>
		{
			g.placement = place; g.supports = new COD_ItemPlacement[6]; g.invMat = Kit.Art("Invalid"); g.normalMat = place.normalMat;
		});
		Kit.Add<COD_Katapult>(go, k =>
		{
			k.ghostBarrel = ghostBarrel.transform; k.firePoint = fire; k.barrel = barrel.transform; k.barrelMat = barrel.renderer.sharedMaterial;
			k.entry = entry.transform; k.bValid = Kit.Art("Valid"); k.bInvalid = Kit.Art("Invalid"); k.groundCheck = check;
			k.fireEffect = Kit.Make("FireEffect", fire, Vector3.zero, typeof(ParticleSystem)).particleSystem;
			k.trajMask = 1 << WorldLayer;
		});
		return Engine.MakePrefab(go);
	}

	/// <summary>
	/// Ball: a body of radius 1 round its position, with gravity. Its own two colliders (the sphere and
	/// the ItemExtra HitBox inside it) are two of the three its ground check counts; the Labels follow it
	/// unturned (COD_BallLabel).
	/// </summary>
	static GameObject Ball()
	{
		Mesh body = Span("Ball", -1, -1, 2, 2);
		GameObject go = Item("Ball", body, body, new Vector2(2, 2), Vector2.zero, true, false, new Vector3(0, 1.75f, -1));
		Kit.Add<SphereCollider>(go, s => s.radius = 1);
		go.AddComponent<Rigidbody>();
		GameObject hit = Kit.Make("HitBox", go.transform, Vector3.zero);
		hit.tag = "ItemExtra";
		Box(hit, Vector3.zero, new Vector3(1.4f, 1.4f, 0.5f));
		Transform labels = go.transform.Find("Labels");
		Kit.Add<COD_BallLabel>(labels.gameObject, l => l.offset = 1.75f);
		Label("Delete", labels, 0).AddComponent<COD_DeleteItem>();
		Kit.Add<COD_Ball>(go, b =>
		{
			b.layerMask = 1 << WorldLayer; b.waterMask = 1 << WaterLayer; b.groundMask = (1 << WorldLayer) | (1 << WaterLayer);
			b.normalMat = go.renderer.sharedMaterial;
			b.openFrames = Enumerable.Range(0, 7).Select(i => new Texture2D(64, 64) { name = "BallOpen" + i }).ToArray();
		});
		go.AddComponent<COD_RigidBody>();
		return Engine.MakePrefab(go);
	}

	/// <summary>
	/// Ladder, 2x2: deployed, it reaches down to ground up to six rows below and up to a landing above
	/// (its box and Extender grow to span them); Hide shows the placement tint.
	/// </summary>
	static GameObject Ladder()
	{
		Mesh body = Span("Ladder", -0.5f, -0.5f, 2, 2);
		GameObject go = Item("Ladder", body, body, new Vector2(2, 2), new Vector2(-1, -1), true, false, new Vector3(0.75f, 2.25f, -1));
		Box(go, new Vector3(0.5f, 0.5f, 0), new Vector3(2, 2, 1));
		Transform t = go.transform;
		GameObject hide = Part("Hide", t, new Vector3(0, 0, -0.1f), body);
		GameObject extender = Part("Extender", t, new Vector3(0, 0, 0.1f), Span("Extender", -0.5f, -0.5f, 2, 1));
		Label("Delete", t.Find("Labels"), 0).AddComponent<COD_DeleteLadder>();
		Kit.Add<COD_Ladder>(go, l =>
		{
			l.layerMask = 1 << WorldLayer; l.hide = hide.transform; l.extender = extender.transform;
			l.hValid = Kit.Art("Valid"); l.hInvalid = Kit.Art("Invalid"); l.hNormal = hide.renderer.sharedMaterial; l.eGhost = Kit.Art("Ghost");
			l.lowerBridges = new Transform[2]; l.upperBridges = new Transform[2];
		});
		return Engine.MakePrefab(go);
	}

	/// <summary>
	/// A preplaced ladder (`l`) on cells col, col+1 from its foot up to the first `#` above the foot's
	/// column (its landing; two rows when there is none). Tagged Interactive, as the Kat's sensors want.
	/// </summary>
	static void PPLadder(Transform parent, LevelFile file, int col, int row)
	{
		int i = file.rows.Count - 1 - row, height = 2;
		for (int up = 1; up <= i; up++)
			if (col < file.rows[i - up].Length && file.rows[i - up][col] == '#') { height = up; break; }
		GameObject go = Part("Ladder", parent, Cell(col, row), Span("Ladder", -0.5f, -0.5f, 2, 2));
		go.tag = "Interactive";
		Box(go, new Vector3(0.5f, 0.5f, 0), new Vector3(2, 2, 1));
		Kit.Add<COD_Ladder>(go, l => { l.preplaced = true; l.layerMask = 1 << WorldLayer; });
		Kit.Add<COD_PPLadder>(go, p => p.height = height);
	}
}
