using UnityEngine;
using System;
using LiftOff.Defs;

/// <summary>
/// The cut-scene typewriter. CutScenePlayer fills in the text and its look, and plays an animation that moves textCutoff
/// from 0 to textLength; each frame the writer shows the first textCutoff letters, in its CutsceneSTM (or, for the languages
/// the native overlay draws, in the cut-scene label), and plays textSound for each new letter.
/// </summary>
public class TextWriter : MonoBehaviour
{
	public ShadowedTextMesh CutsceneSTM = null;

	public string text = String.Empty;
	public float textCutoff = 0f;	// animated
	public int textLength = 0;

	public int textStyle = 1;
	public float textFont = 0f;		// FontMesh index
	public float textSize = 0f;
	public float textDisplayWidth = 0f;
	public BitmapFontHorizontalAlignment textAlignH = BitmapFontHorizontalAlignment.Center;
	public BitmapFontVerticalAlignment textAlignV = BitmapFontVerticalAlignment.Center;
	public string textSound = null;

	private string m_WrittenText = null;
	private int m_WrittenCutoff = 0;

	// After the animations have moved textCutoff
	void LateUpdate()
	{
		int cutoff = Mathf.Clamp((int)textCutoff, 0, textLength);
		if (text == m_WrittenText && cutoff == m_WrittenCutoff)
		{
			return;
		}

		if (text == m_WrittenText && cutoff > m_WrittenCutoff && !string.IsNullOrEmpty(textSound))
		{
			SoundManager.instance.createNewSFX(textSound, true);
		}
		m_WrittenText = text;
		m_WrittenCutoff = cutoff;

		if (StringDB.instance.IsEFIGS())
		{
			if (CutsceneSTM == null)
			{
				CreateTextMesh();
			}
			string shown = text.Substring(0, Mathf.Min(cutoff, text.Length));
			if (textDisplayWidth > 0f && shown.Length > 0)
			{
				ShadowedTextMesh.SetWrappedText(CutsceneSTM, shown, textDisplayWidth);
			}
			else
			{
				CutsceneSTM.Text = shown;
			}
		}
		else
		{
			NativeExtern.UI_SetLabelTextSubstr(UIKitX.Overlay.Indices.GAMEPLAY, UIKitX.Overlay.Gameplay.CUTSCENE, 0, cutoff, text);
		}
	}

	private void CreateTextMesh()
	{
		string resPath = GlobalDefines.SINGLE_SLEEVE_MESH;
		switch ((FontMesh)(int)textFont)
		{
			case FontMesh.BIG_BIMBO:
				resPath = GlobalDefines.BIG_BIMBO_MESH;
				break;
			case FontMesh.KITSU:
				resPath = GlobalDefines.KITSU_MESH;
				break;
		}

		// TextAnchor runs Upper/Middle/Lower x Left/Center/Right, as the alignments run Top/Center/Bottom and Left/Center/Right
		TextAnchor anchor = (TextAnchor)((int)textAlignV * 3 + (int)textAlignH);
		CutsceneSTM = ShadowedTextMesh.Create("Cutscene Text", resPath, String.Empty, transform, textSize, Color.white, Color.black, anchor);
		CutsceneSTM.Alignment = (TextAlignment)(int)textAlignH;
		CutsceneSTM.ObjectLayer = Layer.Cutscene;
	}
}
