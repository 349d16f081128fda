namespace SearchMapScenes
{
	/// <summary>
	/// Look of a route between two map points; None draws no route.
	/// </summary>
	public enum RouteType
	{
		None,
		Normal,
		Unknown,
		Closed,
		Oneway,
		Mirage,
		Bump,
	}
}
