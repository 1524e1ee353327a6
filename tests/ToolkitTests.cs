/*
 * Exercises the UI toolkit and small helper scripts in hand-built scenes on a 1280 by 720 screen,
 * whose UI camera draws one unit per pixel with the origin at the centre, so the edges sit at ±640
 * and ±360. Scene resets the engine, the panel registry, deltaTime, PlayerPrefs and the shared
 * font, then installs a builder that adds the UI camera before the test's objects and starts scene
 * 0. Text makes texts with fixed metrics, and V and Q read mesh vertices, so tests compare
 * laid-out positions with pixel sums worked out by hand.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The UI toolkit (panels, texts, mask, text wrap) and the small helpers, in small scenes under a pixel UI camera.</summary>
public class ToolkitTests : ScriptTest
{
	/// <summary>
	/// Shared by Scene and Text, and replaced on every Scene call, so each test starts from a new
	/// font.
	/// </summary>
	static Font font;

	/// <summary>A scene with a screen-sized UI camera at (0, 0) (240 dpi: scale 1.5), then the objects built.</summary>
	static void Scene(Action build)
	{
		Engine.Reset();
		Utilities.uiPanels.Clear();
		Utilities.deltaTime = 0;
		PlayerPrefs.Open(null);
		font = new Font();
		Engine.sceneBuilder = n =>
		{
			UICamera cam = Kit.Add<UICamera>(Kit.Make("UICamera", null, new Vector3(0, 0, -1000), typeof(Camera)), c => c.screenSize = true);
			// 240 dpi gives the 1.5 scale used by Scaled_Pixels units, and Inches and CM convert
			// at this dpi too.
			cam.testDPI = 240;
			build();
		};
		Engine.Start(0);
	}

	/// <summary>A text 20 high: glyphs 12 wide, spaces 10.</summary>
	static T Text<T>(string text, Transform parent = null, Action<T> setup = null) where T : UIText
	{
		return Kit.Add<T>(Kit.Make("Text", parent, Vector3.zero, typeof(MeshFilter), typeof(MeshRenderer)), t =>
		{
			t.font = font; t.fontSize = 32; t.height = 20; t.lineGap = 1; t.text = text;
			setup?.Invoke(t);
		});
	}

	static Vector3[] V(Component c) { return c.GetComponent<MeshFilter>().mesh.vertices; }

	/// <summary>Top-left corner of quad q (glyph quads go top-left first, panel quads bottom-left).</summary>
	static Vector3 Q(Component c, int q) { return V(c)[4 * q]; }

	static void Near(Vector3 want, Vector3 got) { Assert.True((want - got).magnitude < 1e-3f, want + " != " + got); }

	[Fact]
	public void UIPanelSizesFromUnitsAnchorsToParentAndWaitsForIt()
	{
		UIPanel parent = null, child = null, free = null;
		Scene(() =>
		{
			parent = Kit.Panel("Parent", null, 5, 2, 2.54f, UIPanel.Anchor.Bot_Right, UIPanel.Pivot.Bot_Right, new Vector2(-10, 10), true);
			parent.widthUnit = UIPanel.Units.Inches; parent.heightUnit = UIPanel.Units.CM;
			// noStart keeps the parent from sizing itself, so its child cannot initialise and
			// stays in uiPanels until the parent is regenerated by hand.
			parent.offsetX = UIPanel.Units.Scaled_Pixels; parent.noStart = true;
			child = Kit.Panel("Child", parent.transform, 0, 50, 25, UIPanel.Anchor.Top_Left, UIPanel.Pivot.Centre, Vector2.zero, false);
			child.widthUnit = UIPanel.Units.ScreenWidth;
			child.relativeToParent = child.scaleToParent = child.atlas = true;
			child.texInfo = new Rect(64, 32, 32, 16);
			child.renderer.sharedMaterial = Kit.Art("Atlas", 256, 128);
			free = Kit.Panel("Free", null, 0, 100, 20, UIPanel.Anchor.Centre, UIPanel.Pivot.Top_Right, Vector2.zero, false, units: UIPanel.Units.Scaled_Pixels);
			free.heightUnit = UIPanel.Units.Pixels;
		});
		Engine.Frames(2);
		Near(new Vector3(0, 0, 0), free.transform.position);
		// free is 100 scaled pixels wide and 20 plain pixels high, so 150 by 20, hung from its
		// top-right pivot at the screen centre.
		Assert.Equal(new[] { new Vector3(-150, -20, 0), new Vector3(0, -20, 0), new Vector3(-150, 0, 0), new Vector3(0, 0, 0) }, V(free));
		Assert.False(child.initialised);
		Assert.Equal(new[] { child }, Utilities.uiPanels);

		// The anchor is the screen's bottom-right corner (640, -360); adding -15 and 72 gives
		// (625, -288).
		parent.Regenerate();
		// 2 inches by 2.54 cm at 240 dpi; offset -10 scaled pixels (x1.5) and 10% of 720.
		Near(new Vector3(640 - 15, -360 + 72, 5), parent.transform.position);
		// With the bottom-right pivot the 480 by 240 mesh spans x -480 to 0 and y 0 to 240, and
		// the collider covers it with centre (-240, 120) and depth 0.1.
		Vector3[] pv = V(parent);
		Near(new Vector3(-480, 0, 0), pv[0]);
		Near(new Vector3(0, 240, 0), pv[3]);
		BoxCollider box = parent.GetComponent<BoxCollider>();
		Near(new Vector3(480, 240, 0.1f), box.size);
		Near(new Vector3(-240, 120, 0), box.center);

		// On the next frame the child finds its parent ready, initialises and leaves the registry.
		Engine.Frame();
		Assert.True(child.initialised);
		Assert.Empty(Utilities.uiPanels);
		// Half the parent's width, a quarter of its height, centred on its top-left point.
		Near(new Vector3(625 - 480, -288 + 240, 5), child.transform.position);
		// Width is 50% of the parent's 480 and height 25% of its 240, so the centred quad spans
		// ±120 by ±30.
		Near(new Vector3(-120, -30, 0), V(child)[0]);
		Near(new Vector3(120, 30, 0), V(child)[3]);
		// UVs come from texInfo (64, 32, 32, 16) on the 256 by 128 atlas, with y taken from the
		// top: u from 64/256 = 0.25 to 96/256 = 0.375, v from 1 - 48/128 = 0.625 to 1 - 32/128 =
		// 0.75.
		Assert.Equal(new[] { new Vector2(0.25f, 0.625f), new Vector2(0.375f, 0.625f), new Vector2(0.25f, 0.75f), new Vector2(0.375f, 0.75f) },
			child.GetComponent<MeshFilter>().mesh.uv);
	}

	[Fact]
	public void UITextLaysOutGlyphsInLinesWithAlignmentPivotAndAnchor()
	{
		UIText left = null, right = null, wrapped = null;
		Scene(() =>
		{
			left = Text<UIText>("AB CD\nE", null, t => { t.lineGap = 1.5f; t.anchor = UIText.Anchor.Top_Left; t.offset = new Vector2(10, -5); t.offsetX = UIText.Units.ScreenWidth; t.offsetY = UIText.Units.ScreenHeight; });
			right = Text<UIText>("AB CD\nE", null, t => { t.alignment = UIText.Alignment.Right; t.pivot = UIText.Pivot.Bot_Right; t.anchor = UIText.Anchor.Arbitrary; });
			wrapped = Text<UIText>("AAA BB CCCC D\nEE", null, t => { t.wrap = true; t.maxWidth = 80; t.anchor = UIText.Anchor.Arbitrary; });
		});
		Engine.Frame();
		// The top-left anchor (-640, 360) plus offsets of 10% of 1280 and -5% of 720 gives (-512,
		// 324).
		Near(new Vector3(-640 + 128, 360 - 36, 0), left.transform.position);
		Vector3[] v = V(left);
		// 28 vertices make seven quads, one per character of "AB CD\nE"; the Q indices below skip
		// the space and newline, so quad 2 is C and quad 4 is E.
		Assert.Equal(7 * 4, v.Length);
		Assert.Equal(new[] { new Vector3(0, 0, 0), new Vector3(0, -20, 0), new Vector3(12, 0, 0), new Vector3(12, -20, 0) }, v.Take(4));
		Assert.Equal(new Vector3(12, 0, 0), Q(left, 1));
		// C starts at 34: A 12 + B 12 + space 10; E starts at y -30, the 1.5 line gap times the
		// height of 20.
		Assert.Equal(new Vector3(34, 0, 0), Q(left, 2));
		Assert.Equal(new Vector3(0, -30, 0), Q(left, 4));
		// maxWidth is the widest line: 12 + 12 + 10 + 12 + 12 = 58.
		Assert.Equal(58, left.maxWidth);
		font.GetCharacterInfo('A', out CharacterInfo a, 32);
		// The first vertex is a top-left corner, so it takes the top edge of A's UV rect, y plus
		// height.
		Assert.Equal(new Vector2(a.uv.x, a.uv.y + a.uv.height), left.GetComponent<MeshFilter>().mesh.uv[0]);

		// Right-aligned under the longest line; the bottom-right pivot puts the text's corner on the origin.
		Assert.Equal(new Vector3(-58, 40, 0), Q(right, 0));
		// Two lines of 20 with a gap factor of 1 stand 40 high; quad 4 is E, and its vertex 3, the
		// bottom-right corner, lands on the origin.
		Assert.Equal(new Vector3(0, 0, 0), V(right)[4 * 4 + 3]);

		// Greedy: "AAA BB" fills 80 with its spaces, "CCCC D" goes below, the newline starts "EE".
		float[][] at = { new[] { 0f, 0 }, new[] { 46f, 0 }, new[] { 0f, -20 }, new[] { 58f, -20 }, new[] { 0f, -40 } };
		int[] quads = { 0, 3, 5, 9, 10 };
		for (int i = 0; i < quads.Length; i++) Assert.Equal(new Vector3(at[i][0], at[i][1], 0), Q(wrapped, quads[i]));
	}

	[Fact]
	public void FontRebuildRefreshesTheUVsOfRegisteredTexts()
	{
		UIText first = null;
		Scene(() =>
		{
			first = Text<UIText>("AB");
			Text<UIText>("ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789", null, t => t.fontSize = 40);
		});
		// The second text's 62 glyphs overflow the 8 by 8 texture: it grows to 16 by 16 and every glyph moves.
		Engine.Frame();
		font.GetCharacterInfo('B', out CharacterInfo b, 32);
		// B's UV rect is 1/16 wide on the grown texture, and the first text's quad 1 (uv[4])
		// already uses the new rect, so the rebuild reached a text built earlier.
		Assert.Equal(1 / 16f, b.uv.width);
		Assert.Equal(new Vector2(b.uv.x, b.uv.y + b.uv.height), first.GetComponent<MeshFilter>().mesh.uv[4]);
	}

	/// <summary>
	/// A quad counts as typed when the second of its six indices is non-zero; untyped quads are
	/// expected to have every index at 0.
	/// </summary>
	static int Typed(UIText t) { return t.GetComponent<MeshFilter>().mesh.triangles.Where((x, i) => i % 6 == 1 && x != 0).Count(); }

	[Fact]
	public void LeoTextTypesAGlyphPerStepAndPausesAfterAFullStop()
	{
		LeoText leo = null, quick = null;
		Scene(() =>
		{
			Kit.Make("Timer", null, Vector3.zero, typeof(Timer));
			leo = Text<LeoText>("Hi. Yo", null, t => t.anchor = UIText.Anchor.Arbitrary);
			quick = Text<LeoText>("One.\nTwo.", null, t => { t.anchor = UIText.Anchor.Arbitrary; t.skip = true; });
		});
		// counts[f] holds the typed count after frame f, and IndexOf below finds the first frame
		// each count from 1 to 5 appears.
		int[] counts = new int[30];
		bool[] playing = new bool[30];
		for (int f = 1; f < 30; f++)
		{
			Engine.Frame(); counts[f] = Typed(leo); playing[f] = leo.isPlaying;
			// Skipping, a line a frame.
			if (f == 2) Assert.Equal(8, Typed(quick));
		}
		// 0.02 s (two frames) a glyph, the first one frame longer as the Timer has measured no frame yet,
		// and 0.25 s (15 frames) more after the full stop, when isPlaying reads false.
		Assert.Equal(new[] { 1, 4, 6, 23, 25 }, Enumerable.Range(1, 5).Select(k => Array.IndexOf(counts, k)));
		// Frame 6 types the full stop and the pause runs to frame 22, so isPlaying is false from 6
		// to 22, true again while Y and o type, and false by 27 with all five glyphs out.
		Assert.True(playing[5] && playing[23] && playing[26]);
		Assert.False(playing[6] || playing[22] || playing[27]);
		// Skipping clears its own flag once the text is out.
		Assert.False(quick.skip || quick.isPlaying);
	}

	[Fact]
	public void KatTextFitsItsBackgroundToTheText()
	{
		KatText kat = null;
		Scene(() =>
		{
			UIPanel bg = Kit.Panel("Bg", null, 0, 0, 30, UIPanel.Anchor.Centre, UIPanel.Pivot.Left, Vector2.zero, true, units: UIPanel.Units.Pixels);
			UIPanel cap = Kit.Panel("Cap", bg.transform, 0, 10, 30, UIPanel.Anchor.Right, UIPanel.Pivot.Left, Vector2.zero, false, units: UIPanel.Units.Pixels);
			cap.relativeToParent = true;
			kat = Text<KatText>("Hello", null, t => { t.bg = bg; t.left = cap; t.anchor = UIText.Anchor.Arbitrary; });
		});
		Engine.Frames(2);
		// "Hello" is five 12-wide glyphs, 60 pixels: the background takes that width and its
		// right-anchored cap sits at x 60; after ChangeText to "Hi", both shrink to 24, and so
		// does the collider.
		Assert.Equal(60, kat.bg.finalWidth);
		Assert.Equal(60, kat.left.transform.position.x);
		kat.ChangeText("Hi");
		Engine.Frame();
		Assert.Equal(24, kat.bg.finalWidth);
		Assert.Equal(new Vector3(24, 30, 0.1f), kat.bg.GetComponent<BoxCollider>().size);
		Assert.Equal(24, kat.left.transform.position.x);
	}

	[Fact]
	public void UIMaskSendsItsScreenRectToMaskedMaterialsWhenMoved()
	{
		UIMask mask = null;
		GameObject group = null, shown = null, plain = null;
		Scene(() =>
		{
			group = Kit.Make("Group", null, Vector3.zero);
			shown = Kit.Quad("Shown", null, Vector3.zero, 1, 1);
			shown.renderer.sharedMaterial.SetVector("_Coords", new Vector4(0, 0, 0, 0));
			plain = Kit.Quad("Plain", null, Vector3.zero, 1, 1);
			GameObject m = Kit.Make("Mask", group.transform, Vector3.zero, typeof(MeshFilter), typeof(MeshRenderer));
			mask = Kit.Add<UIMask>(m, p =>
			{
				p.width = 20; p.height = 10; p.widthUnit = p.heightUnit = UIPanel.Units.ScreenHeight;
				p.anchor = UIPanel.Anchor.Centre; p.pivot = UIPanel.Pivot.Centre;
				p.masked = new[] { shown.transform, plain.transform };
			});
		});
		Engine.Frame();
		// A 144 by 72 rect centred on the screen: left, top, bottom, right in pixels.
		Assert.Equal(new Vector4(568, 396, 324, 712), shown.renderer.material.GetVector("_Coords"));
		// Plain's material has no _Coords property and is left without one.
		Assert.False(plain.renderer.material.HasProperty("_Coords"));
		group.transform.position = new Vector3(10, -20, 0);
		Engine.Frame();
		// Moving the parent group by (10, -20) moves the rect by the same number of pixels, as the
		// UI camera draws one unit per pixel.
		Assert.Equal(new Vector4(578, 376, 304, 722), shown.renderer.material.GetVector("_Coords"));
	}

	[Fact]
	public void TextSizeWrapsWordsAtItsWidthAndKeepsNewlines()
	{
		COD_TextSize size = null;
		Scene(() =>
		{
			GameObject go = Kit.Make("Label", null, Vector3.zero, typeof(MeshRenderer));
			Kit.Add<TextMesh>(go, t => t.fontSize = 10);
			size = Kit.Add<COD_TextSize>(go, s => s.width = 5);
		});
		Engine.Frame();
		// Each character 0.6 wide: " hello" fits in 5, " hello big" and "big world" do not.
		Assert.Equal("hello\nbig\nworld\nok", size.Wrap("hello big world\nok"));
	}

	[Fact]
	public void TesterPrintsTheMeanChangeTextTimeAfterAThousandRuns()
	{
		Scene(() =>
		{
			UIText text = Text<UIText>("x");
			Kit.Add<Tester>(Kit.Make("Tester", null, Vector3.zero), t => t.test = text);
		});
		Engine.Frames(1001);
		// After 1001 frames the text holds 120 quads; the mean is not logged yet and appears as
		// "0" on the next frame.
		Assert.Equal(120 * 4, V(UnityEngine.Object.FindObjectOfType(typeof(UIText)) as UIText).Length);
		Assert.DoesNotContain("0", Engine.log);
		Engine.Frame();
		// ChangeText takes no frame time on the frame clock.
		Assert.Equal("0", Engine.log.Last());
	}

	[Fact]
	public void FPSIndicatorLabelsTheRateEveryHalfSecond()
	{
		Scene(() => Kit.Make("FPS", null, Vector3.zero, typeof(COD_FPSIndicator)));
		// At 60 frames a second, 29 frames fall short of half a second and 31 pass it, so the
		// label first appears between them.
		Engine.Frames(29);
		Assert.DoesNotContain("GUI.Label FPS: 60.00", Engine.log);
		Engine.Frames(2);
		Assert.Contains("GUI.Label FPS: 60.00", Engine.log);
	}

	[Fact]
	public void FaderFadesItsTextureInToHalfAndOutToOff()
	{
		COD_Fader fader = null;
		Scene(() =>
		{
			GameObject go = Kit.Make("Fader", null, Vector3.zero, typeof(GUITexture));
			go.guiTexture.color = new Color(0, 0, 0, 0);
			go.guiTexture.enabled = false;
			fader = go.AddComponent<COD_Fader>();
		});
		Engine.Frame();
		// Fade(1, 2) and Fade(-1, 2) are called in the same frame; 0.3 s on, the texture is on at
		// half alpha in layer 1.
		fader.Fade(1, 2);
		fader.Fade(-1, 2);
		Engine.Seconds(0.3f);
		Assert.Equal(0.5f, fader.guiTexture.color.a);
		Assert.True(fader.guiTexture.enabled);
		Assert.Equal(1, fader.gameObject.layer);
		// After a fade-out over 1, the texture is still on at 0.45 s and off by 0.55 s, at alpha 0
		// in layer 2.
		fader.Fade(-1, 1);
		Engine.Seconds(0.45f);
		Assert.True(fader.guiTexture.enabled);
		Engine.Seconds(0.1f);
		Assert.Equal(0f, fader.guiTexture.color.a);
		Assert.False(fader.guiTexture.enabled);
		Assert.Equal(2, fader.gameObject.layer);
	}

	class Inbox : MonoBehaviour
	{
		/// <summary>
		/// Each handler appends to got, so one string shows which messages arrived, in what order
		/// and with what arguments.
		/// </summary>
		public string got = "";
		void Ping() { got += "ping "; }
		void Count(int n) { got += n + " "; }
		void Flag(bool b) { got += b + " "; }
	}

	[Fact]
	public void MessengersSendTheirMessageToTheTargetOnInteract()
	{
		Inbox inbox = null;
		GameObject buttons = null;
		Scene(() =>
		{
			inbox = Kit.Make("Inbox", null, Vector3.zero).AddComponent<Inbox>();
			buttons = Kit.Make("Buttons", null, Vector3.zero);
			Kit.Add<SimpleMessenger>(buttons, m => { m.target = inbox.transform; m.message = "Ping"; });
			Kit.Add<IntMessenger>(buttons, m => { m.target = inbox.transform; m.message = "Count"; m.val = 3; });
			Kit.Add<BoolMessenger>(buttons, m => { m.target = inbox.transform; m.message = "Flag"; m.val = true; });
		});
		// One Interact reaches all three messengers, in the order they were added: ping, 3, True.
		buttons.SendMessage("Interact");
		Assert.Equal("ping 3 True ", inbox.got);
		// A message Inbox has no method for must not produce an Error line.
		buttons.GetComponent<SimpleMessenger>().message = "Nobody";
		buttons.SendMessage("Interact");
		Assert.DoesNotContain(Engine.log, l => l.StartsWith("Error"));
	}

	[Fact]
	public void ScreenHelpersSetTheirCameraTextUVsAndSplash()
	{
		GameObject cam = null, splash = null, atlas = null;
		TextMesh text = null;
		// The try/finally puts the screen back to 1280 by 720 even if setup throws, so later tests
		// keep the default size.
		Screen.width = 1024; Screen.height = 768;
		try
		{
			Scene(() =>
			{
				cam = Kit.Make("Camera", null, Vector3.zero, typeof(Camera), typeof(COD_CameraSize));
				splash = Kit.Quad("Splash", null, Vector3.zero, 1, 1, collider: false);
				splash.renderer.enabled = false;
				splash.AddComponent<COD_LoadingScreen>();
				text = Kit.Add<TextMesh>(Kit.Make("Text", null, Vector3.zero, typeof(COD_TextMeshTest)), null);
				atlas = Kit.Quad("Icon", null, Vector3.zero, 1, 1, collider: false);
				Kit.Add<COD_IGUI_Texture>(atlas, t => { t.atlasWidth = t.atlasHeight = 256; t.xStart = 64; t.yStart = 32; t.length = 32; t.height = 16; });
			});
			// The loading screen has already enabled its renderer during setup.
			Assert.True(splash.renderer.enabled);
			Engine.Frame();
		}
		finally { Screen.width = 1280; Screen.height = 720; }
		// 4:3 is narrower than 3:2: the size becomes 15 / (4 / 3).
		Assert.Equal(11.25f, cam.camera.orthographicSize);
		Assert.Equal("Derpy herpy derpy doo :D", text.text);
		Vector2[] uv = atlas.GetComponent<MeshFilter>().mesh.uv;
		// Atlas UVs: u from 64/256 = 0.25 to 96/256 = 0.375, v from 1 - 48/256 = 0.8125 to 1 -
		// 32/256 = 0.875.
		Assert.Equal(new Vector2(0.25f, 0.8125f), uv[0]);
		Assert.Equal(new Vector2(0.375f, 0.875f), uv[3]);
		// Through Unity's bool conversion, the splash still exists after the first frame and is
		// destroyed by the second.
		Assert.True(splash);
		Engine.Frame();
		Assert.False(splash);
	}
}
