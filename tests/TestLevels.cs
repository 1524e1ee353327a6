using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>Tiny level files for the tests, and a level played from its start.</summary>
static class TestLevels
{
	/// <summary>A fresh folder holding the texts as levels 1..n.</summary>
	public static string Folder(params string[] levels)
	{
		string dir = Path.Combine(Path.GetTempPath(), "kat-levels-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		for (int i = 0; i < levels.Length; i++) File.WriteAllText(Path.Combine(dir, (i + 1) + ".txt"), levels[i]);
		return dir;
	}

	/// <summary>Level 1 of the folder, the tutorial already offered, started with the Start button.</summary>
	public static COD_KatMovement Start(string dir)
	{
		Host.Launch(dir, null);
		PlayerPrefs.SetInt("TutorialOffered", 1);
		Application.LoadLevel(1);
		Engine.Frame();
		Engine.Seconds(2.5f);
		Host.Tap("Start");
		Engine.Seconds(1.2f);
		return (COD_KatMovement)UnityEngine.Object.FindObjectOfType(typeof(COD_KatMovement));
	}
}

/// <summary>Every test fails when a script threw: the stand-in logs the exception as an error line.
/// A message sent with no receiver is logged too and, as in Unity, is no fault.</summary>
public abstract class ScriptTest : IDisposable
{
	public void Dispose() { Assert.DoesNotContain(Engine.log, l => l.StartsWith("Error") && !l.EndsWith("has no receiver!")); }
}
