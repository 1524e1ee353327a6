using UnityEngine;

public static partial class Scenes
{
	/// <summary>Scene 0: the main menu with its screens.</summary>
	static void Menu()
	{
		GameObject uiCam = Kit.Make("UICamera", null, new Vector3(0, 0, -1000), typeof(Camera), typeof(UICamera));
		uiCam.GetComponent<UICamera>().screenSize = true;
	}
}
