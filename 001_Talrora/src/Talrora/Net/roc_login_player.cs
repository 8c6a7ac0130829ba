/*
 * Decodes the login reply from five positions; server_time is widened to a 64-bit long while the
 * creation, tutorial and invite fields stay ints.
 */
using System;

namespace Talrora.Net
{
	public class roc_login_player : IMsgPack
	{
		public int class_code;
		public int is_create_player;
		public int tutorial_count;
		public int invite_flag;
		public long server_time;

		public void Parse( object[] obj )
		{
			this.class_code = Convert.ToInt32( obj[0] );
			this.is_create_player = Convert.ToInt32( obj[1] );
			this.tutorial_count = Convert.ToInt32( obj[2] );
			this.invite_flag = Convert.ToInt32( obj[3] );
			this.server_time = Convert.ToInt64( obj[4] );
		}
	}
}
