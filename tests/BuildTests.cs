/*
 * Builds small scenes through the engine's scene-builder hook, runs a couple of frames, and checks
 * what the scripts set up. One test covers a panel's placement, mesh and collider. The other
 * covers the save keys and the single load manager the menu creates. Scene clears the engine, the
 * shared panel list and the prefs before each build, so one test's objects and saved values never
 * reach the next.
 */
using System;
using UnityEngine;
using Xunit;

/// <summary>The first scripts run on the stand-in engine, in small scenes built here.</summary>
public class BuildTests : ScriptTest
{
	/// <summary>
	/// The builder lambda ignores the scene index it is handed, so Engine.Start(0) simply runs the
	/// given build as scene 0.
	/// </summary>
	static void Scene(Action build)
	{
		Engine.Reset();
		Utilities.uiPanels.Clear();
		PlayerPrefs.Open(null);
		Engine.sceneBuilder = n => build();
		Engine.Start(0);
	}

	static UICamera Camera()
	{
		// The camera sits at x 10, y 20, and panels anchored to the screen are offset by that
		// position. screenSize is switched on before any panel is built.
		GameObject cam = Kit.Make("UICamera", null, new Vector3(10, 20, -1000), typeof(Camera), typeof(UICamera));
		cam.GetComponent<UICamera>().screenSize = true;
		return cam.GetComponent<UICamera>();
	}

	[Fact]
	public void UIPanelLandsAtTheCameraCornerWithItsVertices()
	{
		UIPanel panel = null;
		Scene(() =>
		{
			Camera();
			panel = Kit.Panel("Panel", null, 5, 100, 50, UIPanel.Anchor.Top_Left, UIPanel.Pivot.Top_Left, Vector2.zero, true, units: UIPanel.Units.Pixels);
		});
		Engine.Frames(2);
		Assert.True(panel.initialised);
		// Top-left anchor, worked: x is 10 minus half the screen width, y is 20 plus half the
		// height, and z is the depth argument 5.
		Assert.Equal(new Vector3(10 - Screen.width / 2f, 20 + Screen.height / 2f, 5), panel.transform.position);
		Vector3[] v = panel.GetComponent<MeshFilter>().mesh.vertices;
		// A 100 by 50 panel with a top-left pivot spans x 0..100 and y -50..0, so the collider
		// centre below is half of each, (50, -25).
		Assert.Equal(new[] { new Vector3(0, -50, 0), new Vector3(100, -50, 0), new Vector3(0, 0, 0), new Vector3(100, 0, 0) }, v);
		BoxCollider box = panel.GetComponent<BoxCollider>();
		Assert.Equal(new Vector3(50, -25, 0), box.center);
		// After two frames the initialised panel is no longer held in the shared
		// Utilities.uiPanels list.
		Assert.Empty(Utilities.uiPanels);
	}

	[Fact]
	public void MenuManagerSeedsTheSaveOnceAndMakesOneLoadManager()
	{
		MenuManager mm = null;
		Scene(() =>
		{
			Camera();
			mm = Kit.Add<MenuManager>(Kit.Make("MenuManager", null, Vector3.zero), m =>
			{
				m.loadManagerPrefab = Scenes.LoadManagerPrefab();
				m.sButton = Kit.Panel("Start", null, 0, 20, 10, UIPanel.Anchor.Centre, UIPanel.Pivot.Centre, Vector2.zero, true);
				m.oButton = Kit.Panel("Options", null, 0, 20, 10, UIPanel.Anchor.Centre, UIPanel.Pivot.Centre, Vector2.zero, true);
				m.cButton = Kit.Panel("Continue", null, 0, 20, 10, UIPanel.Anchor.Centre, UIPanel.Pivot.Centre, Vector2.zero, true);
			});
		});
		Engine.Frames(2);
		Assert.Equal(1, PlayerPrefs.GetInt("Level_1_Unlocked"));
		Assert.Equal(-1, PlayerPrefs.GetInt("Level_1_Score"));
		// Levels 2 to 32 are seeded locked. The default 9 tells an absent key apart from a stored
		// 0, and level 33 must not exist.
		for (int i = 2; i <= 32; i++)
		{
			Assert.Equal(0, PlayerPrefs.GetInt("Level_" + i + "_Unlocked", 9));
			Assert.Equal(-1, PlayerPrefs.GetInt("Level_" + i + "_Score"));
		}
		Assert.False(PlayerPrefs.HasKey("Level_33_Unlocked"));
		Assert.Equal(0, PlayerPrefs.GetInt("CurrentLevel", 9));
		Assert.Equal(0.5f, PlayerPrefs.GetFloat("Volume"));
		Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(COD_LoadManager)));
		Assert.NotNull(GameObject.Find("LoadManager"));
		// Running Start a second time must not leave a second COD_LoadManager in the scene.
		mm.SendMessage("Start");
		Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(COD_LoadManager)));
	}
}
