/// <summary>
/// Byte-sized alignment and gradient enums; each extra alignment name is an alias of Left/Top (0),
/// Center (1) or Right/Bottom (2).
/// </summary>
public enum BitmapFontHorizontalAlignment : byte
{
	Left,
	Center,
	Right,

	LEFT = Left, CENTER = Center, RIGHT = Right, MIDDLE = Center,
	BFHA_LEFT = Left, BFHA_CENTER = Center,
	BITMAPFONT_HORIZONTAL_ALIGN_MIDDLE = Center
}

public enum BitmapFontVerticalAlignment : byte
{
	Top,
	Center,
	Bottom,

	TOP = Top, MIDDLE = Center, Middle = Center, BOTTOM = Bottom,
	BFVA_CENTER = Center,
	BITMAPFONT_VERTICAL_ALIGN_CENTER = Center
}

public enum BitmapFontGradient : byte
{
	None,
	Vertical,
	Horizontal
}
