/*
 * Decodes the player's invite code, sent as UTF-8 bytes, together with a class code and an int
 * invite flag.
 */
using System;
using System.Text;

namespace Talrora.Net
{
	public class roc_invite_info : IMsgPack
	{
		public int class_code;
		public string invite_code;
		public int invite_flag;

		public void Parse( object[] obj )
		{
			this.class_code = Convert.ToInt32( obj[0] );
			this.invite_code = Encoding.UTF8.GetString( obj[1] as byte[] );
			this.invite_flag = Convert.ToInt32( obj[2] );
		}
	}
}
