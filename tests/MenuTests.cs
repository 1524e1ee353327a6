/*
 * Drives the main menu scene through Host taps, presses and keys, and checks which objects exist,
 * where screens sit and what PlayerPrefs holds. Screens slide by y: 0 is on view and -4000 is off.
 * Launch starts the host with no level folder and no prefs file, then waits half a second; Reload
 * reloads scene 0 the same way, so prefs written in between are read by the rebuilt menu.
 */
using UnityEngine;
using Xunit;

/// <summary>Scene 0, the main menu, driven by clicks as the example does.</summary>
public class MenuTests : ScriptTest
{
	internal static void Launch()
	{
		Host.Launch(null, null);
		Host.Wait(0.5f);
	}

	internal static void Reload()
	{
		Application.LoadLevel(0);
		Host.Wait(0.5f);
	}

	static float Y(string name) { return GameObject.Find(name).transform.position.y; }

	[Fact]
	public void FirstLaunchShowsStartAndOptionsThenContinueOnceLevelTwoIsUnlocked()
	{
		Launch();
		Assert.NotNull(GameObject.Find("Start"));
		Assert.NotNull(GameObject.Find("Options"));
		Assert.Null(GameObject.Find("Continue"));
		PlayerPrefs.SetInt("Level_2_Unlocked", 1);
		// Continue appears only once the menu is rebuilt after Level_2_Unlocked is set, and Start
		// then switches to the level-select material.
		Reload();
		Assert.NotNull(GameObject.Find("Continue"));
		Assert.Equal("LevelSelectButton", GameObject.Find("Start").renderer.sharedMaterial.name);
		// The reload must not leave a second load manager.
		Assert.Single(Object.FindObjectsOfType(typeof(COD_LoadManager)));
	}

	[Fact]
	public void StartLoadsLevelOneOrOpensLevelSelectAndContinueLoadsTheSavedLevel()
	{
		Launch();
		Assert.True(Host.Tap("Start"));
		Host.Wait(0.5f);
		Assert.Equal(0, Application.loadedLevel);
		// Start loads level 1 after a delay: the scene is still 0 half a second after the tap and
		// level 1 a second later.
		Host.Wait(1);
		Assert.Equal(1, Application.loadedLevel);

		Launch();
		// With level 2 unlocked Start opens level select instead of loading, and Continue loads
		// the saved CurrentLevel, 2.
		PlayerPrefs.SetInt("Level_2_Unlocked", 1);
		PlayerPrefs.SetInt("CurrentLevel", 2);
		Reload();
		Host.Tap("Start");
		Host.Wait(1.5f);
		Assert.Equal(0, Y("LevelSelect"));
		Assert.Equal(-4000, Y("MainScreen"));
		Assert.Equal(0, Application.loadedLevel);

		Reload();
		Host.Tap("Continue");
		Host.Wait(1.5f);
		Assert.Equal(2, Application.loadedLevel);
	}

	[Fact]
	public void OptionsVolumeKnobChangesTheVolumeAndSavesItOnRelease()
	{
		string file = System.IO.Path.GetTempFileName();
		// A temp file holds PlayerPrefs, so the relaunch at the end reads what the knob saved.
		Host.Launch(null, file);
		Host.Wait(0.5f);
		Host.Tap("Options");
		Assert.Equal(0, Y("OptionsScreen"));
		Vector3 knob = Host.ScreenPoint("VolumeKnob");
		Host.Press(knob.x, knob.y);
		Host.Drag(knob.x + 75, knob.y);
		// While dragging, the volume follows the knob to 0.75, but the saved pref keeps 0.5 until
		// release.
		Assert.Equal(0.75f, AudioListener.volume, 2);
		Assert.Equal(0.5f, PlayerPrefs.GetFloat("Volume"));
		Host.Release(knob.x + 75, knob.y);
		Host.Wait(0.1f);
		Assert.Equal(0.75f, PlayerPrefs.GetFloat("Volume"), 2);
		Host.Tap("OptionsBack");
		Assert.Equal(-4000, Y("OptionsScreen"));
		// Escape then ExitConfirm quits the running menu before the same prefs file is launched
		// again.
		Host.Key("Escape");
		Host.Tap("ExitConfirm");
		Host.Launch(null, file);
		Assert.Equal(0.75f, PlayerPrefs.GetFloat("Volume"), 2);
	}

	[Fact]
	public void CreditsOpenAndCloseAndEscapePromptsBeforeQuitting()
	{
		Launch();
		Host.Tap("Credits");
		Host.Wait(1);
		Assert.Equal(0, Y("CreditsScreen"));
		Host.Tap("CreditsBack");
		Host.Wait(1);
		Assert.Equal(-4000, Y("CreditsScreen"));
		Assert.Equal(0, Y("MainScreen"));

		Host.Key("Escape");
		// Escape shows the prompt at 0.85 alpha; cancelling removes it without quitting, and a
		// second Escape followed by confirm sets Engine.quit.
		Assert.Equal(0.85f, GameObject.Find("ExitPrompt").renderer.material.color.a);
		Assert.Equal("Are you sure you want to exit?", GameObject.Find("ExitText").GetComponent<TextMesh>().text);
		Host.Tap("ExitCancel");
		Assert.Null(GameObject.Find("ExitPrompt"));
		Assert.False(Engine.quit);
		Host.Key("Escape");
		Host.Tap("ExitConfirm");
		Assert.True(Engine.quit);
	}

	[Fact]
	public void ClearSaveAsksFirstThenWipesAndSeedsAgain()
	{
		Launch();
		PlayerPrefs.SetInt("Level_3_Score", 9000);
		// ClearSave asks first: cancelling keeps the score, and confirming sets it to -1 and seeds
		// FirstTimeSetup again, still with a single load manager.
		Host.Tap("ClearSave");
		Assert.NotNull(GameObject.Find("ClearSavePrompt"));
		Host.Tap("WipeCancel");
		Assert.Null(GameObject.Find("ClearSavePrompt"));
		Assert.Equal(9000, PlayerPrefs.GetInt("Level_3_Score"));
		Host.Tap("ClearSave");
		Host.Tap("WipeConfirm");
		Host.Wait(0.5f);
		Assert.Equal(-1, PlayerPrefs.GetInt("Level_3_Score"));
		Assert.Equal(1, PlayerPrefs.GetInt("FirstTimeSetup"));
		Assert.Single(Object.FindObjectsOfType(typeof(COD_LoadManager)));
	}
}
