/*
 * Decodes a class code and a receipt id string sent as UTF-8 bytes at position 1.
 */
using System;
using System.Text;

namespace Talrora.Net
{
	public class roc_payment_android_start : IMsgPack
	{
		public int class_code;
		public string talrora_receipt_id;

		public void Parse( object[] obj )
		{
			this.class_code = Convert.ToInt32( obj[0] );
			this.talrora_receipt_id = Encoding.UTF8.GetString( obj[1] as byte[] );
		}
	}
}
