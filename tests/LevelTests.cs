/*
 * Plays the levels folder under the test binary's directory through Host taps and Engine frame
 * steps, checking a level's setup, Leo's paged intro, the Start button, the Kat's route and the
 * camera. Level launches on that folder and loads a level, with the tutorial flag optionally
 * preset; Started builds on it by skipping the intro and pressing Start, then hands back the Kat.
 * Find and Typed are the shared probes: Typed reads how far Leo's text has typed by counting mesh
 * vertices that have left the origin.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Levels from example/levels: setup and intro, the Start button, the Kat's walk, the camera.</summary>
public class LevelTests : ScriptTest
{
	static void Level(int n, bool tutorialSeen = false)
	{
		Host.Launch(Path.Combine(AppContext.BaseDirectory, "levels"), null);
		// Written before LoadLevel, so the flag is already in PlayerPrefs when the loaded level's
		// scripts first run.
		if (tutorialSeen) PlayerPrefs.SetInt("TutorialOffered", 1);
		Application.LoadLevel(n);
		// One frame lets the loaded scene's objects come into being before callers search for
		// them.
		Engine.Frame();
	}

	static T Find<T>() where T : Component { return (T)UnityEngine.Object.FindObjectOfType(typeof(T)); }

	/// <summary>
	/// The tests read this count as typing progress: it grows as Leo's text types out.
	/// </summary>
	static int Typed(LeoText t) { return t.GetComponent<MeshFilter>().mesh.vertices.Count(v => v != Vector3.zero); }

	/// <summary>Level 1 without its intro (skipped through the Skip button), started with Start.</summary>
	static COD_KatMovement Started()
	{
		Level(1, true);
		// Two frames bring up the intro so Skip has something to hit, and 3.5 s pass before Start
		// is tapped.
		Engine.Frames(2);
		Host.Tap("Skip");
		Engine.Seconds(3.5f);
		Host.Tap("Start");
		// 1.2 s is the same wait after Start that the Start-button test needs before katEnabled
		// reads true.
		Engine.Seconds(1.2f);
		return Find<COD_KatMovement>();
	}

	[Fact]
	public void LevelSetsUpThenLeoPagesThroughTheIntroUntilSkipStartsTheSequence()
	{
		Level(1);
		Engine.Frames(5);
		COD_KatMovement kat = Find<COD_KatMovement>();
		COD_UIMgr ui = GameObject.FindWithTag("LevelUI").GetComponent<COD_UIMgr>();
		// The Kat's start is the centre of her grid cell, on half units.
		Assert.Equal(new Vector3(3.5f, 1.5f, 0), kat.transform.position);
		Assert.Same(kat.gameObject, ui.kat);
		Assert.Same(Find<COD_LoadManager>(), ui.loadManager);
		Assert.Equal(17.78f, GameObject.FindWithTag("MainCamera").transform.position.x, 2);

		COD_LevelIntro intro = Find<COD_LevelIntro>();
		LeoText leo = intro.leoText;
		int early = Typed(leo);
		Engine.Seconds(3);
		// Five frames in at least one vertex shows, and three seconds later at least twenty more
		// do, so the first page types out over time rather than appearing whole.
		Assert.InRange(early, 1, Typed(leo) - 20);
		// After three seconds the first page has finished: Leo is silent, Back is hidden on page 0
		// and the speech box background is off.
		Assert.False(leo.isPlaying);
		Assert.False(intro.backButton.gameObject.activeSelf);
		Assert.False(intro.speechbox.Find("Bg").renderer.enabled);
		Host.Tap("Next");
		Engine.Seconds(0.7f);
		// Page 1, 0.7 s after Next, carries Leo's second line, the Back button, surprised eyes, an
		// unimpressed Kat on the monitor and her reply in the speech box.
		Assert.Equal(intro.dialogue[1].text, leo.text);
		Assert.True(intro.backButton.gameObject.activeSelf);
		Assert.Equal("eyes_suprised", intro.leoEyes.renderer.sharedMaterial.mainTexture.name);
		Assert.Equal("kat_unimpressed", intro.monitor.renderer.sharedMaterial.mainTexture.name);
		Assert.Equal("I know how to walk.", intro.speechBoxText.text);
		Assert.True(intro.speechBoxText.renderer.enabled);
		Host.Tap("Next");
		// Two frames are enough for page 2's eyes to change and the speech text to hide, well
		// before any typing could finish.
		Engine.Frames(2);
		Assert.Equal("eyes_wink", intro.leoEyes.renderer.sharedMaterial.mainTexture.name);
		Assert.False(intro.speechBoxText.renderer.enabled);
		Host.Tap("Back");
		Engine.Frames(2);
		// Back from page 2 restores page 1's text, and the tutorial prompt stays hidden while the
		// intro runs.
		Assert.Equal(intro.dialogue[1].text, leo.text);
		Assert.False(ui.tutPrompt.gameObject.activeSelf);

		// Back during a page's pause before Leo speaks drops that page: it is not finished over the page paged back to.
		Host.Tap("Back");
		// Trace: Back goes to page 0, Next starts page 1, and Back comes 0.3 s into it; a second
		// later page 0's line and happy eyes must still be on screen.
		Engine.Frames(2);
		Host.Tap("Next");
		Engine.Seconds(0.3f);
		Host.Tap("Back");
		Engine.Seconds(1);
		Assert.Equal(intro.dialogue[0].text, leo.text);
		Assert.Equal("eyes_happy", intro.leoEyes.renderer.sharedMaterial.mainTexture.name);

		Host.Tap("Skip");
		Engine.Seconds(3);
		// Unity's overloaded equality makes a destroyed object compare equal to null, so this
		// checks that Skip destroyed the intro.
		Assert.True(intro == null);
		Assert.True(ui.tutPrompt.gameObject.activeSelf);
		// Skipping a first intro shows the tutorial prompt, records the offer in PlayerPrefs and
		// moves the upper bar to y 21.5.
		Assert.Equal(1, PlayerPrefs.GetInt("TutorialOffered"));
		Assert.Equal(21.5f, ui.transform.Find("UpperBar").localPosition.y);

		// A restart skips the intro: the sequence runs at once, and the prompt is not offered again.
		Find<COD_LoadManager>().skipIntro = true;
		// skipIntro, set on the load manager before the reload, makes level 1 come up with no
		// intro object.
		Application.LoadLevel(1);
		Engine.Seconds(3);
		// ui is looked up again, as the earlier reference belongs to the scene that LoadLevel
		// replaced.
		ui = GameObject.FindWithTag("LevelUI").GetComponent<COD_UIMgr>();
		Assert.Null(Find<COD_LevelIntro>());
		Assert.False(ui.tutPrompt.gameObject.activeSelf);
		// With the intro skipped, the Start button already sits at local y -3 inside the upper
		// bar.
		Assert.Equal(-3, ui.transform.Find("UpperBar/Start").localPosition.y);
	}

	[Fact]
	public void StartButtonStartsTheKatFacingTheFileDirectionAndTheHudTimer()
	{
		Level(2, true);
		Engine.Seconds(2.5f);
		COD_KatMovement kat = Find<COD_KatMovement>();
		Transform inv = GameObject.Find("Inventory").transform;
		// Level 2's inventory holds two of Item1 and one each of Items 2 to 5, and the first
		// slot's label shows the 2.
		Assert.Equal(new[] { 2, 1, 1, 1, 1 }, Enumerable.Range(1, 5).Select(i => inv.Find("Item" + i).GetComponent<COD_SpawnItem>().quantity));
		Assert.Equal("2", inv.Find("Item1/Quantity").GetComponent<UIText>().text);
		Assert.Equal(new Vector3(12.5f, 1.5f, 0), kat.transform.position);
		Assert.Equal(new Vector2(1, 0), kat.GetComponent<MeshFilter>().mesh.uv[0]);
		// katEnabled stays false until Start is tapped.
		Assert.False(kat.katEnabled);

		Host.Tap("Start");
		Engine.Seconds(1.2f);
		Assert.True(kat.katEnabled);
		Assert.True(GameObject.Find("LevelUI").GetComponent<COD_UIMgr>().started);
		Engine.Seconds(1.5f);
		// 1.5 s into the walk the Kat heads left (direction -1) from her 12.5 spawn, to somewhere
		// between x 3 and 10.
		Assert.Equal(-1, kat.direction);
		Assert.InRange(kat.transform.position.x, 3, 10);
		// The expected label uses a literal "0:0" before the seconds, which fits here because
		// kTime is asserted to lie between 1.5 and 2.7 s.
		Assert.Equal("Time: 0:0" + Mathf.FloorToInt(kat.kTime), GameObject.Find("Time").GetComponent<TextMesh>().text);
		Assert.InRange(kat.kTime, 1.5f, 2.7f);
	}

	[Fact]
	public void KatClimbsOneAndTwoHighStepsLeapsTheGapTurnsAtTheFlipMarkerAndWhenTapped()
	{
		COD_KatMovement kat = Started();
		bool step1 = false, step2 = false, leapt = false;
		// fellInGap starts at 9, above any height reached, so taking the Min over frames between x
		// 16.5 and 19.5 gives the lowest point over the gap; 4.5 means the Kat never dropped below
		// ledge height while leaping.
		float fellInGap = 9, turnedAt = 0;
		// The loop ends on the first frame the Kat faces left, or after 600 frames, so turnedAt
		// holds her x at the turn.
		for (int i = 0; i < 600 && turnedAt == 0; i++)
		{
			Engine.Frame();
			Vector3 p = kat.transform.position;
			// Exact equality works because the Kat passes through cell centres: one step up at
			// (9.5, 2.5), two up at (13.5, 4.5), and the landing past the gap at (19.5, 4.5).
			step1 |= p == new Vector3(9.5f, 2.5f, 0);
			step2 |= p == new Vector3(13.5f, 4.5f, 0);
			leapt |= p == new Vector3(19.5f, 4.5f, 0);
			if (p.x > 16.5f && p.x < 19.5f) fellInGap = Mathf.Min(fellInGap, p.y);
			if (kat.direction == -1) turnedAt = p.x;
		}
		Assert.True(step1 && step2 && leapt);
		Assert.Equal(4.5f, fellInGap);
		Assert.Equal(26.5f, turnedAt, 3);

		Engine.Seconds(0.5f);
		// Tap reports whether it hit the Kat; her direction is still -1 right after the tap and
		// becomes 1 by 0.3 s later.
		Assert.True(Host.Tap("Kat"));
		Assert.Equal(-1, kat.direction);
		Engine.Seconds(0.3f);
		Assert.Equal(1, kat.direction);
	}

	[Fact]
	public void CameraTracksTheKatPansOnADragWhenNotTrackingAndZoomsWithEAndR()
	{
		Level(1, true);
		Engine.Frames(2);
		Host.Tap("Skip");
		Engine.Seconds(3.5f);
		COD_CameraControl cam = Find<COD_CameraControl>();
		// Pressing the screen point (792, 396) selects the camera; dragging 200 pixels left and
		// releasing pans it, and a second later its x lies between 23.2 and 23.4.
		Host.Press(792, 396);
		Assert.True(cam.selected);
		Host.Drag(592, 396);
		Host.Release(592, 396);
		Engine.Seconds(1);
		Assert.InRange(cam.transform.position.x, 23.2f, 23.4f);

		Host.Tap("Start");
		Engine.Seconds(6);
		// After Start the camera tracks the Kat and stays within 2.5 units of her x.
		Assert.True(cam.trackingKat);
		Assert.InRange(cam.transform.position.x - Find<COD_KatMovement>().transform.position.x, -2.5f, 2.5f);

		// Holding E for 2.5 s leaves zoomLevel at 0.5 and orthographicSize at 5; holding R for 1 s
		// then raises zoomLevel to about 0.75, and the size follows as ten times the zoom level.
		Input.SetKey(KeyCode.E, true);
		Engine.Seconds(2.5f);
		Input.SetKey(KeyCode.E, false);
		COD_InputManager input = Find<COD_InputManager>();
		Assert.Equal(5, cam.camera.orthographicSize);
		Assert.Equal(0.5f, input.zoomLevel);
		Input.SetKey(KeyCode.R, true);
		Engine.Seconds(1);
		Input.SetKey(KeyCode.R, false);
		Assert.InRange(input.zoomLevel, 0.74f, 0.76f);
		Assert.Equal(10 * input.zoomLevel, cam.camera.orthographicSize);
	}
}
