using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The game's own GUI pieces: gamepad navigation of a menu (ControllerMenu, GridItem), the dimming quad (DimBlock),
// the cut-scene typewriter (TextWriter) and the colour ranges of the bitmap font (IntPair).
[Collection("Engine")]
public class GuiTests : IDisposable
{
	readonly string oldRoot;
	readonly string oldPrefs;
	readonly string folder;
	readonly string root;

	// The game's resources, with the text mesh prefab and the scene a test adds, and a saved game of its own.
	public GuiTests()
	{
		Engine.Reset();
		oldRoot = Resources.Root;
		oldPrefs = PlayerPrefs.Folder;
		folder = Path.Combine(Path.GetTempPath(), "liftoff_gui_" + Guid.NewGuid().ToString("N"));
		root = Path.Combine(folder, "Resources");
		foreach (string file in Directory.GetFiles(oldRoot, "*", SearchOption.AllDirectories))
		{
			Write(Path.GetRelativePath(oldRoot, file), File.ReadAllText(file));
		}
		Resources.Root = root;
		PlayerPrefs.Folder = Path.Combine(folder, "prefs");
	}

	public void Dispose()
	{
		Resources.Root = oldRoot;
		PlayerPrefs.Folder = oldPrefs;
		Engine.Reset();
		Directory.Delete(folder, true);
	}

	void Write(string path, string text)
	{
		string file = Path.Combine(root, path);
		Directory.CreateDirectory(Path.GetDirectoryName(file));
		File.WriteAllText(file, text);
	}

	static readonly Vector2[] UpData = { new Vector2(0f, 0f), new Vector2(64f, 64f) };
	static readonly Vector2[] DownData = { new Vector2(64f, 0f), new Vector2(64f, 64f) };

	// A paw button of a menu, as the menus make them.
	static GUIButton Button(string name, GameObject menu, SpriteManager sm, float x, float y)
	{
		return NNAIGUI.AddTextLessButton(name, menu, sm, GUIButton.LabelStyle.NONE, GUIButton.PressedStyle.DEFAULT_PRESSED,
			Vector2.one, new Vector2(x, y), -10f, UpData, DownData, null, null, GUIButtonSoundType.NoSound);
	}

	// The pause menu's grid: unpause alone on the top row (the rest of it leads down, then left), retry, options
	// and level select below. Right from unpause goes down to options; the pad's left/right moves along the row,
	// the selected button is shown pressed and A clicks it.
	[Fact]
	public void PadMovesBetweenThePauseMenusButtonsAndClicksOne()
	{
		GameObject menu = new GameObject("Pause Menu");
		SpriteManager sm = NNAIGUI.CreateSpriteManager("SM: Pause SM", "lo_ui_menus_sprite", menu, "LiftOff/Sprite/VertexColorBlend", 3003);
		GUIButton unpause = Button("Button: Pause", menu, sm, 0.05f, 0.95f);
		GUIButton retry = Button("Button: Retry", menu, sm, 0.33f, 0.64f);
		GUIButton options = Button("Button: Options", menu, sm, 0.5f, 0.64f);
		GUIButton levelSelect = Button("Button: Level Select", menu, sm, 0.67f, 0.64f);
		Engine.Step();

		ControllerMenu mogaMenu = new ControllerMenu(2, 3);
		mogaMenu.SetObject(0, 0, unpause);
		GridItem obj = new GridItem(Direction.DOWN, Direction.LEFT, Direction.LEFT, Direction.LEFT);
		mogaMenu.SetObject(0, 1, obj);
		mogaMenu.SetObject(0, 2, obj);
		mogaMenu.SetObject(1, 0, retry);
		mogaMenu.SetObject(1, 1, options);
		mogaMenu.SetObject(1, 2, levelSelect);
		mogaMenu.SetCurrentControllAt(0, 0);
		Assert.True(unpause.IsPressed());

		mogaMenu.GoH(1f);
		Assert.Same(options, mogaMenu.CurrentElement());
		Assert.False(unpause.IsPressed());
		Assert.True(options.IsPressed());

		mogaMenu.GoH(-1f);
		Assert.Same(retry, mogaMenu.CurrentElement());
		Assert.False(options.IsPressed());

		// up from retry: unpause; up again runs round to the bottom row
		mogaMenu.GoV(-1f);
		Assert.Same(unpause, mogaMenu.CurrentElement());
		mogaMenu.GoV(-1f);
		Assert.Same(retry, mogaMenu.CurrentElement());

		mogaMenu.GoH(-1f);
		Assert.Same(levelSelect, mogaMenu.CurrentElement());
		mogaMenu.Click();
		Assert.True(GUIButton.Clicked(levelSelect));
		Assert.False(GUIButton.Clicked(retry));
		Assert.False(GUIButton.Clicked(unpause));
	}

	// The fail menu's right column and bottom row: a hidden button is passed over, a row with nothing else on it brings
	// the move back where it started, and a cell that leads nowhere (UNDEFINED) stops the move where it was.
	[Fact]
	public void MovePassesHiddenButtonsAndStopsWhereTheWayIsClosed()
	{
		GameObject menu = new GameObject("Fail Menu");
		SpriteManager sm = NNAIGUI.CreateSpriteManager("SM: Fail SM", "lo_ui_menus_sprite", menu, "LiftOff/Sprite/VertexColorBlend", 3003);
		GUIButton shop = Button("Shop", menu, sm, 0.8f, 0.8f);
		GUIButton facebook = Button("Facebook", menu, sm, 0.8f, 0.6f);
		GUIButton twitter = Button("Twitter", menu, sm, 0.8f, 0.4f);
		GUIButton retry = Button("Retry", menu, sm, 0.2f, 0.2f);
		GUIButton levelSelect = Button("Level Select", menu, sm, 0.8f, 0.2f);
		Engine.Step();
		facebook.SetHidden(true);

		ControllerMenu mogaMenu = new ControllerMenu(4, 3);
		mogaMenu.SetObject(0, 2, shop, 0);
		mogaMenu.SetObject(1, 2, facebook, 0);
		mogaMenu.SetObject(2, 2, twitter, 1);
		mogaMenu.SetObject(3, 0, retry, 0);
		mogaMenu.SetObject(3, 1, new GridItem(Direction.UNDEFINED, Direction.UNDEFINED, Direction.UP, Direction.DOWN), 0);
		mogaMenu.SetObject(3, 2, levelSelect, 0);
		mogaMenu.SetCurrentControllAt(0, 2);

		mogaMenu.GoV(1f);
		Assert.Same(twitter, mogaMenu.CurrentElement());
		Assert.True(mogaMenu.GroupChanged());
		Assert.Equal(1, mogaMenu.CurrentElementsGroup());

		mogaMenu.GoH(-1f);
		Assert.Same(twitter, mogaMenu.CurrentElement());
		Assert.True(twitter.IsPressed());

		mogaMenu.SetCurrentControllAt(3, 0);
		mogaMenu.GoH(1f);
		Assert.Same(retry, mogaMenu.CurrentElement());
		Assert.False(levelSelect.IsPressed());

		mogaMenu.GoH(-1f);
		Assert.Same(levelSelect, mogaMenu.CurrentElement());
		Assert.True(levelSelect.IsPressed());
		Assert.False(retry.IsPressed());
	}

	// The popup's dimming block, made the way the menus make it: a quad of the screen's size, of its colour and render queue,
	// at its depth; destroying the block (as the shop does at the end of its cut-scene) takes the quad away.
	[Fact]
	public void DimmedBlockCoversTheScreenAndGoesWithItsComponent()
	{
		GameObject popup = new GameObject("Popup");
		Color dim = new Color(0f, 0f, 0f, 0.4f);
		DimBlock block = NNAIGUI.CreateDimmedBlock("Shop Cutscene Dim Block", 100f, Layer.Cutscene, 3000, dim, popup.transform);
		block.size = new Vector2(2048f, 1536f);
		Engine.Step();

		MeshRenderer quad = block.GetComponent<MeshRenderer>();
		Assert.NotNull(quad);
		Assert.Equal(3000, quad.sharedMaterial.renderQueue);
		Assert.Equal(dim, quad.sharedMaterial.color);
		Bounds bounds = quad.bounds;
		Assert.Equal(2048f, bounds.size.x, 3);
		Assert.Equal(1536f, bounds.size.y, 3);
		Assert.Equal(100f, block.transform.localPosition.z, 3);
		Assert.Equal(Layer.Cutscene, block.gameObject.layer);

		GameObject blockObject = block.gameObject;
		UnityEngine.Object.Destroy(block);
		Engine.Step();
		Assert.Null(blockObject.GetComponent<MeshRenderer>());
		Assert.Null(blockObject.GetComponent<MeshFilter>());
	}

	// A cut-scene line is written a letter at a time: the player's write animation moves the writer on over the frames
	// and the writer's text mesh shows the letters so far, then the whole line.
	[Fact]
	public void CutSceneWritesItsLineALetterAtATime()
	{
		const string line = "Welcome to the shop!";
		Write("Prefabs/Text/SingleSleeveMesh.prefab", "TextMesh\nMeshRenderer");
		Write("Scenes/TestLine.xml", "<Scene><Write object=\"textDisplay\" size=\"5\" halign=\"center\" valign=\"center\" unit=\"letter\" speed=\"0.1\">"
			+ line + "</Write><WaitForAnimation object=\"textDisplay\"/></Scene>");
		TextAsset scene = (TextAsset)Resources.Load("Scenes/TestLine", typeof(TextAsset));

		CutScenePlayer player = new GameObject("Cutscene").AddComponent<CutScenePlayer>();
		player.StartCoroutine(player.PlayScene(scene));
		Engine.Step();
		TextWriter writer = player.GetComponentInChildren<TextWriter>();
		Assert.NotNull(writer);
		Assert.Equal(line, writer.text);

		List<int> shown = new List<int>();
		for (int frame = 0; frame < 120 && player.isPlaying; frame++)
		{
			Engine.Step();
			if (writer.CutsceneSTM != null)
			{
				string text = writer.CutsceneSTM.Text;
				Assert.StartsWith(text, line);
				shown.Add(text.Length);
			}
		}
		Assert.False(player.isPlaying);
		Assert.Equal(line, writer.CutsceneSTM.Text);
		Assert.Equal(TextAnchor.MiddleCenter, writer.CutsceneSTM.Anchor);
		Assert.Contains(shown, n => n > 0 && n < line.Length);
		for (int i = 1; i < shown.Count; i++)
		{
			Assert.True(shown[i] >= shown[i - 1]);
		}
		Assert.Empty(Engine.Errors);
	}

	// A colour range of a string (IntPair x..y, both ends in) colours its letters; the others keep the backup colour.
	[Fact]
	public void BitmapFontColoursTheLettersOfEachRange()
	{
		BitmapFont font = new GameObject("Font").AddComponent<BitmapFont>();
		List<IntPair[]> pairList = new List<IntPair[]>();
		List<Color[]> colorList = new List<Color[]>();
		font.AddRangesWithColors("FOXFIRE x3", 10, new IntPair[] { new IntPair(10, 12), new IntPair(18, 19) }, pairList,
			new Color[] { Color.red, Color.green }, colorList, Color.white);

		Color[] colors = colorList[0];
		Assert.Equal(new[] { Color.red, Color.red, Color.red, Color.white, Color.white, Color.white, Color.white, Color.white, Color.green, Color.green },
			colors);
	}
}
