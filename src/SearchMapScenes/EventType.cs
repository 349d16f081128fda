namespace SearchMapScenes
{
	/// <summary>
	/// Kind of mark shown on a map point. Lua passes the mark as an int; a missing one reads as -1,
	/// which is None.
	/// </summary>
	public enum EventType
	{
		PlayerPosition,
		Talker,
		Animal,
		Enemy,
		Event,
		Insect,
		Treasure,
		Camp,
		Submission,
		None = -1,
	}
}
