public enum BitmapFontHorizontalAlignment : byte
{
	Left,
	Center,
	Right
}

public enum BitmapFontVerticalAlignment : byte
{
	Top,
	Center,
	Bottom
}

public enum BitmapFontGradient : byte
{
	None,
	Vertical,
	Horizontal
}
