/*
 * Builds the menu's level-select screen under the UI root. An LSManager on the screen's root
 * drives four side-by-side pages of eight LSButton tiles, and a full-size drag quad feeds it
 * through LSGroup. Prev and Next quads message the root, and the page text is made first so it can
 * be handed to the manager. A shared digit prefab and the tile materials are made once and given
 * to every tile, and levels are numbered across the pages in reading order.
 */
using UnityEngine;

public static partial class Scenes
{
	/// <summary>Scene 0's level select: four pages of eight tiles on a sliding group, a drag surface, page buttons and text.</summary>
	static Transform LevelSelect(Transform ui, COD_MenuInput input)
	{
		// Placed 4000 units below the UI root, the same offset the menu's options and credits
		// screens use.
		Transform ls = Kit.Make("LevelSelect", ui, new Vector3(0, -4000, 0)).transform;
		// The page text and the tiles' LoadManager are there before LSManager and LSButton start.
		UIText pageText = Kit.Add<UIText>(Kit.Make("PageText", ls, new Vector3(0, -320, -2), typeof(MeshFilter), typeof(MeshRenderer)), t =>
		{
			t.font = new Font { name = "MenuFont" };
			t.fontSize = 32; t.fontLetters = "Page 0123456789of"; t.text = "";
			t.height = 5; t.heightUnit = UIText.Units.ScreenHeight; t.maxWidth = 1000;
			t.anchor = UIText.Anchor.Arbitrary; t.pivot = UIText.Pivot.Centre;
		});
		LSManager mgr = Kit.Add<LSManager>(ls.gameObject, m => { m.pages = 4; m.imgr = input; m.pageText = pageText; });
		Kit.Add<LSGroup>(Kit.Quad("LSDrag", ls, new Vector3(0, 0, 5), 1280, 720, "Interactive"), g => g.mgr = mgr);
		mgr.g1 = Kit.Make("Pages", ls, Vector3.zero).transform;

		// The digit object becomes one prefab shared by every tile; its panel measures both sides
		// in screen heights.
		GameObject digit = Kit.Make("Digit", null, Vector3.zero, typeof(MeshFilter), typeof(MeshRenderer));
		UIPanel digitPanel = digit.AddComponent<UIPanel>();
		digitPanel.widthUnit = digitPanel.heightUnit = UIPanel.Units.ScreenHeight;
		Engine.MakePrefab(digit);
		Material digits = Kit.Art("Digits", 480, 450), lockedDigits = Kit.Art("LockedDigits", 480, 450);
		Material earned = Kit.Art("EarnedStar"), paw = Kit.Art("LockedPaw");

		for (int page = 0; page < 4; page++)
		{
			UIPanel p = Kit.Panel("Page" + (page + 1), mgr.g1, 0, 150, 80, UIPanel.Anchor.Arbitrary, UIPanel.Pivot.Centre, Vector2.zero, false);
			// Pages sit one screen width apart on the Pages group, e.g. page 2 at x = 2 *
			// Screen.width, a width read once while the scene is built.
			p.transform.localPosition = new Vector3(page * UnityEngine.Screen.width, 0, 0);
			UIPanel[] b = new UIPanel[8];
			for (int i = 0; i < 8; i++)
			{
				// Levels run 1 to 32 across the pages: page 1, tile 3 is 1 * 8 + 3 + 1 = 12.
				int level = page * 8 + i + 1;
				b[i] = Kit.Panel("Tile" + level, p.transform, -1, 24, 24, UIPanel.Anchor.Centre, UIPanel.Pivot.Centre, Vector2.zero, true, "Interactive");
				b[i].relativeToParent = true;
				for (int s = 1; s <= 4; s++)
					Kit.Quad("S" + s, b[i].transform, new Vector3((s - 2.5f) * 30, -70, -1), 25, 25, collider: false);
				Kit.Add<LSButton>(b[i].gameObject, t =>
				{
					t.level = level; t.mgr = mgr; t.prefab = digit;
					t.labelMat = digits; t.lockedLabelMat = lockedDigits; t.earnedStar = earned; t.lockedPaw = paw;
				});
			}
			Kit.Add<LSButtonGroup>(p.gameObject, g =>
			{
				// The group gets the eight tiles in index order, b1 being the page's lowest level.
				g.b1 = b[0]; g.b2 = b[1]; g.b3 = b[2]; g.b4 = b[3]; g.b5 = b[4]; g.b6 = b[5]; g.b7 = b[6]; g.b8 = b[7];
			});
		}
		Messenger(Kit.Quad("PrevPage", ls, new Vector3(-580, 0, -2), 80, 80, "UI").transform, ls, "PrevPage");
		Messenger(Kit.Quad("NextPage", ls, new Vector3(580, 0, -2), 80, 80, "UI").transform, ls, "NextPage");
		Kit.Add<COD_Backbutton>(Kit.Quad("LSBack", ls, new Vector3(-540, 300, -2), 150, 60, "UI"), null);
		return ls;
	}
}
