namespace SearchMapScenes
{
	/// <summary>
	/// Search state of an object in a scene, as smObjGetState returns it.
	/// </summary>
	public enum ObjectState
	{
		None,
		Unknown,
		UnSearched,
		Searched,
	}
}
