using System.IO;
using UnityEngine;

/// <summary>The host's scenes: 0 the main menu, 1..N the level files, then the end scene.</summary>
public static partial class Scenes
{
	public static string levelsDir;

	public static void Build(int index)
	{
		if (index == 0) { Menu(); return; }
		if (IsLevel(index)) { Level(index); return; }
		if (IsLevel(index - 1)) { EndScene(); return; }
	}
}
