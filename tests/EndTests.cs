/*
 * Plays one-level folders through to the end screen and checks the end sequence, the score and
 * saved progress, the score lines and stars, and where each end-screen button leads. Levels turns
 * each end kind into a small level file. Finish relaunches the host on that folder, starts level 1
 * and runs frames until the level manager has a final score, then five more seconds. Because
 * Finish relaunches every call, one test can play the level several times in a row.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The end of a level: the end's sequence and the score, the end screen, its buttons, the end scene.</summary>
public class EndTests : ScriptTest
{
	/// <summary>Tiny levels 1..n in a fresh folder: the Kat walks left three cells into the end (0.6 s).</summary>
	static string Levels(params string[] ends)
	{
		// Each entry becomes one level file with optimal time 4, base score 1000, the Kat facing
		// left, and that end kind on the X cell.
		return TestLevels.Folder(ends.Select(e => "optimalTime=4\nbaseScore=1000\ndir=-1\nend=" + e + "\ngrid\n........\n........\n........\nX....K..\n########\n").ToArray());
	}

	/// <summary>Level 1 of the folder (its intro skipped) played until the end screen has shown everything.</summary>
	static COD_LevelManager Finish(string dir, Action<COD_LevelManager> meanwhile = null)
	{
		Host.Launch(dir, null);
		// This is set before loading, so the level starts as if the tutorial had already been
		// offered.
		PlayerPrefs.SetInt("TutorialOffered", 1);
		Application.LoadLevel(1);
		Engine.Frames(3);
		Host.Tap("Skip");
		// This wait lets the skipped intro give way, and the Start button must then be tappable.
		Engine.Seconds(3.5f);
		Assert.True(Host.Tap("Start"));
		COD_LevelManager lm = GameObject.FindWithTag("LevelManager").GetComponent<COD_LevelManager>();
		// meanwhile runs right after Start and before any play frame, so a test can seed prefs,
		// costs or bonuses that the end will read.
		meanwhile?.Invoke(lm);
		// A finalScore of 0 means the end has not scored yet. The loop gives up after 900 frames.
		for (int i = 0; i < 900 && lm.finalScore == 0; i++) Engine.Frame();
		Engine.Seconds(5);
		return lm;
	}

	static float Scale(string name) { return GameObject.Find(name).transform.localScale.x; }

	[Theory]
	[InlineData("Plain", 0)]
	[InlineData("Computer", 99999)]
	[InlineData("Abduction", 0)]
	[InlineData("FinalEnd", 0)]
	public void KatWalkingIntoTheEndPlaysItsSequenceAndEndLevelScoresAndSaves(string kind, int best)
	{
		COD_KatMovement kat = null;
		COD_LevelManager lm = Finish(Levels(kind), m => { PlayerPrefs.SetInt("Level_1_Score", best); kat = m.kat.GetComponent<COD_KatMovement>(); });
		// Unity's approximate == on Vector3: the Kat ends centred on the end cell.
		Assert.True(new Vector3(0.5f, 1.5f, 0) == kat.transform.position);
		// The Kat stays visible only for the Plain and Abduction ends.
		Assert.False(kat.renderer.enabled == (kind == "Plain" || kind == "Abduction"));
		Assert.InRange(kat.kTime, 0.5f, 0.7f);
		// Worked: base 1000 times optimal time 4 gives 4000, divided by the walk time. At 0.6 s
		// that is 6666.7, rounded to 6667.
		Assert.Equal(Mathf.RoundToInt(4000 / kat.kTime), lm.finalScore);
		// A stored best of 99999 is kept. A stored 0 is overwritten by the new score.
		Assert.Equal(best == 0 ? lm.finalScore : best, PlayerPrefs.GetInt("Level_1_Score"));
		Assert.Equal(1, PlayerPrefs.GetInt("Level_2_Unlocked"));
		Assert.Equal(2, PlayerPrefs.GetInt("CurrentLevel"));
		Assert.DoesNotContain(Engine.log, l => l.StartsWith("Error"));
	}

	[Fact]
	public void EndScreenShowsTheScoreLinesAndTheStarsEarned()
	{
		COD_LevelManager lm = Finish(Levels("Plain"), m => { m.itemCosts = 100; m.bonusScore = 50; });
		UIText[] t = new[] { "BaseScore", "Deductions", "Bonuses", "FinalScore" }.Select(n => GameObject.Find(n).GetComponent<UIText>()).ToArray();
		// Worked: the final line is the base score minus 100 in item costs plus 50 in bonuses,
		// which is score - 50.
		Assert.Equal(new[] { "Score: " + lm.score, "Item Costs: -100", "Bonus Items: +50", "Final Score: " + (lm.score - 50) }, t.Select(x => x.text));
		Assert.All(t, x => Assert.Equal(1, x.transform.localScale.x));
		// Stars 1 and 2 are earned and fully opaque, while 3 and 4 are faded to 0.25. Star4 still
		// scales up to 1.
		Assert.Equal(new[] { 1, 1, 0.25f, 0.25f }, Enumerable.Range(1, 4).Select(i => GameObject.Find("Star" + i).renderer.material.color.a));
		Assert.Equal(1, Scale("Star4"));
		// No bonus: its line stays hidden.
		Finish(Levels("Plain"));
		// A second run with no bonus leaves the Bonuses line at scale 0, while the final line
		// still shows.
		Assert.Equal(0, Scale("Bonuses"));
		Assert.Equal(1, Scale("FinalScore"));
	}

	[Fact]
	public void EndButtonsLoadTheNextLevelRestartWithoutTheIntroAndQuitToTheLevelSelect()
	{
		string dir = Levels("Plain", "Plain");
		// Level 1 gets an intro line, so the restart below can show that the intro is skipped.
		File.WriteAllText(Path.Combine(dir, "1.txt"), "intro=Hello\n" + File.ReadAllText(Path.Combine(dir, "1.txt")));
		Finish(dir);
		Assert.True(Host.Tap("NextLevel"));
		Engine.Seconds(1.5f);
		Assert.Equal(2, Application.loadedLevel);

		Finish(dir);
		Assert.True(Host.Tap("RestartLevel"));
		Engine.Seconds(1.5f);
		Assert.Equal(1, Application.loadedLevel);
		// No COD_LevelIntro exists after the restart, so the intro did not play again.
		Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(COD_LevelIntro)));

		Finish(dir);
		Assert.True(Host.Tap("QuitLevel"));
		Engine.Seconds(1.5f);
		Assert.Equal(0, Application.loadedLevel);
		Host.Tap("Start");
		Host.Wait(1.5f);
		// Back in the level select, level 2's tile is unlocked and tile 1 shows its second star as
		// earned.
		Assert.NotEqual("LockedPaw", GameObject.Find("Tile2").renderer.sharedMaterial.name);
		Assert.Equal("EarnedStar", GameObject.Find("Tile1").transform.Find("S2").renderer.sharedMaterial.name);
		Assert.DoesNotContain(Engine.log, l => l.StartsWith("Error"));
	}

	[Fact]
	public void EndSceneAfterTheLastLevelReturnsToTheMenuOrOpensTheStore()
	{
		// After a FinalEnd level, NextLevel leads to scene 2 instead of to another level.
		Finish(Levels("FinalEnd"));
		Assert.True(Host.Tap("NextLevel"));
		Engine.Seconds(1.5f);
		Assert.Equal(2, Application.loadedLevel);
		Assert.True(Host.Tap("BuyGame"));
		// Only the start of the logged store link is checked.
		Assert.Contains(Engine.log, l => l.StartsWith("Application.OpenURL market://details?id="));
		Assert.True(Host.Tap("EndMenu"));
		Engine.Seconds(1.5f);
		Assert.Equal(0, Application.loadedLevel);

		// Opened directly, scene 2's DemoExit returns to scene 0 at once, with no fade to wait
		// out.
		Application.LoadLevel(2);
		Engine.Frame();
		Assert.True(Host.Tap("DemoExit"));
		Assert.Equal(0, Application.loadedLevel);
		Assert.DoesNotContain(Engine.log, l => l.StartsWith("Error"));
	}
}
