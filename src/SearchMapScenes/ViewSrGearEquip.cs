/*
 * Shows the three gear slots named in gearOrders. Initialize binds the parent's first three
 * children to those slots in order. Update reads each slot from the Lua table player.sr_gears,
 * sets the icon when the sprite dictionary has its id, shows the remaining life only for gears
 * whose consume type is "移動", and switches the slot's NodeRadio between its set and empty images.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UnityExtension;
using SLua;

namespace SearchMapScenes
{
	public class ViewSrGearEquip
	{
		SpriteDictionary spriteUiSrGear;
		public static readonly string[] gearOrders = new string[] { "回復", "防備", "探査" };

		PrefabRootObject[] prefabGears = new PrefabRootObject[ gearOrders.Length ];

		public void Initialize( Transform parent, SpriteDictionary spriteUiSrGear )
		{
			this.spriteUiSrGear = spriteUiSrGear;
			for( var i = 0; i < gearOrders.Length; i++ ) {
				prefabGears[ i ] = parent.GetChild( i ).GetComponent<PrefabRootObject>();
			}
		}

		public void Update()
		{
			for( var i = 0; i < gearOrders.Length; i++ ) {
				var gear = prefabGears[ i ];
				var sr_gears = m.lua.luaState.getTable( "player.sr_gears" );
				var table = (SLua.LuaTable)sr_gears[ gearOrders[ i ] ];
				if( table != null ) {
					var gearID = (string)table["id"];
					Sprite sprite;
					if( spriteUiSrGear.TryGetValue( gearID, out sprite ) ) {
						gear.GetComponentInChildren<Image>( "img_setgear" ).sprite = sprite;
					}

					var param = Gear.GetSrGearParameter( gearID );
					var isMove = ( param.consumeType == "移動" );

					var textRestturn = gear.GetComponentInChildren<Text>( "text_restturn" );
					if( isMove ) {
						// Lua numbers arrive as double and are truncated for display.
						textRestturn.text = ( (int)(double)table[ "life" ] ).ToString();
					}
					textRestturn.gameObject.SetActive( isMove );
					gear.GetComponent<NodeRadio>().Select( "img_setgear" );
				} else {
					gear.GetComponent<NodeRadio>().Select( "img_setnone" );
				}
			}
		}
	}
}
