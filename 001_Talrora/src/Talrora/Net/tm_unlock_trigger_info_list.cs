using UnityEngine;
using MsgPack;
namespace Talrora.Net
{
	public class tm_unlock_trigger_info_list : IMsgPack {
		public int item_template_id;
		public int unlock_type;
		public int unlock_value;
		public void Parse( object[] obj ){
			item_template_id = System.Convert.ToInt32( obj[ 0 ] );
			unlock_type = System.Convert.ToInt32( obj[ 1 ] );
			unlock_value = System.Convert.ToInt32( obj[ 2 ] );
		}
		/// <summary>
		/// item_template_id
		/// </summary>
		/// <value>The item I.</value>
		public int itemID
		{
			get{
				return item_template_id;
			}
		}
		/// <summary>
		/// 開放条件を満たしているか
		/// </summary>
		
		public bool Unlock ()
		{
			//街レベルの解禁条件を満たしていない場合
			if (unlock_type == 0 && unlock_value > GameDataManager.TownInfo.level) return false;
			// Any unlock_type other than 0 counts as unlocked here, whatever unlock_value holds.
			return true;
		}
		
		/// <summary>
		/// アンロックタイプと同一か
		/// </summary>
		/// <returns><c>true</c>, if type was ised, <c>false</c> otherwise.</returns>
		/// <param name="type">Type.</param>
		public bool IsType(ServerDefine type)
		{
			// Compares the raw integer, so ServerDefine values must match the server's unlock_type
			// numbering.
			return unlock_type == (int)type;
		} 
	}
}
