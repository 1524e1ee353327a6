/*
 * Opens the level select from the menu with level 2 unlocked and scores saved for levels 1 and 2.
 * It checks the tiles' digits, locks and stars, page turning by buttons and by swipes, and that
 * tapping an unlocked tile fades through the LoadManager into its level. OpenLevelSelect seeds the
 * prefs and reloads the menu before tapping Start, so the tiles are built from those values. Each
 * test calls it first.
 */
using UnityEngine;
using Xunit;

/// <summary>Scene 0's level select: tiles, pages and loading a level through COD_LoadManager.</summary>
public class LevelSelectTests : ScriptTest
{
	static LSManager OpenLevelSelect()
	{
		MenuTests.Launch();
		PlayerPrefs.SetInt("Level_2_Unlocked", 1);
		PlayerPrefs.SetInt("Level_1_Score", 5200);
		PlayerPrefs.SetInt("Level_2_Score", 10000);
		MenuTests.Reload();
		Host.Tap("Start");
		Host.Wait(1.5f);
		// Returns null if no LSManager exists.
		return (LSManager)Object.FindObjectOfType(typeof(LSManager));
	}

	/// <summary>
	/// Counts only active children named S... that use the EarnedStar material.
	/// </summary>
	static int Earned(string tile)
	{
		int n = 0;
		foreach (Transform s in GameObject.Find(tile).transform)
			if (s.name.StartsWith("S") && s.gameObject.activeSelf && s.renderer.sharedMaterial.name == "EarnedStar") n++;
		return n;
	}

	/// <summary>
	/// Counts child panels that have an atlas, one per digit shown.
	/// </summary>
	static int Digits(string tile)
	{
		int n = 0;
		foreach (UIPanel p in GameObject.Find(tile).GetComponentsInChildren<UIPanel>())
			if (p.atlas) n++;
		return n;
	}

	[Fact]
	public void TilesShowTheirNumberLockAndStars()
	{
		OpenLevelSelect();
		// A one-digit tile number uses one digit panel, and 12 uses two.
		Assert.Equal(1, Digits("Tile1"));
		Assert.Equal(2, Digits("Tile12"));
		// Scores of 5200 and 10000 earn 2 and 4 stars.
		Assert.Equal(2, Earned("Tile1"));
		Assert.Equal(4, Earned("Tile2"));
		Assert.Equal("LockedPaw", GameObject.Find("Tile3").renderer.sharedMaterial.name);
		Assert.NotEqual("LockedPaw", GameObject.Find("Tile2").renderer.sharedMaterial.name);
		// A locked tile hides its stars and draws its digits with the LockedDigits material.
		Assert.False(GameObject.Find("Tile3").transform.Find("S1").gameObject.activeSelf);
		foreach (UIPanel digit in GameObject.Find("Tile3").GetComponentsInChildren<UIPanel>())
			if (digit.atlas)
			{
				Assert.Equal("LockedDigits", digit.renderer.sharedMaterial.name);
				Assert.Equal(new Vector2(222 / 480f, 1), digit.GetComponent<MeshFilter>().mesh.uv[2]);
			}
	}

	[Fact]
	public void PagesTurnByButtonsAndLongSwipesButShortSwipesSpringBack()
	{
		LSManager ls = OpenLevelSelect();
		Assert.Equal("Page 1 of 4", ls.pageText.text);
		Host.Tap("NextPage");
		Host.Wait(1);
		Assert.Equal(2, ls.currentPage);
		Assert.Equal("Page 2 of 4", ls.pageText.text);
		// Page 2 shifts g1 one screen width to the left.
		Assert.Equal(-Screen.width, ls.g1.localPosition.x);
		Host.Tap("PrevPage");
		// The second PrevPage is pressed on page 1 and leaves it there.
		Host.Tap("PrevPage");
		Assert.Equal(1, ls.currentPage);

		Host.Press(1000, 100);
		// A leftward swipe of a quarter screen plus 40 pixels turns to the next page.
		Host.Drag(1000 - Screen.width / 4f - 40, 100);
		Host.Release(1000 - Screen.width / 4f - 40, 100);
		Host.Wait(1);
		Assert.Equal(2, ls.currentPage);
		Assert.Equal("Page 2 of 4", ls.pageText.text);
		Host.Press(600, 100);
		// A rightward swipe of a quarter screen minus 40 pixels springs back, keeping page 2 and
		// g1 where they were.
		Host.Drag(600 + Screen.width / 4f - 40, 100);
		Host.Release(600 + Screen.width / 4f - 40, 100);
		Host.Wait(1);
		Assert.Equal(2, ls.currentPage);
		Assert.Equal(-Screen.width, ls.g1.localPosition.x);
	}

	[Fact]
	public void TappingAnUnlockedTileFadesOutAndLoadsItsLevel()
	{
		OpenLevelSelect();
		PlayerPrefs.SetInt("CurrentLevel", 5);
		Assert.False(Host.Tap("Tile9"));
		// Tapping the locked Tile3 loads nothing.
		Host.Tap("Tile3");
		Host.Wait(1.5f);
		Assert.Equal(0, Application.loadedLevel);
		GameObject load = GameObject.Find("LoadManager");
		COD_LoadManager lm = load.GetComponent<COD_LoadManager>();
		Host.Tap("Tile2");
		Host.Wait(0.5f);
		// Halfway through the fade, both the volume and the alpha of the left cover sit part way
		// between their limits.
		Assert.InRange(AudioListener.volume, 0.1f, 0.4f);
		Assert.InRange(lm.left.renderer.material.color.a, 0.3f, 0.7f);
		Assert.Equal(0, Application.loadedLevel);
		Host.Wait(0.6f);
		Assert.Equal(2, Application.loadedLevel);
		// The same LoadManager object survives the scene change and keeps its cover showing until
		// the fade-in ends.
		Assert.Same(load, GameObject.Find("LoadManager"));
		Assert.True(lm.left.renderer.enabled);
		Host.Wait(1.1f);
		Assert.False(lm.left.renderer.enabled);
		// Loading level 2 from the select leaves CurrentLevel at 5.
		Assert.Equal(5, PlayerPrefs.GetInt("CurrentLevel"));
	}
}
