/*
 * Sends game events to Unity Analytics as custom events. Each helper builds a string-keyed
 * dictionary of parameters for one event name and passes it to the Entry overload that calls
 * Analytics.CustomEvent. The Lua overload first turns a script table into the same dictionary
 * shape. Every method carries [Conditional("ENABLE_ANALYTICS")], so the compiler keeps a call only
 * where that symbol is defined for the calling file; the #define here covers this file alone.
 */
#define ENABLE_ANALYTICS
using System.Diagnostics;
using System.Collections.Generic;
using SLua;
using System.Linq;
using UnityEngine.Analytics;

public static class AnalyticsCtl
{
	[Conditional("ENABLE_ANALYTICS")]
	public static void Entry(string name, Dictionary<string, object> data )
	{
		UnityEngine.Analytics.Analytics.CustomEvent( name, data );
	}

	[Conditional("ENABLE_ANALYTICS")]
	public static void Entry( string name, LuaTable luaData )
	{
		// Each Lua key is cast to string, so a table with non-string keys, such as an array-style
		// table with numeric keys, makes this cast throw.
		var data = luaData.ToDictionary(a => (string)a.key, a => a.value );
		Entry( name, data );
	}

	[Conditional("ENABLE_ANALYTICS")]
	public static void MapStart(string id)
	{
		Entry("map.start", new Dictionary<string, object>(){
			{ "id", id },
		});
	}

	[Conditional("ENABLE_ANALYTICS")]
	public static void MapClear( string id, int mapClearCount, double dataRate, double pointRate, double searchedRate, double dataRateOld, double pointRateOld, double searchedRateOld, bool[] sub, double time, int moveStep )
	{
		// The overall rate is the plain mean of the three rates. For example, 0.6, 0.9 and 0.3
		// give 0.6, and old rates averaging 0.45 make searchedAllDiff 0.15.
		var all = (dataRate + pointRate + searchedRate)/3;
		var allOld = (dataRateOld + pointRateOld + searchedRateOld)/3;

		// sub is flattened into a digit string with one character per flag, in array order: {true,
		// false, true} becomes "101".
		Entry("map.clear", new Dictionary<string, object>(){
			{ "id", id },
			{ "mapClearCount", mapClearCount },
			{ "dataRate", dataRate },
			{ "pointRate", pointRate },
			{ "searchedRate", searchedRate },
			{ "sub", string.Join("", sub.Select(a=>(a ? "1":"0")).ToArray()) },
			{ "searchedAllRate", all },
			{ "searchedAllDiff", all - allOld },
			{ "time", time },
			{ "moveStep", moveStep },
		});
	}

	[Conditional("ENABLE_ANALYTICS")]
	public static void MapMove( string id, int mapClearCount, int node, int prevNode, int prevSearchedRate, bool newRoute )
	{
		Entry("map.move", new Dictionary<string, object>(){
			{ "id", id },
			{ "mapClearCount", mapClearCount },
			{ "node", node },
			{ "prevNode", prevNode },
			{ "prevSearchedRate", prevSearchedRate },
			{ "newRoute", newRoute },
		});
	}

	[Conditional("ENABLE_ANALYTICS")]
	public static void EnterBaseShop()
	{
		Entry("base.shop", new Dictionary<string, object>(){});
	}

	[Conditional("ENABLE_ANALYTICS")]
	public static void BuyBaseShopItem( string id )
	{
		Entry("base.shop.buy", new Dictionary<string, object>(){
			{ "id", id },
		});
	}
}
