/*
 * Reads --levels and --prefs from the arguments, launches the host, then plays standard input line
 * by line, with Run sending each line by its first word to a Host call or printing a reply. Blank
 * and # lines are skipped. A line whose numbers don't parse, or that lacks words, prints "? " and
 * the line. Once input ends or the engine sets quit, player prefs are saved.
 */
using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The start: builds scene 0 and plays the commands read from standard input, one a line
/// (click, press, drag, release X Y; tap NAME; key NAME; wait S; print NAME; prefs; level).
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		string levels = null;
		string prefs = "playerprefs.txt";
		// The i + 1 bound means a flag given last, with no value after it, is ignored; unknown
		// arguments are stepped over one at a time.
		for (int i = 0; i + 1 < args.Length; i++)
		{
			if (args[i] == "--levels") levels = args[++i];
			else if (args[i] == "--prefs") prefs = args[++i];
		}
		Host.Launch(levels, prefs);
		string line;
		while (!Engine.quit && (line = Console.ReadLine()) != null)
		{
			string[] w = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0 || w[0].StartsWith("#")) continue;
			// rest keeps everything after the command word with its inner spacing intact, so tap
			// and print can take names that contain spaces.
			string rest = line.Trim().Substring(w[0].Length).Trim();
			try { Run(w, rest); }
			catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
			{
				Console.WriteLine("? " + line.Trim());
			}
		}
		PlayerPrefs.Save();
		return 0;
	}

	static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	static void Run(string[] w, string rest)
	{
		switch (w[0])
		{
			case "click": Host.Click(F(w[1]), F(w[2])); break;
			case "press": Host.Press(F(w[1]), F(w[2])); break;
			case "drag": Host.Drag(F(w[1]), F(w[2])); break;
			case "release": Host.Release(F(w[1]), F(w[2])); break;
			case "tap": if (!Host.Tap(rest)) Console.WriteLine(rest + ": not found"); break;
			case "key": Host.Key(w[1]); break;
			case "wait": Host.Wait(F(w[1])); break;
			case "print": Console.WriteLine(Host.Print(rest)); break;
			case "prefs": Console.Write(PlayerPrefs.Dump()); break;
			case "level": Console.WriteLine("level " + Application.loadedLevel); break;
			default: Console.WriteLine("? " + string.Join(" ", w)); break;
		}
	}
}
