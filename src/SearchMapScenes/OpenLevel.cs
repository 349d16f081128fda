namespace SearchMapScenes
{
	/// <summary>
	/// How much of the map is shown; ordered, so a level includes everything below it.
	/// </summary>
	public enum OpenLevel
	{
		/// <summary> Only visited points </summary>
		Normal,
		/// <summary> Also the points next to visited ones </summary>
		NormalPoint,
		/// <summary> Every point position </summary>
		AllPoint,
		/// <summary> Every point and route </summary>
		All,
	}
}
