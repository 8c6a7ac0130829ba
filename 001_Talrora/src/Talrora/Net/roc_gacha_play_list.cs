/*
 * Holds won prizes keyed by gacha id and prize index: Parse fills the array, Init copies it into a
 * list, and only that list is searched and extended afterward.
 */
using System;
using System.Collections.Generic;

namespace Talrora.Net
{
	/// <summary>
	/// The prizes (gacha id, prize index) the player has already won.
	/// </summary>
	public class roc_gacha_play_list : IMsgPack
	{
		public int class_code;
		public gacha_play_info[] roc_gacha_play_info;

		List<gacha_play_info> items;

		public void Parse( object[] obj )
		{
			this.class_code = Convert.ToInt32( obj[0] );
			this.roc_gacha_play_info = MsgPackHelper.ParseArrayList<gacha_play_info>( obj[1] as object[] );
		}

		public void Init()
		{
			// Copying keeps AddItem from touching roc_gacha_play_info; until this runs, items is
			// null and every lookup throws.
			items = new List<gacha_play_info>( roc_gacha_play_info );
		}

		public void AddItem( uint gacha_id, short get_index )
		{
			if ( GetItem( gacha_id, get_index ) == null )
			{
				items.Add( new gacha_play_info { gacha_id = gacha_id, get_index = get_index } );
			}
		}

		public gacha_play_info GetItem( uint gacha_id, short get_index )
		{
			return items.Find( p => p.gacha_id == gacha_id && p.get_index == get_index );
		}

		public gacha_play_info[] GetItemsById( uint gacha_id )
		{
			// Entries keep list order, so (5,0), (7,1), (5,2) give the two gacha 5 prizes in that
			// order; an unknown id yields an empty array.
			return items.FindAll( p => p.gacha_id == gacha_id ).ToArray();
		}
	}

	public class gacha_play_info : IMsgPack
	{
		public uint gacha_id;
		public short get_index;

		public void Parse( object[] obj )
		{
			this.gacha_id = Convert.ToUInt32( obj[0] );
			this.get_index = Convert.ToInt16( obj[1] );
		}
	}
}
