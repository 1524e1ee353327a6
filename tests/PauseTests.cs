/*
 * Opens a level's pause menus and checks the pause state, the volume knob, the controls pages and
 * the restart and exit dialogs. Started plays a 20 by 5 walled room through TestLevels.Start, from
 * a file that holds only a grid. Active finds a LevelUI child by path with Transform.Find, which
 * also reaches inactive children, and reports whether it is active.
 */
using UnityEngine;
using Xunit;

/// <summary>The pause menu of a level: Options and Resume, the volume bar, the controls pages, restart and exit.</summary>
public class PauseTests : ScriptTest
{
	/// <summary>A walled room with the Kat on its floor, started with Start; no intro.</summary>
	static COD_KatMovement Started()
	{
		return TestLevels.Start(TestLevels.Folder("grid\n#..................#\n#..................#\n#..................#\n#....K.............#\n####################\n"));
	}

	static bool Active(string path) { return GameObject.Find("LevelUI").transform.Find(path).gameObject.activeSelf; }

	[Fact]
	public void OptionsPausesTheLevelUntilResume()
	{
		COD_KatMovement kat = Started();
		Assert.True(kat.katEnabled);
		Host.Tap("Options");
		Engine.Seconds(0.5f);
		Assert.True(Active("Options"));
		// Options sets timeScale to 0, and a second later the Kat's position and kTime are
		// unchanged.
		Assert.Equal(0, Time.timeScale);
		Vector3 at = kat.transform.position;
		float time = kat.kTime;
		Engine.Seconds(1);
		Assert.Equal(at, kat.transform.position);
		Assert.Equal(time, kat.kTime);

		Host.Tap("MenuResume");
		Engine.Seconds(0.5f);
		Assert.False(Active("Options"));
		// MenuResume restores timeScale 1, after which she moves and kTime grows again.
		Assert.Equal(1, Time.timeScale);
		Engine.Seconds(0.5f);
		Assert.NotEqual(at, kat.transform.position);
		Assert.True(kat.kTime > time);

		// A second opening pauses again.
		Host.Tap("Options");
		Engine.Seconds(0.5f);
		Assert.Equal(0, Time.timeScale);
	}

	[Fact]
	public void VolumeKnobSetsTheVolumeAndSavesItOnRelease()
	{
		Started();
		// A known 0.5 is stored before the menu opens; a 64-pixel drag right then gives 8/12, and
		// release saves that same value.
		PlayerPrefs.SetFloat("Volume", 0.5f);
		Host.Tap("Options");
		Engine.Seconds(0.5f);
		Vector3 knob = Host.ScreenPoint("VolumeKnob");
		Host.Press(knob.x, knob.y);
		Host.Drag(knob.x + 64, knob.y);
		Assert.Equal(8f / 12, AudioListener.volume, 2);
		Host.Release(knob.x + 64, knob.y);
		Assert.Equal(8f / 12, PlayerPrefs.GetFloat("Volume"), 2);
	}

	[Fact]
	public void ControlsPagesGoNextBackAndThroughTheListThenCloseReturnsToTheMenu()
	{
		Started();
		Controls c = GameObject.Find("LevelUI").transform.Find("Controls").GetComponent<Controls>();
		Host.Tap("Options");
		Engine.Seconds(0.5f);
		Host.Tap("MenuControls");
		Engine.Seconds(0.5f);
		Assert.True(Active("Controls"));
		Assert.False(Active("Options"));
		Host.Tap("NextPage");
		Host.Tap("NextPage");
		Host.Tap("NextPage");
		// Three NextPage taps leave currentPage at 2, and a second later the page strip sits at -2
		// screen widths, one width per page.
		Assert.Equal(2, c.currentPage);
		Engine.Seconds(1);
		Assert.Equal(-2 * Screen.width, c.page.localPosition.x);
		Host.Tap("PrevPage");
		Assert.Equal(1, c.currentPage);
		Host.Tap("PageList");
		Engine.Seconds(1);
		// PageList then Walking jumps straight to page 0, from where NextPage still steps to 1.
		Host.Tap("Walking");
		Engine.Seconds(1);
		Assert.Equal(0, c.currentPage);
		Host.Tap("NextPage");
		Assert.Equal(1, c.currentPage);
		// CloseControls goes back to the Options panel.
		Host.Tap("CloseControls");
		Engine.Seconds(0.5f);
		Assert.False(Active("Controls"));
		Assert.True(Active("Options"));
	}

	[Fact]
	public void RestartReloadsAndEscapeAsksBeforeReturningToTheMenu()
	{
		COD_KatMovement kat = Started();
		Host.Tap("Restart");
		// The restart prompt pauses the level; after confirming, the old Kat is destroyed and
		// level 1 reloads within 1.5 s.
		Assert.Equal(0, Time.timeScale);
		Host.Tap("RestartConfirm");
		Engine.Seconds(1.5f);
		Assert.True(kat == null);
		Assert.Equal(1, Application.loadedLevel);

		Engine.Seconds(3);
		// Escape opens the exit dialog and pauses; ExitCancel closes it and resumes, and
		// ExitConfirm returns to scene 0.
		Host.Key("Escape");
		Assert.True(Active("ExitDialog"));
		Assert.Equal(0, Time.timeScale);
		Host.Tap("ExitCancel");
		Assert.False(Active("ExitDialog"));
		Assert.Equal(1, Time.timeScale);
		Host.Key("Escape");
		Host.Tap("ExitConfirm");
		Engine.Seconds(1.5f);
		Assert.Equal(0, Application.loadedLevel);
	}
}
