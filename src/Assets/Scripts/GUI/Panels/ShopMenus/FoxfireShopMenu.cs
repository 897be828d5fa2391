/*
 * Shows four in-app Foxfire bundles as buttons, with titles and prices taken from
 * GameManager.instance.StoreData. When the language is EFIGS, titles are text meshes; otherwise
 * they go to native labels 8 to 11 in group 2. Start requests product data and builds the buttons.
 * Update fills each entry once its price appears, greys bundles that would push Foxfire past
 * 99999, and on a click sets the static purchasing flag and calls the native purchase.
 * DoPurchaseWait animates the price until a completion callback clears the flag. PurchaseCompleted
 * passes in-range amounts to ShopMenu to be credited.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FoxfireShopMenu : GenericShopTemplate
{
	/// <summary>
	/// Bundle chosen by the last click; -1 until then. DoPurchaseWait reads it, so it must be set
	/// before that coroutine starts.
	/// </summary>
	private int m_PurchaseIndex = -1;

	/// <summary>
	/// Static so the completion callbacks can clear it. While it is true, Update ignores clicks and
	/// DoPurchaseWait keeps looping.
	/// </summary>
	public static bool purchasing = false;

	private const int MAX_BUNDLES = 4;

	private const int BUNDLE_1_AMOUNT = 1000;

	private const int BUNDLE_2_AMOUNT = 2500;

	private const int BUNDLE_3_AMOUNT = 5000;

	private const int BUNDLE_4_AMOUNT = 10000;

	public List<GUIButton> ffBundleButtons;

	public List<Sprite> billBundleSprites;

	private Vector3[] m_BundleLabelOffsets;

	private ShadowedTextMesh[] m_BundlePriceSTM;

	private ShadowedTextMesh[] m_BundleTitleSTM;

	/// <summary>
	/// Foxfire per bundle, by button index. PurchaseCompleted only checks that an amount lies
	/// between the first and last entries.
	/// </summary>
	public static readonly int[] bundleValues = new int[]
	{
		1000,
		2500,
		5000,
		10000
	};

	private Vector2[][] m_FoxfireTexData;

	private Vector2[] m_ButtonPadding;

	private Vector2[] m_NormalFFBGData;

	private Vector2[] m_GlowFFBGData;

	/// <summary>
	/// Becomes true once bundle i has a non-empty localized price; Update calls UpdateIAPEntry
	/// again for any entry still false.
	/// </summary>
	private bool[] ffBundleDefaultEnabled = new bool[4];

	private void UpdateIAPEntry(int i)
	{
		// Centre of column i when the background is split into four equal columns. With width 790
		// the centres are -296.25, -98.75, 98.75 and 296.25.
		float bundleX = -m_BGSize.x * 0.5f + m_BGSize.x * 0.125f + m_BGSize.x * 0.125f * 2f * i;
		// Multiplies by the current screen aspect divided by the reference ScreenSize aspect.
		bundleX *= Screen.width / GameManager.instance.ScreenSize.x * GameManager.instance.ScreenSize.y / Screen.height;
		if (StringDB.instance.IsEFIGS())
		{
			m_BundleTitleSTM[i] = ShadowedTextMesh.Create("Bundle Title #" + i, GlobalDefines.BIG_BIMBO_MESH, GameManager.instance.StoreData[i].LocalizedTitle, base.transform, 6f, Color.white, Color.black, TextAnchor.MiddleCenter);
			// Title sits m_NormalFFBGData[1].y above the centre and is fitted to a quarter of the
			// width minus eight frame thicknesses.
			m_BundleTitleSTM[i].Position = new Vector3(bundleX, m_BGOffset.y + m_NormalFFBGData[1].y, m_BundleLabelOffsets[i].z);
			ShadowedTextMesh.SetTextToWidth(m_BundleTitleSTM[i], m_BundleTitleSTM[i].Text, m_BGSize.x * 0.25f - FlowerPanel.FrameThickness * 8f, null);
		}
		else if (ShopMenu.instance.ShopCutscene == null || !ShopMenu.instance.ShopCutscene.isPlaying)
		{
			NativeExtern.UI_SetLabelHidden(2, 8 + i, 1);
			NativeExtern.UI_SetLabelText(2, 8 + i, GameManager.instance.StoreData[i].LocalizedTitle);
		}
		// An empty price leaves the entry flagged false and its button disabled and
		// half-transparent, so Update retries it.
		if (!string.IsNullOrEmpty(GameManager.instance.StoreData[i].LocalizedPrice))
		{
			ffBundleDefaultEnabled[i] = true;
			m_BundlePriceSTM[i] = ShadowedTextMesh.Create("Bundle Price #" + i, GlobalDefines.BIG_BIMBO_MESH, GameManager.instance.StoreData[i].LocalizedPrice, base.transform, 6f, Color.white, Color.black, TextAnchor.MiddleCenter);
			m_BundlePriceSTM[i].Position = new Vector3(bundleX, m_BGOffset.y - m_NormalFFBGData[1].y, m_BundleLabelOffsets[i].z);
			ShadowedTextMesh.SetTextToWidth(m_BundlePriceSTM[i], m_BundlePriceSTM[i].Text, m_BGSize.x * 0.25f - FlowerPanel.FrameThickness * 8f, null);
			if (ShopMenu.instance.ShopCutscene == null || !ShopMenu.instance.ShopCutscene.isPlaying)
			{
				ffBundleButtons[i].SetEnabled(true);
				ffBundleButtons[i].SetSpriteColor(Color.white);
			}
		}
		else
		{
			ffBundleDefaultEnabled[i] = false;
			Debug.Log(string.Format("DISABLE BUTTON [{0}]", i));
			ffBundleButtons[i].SetEnabled(false);
			ffBundleButtons[i].SetSpriteColor(new Color(0.5f, 0.5f, 0.5f, 0.5f));
		}
	}

	protected override void Start()
	{
		// Product data is requested first so prices can arrive while the layout below is built.
		NativeExtern.IAP_RequestProductData();
		m_FoxfireTexData = new Vector2[][]
		{
			UIData.instance.ShellTexData("foxfire_small"),
			UIData.instance.ShellTexData("foxfire_med"),
			UIData.instance.ShellTexData("foxfire_lrg"),
			UIData.instance.ShellTexData("foxfire_xl")
		};
		m_ButtonPadding = new Vector2[4];
		// Enlarges each button's touch area to match the "foxfire_xl" sprite plus 15 on each axis;
		// bundle 3 gets exactly (15, 15).
		for (int i = 3; i >= 0; i--)
		{
			m_ButtonPadding[i] = new Vector2(m_FoxfireTexData[3][1].x - m_FoxfireTexData[i][1].x + 15f, m_FoxfireTexData[3][1].y - m_FoxfireTexData[i][1].y + 15f);
		}
		// Buttons are drawn 10 and text 20 below the panel's starting index.
		kDepth_Panel = kStartingIndex;
		kDepth_Button = kStartingIndex - 10f;
		kDepth_Text = kStartingIndex - 20f;
		m_BundleLabelOffsets = new Vector3[4];
		// Background size and offset are set before base.Start() is called.
		m_BGSize = new Vector2(790f, 300f);
		m_BGOffset = Vector2.zero;
		base.Start();
		m_NormalFFBGData = UIData.instance.ShellTexData("black_foxfire");
		m_GlowFFBGData = UIData.instance.ShellTexData("level_selector_lrg");
		// Buttons are only built when none were assigned. Otherwise m_BundleLabelOffsets keeps
		// zero entries, and labels use z 0.
		if (ffBundleButtons == null)
		{
			ffBundleButtons = new List<GUIButton>();
			Vector2 buttonPosition = Vector2.zero;
			for (int j = 0; j < 4; j++)
			{
				buttonPosition.x = -m_BGSize.x * 0.5f + m_BGSize.x * 0.125f + m_BGSize.x * 0.125f * 2f * j;
				buttonPosition.y = m_BGOffset.y;
				m_BundleLabelOffsets[j] = new Vector3(buttonPosition.x, buttonPosition.y - m_NormalFFBGData[1].y * 0.75f, kDepth_Text);
				// The label offset above is stored in centre space before the position is
				// converted to viewport space.
				buttonPosition = NNAIGUI.CenterOffsetToViewport(buttonPosition);
				GUIButton bundleButton = NNAIGUI.AddTextLessButton(string.Format("Foxfire Button #{0}", j), base.gameObject, sm_main, GUIButton.LabelStyle.SPRITE, GUIButton.PressedStyle.TOUCHED_WITH_GLOW, Vector2.one, buttonPosition, kDepth_Button, m_NormalFFBGData, m_NormalFFBGData, m_FoxfireTexData[j], m_GlowFFBGData);
				bundleButton.spriteLabelOffset = new Vector2(0f, -m_NormalFFBGData[1].y * 0.5f + (m_FoxfireTexData[j][1].y * 0.5f + 20f));
				bundleButton.m_LabelSpriteManager = sm_shop;
				bundleButton.TouchPadding = m_ButtonPadding[j];
				bundleButton.SoundType = GUIButtonSoundType.Confirm;
				if (ShopMenu.instance.GuiCam != null)
				{
					bundleButton.RefCam = ShopMenu.instance.GuiCam;
				}
				ffBundleButtons.Add(bundleButton);
			}
		}
		// Price meshes stay null until UpdateIAPEntry sees a price. The title array exists only
		// for EFIGS and is null otherwise.
		m_BundlePriceSTM = new ShadowedTextMesh[4];
		if (StringDB.instance.IsEFIGS())
		{
			m_BundleTitleSTM = new ShadowedTextMesh[4];
		}
	}

	/// <summary>
	/// Splits on ';' into up to five titles. Missing ones become empty and any beyond the fifth are
	/// dropped; "a;b" gives "a", "b", "", "", "".
	/// </summary>
	private void PopulatePurchaseList(string concatenated_description_list)
	{
		string[] descriptions = concatenated_description_list.Split(';');
		string bundle_title_1 = (descriptions.Length < 1) ? string.Empty : descriptions[0];
		string bundle_title_2 = (descriptions.Length < 2) ? string.Empty : descriptions[1];
		string bundle_title_3 = (descriptions.Length < 3) ? string.Empty : descriptions[2];
		string bundle_title_4 = (descriptions.Length < 4) ? string.Empty : descriptions[3];
		string bundle_title_5 = (descriptions.Length < 5) ? string.Empty : descriptions[4];
		Debug.Log("GameManager.SyncStoreData: concatenated_description_list=" + concatenated_description_list);
		GameManager.SyncStoreData(bundle_title_1, bundle_title_2, bundle_title_3, bundle_title_4, bundle_title_5);
	}

	protected override void DoUpdatePlacement(Vector3 offset)
	{
		base.DoUpdatePlacement(offset);
		if (m_BundlePriceSTM != null)
		{
			for (int i = 0; i < m_BundlePriceSTM.Length; i++)
			{
				// Uses the same column X and aspect scaling as UpdateIAPEntry, so labels follow
				// the panel when it moves.
				float bundleX = -m_BGSize.x * 0.5f + m_BGSize.x * 0.125f + m_BGSize.x * 0.125f * 2f * i;
				bundleX *= Screen.width / GameManager.instance.ScreenSize.x * GameManager.instance.ScreenSize.y / Screen.height;
				if (m_BundlePriceSTM[i] != null)
				{
					if (StringDB.instance.IsEFIGS())
					{
						m_BundlePriceSTM[i].Position = new Vector3(bundleX, m_BGOffset.y - m_NormalFFBGData[1].y, m_BundleLabelOffsets[i].z);
					}
					else
					{
						m_BundlePriceSTM[i].Position = new Vector3(bundleX, m_BGOffset.y - m_NormalFFBGData[1].y, m_BundleLabelOffsets[i].z);
					}
				}
				// IsEFIGS is tested first because m_BundleTitleSTM is null outside EFIGS.
				if (StringDB.instance.IsEFIGS() && m_BundleTitleSTM[i] != null)
				{
					m_BundleTitleSTM[i].Position = new Vector3(bundleX, m_BGOffset.y + m_NormalFFBGData[1].y, m_BundleLabelOffsets[i].z);
				}
			}
		}
	}

	private void PurchaseCompletedWithString(string purchaseAmount)
	{
		Debug.Log("FoxfireShopMenu.PurchaseCompletedWithString(" + purchaseAmount + ")");
		if (purchaseAmount == null)
		{
			return;
		}
		// The string is parsed to an int. Only positive amounts reach PurchaseCompleted, but
		// purchasing is cleared either way.
		int amount = Convert.ToInt32(purchaseAmount);
		if (amount > 0)
		{
			FoxfireShopMenu.PurchaseCompleted(amount);
		}
		FoxfireShopMenu.purchasing = false;
	}

	public static void PurchaseCompleted(int purchaseAmount)
	{
		Debug.Log("FoxfireShopMenu.PurchaseCompleted(" + purchaseAmount + ")");
		int[] values = FoxfireShopMenu.bundleValues;
		// Any amount from 1000 to 10000 passes, for example 3000. Outside that range nothing is
		// credited, but the flag is still cleared.
		if (purchaseAmount >= values[0] && purchaseAmount <= values[values.Length - 1])
		{
			ShopMenu.instance.ModAmount = purchaseAmount;
			ShopMenu.instance.DoIncrementFoxfire = true;
		}
		FoxfireShopMenu.purchasing = false;
	}

	/// <summary>
	/// Runs on the bundle at m_PurchaseIndex, whose price mesh exists because clicks are only
	/// handled for entries with a price. It greys the labels and polls purchasing every 0.25
	/// seconds. Afterwards it restores the button's default enabled state, the white colours and
	/// the localized price.
	/// </summary>
	private IEnumerator DoPurchaseWait()
	{
		int m_Dots = 0;
		if (StringDB.instance.IsEFIGS())
		{
			m_BundleTitleSTM[m_PurchaseIndex].MainColor = Color.gray;
		}
		m_BundlePriceSTM[m_PurchaseIndex].MainColor = Color.gray;
		while (FoxfireShopMenu.purchasing)
		{
			// The button is disabled again on every tick, so nothing re-enables it during the
			// purchase.
			this.ffBundleButtons[m_PurchaseIndex].SetEnabled(false);
			this.ffBundleButtons[m_PurchaseIndex].SetSpriteColor(Color.gray);
			// The dot count cycles 1, 2, 3, 4, 0, showing "." up to "...." and then a blank.
			m_Dots = (m_Dots + 1) % 5;
			m_BundlePriceSTM[m_PurchaseIndex].Text = string.Empty.PadLeft(m_Dots, '.');
			yield return new WaitForSeconds(0.25f);
		}
		Debug.Log("FoxfireShopMenu.DoPurchaseWait(): Done Purchasing!");
		this.ffBundleButtons[m_PurchaseIndex].SetEnabled(this.ffBundleDefaultEnabled[m_PurchaseIndex]);
		if (this.ffBundleButtons[m_PurchaseIndex].IsEnabled)
		{
			this.ffBundleButtons[m_PurchaseIndex].SetSpriteColor(Color.white);
		}
		if (StringDB.instance.IsEFIGS())
		{
			m_BundleTitleSTM[m_PurchaseIndex].MainColor = Color.white;
		}
		m_BundlePriceSTM[m_PurchaseIndex].MainColor = Color.white;
		m_BundlePriceSTM[m_PurchaseIndex].Text = GameManager.instance.StoreData[m_PurchaseIndex].LocalizedPrice;
	}

	public override void ShopCutsceneFinished()
	{
		// Only non-EFIGS uses native labels. They are shown and filled with the title, or an empty
		// string when there is no title.
		if (!StringDB.instance.IsEFIGS())
		{
			if (ShopMenu.instance.CurrentState == ShopMenu.ShopState.FOXFIRE)
			{
				for (int i = 0; i < 4; i++)
				{
					NativeExtern.UI_SetLabelHidden(2, 8 + i, 0);
					if (GameManager.instance.StoreData[i] != null && !string.IsNullOrEmpty(GameManager.instance.StoreData[i].LocalizedTitle))
					{
						NativeExtern.UI_SetLabelText(2, 8 + i, GameManager.instance.StoreData[i].LocalizedTitle);
					}
					else
					{
						NativeExtern.UI_SetLabelText(2, 8 + i, string.Empty);
					}
				}
			}
			if (this.ffBundleButtons != null)
			{
				for (int j = 0; j < 4; j++)
				{
					// Bundles still without a price go back to their default enabled state with
					// the half-transparent grey.
					if (string.IsNullOrEmpty(GameManager.instance.StoreData[j].LocalizedPrice))
					{
						this.ffBundleButtons[j].SetEnabled(this.ffBundleDefaultEnabled[j]);
						this.ffBundleButtons[j].SetSpriteColor(new Color(0.5f, 0.5f, 0.5f, 0.5f));
					}
				}
			}
		}
		base.ShopCutsceneFinished();
	}

	public override void UpdateButtonsVisibility(bool bVisible)
	{
		for (int i = 0; i < 4; i++)
		{
			// Visible writes the wrapped title and price. Hidden writes a single space at width 0
			// and leaves the meshes in place.
			if (bVisible)
			{
				if (StringDB.instance.IsEFIGS())
				{
					ShadowedTextMesh.SetWrappedText(m_BundleTitleSTM[i], GameManager.instance.StoreData[i].LocalizedTitle, m_BGSize.x * 0.25f - FlowerPanel.FrameThickness * 8f);
				}
				ShadowedTextMesh.SetWrappedText(m_BundlePriceSTM[i], GameManager.instance.StoreData[i].LocalizedPrice, m_BGSize.x * 0.25f - FlowerPanel.FrameThickness * 8f);
			}
			else
			{
				if (StringDB.instance.IsEFIGS())
				{
					ShadowedTextMesh.SetWrappedText(m_BundleTitleSTM[i], " ", 0f);
				}
				ShadowedTextMesh.SetWrappedText(m_BundlePriceSTM[i], " ", 0f);
			}
		}
	}

	public override void UpdateMogaMenu()
	{
		if (mogaMenu != null)
		{
			// Clears every cell from column 1 onward, leaving column 0 as it is. The four bundles
			// then fill column 1, rows 0 to 3, with focus on the first.
			for (int i = 1; i < mogaMenu.Size.x; i++)
			{
				for (int j = 0; j < mogaMenu.Size.y; j++)
				{
					mogaMenu.SetObject(i, j, GridItem.neutralGridItem, 0);
				}
			}
			for (int k = 0; k < 4; k++)
			{
				mogaMenu.SetObject(1, k, ffBundleButtons[k], 2);
			}
			mogaMenu.SetCurrentControllAt(1, 0);
		}
	}

	protected override void Update()
	{
		NotifyAboutMoga();
		// Any assigned cutscene, playing or not, stops the rest of the update.
		if (ShopMenu.instance.ShopCutscene != null)
		{
			return;
		}
		for (int i = 0; i < 4; i++)
		{
			// Runs once per bundle after the panel finishes sliding, because UpdateIAPEntry sets
			// the flag to true once a price exists.
			if (FinishedSliding && !this.ffBundleDefaultEnabled[i] && !GameManager.instance.StoreData[i].LocalizedPrice.Equals(string.Empty))
			{
				this.UpdateIAPEntry(i);
				Debug.Log("update shop for " + i);
			}
		}
		// Buttons are only refreshed and clicks only handled when no purchase is running and no
		// Foxfire increment is pending.
		if (!FoxfireShopMenu.purchasing && !ShopMenu.instance.DoIncrementFoxfire && this.ffBundleButtons != null)
		{
			for (int j = 0; j < 4; j++)
			{
				if (!string.IsNullOrEmpty(GameManager.instance.StoreData[j].LocalizedPrice))
				{
					// Caps the total at 99999. With 95000 Foxfire, 95000 + 5000 = 100000, so
					// bundles 2 and 3 grey out while 1000 and 2500 stay available.
					if (FoxfireShopMenu.bundleValues[j] + PlayerData.instance.Foxfire > 99999)
					{
						this.ffBundleButtons[j].SetEnabled(false);
						this.ffBundleButtons[j].SetSpriteColor(Color.gray);
					}
					else if (this.ffBundleDefaultEnabled[j])
					{
						this.ffBundleButtons[j].SetEnabled(true);
						this.ffBundleButtons[j].SetSpriteColor(Color.white);
					}
					if (GUIButton.Clicked(this.ffBundleButtons[j]))
					{
						m_PurchaseIndex = j;
						// The bypass path sends the Foxfire amount; the store path sends the
						// bundle index.
						if (PlayerData.instance.BypassAppStore)
						{
							FoxfireShopMenu.purchasing = true;
							NativeExtern.PurchaseBypass(FoxfireShopMenu.bundleValues[m_PurchaseIndex]);
						}
						else
						{
							FoxfireShopMenu.purchasing = true;
							NativeExtern.PurchaseIndex(m_PurchaseIndex);
						}
						// The flag is set before the coroutine starts, so its loop runs at least
						// once. The analytics event is logged at click time, before the purchase
						// completes.
						base.StartCoroutine(this.DoPurchaseWait());
						NativeExtern.Flurry_LogEventWithParam("Foxfire Purchased", "Amount", FoxfireShopMenu.bundleValues[m_PurchaseIndex].ToString());
					}
				}
				else
				{
					// With no price, the button keeps its default enabled state and the
					// half-transparent grey.
					this.ffBundleButtons[j].SetEnabled(this.ffBundleDefaultEnabled[j]);
					this.ffBundleButtons[j].SetSpriteColor(new Color(0.5f, 0.5f, 0.5f, 0.5f));
				}
			}
		}
	}
}
