/*
 * Gives C# access to the Lua global "player" table. Each field wraps one key through a shared
 * LuaTableRef, and the *Cache wrappers are refreshed by ForceUpdate. The other properties read and
 * write the table directly, storing integers as double. GetInstance creates the single instance
 * lazily and fills its caches. FlushCache points the shared reference at whatever table "player"
 * currently holds and refreshes the caches.
 */
using System;
using System.Collections;
using SLua;

/// <summary>
/// Luaのプレイヤー情報の参照の簡易化
/// </summary>
public class SearchMapPlayerInfo
{
	/// <summary>
	/// Only GetInstance assigns this, and FlushCache does nothing while it is null.
	/// </summary>
	public static SearchMapPlayerInfo instance;

	private LuaTableRef mLuaTableRef;
	public LuaTableInt rank;
	public LuaTableInt exp;
	public LuaTableInt expNext;
	public LuaTableIntCache ticket;
	public LuaTableIntCache ticketMax;
	public LuaTableIntCache energy;
	public LuaTableIntCache energyMax;
	public LuaTableValueCache<double> searchSpeed;
	public LuaTableBoolCache started;
	public LuaTableIntCache itemMax;

	public SearchMapPlayerInfo(LuaTable luaTable)
	{
		// All wrappers share this one reference, so SetLuaTable in FlushCache redirects every
		// field at once.
		this.mLuaTableRef = new LuaTableRef(luaTable);
		this.rank = new LuaTableInt(mLuaTableRef, "rank");
		this.exp = new LuaTableInt(mLuaTableRef, "exp");
		this.expNext = new LuaTableInt(mLuaTableRef, "expNext");
		this.ticket = new LuaTableIntCache(mLuaTableRef, "ticket");
		this.ticketMax = new LuaTableIntCache(mLuaTableRef, "ticketMax");
		this.energy = new LuaTableIntCache(mLuaTableRef, "energy");
		this.energyMax = new LuaTableIntCache(mLuaTableRef, "energyMax");
		this.searchSpeed = new LuaTableValueCache<double>(mLuaTableRef, "searchSpeed");
		this.started = new LuaTableBoolCache(mLuaTableRef, "started");
		this.itemMax = new LuaTableIntCache(mLuaTableRef, "itemMax");
	}

	public static SLua.LuaTable luaTableOriginal
	{
		get
		{
			return m.lua.luaState.getTable("player");
		}
	}

	public LuaTable luaTable
	{
		get
		{
			return this.mLuaTableRef.luaTable;
		}
	}

	/// <summary>
	/// 強制キャッシュ更新
	/// </summary>
	public void ForceUpdate()
	{
		// The non-cached fields need no refresh here.
		this.ticket.ForceUpdate();
		this.ticketMax.ForceUpdate();
		this.energy.ForceUpdate();
		this.energyMax.ForceUpdate();
		this.searchSpeed.ForceUpdate();
		this.started.ForceUpdate();
		this.itemMax.ForceUpdate();
	}

	public static SearchMapPlayerInfo GetInstance()
	{
		if(instance == null)
		{
			instance = new SearchMapPlayerInfo(luaTableOriginal);
			instance.ForceUpdate();
		}

		return instance;
	}

	/// <summary>
	/// 券を足し引きする
	/// </summary>
	/// <returns>現在の券数</returns>
	/// <param name="add">足し引きする券</param>
	public int AddTicket(int add)
	{
		// Clamps the result to 0..ticketMax. With max 10 and 8 held, +5 gives 10 - 5 <= 8, so the
		// result is 10. With 2 held, -3 gives 2 <= 3, so the result is 0.
		int ticketCount = (int)this.ticket;
		if(0 <= add)
		{
			if((int)this.ticketMax - add <= ticketCount)
			{
				ticketCount = (int)this.ticketMax;
			}
			else
			{
				ticketCount += add;
			}
		}
		else
		{
			if(ticketCount <= -add)
			{
				ticketCount = 0;
			}
			else
			{
				ticketCount += add;
			}
		}

		this.ticket.value = ticketCount;

		return this.ticket.value;
	}

	/// <summary>
	/// 現在のマップ№
	/// </summary>
	public int mapNo
	{
		get
		{
			// Absent keys fall back to defaults: mapNo 1, nodeNo -1, moveDirection -1, robots 1,
			// robotsMax 3.
			return this.GetIntValue("mapNo", 1);
		}

		set
		{
			// Stored as double to match Lua numbers, which GetIntValue converts back.
			this.mLuaTableRef["mapNo"] = (double)value;
		}
	}

	/// <summary>
	/// ノード番号
	/// </summary>
	public int nodeNo
	{
		get
		{
			return this.GetIntValue("nodeNo", -1);
		}

		set
		{
			this.mLuaTableRef["nodeNo"] = (double)value;
		}
	}

	/// <summary>
	/// 行動中の移動方向
	/// </summary>
	public int moveDirection
	{
		get
		{
			return this.GetIntValue("moveDirection", -1);
		}

		set
		{
			this.mLuaTableRef["moveDirection"] = (double)value;
		}
	}

	public int robots
	{
		get
		{
			return this.GetIntValue("robots", 1);
		}

		set
		{
			this.mLuaTableRef["robots"] = (double)value;
		}
	}

	public int robotMax
	{
		get
		{
			// This property reads and writes the key "robotsMax", not "robotMax".
			return this.GetIntValue("robotsMax", 3);
		}

		set
		{
			this.mLuaTableRef["robotsMax"] = (double)value;
		}
	}

	/// <summary>
	/// ランク名
	/// </summary>
	public string rankName
	{
		get
		{
			// The current rank value is the key into the global playerRank table.
			LuaTable luaRanks = m.lua.luaState.getTable("playerRank");
			LuaTable luaRank = (LuaTable)luaRanks[this.rank.value];
			return (string)luaRank["name"];
		}
	}
	

	/// <summary>
	/// 渡されたキーに対応した変数を整数値として返す
	/// </summary>
	/// <param name="name">Name.</param>
	/// <param name="defaultValue">Default value.</param>
	private int GetIntValue(string name, int defaultValue)
	{
		var value = this.mLuaTableRef[name];
		if(value == null)
		{
			return defaultValue;
		}

		// Convert.ToInt32 rounds a double to the nearest integer, with halves going to even: 2.5
		// gives 2 and 3.5 gives 4.
		return System.Convert.ToInt32(value);
	}

	public object this[string key]
	{
		get
		{
			return this.mLuaTableRef[key];
		}

		set
		{
			this.mLuaTableRef[key] = value;
		}
	}

	/// <summary>
	/// 現在地マップの消化状態
	/// </summary>
	public bool isMapCleared
	{
		get
		{
			return (bool)this.mLuaTableRef["isMapCleared"];
		}

		set
		{
			this.mLuaTableRef["isMapCleared"] = value;
		}
	}

	public float Update()
	{
		// The Lua plUpdate result arrives as double and is narrowed to float.
		return (float)(double)((LuaFunction)m.lua.luaState["plUpdate"]).call();
	}

	public void ConsumeRobot()
	{
		((LuaFunction)m.lua.luaState["plConsumeRobot"]).call();
	}

	/// <summary>
	/// 装備中の歯車情報を取得する
	/// </summary>
	public bool GetEquipSrGear(string attr, out Gear.SrGear gear)
	{
		// sr_gears is keyed by attribute. An attribute with no entry returns false with a null
		// gear.
		LuaTable itemTable = (LuaTable)this.mLuaTableRef["sr_gears"];
		LuaTable table = (LuaTable)itemTable[attr];
		if(table == null)
		{
			gear = null;
			return false;
		}
		
		string id = (string)table["id"];
		gear = Gear.GetSrGearParameter(id);
		return true;
	}

	public bool IsEquipSrGear(string id)
	{
		LuaTable gearList = (LuaTable)this.mLuaTableRef["sr_gears"];
		// Compares the "id" field of each equipped entry, not the table keys.
		foreach(LuaTable.TablePair pair in gearList)
		{
			LuaTable gear = (LuaTable)pair.value;
			if((string)gear["id"] == id)
			{
				return true;
			}
		}

		return false;
	}

	public LuaTable GetUsingSrGearList()
	{
		return (LuaTable)this.mLuaTableRef["sr_gear_list"];
	}

	public bool IsUsingSrGear(string targetId)
	{
		LuaTable list = (LuaTable)this.mLuaTableRef["sr_gear_list"];
		// sr_gear_list uses gear ids as keys, so only the keys are checked.
		foreach(LuaTable.TablePair pair in list)
		{
			string id = (string)pair.key;
			if(id == targetId)
			{
				return true;
			}
		}

		return false;
	}

	public bool IsUsingSrGearEffect(string label)
	{
		LuaTable list = (LuaTable)this.mLuaTableRef["sr_gear_list"];
		foreach(LuaTable.TablePair pair in list)
		{
			string id = (string)pair.key;
			// Looks up each listed id's parameters and matches on their label.
			Gear.SrGear gear = Gear.GetSrGearParameter(id);
			if(gear.label == label)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// 歯車を装備する
	/// </summary>
	public IEnumerator EquipSrGear(string id)
	{
		// Runs plEquipSrGear as a coroutine, so a caller can yield on it until the Lua side
		// finishes.
		yield return LuaCtl.CallAsCoroutineAsync("plEquipSrGear", id, null, null);
	}

	/// <summary>
	/// ショップで購入されているかどうかを返す。
	/// </summary>
	/// <returns><c>true</c>, if purchased was ised, <c>false</c> otherwise.</returns>
	public bool IsPurchased(string type, string id)
	{
		// An item counts as purchased when purchased[type][id] holds any non-null value.
		LuaTable list = (LuaTable)this.mLuaTableRef["purchased"];
		LuaTable li = (LuaTable)list[type];
		if(li == null)
		{
			return false;
		}

		var val = li[id];
		return val != null;
	}

	/// <summary>
	/// ショップでアイテムを購入した行った結果を反映する。
	/// </summary>
	/// <param name="type">Type.</param>
	/// <param name="id">Identifier.</param>
	public void Purchase(string type, string id, int count = 1)
	{
		LuaTable root = (LuaTable)this.mLuaTableRef["purchased"];
		LuaTable list = (LuaTable)root[type];
		if(list == null)
		{
			// システム上想定外のテーブル指定
			return;
		}

		// The first purchase stores count. Later purchases add to the stored number, which Lua
		// returns as double: stored 2 plus count 3 gives 5. An unknown type is ignored silently.
		var num = list[id];
		if(num == null)
		{
			list[id] = count;
		}
		else
		{
			list[id] = (int)(double)num + count;
		}
	}

	/// <summary>
	/// ショップ購入（歯車等）の個数を返す
	/// </summary>
	/// <returns>The purchased count.</returns>
	public int GetPurchasedCount(string type, string id)
	{
		LuaTable root = (LuaTable)this.mLuaTableRef["purchased"];
		LuaTable list = (LuaTable)root[type];
		if(list == null)
		{
			// システム上想定外のテーブル指定
			return 0;
		}
		
		var num = list[id];
		if(num == null)
		{
			return 0;
		}

		// Missing types and ids both read as 0.
		return (int)(double)num;
	}

	public static void FlushCache()
	{
		// Does nothing before the first GetInstance.
		if(instance != null)
		{
			instance.mLuaTableRef.SetLuaTable(luaTableOriginal);
			instance.ForceUpdate();
		}
	}
}
