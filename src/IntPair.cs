using UnityEngine;

/// <summary>
/// Two ints: a range of character indices [x, y] (BitmapFont colour ranges), a pair of counts or of pages.
/// </summary>
public struct IntPair
{
	public int x;
	public int y;

	/// <summary>
	/// No pair.
	/// </summary>
	public static readonly IntPair None = new IntPair(-1, -1);

	public IntPair(int x, int y)
	{
		this.x = x;
		this.y = y;
	}

	/// <summary>
	/// Whether <paramref name="value"/> lies in the range x..y (both ends in).
	/// </summary>
	public bool Contains(int value)
	{
		return value >= x && value <= y;
	}
}
