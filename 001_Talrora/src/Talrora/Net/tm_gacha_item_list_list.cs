/*
 * One gacha prize row, keyed by gacha_id and Index. Parse reads nine elements by position.
 */
using UnityEngine;
using MsgPack;
namespace Talrora.Net
{
	public class tm_gacha_item_list_list : IMsgPack {
		public uint gacha_id;
		public short Index;
		public int rarity;
		public int get_item;
		public int get_item_count;
		public int get_ticket;
		public int get_money;
		public int get_exp;
		public int get_ticket_piece;

		public void Parse( object[] obj ){
			// Convert.ToUInt32 throws OverflowException for a negative or too-large value.
			gacha_id = System.Convert.ToUInt32( obj[ 0 ] );
			// Convert.ToInt16 accepts only -32768 to 32767. A larger value throws
			// OverflowException.
			Index = System.Convert.ToInt16( obj[ 1 ] );
			rarity = System.Convert.ToInt32( obj[ 2 ] );
			get_item = System.Convert.ToInt32( obj[ 3 ] );
			get_item_count = System.Convert.ToInt32( obj[ 4 ] );
			get_ticket = System.Convert.ToInt32( obj[ 5 ] );
			get_money = System.Convert.ToInt32( obj[ 6 ] );
			get_exp = System.Convert.ToInt32( obj[ 7 ] );
			get_ticket_piece = System.Convert.ToInt32( obj[ 8 ] );
		}
	}
}
