using UnityEngine;

/// <summary>
/// A cell of a ControllerMenu that holds no button: it tells where a move that comes into it goes on to
/// (the way it leads for a move going right, left, up, down). UNDEFINED stops the move.
/// </summary>
public class GridItem
{
	/// <summary>
	/// A cell every move passes straight through.
	/// </summary>
	public static readonly GridItem neutralGridItem = new GridItem(Direction.RIGHT, Direction.LEFT, Direction.UP, Direction.DOWN);

	private Direction m_OnRight;
	private Direction m_OnLeft;
	private Direction m_OnUp;
	private Direction m_OnDown;

	public GridItem(Direction onRight, Direction onLeft, Direction onUp, Direction onDown)
	{
		m_OnRight = onRight;
		m_OnLeft = onLeft;
		m_OnUp = onUp;
		m_OnDown = onDown;
	}

	/// <summary>
	/// The way a move that came in going <paramref name="direction"/> goes on.
	/// </summary>
	public Direction Next(Direction direction)
	{
		switch (direction)
		{
			case Direction.RIGHT:
				return m_OnRight;
			case Direction.LEFT:
				return m_OnLeft;
			case Direction.UP:
				return m_OnUp;
			case Direction.DOWN:
				return m_OnDown;
			default:
				return Direction.UNDEFINED;
		}
	}
}
