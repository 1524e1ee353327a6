using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;

/// <summary>
/// The host's part of the engine: launches the game at scene 0 and plays the commands of the start
/// (pointer, keys, time) through the stand-in's input, one frame at a time.
/// </summary>
public static class Host
{
	/// <summary>Launches the game as the player would: a fresh world, the levels in levelsDir (null: the shipped ones), the saves in prefsFile (null: memory only).</summary>
	public static void Launch(string levelsDir, string prefsFile)
	{
		Engine.Reset();
		Utilities.uiPanels.Clear();
		Utilities.menuModifier = 0;
		Utilities.buildModifier = 0;
		Utilities.physicsModifier = 0;
		COD_MenuInput.totalDelta = 0;
		PlayerPrefs.Open(prefsFile);
		Scenes.levelsDir = levelsDir ?? System.IO.Path.Combine(AppContext.BaseDirectory, "levels");
		Engine.sceneBuilder = Scenes.Build;
		Engine.Start(0);
		Engine.Frame();
	}

	static Vector3 Pixel(float x, float y) { return new Vector3(x, y, 0); }

	public static void Press(float x, float y)
	{
		Input.mousePosition = Pixel(x, y);
		Input.SetMouseButton(0, true);
		Engine.Frame();
	}

	public static void Release(float x, float y)
	{
		Input.mousePosition = Pixel(x, y);
		Input.SetMouseButton(0, false);
		Engine.Frame();
	}

	public static void Click(float x, float y) { Press(x, y); Release(x, y); }

	/// <summary>Moves the held pointer to the point over five frames.</summary>
	public static void Drag(float x, float y)
	{
		Vector3 from = Input.mousePosition;
		for (int i = 1; i <= 5; i++)
		{
			Input.mousePosition = Vector3.Lerp(from, Pixel(x, y), i / 5f);
			Engine.Frame();
		}
	}

	/// <summary>Where the named active object is seen, in screen pixels, through the camera that sees its layer.</summary>
	public static Vector3 ScreenPoint(string name)
	{
		GameObject go = GameObject.Find(name);
		if (go == null) return new Vector3(-1, -1, 0);
		Vector3 at = go.collider != null ? go.collider.bounds.center : go.renderer != null ? go.renderer.bounds.center : go.transform.position;
		Camera best = null;
		foreach (Camera c in Camera.allCameras)
			if (c.enabled && (c.cullingMask & (1 << go.layer)) != 0 && (best == null || c.depth > best.depth)) best = c;
		return best == null ? at : best.WorldToScreenPoint(at);
	}

	/// <summary>Clicks the named object where it is seen; false when it is missing or off the screen.</summary>
	public static bool Tap(string name)
	{
		Vector3 p = ScreenPoint(name);
		if (p.x < 0 || p.y < 0 || p.x > Screen.width || p.y > Screen.height) return false;
		Click(p.x, p.y);
		return true;
	}

	public static void Key(string name)
	{
		KeyCode k = Input.KeyByName(name);
		Input.SetKey(k, true);
		Engine.Frame();
		Input.SetKey(k, false);
		Engine.Frame();
	}

	public static void Wait(float seconds) { Engine.Seconds(seconds); }

	/// <summary>The object: whether it is active, its position, each component's public fields and a renderer's texture and colour.</summary>
	public static string Print(string name)
	{
		GameObject go = GameObject.Find(name);
		if (go == null) return name + ": not found";
		StringBuilder s = new StringBuilder();
		s.Append(go.name).Append(": active ").Append(go.activeInHierarchy).Append(", position ").Append(go.transform.position).AppendLine();
		foreach (Component c in go.GetComponents(typeof(Component)))
		{
			s.Append("  ").Append(c.GetType().Name);
			foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
				s.Append(' ').Append(f.Name).Append('=').Append(Show(f.GetValue(c)));
			if (c is Renderer r && r.sharedMaterial != null)
				s.Append(" texture=").Append(Show(r.sharedMaterial.mainTexture)).Append(" color=").Append(r.sharedMaterial.color);
			s.AppendLine();
		}
		return s.ToString().TrimEnd();
	}

	static string Show(object v)
	{
		if (v is UnityEngine.Object o) return o ? o.name : "null";
		if (v is Array a) return "[" + a.Length + "]";
		if (v is LayerMask m) return m.value.ToString();
		return Convert.ToString(v, CultureInfo.InvariantCulture) ?? "null";
	}
}
