using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The game's own GUI pieces: gamepad navigation of a menu (ControllerMenu, GridItem), the dimming quad (DimBlock)
// and the colour ranges of the bitmap font (IntPair).
[Collection("Engine")]
public class GuiTests
{
	public GuiTests()
	{
		GameReset.NewSave();
	}

	/// <summary>
	/// Sprite data shared by every test button for its up and down state; only the first value
	/// differs between the two.
	/// </summary>
	static readonly Vector2[] UpData = { new Vector2(0f, 0f), new Vector2(64f, 64f) };
	static readonly Vector2[] DownData = { new Vector2(64f, 0f), new Vector2(64f, 64f) };

	// A menu's paw buttons (name, place on the screen), as the menus make them, on a sprite manager of the menu's own.
	static GUIButton[] Buttons(string menuName, params (string name, float x, float y)[] buttons)
	{
		GameObject menu = new GameObject(menuName);
		// Each menu gets a sprite manager of its own, named "SM: " plus the menu's name.
		SpriteManager sm = NNAIGUI.CreateSpriteManager("SM: " + menuName, "lo_ui_menus_sprite", menu, "LiftOff/Sprite/VertexColorBlend", 3003);
		GUIButton[] made = new GUIButton[buttons.Length];
		for (int i = 0; i < buttons.Length; i++)
		{
			made[i] = NNAIGUI.AddTextLessButton(buttons[i].name, menu, sm, GUIButton.LabelStyle.NONE, GUIButton.PressedStyle.DEFAULT_PRESSED,
				Vector2.one, new Vector2(buttons[i].x, buttons[i].y), -10f, UpData, DownData, null, null, GUIButtonSoundType.NoSound);
		}
		// One frame runs before the buttons are returned, so they are set up before a test moves
		// or presses over them.
		Engine.Step();
		return made;
	}

	// The pause menu's grid: unpause alone on the top row (the rest of it leads down, then left), retry, options
	// and level select below. Right from unpause goes down to options; the pad's left/right moves along the row,
	// the selected button is shown pressed and A clicks it.
	[Fact]
	public void PadMovesBetweenThePauseMenusButtonsAndClicksOne()
	{
		GUIButton[] buttons = Buttons("Pause Menu", ("Button: Pause", 0.05f, 0.95f), ("Button: Retry", 0.33f, 0.64f),
			("Button: Options", 0.5f, 0.64f), ("Button: Level Select", 0.67f, 0.64f));
		GUIButton unpause = buttons[0], retry = buttons[1], options = buttons[2], levelSelect = buttons[3];

		// The first argument counts rows and the second columns, in the same order as
		// SetObject(row, column): 2 rows of 3 here.
		ControllerMenu mogaMenu = new ControllerMenu(2, 3);
		mogaMenu.SetObject(0, 0, unpause);
		// The first direction is where a move to the right goes on from this cell. Right from
		// unpause (0,0) lands on (0,1) and turns down to options (1,1). The same item fills both
		// empty cells of the top row.
		GridItem obj = new GridItem(Direction.DOWN, Direction.LEFT, Direction.LEFT, Direction.LEFT);
		mogaMenu.SetObject(0, 1, obj);
		mogaMenu.SetObject(0, 2, obj);
		mogaMenu.SetObject(1, 0, retry);
		mogaMenu.SetObject(1, 1, options);
		mogaMenu.SetObject(1, 2, levelSelect);
		// The selected button shows pressed, so IsPressed tells which one the pad is on.
		mogaMenu.SetCurrentControllAt(0, 0);
		Assert.True(unpause.IsPressed());

		// A positive value moves right and a negative one moves left.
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

		// Left from the first column wraps to the last column of the same row: retry (1,0) goes to
		// level select (1,2).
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
		GUIButton[] buttons = Buttons("Fail Menu", ("Shop", 0.8f, 0.8f), ("Facebook", 0.8f, 0.6f), ("Twitter", 0.8f, 0.4f),
			("Retry", 0.2f, 0.2f), ("Level Select", 0.8f, 0.2f));
		GUIButton shop = buttons[0], facebook = buttons[1], twitter = buttons[2], retry = buttons[3], levelSelect = buttons[4];
		facebook.SetHidden(true);

		ControllerMenu mogaMenu = new ControllerMenu(4, 3);
		// The last argument is the element's group. Only twitter is in group 1, so a move onto it
		// changes the group.
		mogaMenu.SetObject(0, 2, shop, 0);
		mogaMenu.SetObject(1, 2, facebook, 0);
		mogaMenu.SetObject(2, 2, twitter, 1);
		mogaMenu.SetObject(3, 0, retry, 0);
		mogaMenu.SetObject(3, 1, new GridItem(Direction.UNDEFINED, Direction.UNDEFINED, Direction.UP, Direction.DOWN), 0);
		mogaMenu.SetObject(3, 2, levelSelect, 0);
		mogaMenu.SetCurrentControllAt(0, 2);

		// Down from shop (0,2) skips the hidden facebook (1,2) and lands on twitter (2,2). The
		// group goes from 0 to 1.
		mogaMenu.GoV(1f);
		Assert.Same(twitter, mogaMenu.CurrentElement());
		Assert.True(mogaMenu.GroupChanged());
		Assert.Equal(1, mogaMenu.CurrentElementsGroup());

		// Twitter is alone on row 2, so a move along it wraps back to twitter and it stays
		// pressed.
		mogaMenu.GoH(-1f);
		Assert.Same(twitter, mogaMenu.CurrentElement());
		Assert.True(twitter.IsPressed());

		mogaMenu.SetCurrentControllAt(3, 0);
		// Right from retry enters (3,1), whose first direction is UNDEFINED. The move stops on
		// retry and level select is never selected.
		mogaMenu.GoH(1f);
		Assert.Same(retry, mogaMenu.CurrentElement());
		Assert.False(levelSelect.IsPressed());

		// Left from column 0 wraps straight to (3,2). The closed cell (3,1) is not on that way.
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
		// The size is set after the block is made. The quad's bounds below follow this value, not
		// a size given at creation.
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
		// Only the component is destroyed, not its object. Unity destroys at the end of the frame,
		// so a frame runs before the mesh parts are checked.
		UnityEngine.Object.Destroy(block);
		Engine.Step();
		Assert.Null(blockObject.GetComponent<MeshRenderer>());
		Assert.Null(blockObject.GetComponent<MeshFilter>());
	}

	// A colour range of a string (IntPair x..y, both ends in) colours its letters; the others keep the backup colour.
	[Fact]
	public void BitmapFontColoursTheLettersOfEachRange()
	{
		BitmapFont font = new GameObject("Font").AddComponent<BitmapFont>();
		List<IntPair[]> pairList = new List<IntPair[]>();
		List<Color[]> colorList = new List<Color[]>();
		// The pair ends are string positions plus the offset 10. The range 10..12 colours letters
		// 0..2 ("FOX") and 18..19 colours letters 8..9 ("x3"). The space at 7 and "FIRE" keep
		// white. Each call adds one colour array to colorList.
		font.AddRangesWithColors("FOXFIRE x3", 10, new IntPair[] { new IntPair(10, 12), new IntPair(18, 19) }, pairList,
			new Color[] { Color.red, Color.green }, colorList, Color.white);

		Color[] colors = colorList[0];
		Assert.Equal(new[] { Color.red, Color.red, Color.red, Color.white, Color.white, Color.white, Color.white, Color.white, Color.green, Color.green },
			colors);
	}
}
