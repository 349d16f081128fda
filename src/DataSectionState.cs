/// <summary>
/// State of one section of a data entry, as Lua's dtGetSectionState returns it.
/// </summary>
public enum DataSectionState
{
	Locked = 0,
	Secret = 1,
	Ticket = 2,
	New = 3,
	Open = 4,
}
