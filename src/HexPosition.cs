/// <summary>
/// A cell of a hex grid in columns: x is the column, y the row growing downward; odd columns sit
/// half a cell lower than even ones.
/// </summary>
public class HexPosition
{
	public enum Direction
	{
		Up,
		RightUp,
		RightDown,
		Down,
		LeftDown,
		LeftUp,
		/// <summary> No direction </summary>
		Max,
	}

	public readonly int x;
	public readonly int y;

	public HexPosition() : this(0, 0) { }

	public HexPosition(int x, int y)
	{
		this.x = x;
		this.y = y;
	}

	/// <summary> Key unique to the cell </summary>
	public string positionCode { get { return x + "," + y; } }

	/// <summary>
	/// The neighbouring cell in the direction; Max gives this cell.
	/// </summary>
	public HexPosition Next(Direction direction)
	{
		// The upper side neighbour is a row up from an even column and on the same row from an odd one.
		int up = (x & 1) == 0 ? y - 1 : y;
		switch (direction)
		{
			case Direction.Up: return new HexPosition(x, y - 1);
			case Direction.Down: return new HexPosition(x, y + 1);
			case Direction.RightUp: return new HexPosition(x + 1, up);
			case Direction.RightDown: return new HexPosition(x + 1, up + 1);
			case Direction.LeftUp: return new HexPosition(x - 1, up);
			case Direction.LeftDown: return new HexPosition(x - 1, up + 1);
		}
		return this;
	}
}
