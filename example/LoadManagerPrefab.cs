/*
 * Makes the load overlay prefab: two opaque black panels, one anchored to each side edge of the
 * screen, owned by a COD_LoadManager that is given both halves.
 */
using UnityEngine;

public static partial class Scenes
{
	/// <summary>The LoadManager prefab: the load overlay's two halves, then COD_LoadManager (so they wake first).</summary>
	public static GameObject LoadManagerPrefab()
	{
		GameObject load = Kit.Make("LoadManager", null, Vector3.zero);
		UIPanel left = Overlay("OverlayLeft", load.transform, UIPanel.Anchor.Left, UIPanel.Pivot.Left);
		UIPanel right = Overlay("OverlayRight", load.transform, UIPanel.Anchor.Right, UIPanel.Pivot.Right);
		Kit.Add<COD_LoadManager>(load, m => { m.left = left; m.right = right; });
		return Engine.MakePrefab(load);
	}

	static UIPanel Overlay(string name, Transform parent, UIPanel.Anchor anchor, UIPanel.Pivot pivot)
	{
		UIPanel p = Kit.Panel(name, parent, 0, 50, 100, anchor, pivot, Vector2.zero, true);
		// Width counts in screen-width units, while the height keeps the panel's default unit.
		p.widthUnit = UIPanel.Units.ScreenWidth;
		p.renderer.sharedMaterial.color = new Color(0, 0, 0, 1);
		return p;
	}
}
