/*
 * Writes small level grids that grant items, starts each level, and then drives build mode with
 * screen-space presses, drags and clicks. It checks the inventory, item placement, refunds and
 * labels, and how blocks, bridges, ladders, katapults and balls behave once play resumes. Level
 * fills the static ui and kat fields that the helpers and asserts read, so it must run first in
 * every test. Targets are given as world points and turned into screen pixels through the main
 * camera. Build and Resume each wait half a second for the inventory to open or close.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Build mode (issue 7) and the items in play (issue 8), in tiny level files written per test.</summary>
public class ItemTests : ScriptTest
{
	/// <summary>
	/// Static, and refilled by every Level call, so it only refers to the level the current test
	/// loaded.
	/// </summary>
	static COD_UIMgr ui;
	static COD_KatMovement kat;

	/// <summary>Writes the grid as level 1 with the items granted, loads it and starts it (the tutorial already offered).</summary>
	static void Level(string items, params string[] grid)
	{
		// The file text is the items line, then the grid keyword and the rows, joined by newlines
		// with a trailing newline.
		kat = TestLevels.Start(TestLevels.Folder(string.Join("\n", new[] { "items=" + items, "grid" }.Concat(grid)) + "\n"));
		ui = GameObject.FindWithTag("LevelUI").GetComponent<COD_UIMgr>();
	}

	/// <summary>
	/// Returns null when no object of type T exists.
	/// </summary>
	static T Find<T>() where T : Component { return (T)UnityEngine.Object.FindObjectOfType(typeof(T)); }

	/// <summary>Unity's approximate equality, for positions reached by moving.</summary>
	static void Near(Vector3 expected, Vector3 actual) { Assert.True(expected == actual, expected + " != " + actual); }

	/// <summary>
	/// Converts a world point to the screen-pixel space the Host presses and clicks use.
	/// </summary>
	static Vector3 At(Vector3 world) { return Camera.main.WorldToScreenPoint(world); }

	static void Build() { Host.Tap("Build"); Engine.Seconds(0.5f); }

	static void Resume() { Host.Tap("Resume"); Engine.Seconds(0.5f); }

	/// <summary>
	/// Slot numbers are fixed per kind in these tests: 1 block, 2 bridge, 3 katapult, 4 ball, 5
	/// ladder.
	/// </summary>
	static COD_SpawnItem Slot(int n) { return ui.transform.Find("Inventory/Item" + n).GetComponent<COD_SpawnItem>(); }

	static string Shown(int n, string what) { return ui.transform.Find("Inventory/Item" + n + "/" + what).GetComponent<UIText>().text; }

	/// <summary>Presses at one world point, drags to another and lets go there.</summary>
	static void Drag(Vector3 from, Vector3 to)
	{
		// A single drag step straight to the end point, with no moves in between.
		Vector3 a = At(from), b = At(to);
		Host.Press(a.x, a.y);
		Host.Drag(b.x, b.y);
		Host.Release(b.x, b.y);
	}

	/// <summary>Presses the slot, drags its new item to the world point (x, y) and lets go there.</summary>
	static GameObject Place(int slot, float x, float y)
	{
		// Pressing the slot spawns the item, and the drag carries it. The new item is read back
		// from the slot after release.
		Vector3 s = Host.ScreenPoint("Item" + slot), b = At(new Vector3(x, y, 0));
		Host.Press(s.x, s.y);
		Host.Drag(b.x, b.y);
		Host.Release(b.x, b.y);
		return Slot(slot).item;
	}

	/// <summary>Clicks the object where it is seen (several items share a name).</summary>
	static void Tap(GameObject go)
	{
		// Clicking at the collider's centre hits this very object, where a tap by name could pick
		// another item with the same name.
		Vector3 p = At(go.collider.bounds.center);
		Host.Click(p.x, p.y);
	}

	/// <summary>A short tap on the item opens its labels; then one of their buttons is tapped.</summary>
	static void Label(GameObject item, string name)
	{
		Tap(item);
		// 0.2 s lets the labels open before one of their buttons is clicked.
		Engine.Seconds(0.2f);
		Tap(item.transform.Find("Labels/" + name).gameObject);
	}

	/// <summary>A platform that sets off along the top 3 s after the start; the Kat stands at the wall on the right.</summary>
	static readonly string[] platformYard =
	{
		"m.......M..........",
		"...................",
		"...............K..#",
		"###################",
	};

	[Fact]
	public void BuildOpensTheInventoryPausingTheKatPhysicsAndPlatformsWithCountsAndPrices()
	{
		Level("block 2, katapult 1", platformYard);
		// Four seconds is past the platform's 3 s start, so it is already moving when build mode
		// opens.
		Engine.Seconds(4);
		COD_MovingPlatform platform = Find<COD_MovingPlatform>();
		Assert.True(kat.katEnabled);
		Build();
		Assert.True(ui.open);
		// Opening build mode drops physicsModifier to 0, stops the Kat, and stops the camera from
		// tracking her.
		Assert.Equal(0, Utilities.physicsModifier);
		Assert.False(kat.katEnabled);
		Assert.False(Find<COD_CameraControl>().trackingKat);
		Assert.Equal(2.5f, ui.transform.Find("Inventory").localPosition.y);
		// Blocks show 2 at 50 each and the katapult shows 1 at 150. Slot 2 is not granted in this
		// level, so its quantity is hidden.
		Assert.Equal(new[] { "2", "50", "1", "150" }, new[] { Shown(1, "Quantity"), Shown(1, "Cost"), Shown(3, "Quantity"), Shown(3, "Cost") });
		Assert.False(ui.transform.Find("Inventory/Item2/Quantity").gameObject.activeSelf);
		float x = platform.transform.position.x;
		Engine.Seconds(2);
		// The platform does not move while the inventory is open, and it has already moved
		// somewhere along its track.
		Assert.Equal(x, platform.transform.position.x);
		Assert.InRange(x, 1.5f, 7.5f);
	}

	/// <summary>The Kat stands at the wall on the right; two terrain cells stand on the floor at columns 4 and 5.</summary>
	static readonly string[] yard =
	{
		"...................#",
		"....##.............#",
		"....##..........K..#",
		"####################",
	};

	[Fact]
	public void ASlotSpawnsItsItemThatSnapsToFreeCellsAndIsRefundedWhenDroppedWhereItCannotStay()
	{
		Level("block 2, katapult 1", yard);
		Build();
		COD_LevelManager lm = Find<COD_LevelManager>();
		Vector3 s = Host.ScreenPoint("Item1");
		// Just pressing the slot spawns a block and charges it: costs go to 50 and the count drops
		// from 2 to 1.
		Host.Press(s.x, s.y);
		GameObject block = Slot(1).item;
		COD_ItemPlacement place = block.GetComponent<COD_ItemPlacement>();
		Assert.Equal(50, lm.itemCosts);
		Assert.Equal("1", Shown(1, "Quantity"));
		Vector3 free = At(new Vector3(9.2f, 6.2f, 0)), wall = At(new Vector3(5, 2, 0));
		Host.Drag(free.x, free.y);
		// While carried, the block is held on a cell centre at z -3.
		Assert.Equal(new Vector3(8.5f, 5.5f, -3), block.transform.position);
		Assert.Same(place.validMat, block.renderer.sharedMaterial);
		// (5, 2) lies inside the terrain cells at columns 4 and 5, so the block turns invalid
		// there.
		Host.Drag(wall.x, wall.y);
		Assert.Same(place.invalidMat, block.renderer.sharedMaterial);
		Host.Release(wall.x, wall.y);
		Engine.Frame();
		// Released over terrain, the block is destroyed a frame later, its 50 is refunded, and the
		// slot count returns to 2.
		Assert.True(block == null);
		Assert.Equal(0, lm.itemCosts);
		Assert.Equal(2, Slot(1).quantity);

		// The katapult also needs ground under all six of its cells.
		s = Host.ScreenPoint("Item3");
		Host.Press(s.x, s.y);
		GameObject kp = Slot(3).item;
		Vector3 air = At(new Vector3(10, 6, 0)), ground = At(new Vector3(10, 2, 0));
		Host.Drag(air.x, air.y);
		// In open air the katapult is invalid because its cells lack ground beneath them.
		Assert.Same(kp.GetComponent<COD_ItemPlacement>().invalidMat, kp.renderer.sharedMaterial);
		Host.Drag(ground.x, ground.y);
		Host.Release(ground.x, ground.y);
		Assert.Equal(new Vector3(7.5f, 1.5f, -0.5f), kp.transform.position);
		Assert.Equal(150, lm.itemCosts);

		// A new block let go in the bottom band goes back to its slot.
		s = Host.ScreenPoint("Item1");
		Host.Press(s.x, s.y);
		Host.Drag(free.x, free.y);
		// (640, 50) is a screen position in the bottom band, not a world point.
		Host.Drag(640, 50);
		Host.Release(640, 50);
		Engine.Frame();
		Assert.True(Slot(1).item == null);
		Assert.Equal(2, Slot(1).quantity);
	}

	[Fact]
	public void APlacedItemMovesBackWhenDroppedOnTerrainAndAShortTapOpensItsLabelsToDeleteOrRotate()
	{
		Level("block 2, katapult 1", yard);
		Build();
		GameObject kp = Place(3, 10, 2), block = Place(1, 3, 8);
		Drag(new Vector3(3, 8, 0), new Vector3(3, 11, 0));
		// Dropped on free cells, a placed block moves to the cell centre at z 0.
		Assert.Equal(new Vector3(2.5f, 10.5f, 0), block.transform.position);
		Drag(new Vector3(3, 11, 0), new Vector3(5, 2, 0));
		// Dropped onto terrain, it returns to the cell it came from.
		Assert.Equal(new Vector3(2.5f, 10.5f, 0), block.transform.position);

		Tap(block);
		Engine.Seconds(0.2f);
		Assert.Equal(new Vector3(1, 1, 1), block.transform.Find("Labels").localScale);
		Tap(block.transform.Find("Labels/Delete").gameObject);
		Engine.Frame();
		// Delete only hides the block and disables its collider. It waits in deletionList until
		// the inventory closes.
		Assert.False(block.renderer.enabled || block.collider.enabled);
		Assert.Contains(block.GetComponent<COD_ItemPlacement>(), ui.deletionList);
		Assert.Equal(new[] { "2", "0" }, new[] { Shown(1, "Quantity"), Shown(1, "Cost") });

		COD_Katapult k = kp.GetComponent<COD_Katapult>();
		Label(kp, "Rotate");
		Engine.Seconds(0.3f);
		// Rotate sets direction to -1. After 0.3 s the barrel angle reads 20 degrees, to three
		// places.
		Assert.Equal(-1, k.direction);
		Assert.Equal(20, k.barrel.localEulerAngles.z, 3);
	}

	[Fact]
	public void ClosingTheInventoryFinalisesMovesAndDeletionsAndResumesPhysicsTheKatPlatformsAndTracking()
	{
		Level("block 2", platformYard);
		Engine.Seconds(4);
		COD_MovingPlatform platform = Find<COD_MovingPlatform>();
		Build();
		// falling is placed in mid-air at (14, 6), and deleted is marked for deletion before
		// Resume.
		GameObject falling = Place(1, 14, 6), deleted = Place(1, 5, 9);
		Label(deleted, "Delete");
		float x = platform.transform.position.x;
		Resume();
		Assert.True(ui.closed);
		Assert.Equal(1, Utilities.physicsModifier);
		Assert.True(kat.katEnabled);
		Assert.True(Find<COD_CameraControl>().trackingKat);
		// Closing the inventory destroys the items marked for deletion and leaves both the move
		// and deletion lists empty.
		Assert.True(deleted == null);
		Assert.Empty(ui.moveList);
		Assert.Empty(ui.deletionList);
		Engine.Seconds(1.5f);
		// The mid-air block has fallen to rest on the floor, with its centre at y 1.5.
		Assert.Equal(1.5f, falling.transform.position.y);
		Assert.True(platform.transform.position.x > x);
	}

	[Fact]
	public void ABlockFallsCellAccuratelyRidesAPlatformAndTheKatClimbsItLikeAStep()
	{
		Level("block 2",
			"..............m......M........",
			"..............................",
			"..............................",
			"..............................",
			"..............................",
			"K.............................",
			"##############################");
		Build();
		// step stands on the floor in the Kat's path, and rider is dropped above the platform's
		// track.
		GameObject step = Place(1, 12, 5), rider = Place(1, 16, 9);
		Resume();
		COD_MovingPlatform platform = Find<COD_MovingPlatform>();
		bool climbed = false;
		// Over 360 frames, climbed records whether the Kat ever stood on top of the step, one cell
		// above it.
		for (int i = 0; i < 360; i++)
		{
			Engine.Frame();
			climbed |= kat.transform.position == new Vector3(11.5f, 3.5f, 0);
		}
		Assert.Equal(new Vector3(11.5f, 1.5f, 0), step.transform.position);
		Assert.True(climbed);
		Assert.True(kat.transform.position.x > 14);
		// A block that lands on the platform becomes its child and is carried along one cell up
		// and one cell right of it.
		Assert.Same(platform.transform, rider.transform.parent);
		Near(new Vector3(21.5f, 6.5f, 0), platform.transform.position);
		Near(new Vector3(22.5f, 7.5f, 0), rider.transform.position);
	}

	[Fact]
	public void ABridgeSpansAGapTheKatCannotLeapAndSheWalksAcross()
	{
		Level("bridge 1",
			"...............#",
			"K..............#",
			"######...#######");
		Engine.Seconds(3);
		// The Kat waits at the edge of the three-cell gap.
		Near(new Vector3(4.5f, 1.5f, 0), kat.transform.position);
		Build();
		// Dropped at (7.5, 0.5), the bridge is placed one cell to the left, at (6.5, 0.5).
		Assert.Equal(new Vector3(6.5f, 0.5f, 0), Place(2, 7.5f, 0.5f).transform.position);
		Resume();
		Engine.Seconds(3);
		// She crosses at floor height and ends before the wall at column 15.
		Assert.InRange(kat.transform.position.x, 13, 14);
		Assert.Equal(1.5f, kat.transform.position.y);
	}

	[Fact]
	public void ALadderDeploysToTheLandingAboveTheKatClimbsItAndAPreplacedOneAndDeleteRefundsIt()
	{
		Level("ladder 1",
			"..............................",
			"..............................",
			"....................##........",
			"..............................",
			"....................l.........",
			"..........##############......",
			"..............................",
			"..............................",
			"K.............................",
			"##############################");
		Build();
		GameObject ladder = Place(5, 11, 2);
		Resume();
		COD_Ladder l = ladder.GetComponent<COD_Ladder>();
		Engine.Seconds(1.5f);
		// Once deployed, the extender mesh reaches from -0.5 up to 2.5 and the collider grows to 2
		// by 3.
		Assert.True(l.deployed);
		Vector3[] v = l.extender.GetComponent<MeshFilter>().mesh.vertices;
		Assert.Equal(new[] { 2.5f, -0.5f }, new[] { v[2].y, v[0].y });
		Assert.Equal(new Vector3(2, 3, 1), ((BoxCollider)ladder.collider).size);
		bool up = false, up2 = false;
		// up records her standing on the ledge the new ladder reaches, and up2 records her
		// standing above the preplaced l ladder.
		for (int i = 0; i < 420; i++)
		{
			Engine.Frame();
			up |= kat.transform.position == new Vector3(10.5f, 5.5f, 0);
			up2 |= kat.transform.position == new Vector3(20.5f, 8.5f, 0);
		}
		Assert.True(up && up2);

		// Delete releases it (a deployed ladder is not picked up, a tap opens its labels) and the next is free.
		Build();
		Label(ladder, "Delete");
		Assert.False(ladder.renderer.enabled);
		Assert.Equal(new[] { "1", "0" }, new[] { Shown(5, "Quantity"), Shown(5, "Cost") });
		Label(Place(5, 4, 8), "Delete");
		// Placing and deleting a second ladder leaves the count at 1.
		Assert.Equal("1", Shown(5, "Quantity"));
		Assert.DoesNotContain(Engine.log, e => e.StartsWith("Error"));
	}

	[Fact]
	public void ALadderThatFoundNoLandingOverBridgesLocksNeitherOnceMovedToPlainGround()
	{
		Level("bridge 2, ladder 1",
			"...#.......................",
			"...#...........#...........",
			"...#.....###...###########.",
			"...#.......................",
			"K..#.......................",
			"##############...##########");
		Build();
		// The ladder is placed between the two bridges.
		GameObject lower = Place(2, 15.5f, 0.5f), upper = Place(2, 13.5f, 3.5f), ladder = Place(5, 15, 2);
		Resume();
		Engine.Seconds(1);
		// Over these bridges the ladder finds no landing and does not deploy.
		Assert.False(ladder.GetComponent<COD_Ladder>().deployed);
		Build();
		// Dragging the ladder from x 15 to x 21 moves it onto plain ground.
		Drag(new Vector3(15, 2, 0), new Vector3(21, 2, 0));
		Resume();
		Engine.Seconds(2);
		Assert.True(ladder.GetComponent<COD_Ladder>().deployed);
		// After the move, neither bridge stays locked.
		Assert.False(lower.GetComponent<COD_ItemPlacement>().locked || upper.GetComponent<COD_ItemPlacement>().locked);
	}

	[Fact]
	public void AKatapultPreviewsItsAimLaunchesTheKatAfterItsDelayAndSheLandsFurtherOn()
	{
		Level("katapult 1",
			"K.......................................",
			"########################################",
			"########################################",
			"########################################");
		Build();
		GameObject kp = Place(3, 11, 4);
		COD_Katapult k = kp.GetComponent<COD_Katapult>();
		LineRenderer line = kp.GetComponent<LineRenderer>();
		// Two frames give the placed katapult time to draw its aim preview.
		Engine.Frames(2);
		Vector3 fire = k.firePoint.position;
		Assert.True(line.enabled);
		// The preview starts at the fire point, flattened to z 0, and aiming right it ends more
		// than 15 units further right.
		Assert.Equal(new Vector3(fire.x, fire.y, 0), line.points[0]);
		Assert.True(line.points.Last().x > fire.x + 15);
		Label(kp, "Rotate");
		Engine.Seconds(0.2f);
		// After Rotate the aim points left, ending more than 8 units left of the fire point.
		Assert.True(line.points.Last().x < k.firePoint.position.x - 8);
		// A second Rotate restores the right-facing aim before play resumes.
		Label(kp, "Rotate");
		Resume();
		Assert.False(line.enabled);
		int entered = 0, fired = 0;
		// Stops at 600 frames, or once the Kat has been fired and is no longer katapulting.
		for (int i = 0; i < 600 && !(fired > 0 && !kat.katapulting); i++)
		{
			Engine.Frame();
			if (entered == 0 && kat.currentVehicle == kp) entered = i;
			if (fired == 0 && kat.katapulting)
			{
				fired = i;
				// The launch velocity at the first katapulting frame.
				Assert.Equal(new Vector3(6, 14, 0), kat.rigidbody.velocity);
			}
		}
		// The gap between her entering the katapult and being fired must be 115 to 125 frames.
		Assert.InRange(fired - entered, 115, 125);
		Assert.Equal(new Vector3(32.5f, 3.5f, 0), kat.transform.position);
	}

	[Fact]
	public void ABallOverTheKatsHeadDoesNotStopHerLeapUpTheWallItRestsOn()
	{
		Level("ball 1",
			"......................",
			"......................",
			"......................",
			"..........############",
			"K.........############",
			"######################");
		Build();
		// Dropped at (9.2, 4.2), the ball lands on the centre of cell (9.5, 4.5).
		Assert.Equal(new Vector3(9.5f, 4.5f, 0), Place(4, 9.2f, 4.2f).transform.position);
		Resume();
		Engine.Seconds(3);
		// She ends on top of the wall at y 3.5, beyond x 12.
		Assert.Equal(3.5f, kat.transform.position.y);
		Assert.True(kat.transform.position.x > 12);
	}

	[Fact]
	public void ABallTakesTheKatRollsHerWayFlipsWhenTappedFloatsAndLetsHerOutWhenItStops()
	{
		Level("ball 2",
			"........................................",
			"........................................",
			"........................................",
			"K..................##########.~~~~######",
			"#############################~~~~~######",
			"#############################~~~~~######",
			"########################################");
		Build();
		// ball lies in the Kat's path, and floater is dropped above the water cells.
		GameObject ball = Place(4, 10, 5), floater = Place(4, 31, 7);
		Resume();
		COD_Ball b = ball.GetComponent<COD_Ball>();
		// Waits up to 300 frames for the Kat to enter the ball.
		for (int i = 0; i < 300 && !b.katInside; i++) Engine.Frame();
		Assert.Equal(1, b.direction);
		Engine.Seconds(0.4f);
		Assert.True(ball.rigidbody.velocity.x > 1);
		// Each tap flips direction, and the velocity sign follows within the waits below.
		Tap(ball);
		Assert.Equal(-1, b.direction);
		Engine.Seconds(0.8f);
		Assert.True(ball.rigidbody.velocity.x < -1);
		Tap(ball);
		Assert.Equal(1, b.direction);
		// Runs until the ball lets her out, for up to 600 frames.
		for (int i = 0; i < 600 && kat.currentVehicle != null; i++) Engine.Frame();
		// The ball stops against the terrain that begins at column 19, and she steps out one cell
		// beyond its centre.
		Near(new Vector3(18, 4, 0), ball.transform.position);
		Assert.Equal(new Vector3(19.5f, 4.5f, 0), kat.transform.position);
		Assert.True(floater.GetComponent<COD_Ball>().inWater);
		// The ball in the water floats between y 4 and 5.5.
		Assert.InRange(floater.transform.position.y, 4, 5.5f);
	}
}
