/*
 * One shop level-up row, filled from a five-value MessagePack array.
 */
using UnityEngine;
using MsgPack;
namespace Talrora.Net
{
	public class tm_shop_levelup_info_list : IMsgPack
	{
		public int item_template_id;
		public int unlock_lv;
		public int payment;
		public int price;
		public int next_item_template_id;

		/// <summary>
		/// Indices 0 to 4 map to the fields in declaration order.
		/// </summary>
		public void Parse (object[] obj)
		{
			item_template_id = System.Convert.ToInt32 (obj [0]);
			unlock_lv = System.Convert.ToInt32 (obj [1]);
			payment = System.Convert.ToInt32 (obj [2]);
			price = System.Convert.ToInt32 (obj [3]);
			next_item_template_id = System.Convert.ToInt32 (obj [4]);
		}
	}
}
