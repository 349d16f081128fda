/*
 * Holds the serializable search-map graph: scene data, nodes with four directional links each, and
 * a list of scene numbers for each root type. Removing a node keeps the link indices in step with
 * the node list. A node's scene is chosen by turning its linked directions into a bitmask, mapping
 * that through SearchMap.rootTypeDict to a root type, and picking at random from that type's list.
 * IsMovable does range and link checks in C# and then asks the Lua function smIsMovable.
 */
using UnityEngine;
using System.Collections.Generic;
using SLua;

[System.Serializable]
[CustomLuaClass]
public class SearchMapInfo
{
	[System.Serializable, CustomLuaClass]
	public class SceneNode
	{
		public int x;

		public int y;

		public int sn;

		/// <summary>
		/// One slot per direction, indexed by SearchMap.Direction cast to int. The slots stay null
		/// until Reset fills them.
		/// </summary>
		public SceneLink[] l = new SceneLink[4];

		public bool d;

		public bool sc;

		public string tags;

		/// <summary>
		/// Fills every slot with a fresh reset link, so a new node starts unlinked in all four
		/// directions. Returns this so it can be chained after construction.
		/// </summary>
		public SceneNode Reset()
		{
			for(int i = 0 ; i < this.l.Length ; ++i)
			{
				this.l[i] = new SceneLink().Reset();
			}

			return this;
		}

		public override string ToString()
		{
			return "x:" + this.x + " y:" + this.y + " sn:" + this.sn;
		}

		public Vector2 positon
		{
			get
			{
				return new Vector2(x, y);
			}
		}
	}

	[System.Serializable, CustomLuaClass]
	public class SceneLink
	{
		public int n;

		public int ic;

		public string mc;

		public string j;

		public string mse;

		public bool ac;

		public SceneLink Reset()
		{
			// -1 means no link. IsMovable and GetNodeSceneNo treat any negative n as an absent
			// neighbour.
			this.n = -1;
			this.ic = -1;
			this.mc = "1";
			this.j = string.Empty;
			this.mse = string.Empty;
			this.ac = false;
			return this;
		}
	}

	[System.Serializable]
	public class RootTypeInfo
	{
		public int[] n;
	}

	public int ss;

	public string mse = "se/searchmap/tansakuidou";

	public List<SearchMapSceneInfo> scenes = new List<SearchMapSceneInfo>();

	public List<SceneNode> nodes = new List<SceneNode>();

	public List<RootTypeInfo> defaultScenes = new List<RootTypeInfo>();

	/// <summary>
	/// The other nodes' links must be fixed before RemoveAt shifts the list. Links to the removed
	/// index are reset, and larger indices drop by one. For example, removing 2 turns n=5 into 4
	/// and n=2 into -1, and leaves n=1 unchanged.
	/// </summary>
	public void RemoveSceneNodeAt(int index)
	{
		for(int i = 0 ; i < this.nodes.Count ; ++i)
		{
			if(i == index)
			{
				continue;
			}

			SceneNode node = this.nodes[i];

			foreach(SceneLink link in node.l)
			{
				if(index == link.n)
				{
					link.Reset();
				}
				else if(index < link.n)
				{
					link.n = link.n - 1;
				}
			}
		}

		this.nodes.RemoveAt(index);
	}

	public int GetNodeSceneNo(int nodeIndex)
	{
		SceneNode node = this.nodes[nodeIndex];

		int bits = 0;
		// Bit i is set when direction i has a link. For example, links in directions 0 and 2 give
		// bits = 5.
		for(int i = 0 ; i < (int)SearchMap.Direction.Max ; ++i)
		{
			if(0 <= node.l[i].n)
			{
				bits = bits | (1 << i);
			}
		}

		SearchMap.RootType type = SearchMap.rootTypeDict[bits];

		return this.GetRootSceneNo(type);
	}

	public int GetRootSceneNo(SearchMap.RootType type)
	{
		// Returns -1 when the type has no scenes. The int overload of Random.Range excludes its
		// upper bound, so every index from 0 to Length-1 can be picked.
		RootTypeInfo typeInfo = this.defaultScenes[(int)type];
		int no = -1;
		if(0 < typeInfo.n.Length)
		{
			no = typeInfo.n[UnityEngine.Random.Range(0, typeInfo.n.Length)];
		}
		return no;
	}

	public bool IsMovable(int nodeNo, SearchMap.Direction direction)
	{
		if(nodeNo < 0 || this.nodes.Count <= nodeNo)
		{
			return false;
		}

		SceneNode node = this.nodes[nodeNo];
		SceneLink link = node.l[(int)direction];

		int no = link.n;
		if(no < 0)
		{
			return false;
		}

		// The direction goes to Lua one higher than its C# value, so direction 0 is passed as 1.
		// The Lua result is cast straight to bool.
		SearchMap.Direction luadir = direction + 1;
		object[] argv = new object[]{
			nodeNo,
			no,
			luadir,
			link.j,
		};
		return (bool)m.lua.luaState.getFunction("smIsMovable").call(argv);
	}

	public bool IsPortal(SceneNode node)
	{
		// node.sn indexes scenes. Tags are split on commas with empty entries dropped. Matching is
		// exact and case-sensitive with no trimming, so " portal" does not count. Null tags give
		// false.
		SearchMapSceneInfo sceneInfo = this.scenes[node.sn];
		string[] items = sceneInfo.tags != null ? sceneInfo.tags.Split(new string[]{","}, System.StringSplitOptions.RemoveEmptyEntries) : new string[]{};
		foreach(string item in items)
		{
			switch(item)
			{
				case "portal":
					return true;
			}
		}
		return false;
	}
}
