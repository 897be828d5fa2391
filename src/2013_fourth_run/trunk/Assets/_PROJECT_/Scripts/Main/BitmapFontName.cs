using UnityEngine;

/// <summary>
/// The bitmap fonts of FontManager, by index (FontManager.font_name_paths).
/// </summary>
public enum BitmapFontName
{
	SCIENTIFICA = 1,	// the on-screen-display font
}
