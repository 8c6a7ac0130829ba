/*
 * Decodes one gacha draw result: which gacha and prize, plus the item, money, tickets, pieces and
 * experience it grants, read from nine fixed positions.
 */
using System;

namespace Talrora.Net
{
	public class roc_get_gacha_info : IMsgPack
	{
		public int class_code;
		public uint gacha_id;
		public short get_index;
		public int get_item;
		public short get_item_count;
		public int get_money;
		public int get_ticket;
		public int get_ticket_piece;
		public int get_exp;

		public void Parse( object[] obj )
		{
			this.class_code = Convert.ToInt32( obj[0] );
			this.gacha_id = Convert.ToUInt32( obj[1] );
			// Index of the prize within tm_gacha_item_list for this gacha.
			this.get_index = Convert.ToInt16( obj[2] );
			this.get_item = Convert.ToInt32( obj[3] );
			// Int16 fields such as this one throw OverflowException when the value falls outside
			// -32768 to 32767.
			this.get_item_count = Convert.ToInt16( obj[4] );
			this.get_money = Convert.ToInt32( obj[5] );
			this.get_ticket = Convert.ToInt32( obj[6] );
			this.get_ticket_piece = Convert.ToInt32( obj[7] );
			this.get_exp = Convert.ToInt32( obj[8] );
		}
	}
}
