using System.Text;
using SLua;

/// <summary>
/// Collects the text written to it (the chunk LuaBind.LuaPersistence builds); ToString returns it.
/// </summary>
[CustomLuaClass]
public class LuaStringWriter
{
	StringBuilder mBuilder = new StringBuilder();

	public void write(string text)
	{
		mBuilder.Append(text);
	}

	public override string ToString()
	{
		return mBuilder.ToString();
	}
}
