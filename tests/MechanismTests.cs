/*
 * Builds levels from text grids and checks each mechanism by stepping frames and reading
 * positions, tags, flags and materials. Play writes a level file with optimalTime, baseScore, a
 * starting direction and the grid, then TestLevels.Start loads it as level 1 and presses Start.
 * Grid rows run top first and each cell is a unit square centred on half units, with the bottom
 * row at y 0.5: in a four-row grid, a K in the third row at column 0 spawns at (0.5, 1.5). Pos
 * reads a named child's world position, and Near compares within 0.001.
 */
using UnityEngine;
using Xunit;

/// <summary>Level mechanisms (issue 9) and the physics they rest on (issue 6), in tiny level files.</summary>
public class MechanismTests : ScriptTest
{
	/// <summary>Level 1 of a temp folder holding the grid (rows top first), started with the Start button.</summary>
	static COD_KatMovement Play(params string[] grid) { return Play(1, grid); }

	/// <summary>
	/// dir becomes the level's starting direction; the grid-only overload passes 1.
	/// </summary>
	static COD_KatMovement Play(int dir, params string[] grid)
	{
		return TestLevels.Start(TestLevels.Folder("optimalTime=20\nbaseScore=1000\ndir=" + dir + "\ngrid\n" + string.Join("\n", grid) + "\n"));
	}

	static T Find<T>() where T : Component { return (T)UnityEngine.Object.FindObjectOfType(typeof(T)); }

	static Vector3 Pos(string name, string child) { return GameObject.Find(name).transform.Find(child).position; }

	static void Near(Vector3 expected, Vector3 actual) { Assert.True(Vector3.Distance(expected, actual) < 0.001f, expected.ToString("F5") + " != " + actual.ToString("F5")); }

	[Fact]
	public void KatWalkingIntoAWallButtonPressesItAndItOpensTheDoorAndLinksTheWarps()
	{
		COD_KatMovement kat = Play(
			"...............",
			"...............",
			"K.....b#.d.w.w.",
			"###############");
		// In this grid the button b sits at column 6 against the wall at column 7, the door d is
		// at column 9 and the warps w are at columns 11 and 13.
		COD_Button button = Find<COD_Button>();
		COD_WarpPoint[] warps = (COD_WarpPoint[])UnityEngine.Object.FindObjectsOfType(typeof(COD_WarpPoint));
		// Before the press the button's flip is set and both warps carry the BG tag.
		Assert.True(button.flip);
		Assert.All(warps, w => Assert.Equal("BG", w.tag));
		Engine.Seconds(3);
		Assert.True(button.activated);
		// The Kat stops at x 4.5 before the button, which has activated: the door's halves have
		// moved apart to y 0.5 and 3.5 and the warps are now Interactive.
		Near(new Vector3(4.5f, 1.5f, 0), kat.transform.position);
		Near(new Vector3(9.5f, 0.5f, 0), Pos("Door", "Lower"));
		Near(new Vector3(9.5f, 3.5f, 0), Pos("Door", "Upper"));
		Assert.All(warps, w => Assert.Equal("Interactive", w.tag));
		Assert.Same(button.onMat, button.renderer.sharedMaterial);
		Assert.DoesNotContain(Engine.log, l => l.StartsWith("Error"));
	}

	[Fact]
	public void BlockOnAPressurePlateOpensItsDoorWhichFreezesWhileBuildingAndClosesWhenTheBlockGoes()
	{
		Play("..........", ".....d..K.", "##p.######");
		// The plate p lies in the floor at column 2 and the door d one row above the floor at
		// column 5; a 2 by 2 block at (3, 1.5) is placed on the plate by hand.
		COD_PressurePlate plate = Find<COD_PressurePlate>();
		GameObject block = Kit.Quad("Block", null, new Vector3(3, 1.5f, 0), 2, 2);
		Engine.Seconds(0.7f);
		Assert.True(plate.activated);
		Host.Tap("Build");
		// Build is tapped mid-opening: the upper half, read right after, lies between 2.6 and 3.4
		// and must not move for the next second.
		float y = Pos("Door", "Upper").y;
		Engine.Seconds(1);
		Assert.InRange(y, 2.6f, 3.4f);
		Assert.Equal(y, Pos("Door", "Upper").y);
		Host.Tap("Resume");
		Engine.Seconds(1.5f);
		// Resume lets the opening finish with the halves at 3.5 and 0.5.
		Near(new Vector3(5.5f, 3.5f, 0), Pos("Door", "Upper"));
		Near(new Vector3(5.5f, 0.5f, 0), Pos("Door", "Lower"));

		UnityEngine.Object.Destroy(block);
		// Removing the block releases the plate, and within 1.6 s both halves return to the closed
		// 2.5 and 1.5.
		Engine.Seconds(1.6f);
		Assert.False(plate.activated);
		Near(new Vector3(5.5f, 2.5f, 0), Pos("Door", "Upper"));
		Near(new Vector3(5.5f, 1.5f, 0), Pos("Door", "Lower"));

		// Let go half a second into opening, the door turns back: the opening move stops and is
		// not left to mark the door as terrain while it still closes.
		block = Kit.Quad("Block", null, new Vector3(3, 1.5f, 0), 2, 2);
		while (!plate.activated) Engine.Frame();
		// The block is removed on the frame the plate activates, so the door turns back at the
		// start of its opening; while closing, the upper half is tagged Bounds, and it reads
		// Terrain once back at 2.5.
		UnityEngine.Object.Destroy(block);
		Engine.Seconds(1.2f);
		Assert.Equal("Bounds", GameObject.Find("Door").transform.Find("Upper").tag);
		Engine.Seconds(0.5f);
		Assert.Equal("Terrain", GameObject.Find("Door").transform.Find("Upper").tag);
		Near(new Vector3(5.5f, 2.5f, 0), Pos("Door", "Upper"));
	}

	[Fact]
	public void KatWalksOntoAMovingPlatformWhichCarriesHerToItsEndPointAndGoesBack()
	{
		COD_KatMovement kat = Play(
			"....................",
			"....................",
			"K...................",
			"####m.....M...######");
		// m at column 4 and M at column 10 of the floor row bound the platform's run, from x 4.5
		// to 10.5.
		COD_MovingPlatform platform = Find<COD_MovingPlatform>();
		bool carried = false;
		for (int i = 0; i < 250; i++)
		{
			Engine.Frame();
			// carried holds once the Kat is parented to the platform while it stands at its 10.5
			// end point.
			carried |= kat.transform.parent == platform.transform && platform.transform.position == new Vector3(10.5f, 0.5f, 0);
		}
		Assert.True(carried);
		// After 250 frames she is unparented and stands between x 14.5 and 15.5, on the floor that
		// resumes at column 14.
		Assert.Null(kat.transform.parent);
		Assert.InRange(kat.transform.position.x, 14.5f, 15.5f);
		Engine.Seconds(2.5f);
		// 2.5 s later the platform is back at its start, x 4.5.
		Near(new Vector3(4.5f, 0.5f, 0), platform.transform.position);
	}

	[Fact]
	public void KatEntersAWarpIsHiddenAndWalksOutOfItsPairFacingItsExitWithTheCamera()
	{
		// The row puts warps at columns 4 and 44 and a wall at column 46.
		string row = "K...w" + new string('.', 39) + "w.#...";
		COD_KatMovement kat = Play(new string('.', 50), new string('.', 50), row, new string('#', 50));
		bool hidden = false;
		for (int i = 0; i < 480; i++)
		{
			Engine.Frame();
			// hidden catches a frame with the Kat invisible at the exit warp's cell centre, (44.5,
			// 1.5).
			hidden |= !kat.renderer.enabled && kat.transform.position == new Vector3(44.5f, 1.5f, 0);
		}
		Assert.True(hidden);
		Assert.True(kat.renderer.enabled);
		Assert.Equal(-1, kat.direction);
		// 480 frames in she is visible again, facing left between x 30 and 44, with the camera x
		// between 32 and 32.3.
		Assert.InRange(kat.transform.position.x, 30, 44);
		Assert.InRange(GameObject.FindWithTag("MainCamera").transform.position.x, 32, 32.3f);
	}

	[Fact]
	public void KatFallingIntoDeepWaterSinksThenFloatsUpPaddlesAcrossAndClimbsOut()
	{
		COD_KatMovement kat = Play(
			"..........",
			"..K.......",
			"..........",
			"#~~~~~~~##",
			"#~~~~~~~##",
			"#~~~~~~~##",
			"#~~~~~~~##",
			"#~~~~~~~##",
			"##########");
		// In these nine rows water fills columns 1 to 7 from y 5.5 down to 1.5, the Kat spawns
		// above it at (2.5, 7.5) and column 8's terrain top is at y 6.
		float lowest = 9;
		bool paddled = false;
		for (int i = 0; i < 300; i++)
		{
			Engine.Frame();
			lowest = Mathf.Min(lowest, kat.transform.position.y);
			paddled |= kat.inWater && kat.aboveSurface && kat.transform.position.x > 4;
		}
		// Sinking bottoms out at 4.5, one cell below the top water row.
		Assert.Equal(4.5f, lowest, 3);
		Assert.True(paddled);
		// paddled needs her at the surface in water past x 4, and she ends standing on column 8 at
		// (8.5, 6.5).
		Near(new Vector3(8.5f, 6.5f, 0), kat.transform.position);
	}

	[Fact]
	public void ScoreBoosterAddsItsBonusAndTheWhiteQueenFacesTheKatThenWalksToTheEnd()
	{
		COD_KatMovement kat = Play(-1, "....................", "....................", ".X.......q...s....K.", "####################");
		// With dir -1 the Kat starts at column 18 facing left; the booster s is at column 13, the
		// queen q at column 9 and X at column 1.
		COD_WhiteQueen queen = Find<COD_WhiteQueen>();
		COD_LevelManager lm = Find<COD_LevelManager>();
		Assert.Equal(new Vector2(1, 0), queen.GetComponent<MeshFilter>().mesh.uv[0]);
		Engine.Seconds(1.2f);
		// After 1.2 s the booster has added its 100 bonus points and the queen has moved left of x
		// 9.5.
		Assert.Equal(100, lm.bonusScore);
		Assert.True(queen.transform.position.x < 9.5f);
		Engine.Seconds(1.5f);
		// Unity's null equality shows the queen destroyed by 2.7 s, and the end level's flare then
		// holds two particles.
		Assert.True(queen == null);
		Assert.Equal(2, Find<COD_EndLevel>().flare.particleCount);
	}

	// Issue 6: the physics under the mechanisms.

	[Fact]
	public void SuctionZoneLiftsARigidbodyRestingInIt()
	{
		Play("..........", "......u.K.", "##########");
		// The crate's half-unit box centred at y 1.25 rests on the floor top at 1.0, inside the
		// suction cell u at (6.5, 1.5).
		GameObject crate = Kit.Make("Crate", null, new Vector3(6.5f, 1.25f, 0), typeof(BoxCollider), typeof(Rigidbody));
		((BoxCollider)crate.collider).size = new Vector3(0.5f, 0.5f, 0.5f);
		float highest = 0;
		for (int i = 0; i < 60; i++)
		{
			Engine.Frame();
			highest = Mathf.Max(highest, crate.transform.position.y);
		}
		// Within 60 frames it rises to between 4 and 5.5 while x stays exactly 6.5, so the push is
		// vertical only.
		Assert.InRange(highest, 4, 5.5f);
		Assert.Equal(6.5f, crate.transform.position.x);
	}

	[Fact]
	public void LightningSendsTheKatBackToHerSpawnPoint()
	{
		COD_KatMovement kat = Play("..........", "K....z....", "##########");
		// The lightning z sits at column 5 and the Kat spawns at (0.5, 1.5).
		float furthest = 0;
		bool rescued = false;
		for (int i = 0; i < 120 && !rescued; i++)
		{
			Engine.Frame();
			furthest = Mathf.Max(furthest, kat.transform.position.x);
			// Requiring furthest past 3 keeps the spawn frame from counting; the loop stops on the
			// frame she is back at her spawn.
			rescued = furthest > 3 && kat.transform.position == new Vector3(0.5f, 1.5f, 0);
		}
		Assert.True(rescued);
		// She is struck between x 3.5 and 4, short of the z cell, and is visible again after the
		// return.
		Assert.InRange(furthest, 3.5f, 4);
		Assert.True(kat.renderer.enabled);
	}
}
