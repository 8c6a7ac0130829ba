using System;
using System.Collections.Generic;

namespace Talrora.Net
{
	/// <summary>
	/// The gachas the player has drawn at least once; a paid gacha with no entry still offers its
	/// first-payment price.
	/// </summary>
	public class roc_gacha_list : IMsgPack
	{
		public int class_code;
		public gacha_info[] roc_gacha_info;

		List<gacha_info> items;

		public void Parse( object[] obj )
		{
			this.class_code = Convert.ToInt32( obj[0] );
			this.roc_gacha_info = MsgPackHelper.ParseArrayList<gacha_info>( obj[1] as object[] );
		}

		public void Init()
		{
			items = new List<gacha_info>( roc_gacha_info );
		}

		public gacha_info Get( uint gacha_id )
		{
			return items.Find( p => p.gacha_id == gacha_id );
		}

		/// <summary>
		/// Records a draw made on this device, so the gacha counts as drawn without a reload.
		/// </summary>
		public void Play( uint gacha_id )
		{
			if ( Get( gacha_id ) == null )
			{
				items.Add( new gacha_info { gacha_id = gacha_id } );
			}
		}
	}

	public class gacha_info : IMsgPack
	{
		public uint gacha_id;

		public void Parse( object[] obj )
		{
			this.gacha_id = Convert.ToUInt32( obj[0] );
		}
	}
}
