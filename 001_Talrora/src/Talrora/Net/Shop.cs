/*
 * Holds the Android shop list decoded from MessagePack arrays, with each field read by its
 * position in the array.
 */
using System;
using System.Text;

namespace Talrora.Net
{
	public class roc_android_shop_list : IMsgPack
	{
		public int class_code;
		public android_shop_info[] roc_android_shop_info;
		
		public roc_android_shop_list() {}
		
		public void Parse( object[] obj )
		{
			this.class_code = Convert.ToInt32( obj[0] );
			// Element 1 is an array of item arrays, each parsed in order into one
			// android_shop_info.
			this.roc_android_shop_info = MsgPackHelper.ParseArrayList<android_shop_info>( obj[1] as object[] );
		}
	}

	public class android_shop_info : IMsgPack
	{
		public uint item_template_id;
		public string product_id;
		public uint ticket;
		public long start_time;
		public long end_time;
		public byte draw_flag;
		public byte new_arrived;
		public byte sale_flag;
		
		public android_shop_info() {}
		
		public void Parse( object[] obj )
		{
			// Convert.ToUInt32 and Convert.ToByte throw OverflowException for values outside their
			// range.
			this.item_template_id = Convert.ToUInt32( obj[0] );
			// The product ID arrives as raw bytes and is decoded as UTF-8.
			this.product_id = Encoding.UTF8.GetString( obj[1] as byte[] );
			this.ticket = Convert.ToUInt32( obj[2] );
			this.start_time = Convert.ToInt64( obj[3] );
			this.end_time = Convert.ToInt64( obj[4] );
			this.draw_flag = Convert.ToByte( obj[5] );
			this.new_arrived = Convert.ToByte( obj[6] );
			this.sale_flag = Convert.ToByte( obj[7] );

		}
	}
}
