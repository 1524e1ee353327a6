using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// The scene after the last level file: the game's end (EndGame: back to the menu) and the demo's
	/// (EndDemo: back to the menu, or to the store), on a pixel camera that sends Interact to what is pressed.
	/// </summary>
	static void EndScene()
	{
		GameObject cam = Kit.Make("EndCamera", null, new Vector3(0, 0, -1000), typeof(Camera), typeof(UICamera), typeof(GUILayer), typeof(COD_MenuInput));
		cam.GetComponent<UICamera>().screenSize = true;
		GameObject end = Kit.Quad("TheEnd", null, Vector3.zero, 1280, 720, collider: false);
		Kit.Add<TextMesh>(Kit.Make("EndText", end.transform, new Vector3(0, 0.2f, -1)), t => { t.text = "Thanks for playing"; t.anchor = TextAnchor.MiddleCenter; });
		EndGame game = end.AddComponent<EndGame>();
		EndDemo demo = end.AddComponent<EndDemo>();
		Messenger(Kit.Quad("EndMenu", null, new Vector3(-250, -200, -1), 200, 60, "UI").transform, game.transform, "End");
		Messenger(Kit.Quad("DemoExit", null, new Vector3(0, -200, -1), 200, 60, "UI").transform, demo.transform, "Exit");
		Messenger(Kit.Quad("BuyGame", null, new Vector3(250, -200, -1), 200, 60, "UI").transform, demo.transform, "BuyGame");
	}
}
