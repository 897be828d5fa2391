using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The screens' layouts and sprite sheets (src/Assets/Resources, read by UIData): the elements the menus look up,
// and buttons that a tap can reach.
[Collection("Engine")]
public class LayoutTests
{
	public LayoutTests()
	{
		GameReset.NewSave();
	}

	// The fail screen's coordinate file, as NNAIGUI reads it on a tablet-shaped screen (the host's 1280x720):
	// the panel, the text and the two paw buttons where FailMenu itself puts them.
	[Fact]
	public void FailScreenLayout_PlacesThePanelAndButtonsWhereTheFailMenuDrawsThem()
	{
		// The expected numbers are the tablet layout's. The test needs GameManager to report an
		// iPad-shaped screen.
		Assert.True(GameManager.instance.iPad);

		Assert.Equal(new Vector2(834f, 580f), NNAIGUI.FailPanelSize);
		Assert.Equal(new Vector2(0f, -22f), NNAIGUI.FailPanelOffset);
		Assert.Equal(new Vector2(-194f, 170f), NNAIGUI.FailTextSpriteOffset);
		// Viewport positions come from a division of file values, so they are matched within 0.002
		// instead of exactly.
		Assert.InRange(NNAIGUI.FailRetryPos.x, 0.7746f - 0.002f, 0.7746f + 0.002f);
		Assert.InRange(NNAIGUI.FailLevelSelectPos.x, 0.6484f - 0.002f, 0.6484f + 0.002f);
		Assert.InRange(NNAIGUI.FailRetryPos.y, 0.2246f - 0.002f, 0.2246f + 0.002f);

		// an element the file does not hold answers the "not found" values
		Assert.Equal(new Vector2(-1f, -1f), UIData.instance.LayoutCenterOffset(UIData.kFail, "NO SUCH ELEMENT"));
		Assert.Equal(NNAIGUI.ZeroData, UIData.instance.ShellTexData("no_such_sprite"));
	}

	// The accessories shop: its tabbed panel (BACK_PANEL moved left as the shop moves it) lies inside the screen
	// and clear of the area where the fox is touched.
	[Fact]
	public void AccessoriesShopPanel_StaysOnScreenAndLeftOfTheFox()
	{
		Vector2 size = NNAIGUI.TabbedPanelShopSize;
		Vector2 offset = UIData.instance.LayoutCenterOffset("lo_ui_accessories_shop_wguy_coordinates", "BACK_PANEL");
		offset.x -= 140f;
		offset.y += 10f;
		Vector2 half = GameManager.instance.HalfScreenSize;

		// Checks the left, top and bottom edges against the screen. The right edge is checked
		// against the fox below.
		Assert.True(offset.x - size.x / 2f >= -half.x && offset.y + size.y / 2f <= half.y && offset.y - size.y / 2f >= -half.y);
		// Left edge of the fox's area, from a centre of 0.8007813 and a width of 0.3808594 of the
		// screen, in centre-origin units. On a 1280-wide screen: 0.6103516 × 1280 − 640 = 141.25.
		float foxLeft = (0.8007813f - 0.3808594f / 2f) * GameManager.instance.ScreenSize.x - half.x;
		Assert.True(offset.x + size.x / 2f <= foxLeft);
	}

	// Each menu built as the game builds it: every button it shows has a touch area from its sprite, inside the
	// screen and apart from the others.
	[Theory]
	[InlineData(typeof(PauseMenu))]
	[InlineData(typeof(FailMenu))]
	[InlineData(typeof(CreditsMenu))]
	[InlineData(typeof(EnhancedPopup))]
	public void MenuButtons_HaveTouchAreasInsideTheScreenAndApart(Type menu)
	{
		GameObject camera = new GameObject("Main Camera");
		// The tag makes this camera Camera.main for menus built with no scene around them.
		camera.tag = "MainCamera";
		Camera cam = camera.AddComponent<Camera>();
		cam.orthographic = true;
		cam.orthographicSize = 384f;
		camera.AddComponent<AudioListener>();
		new GameObject(menu.Name).AddComponent(menu);
		Engine.Run(5);

		var shown = new List<GUIButton>();
		foreach (GUIButton b in UnityEngine.Object.FindObjectsOfType(typeof(GUIButton)))
		{
			// Hidden or inactive buttons take no taps, so only shown ones must keep inside the
			// screen and apart.
			if (!b.Hidden && b.gameObject.active)
			{
				shown.Add(b);
			}
		}
		Assert.NotEmpty(shown);
		foreach (GUIButton b in shown)
		{
			Bounds t = b.m_TouchBounds;
			Assert.True(t.size.x > 0f && t.size.y > 0f, b.name + " has no touch area");
			// Touch bounds are in viewport units, so the screen runs from 0 to 1 on both axes.
			Assert.True(t.center.x - t.size.x / 2f >= 0f && t.center.x + t.size.x / 2f <= 1f
				&& t.center.y - t.size.y / 2f >= 0f && t.center.y + t.size.y / 2f <= 1f, b.name + " reaches off the screen");
		}
		for (int i = 0; i < shown.Count; i++)
		{
			for (int j = i + 1; j < shown.Count; j++)
			{
				Bounds a = shown[i].m_TouchBounds, c = shown[j].m_TouchBounds;
				// Two boxes are apart when their centres are at least half their summed sizes
				// apart on either axis. Edges that only touch count as apart: centres 0.3 and 0.5
				// with widths 0.2 give 0.2 >= 0.2.
				bool apart = Mathf.Abs(a.center.x - c.center.x) >= (a.size.x + c.size.x) / 2f
					|| Mathf.Abs(a.center.y - c.center.y) >= (a.size.y + c.size.y) / 2f;
				Assert.True(apart, shown[i].name + " overlaps " + shown[j].name);
			}
		}
	}
}
