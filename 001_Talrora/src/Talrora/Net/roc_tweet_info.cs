/*
 * Decodes a class code and a text string sent as UTF-8 bytes.
 */
using System;
using System.Text;

namespace Talrora.Net
{
	public class roc_tweet_info : IMsgPack
	{
		public int class_code;
		public string text;

		public void Parse( object[] obj )
		{
			this.class_code = Convert.ToInt32( obj[0] );
			this.text = Encoding.UTF8.GetString( obj[1] as byte[] );
		}
	}
}
