/// <summary>
/// Origin choices for coordinates: top-left 0, bottom-left 1, center 2.
/// </summary>
public enum CoordOffset
{
	TOPLEFT = 0,
	BOTTOMLEFT,
	CENTER
}
