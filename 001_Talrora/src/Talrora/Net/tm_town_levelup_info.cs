/*
 * A town level table that maps experience to level and level to experience.
 */
using UnityEngine;
using MsgPack;
namespace Talrora.Net
{
	public class tm_town_levelup_info : IMsgPack
	{
		public tm_town_levelup_info_list[] items;

		public void Parse (object[]obj)
		{
			items = MsgPackHelper.ParseArrayList<tm_town_levelup_info_list> (obj);
		}

		/// <summary>
		/// Rows from index 1 on are scanned, and the last row whose exp is at or below the given
		/// exp sets the level. With rows lv1/0, lv2/100 and lv3/300, an exp of 150 gives level 2.
		/// </summary>
		public short GetLevel( uint exp )
		{
			int lv = 1;
			for ( int i = 1; i < items.Length; i++ )
			{
				if ( exp >= items[ i ].exp )
				{
					lv = items[ i ].lv;
				}
			}
			return ( short )lv;
		}

		public uint GetExp( short lv )
		{
			int exp = 0;
			for ( int i = 1; i < items.Length; i++ )
			{
				if ( lv >= items [i].lv ) {
					exp = items [i].exp;
				}
			}
			return (uint)exp;
		}
		
		public tm_town_levelup_info_list GetFromLv ( short lv)
		{
			foreach (tm_town_levelup_info_list  item in items) {
				if (item.lv == lv) {
					return item;
				}
			}
			return null;
		}
	}
}
