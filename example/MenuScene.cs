/*
 * Builds scene 0, the main menu: a camera carrying the menu input, music, an opaque black fader,
 * and a UI root holding the main screen, the level-select, options and credits screens, and the
 * exit and clear-save prompts. Most buttons send a named message to the UI root, where MMJS holds
 * every screen and the fader. The MenuManager gets the three main buttons and a LoadManager
 * prefab. Prompt buttons are found again by child name, so those names must match where they are
 * made.
 */
using UnityEngine;

public static partial class Scenes
{
	/// <summary>Scene 0: the main menu with its screens (main, level select, options, credits, exit and clear-save prompts).</summary>
	static void Menu()
	{
		MenuManager menu = Kit.Make("MenuManager", null, Vector3.zero).AddComponent<MenuManager>();
		// COD_MenuInput sits on this camera so LevelSelect can be handed it below.
		GameObject cam = Kit.Make("MenuCamera", null, new Vector3(0, 0, -1000), typeof(Camera), typeof(UICamera), typeof(GUILayer), typeof(COD_MenuInput));
		cam.GetComponent<UICamera>().screenSize = true;
		Kit.Make("Music", null, Vector3.zero, typeof(AudioSource), typeof(MusicManager));
		GameObject fader = Kit.Make("Fader", null, Vector3.zero, typeof(GUITexture));
		fader.guiTexture.color = new Color(0, 0, 0, 1);
		COD_AdvancedFader fade = fader.AddComponent<COD_AdvancedFader>();

		Transform ui = Kit.Make("UI", null, Vector3.zero).transform;
		Transform mm = Kit.Make("MainScreen", ui, Vector3.zero).transform;
		// The three main buttons sit side by side, offset -17, 0 and 17 from the centre.
		UIPanel start = Button<COD_StartButton>("Start", mm, new Vector2(-17, 5));
		UIPanel cont = Button<COD_ContinueButton>("Continue", mm, new Vector2(0, 5));
		UIPanel options = Button<COD_OptionsButton>("Options", mm, new Vector2(17, 5));
		// Credits and clear-save sit in the bottom corners, inset 3 units from the edges, each
		// sending its message to the UI root.
		Messenger(Kit.Panel("Credits", mm, 0, 20, 8, UIPanel.Anchor.Bot_Left, UIPanel.Pivot.Bot_Left, new Vector2(3, 3), true, "UI"), ui, "ToCredits");
		Messenger(Kit.Panel("ClearSave", mm, 0, 20, 8, UIPanel.Anchor.Bot_Right, UIPanel.Pivot.Bot_Right, new Vector2(-3, 3), true, "UI"), ui, "ClearDataPrompt");

		Transform ls = LevelSelect(ui, cam.GetComponent<COD_MenuInput>());

		Transform op = Kit.Make("OptionsScreen", ui, new Vector3(0, -4000, -10)).transform;
		HiddenScreen(op, "OptionsBack", "HideOptions", ui);
		GameObject bar = Kit.Quad("VolumeBar", op, new Vector3(0, 0, -1), 300, 20, collider: false);
		// The knob's track starts at x = -150, the bar's left end, since the bar is 300 wide and
		// centred on 0.
		Transform track = Kit.Make("VolumeTrack", op, new Vector3(-150, 0, -2)).transform;
		GameObject knob = Kit.Quad("VolumeKnob", track, Vector3.zero, 30, 40, "UI");
		VolumeControl vol = Kit.Add<VolumeControl>(bar, v => v.pointer = knob.transform);
		Kit.Add<VolumeSliderMM>(knob, k => k.volControl = vol);

		Transform credits = Kit.Make("CreditsScreen", ui, new Vector3(0, -4000, -10)).transform;
		Kit.Add<TextMesh>(Kit.Make("CreditsText", credits, new Vector3(0, 100, -1)), t => t.text = "Credits");
		Kit.Add<COD_Backbutton>(Kit.Quad("CreditsBack", credits, new Vector3(0, -250, -1), 150, 60, "UI"), null);

		// Prompt names its buttons with the strings passed here, so the Find calls below must use
		// the same ones.
		Transform exit = Prompt("ExitPrompt", ui, "ExitConfirm", "ExitCancel");
		Kit.Add<COD_Exit_Confirm>(exit.Find("ExitConfirm").gameObject, null);
		Kit.Add<COD_Exit_Cancel>(exit.Find("ExitCancel").gameObject, null);
		Kit.Add<COD_ExitGame>(exit.gameObject, e => e.exitApp = true);
		Kit.Add<MenuExit>(exit.gameObject, null);

		Transform wipe = Prompt("ClearSavePrompt", ui, "WipeConfirm", "WipeCancel");
		// The clear-save prompt reuses Prompt's child named ExitText to hold its own question.
		wipe.Find("ExitText").GetComponent<TextMesh>().text = "Clear all saved progress?";
		Messenger(wipe.Find("WipeConfirm"), ui, "ClearData");
		Messenger(wipe.Find("WipeCancel"), ui, "HideWipe");

		Kit.Add<MMJS>(ui.gameObject, m =>
		{
			m.fader = fade; m.mm = mm; m.ls = ls; m.op = op; m.exit = exit; m.credits = credits; m.clearSave = wipe;
		});
		// Continue starts inactive; the MenuManager still receives it along with the other two
		// buttons.
		cont.gameObject.SetActive(false);
		menu.sButton = start; menu.cButton = cont; menu.oButton = options;
		menu.lsTex = Kit.Art("LevelSelectButton");
		menu.loadManagerPrefab = LoadManagerPrefab();
	}

	/// <summary>
	/// A centred 18 by 12 main-menu panel at the given offset, with a behaviour T added to its
	/// GameObject.
	/// </summary>
	static UIPanel Button<T>(string name, Transform parent, Vector2 offset) where T : Component
	{
		UIPanel p = Kit.Panel(name, parent, 0, 18, 12, UIPanel.Anchor.Centre, UIPanel.Pivot.Centre, offset, true, "UI");
		p.gameObject.AddComponent<T>();
		return p;
	}

	/// <summary>
	/// Adds the messenger to the GameObject of whatever component is passed, so a panel and a
	/// transform work alike.
	/// </summary>
	static SimpleMessenger Messenger(Component button, Transform target, string message)
	{
		return Kit.Add<SimpleMessenger>(button.gameObject, m => { m.target = target; m.message = message; });
	}

	/// <summary>A hidden screen: a backdrop that takes the clicks behind it, and a button that sends message to the UI.</summary>
	static void HiddenScreen(Transform screen, string back, string message, Transform ui)
	{
		// The backdrop is a full 1280 by 720 quad at z 5, behind the back button at z -1.
		Kit.Quad(screen.name + "Backdrop", screen, new Vector3(0, 0, 5), 1280, 720);
		Messenger(Kit.Quad(back, screen, new Vector3(0, -250, -1), 150, 60, "UI").transform, ui, message);
	}

	/// <summary>A prompt: a panel with its text and two buttons.</summary>
	static Transform Prompt(string name, Transform parent, string confirm, string cancel)
	{
		// Confirm and cancel sit 100 either side of the centre at y -60, below the text at y 60.
		UIPanel p = Kit.Panel(name, parent, -20, 70, 35, UIPanel.Anchor.Centre, UIPanel.Pivot.Centre, Vector2.zero, true);
		Kit.Add<TextMesh>(Kit.Make("ExitText", p.transform, new Vector3(0, 60, -1)), null);
		Kit.Quad(confirm, p.transform, new Vector3(-100, -60, -1), 150, 60, "UI");
		Kit.Quad(cancel, p.transform, new Vector3(100, -60, -1), 150, 60, "UI");
		return p.transform;
	}
}
