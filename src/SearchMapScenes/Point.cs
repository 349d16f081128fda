namespace SearchMapScenes
{
	/// <summary>
	/// A cell on the map grid.
	/// </summary>
	public struct Point
	{
		public int x;
		public int y;
	}
}
