namespace SearchMapScenes
{
	/// <summary>
	/// Icon of a point on the map; None (the default) draws no point.
	/// </summary>
	public enum PointType
	{
		None,
		Unknown,
		Rest,
		Portal,
		Start,
		Trap,
		Warp,
	}
}
