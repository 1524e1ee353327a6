/*
 * Static values and registries shared across the UI: unit conversion factors read by UIText, the
 * UI camera, a duplicate-free list of UIPanels, and two modifiers that together set the game's
 * timescale.
 */
using System.Collections.Generic;
using UnityEngine;

public class Utilities
{
	public static float aRat;
	public static float scale;
	public static float dpi;
	public static float dpc;
	public static float widthP;
	public static float heightP;
	public static float physicsModifier;
	public static UICamera uiCam;
	public static List<UIPanel> uiPanels = new List<UIPanel>();
	public static float buildModifier = 0f;
	public static float menuModifier = 0f;
	public static float deltaTime = 0f;

	public static void UpdateTimescale()
	{
		// E.g. buildModifier 0.3 and menuModifier 0.8 give -0.1, clamped to 0, which pauses time.
		Time.timeScale = Mathf.Clamp(1f - buildModifier - menuModifier, 0f, 1f);
	}

	public static void AddPanel(UIPanel panel)
	{
		// The Contains check keeps each panel in the list at most once.
		if (!uiPanels.Contains(panel))
		{
			uiPanels.Add(panel);
		}
	}
	public static void RemovePanel(UIPanel panel)
	{
		if(uiPanels.Contains(panel))
		{
			uiPanels.Remove(panel);
		}
	}
	public static void ClearPanels()
	{
		uiPanels.Clear();
	}
}
