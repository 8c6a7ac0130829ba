/*
 * Decodes a class code and the login bonus table, each entry giving a login count with the tickets
 * and money it awards.
 */
using System;

namespace Talrora.Net
{
	public class roc_loginbonus_list : IMsgPack
	{
		public int class_code;
		public loginbonus_info[] roc_loginbonus_info;

		public void Parse( object[] obj )
		{
			this.class_code = Convert.ToInt32( obj[0] );
			this.roc_loginbonus_info = MsgPackHelper.ParseArrayList<loginbonus_info>( obj[1] as object[] );
		}
	}

	public class loginbonus_info : IMsgPack
	{
		public int login_count;
		public short get_ticket;
		public int get_money;

		public void Parse( object[] obj )
		{
			this.login_count = Convert.ToInt32( obj[0] );
			// The ticket amount is an Int16, so values past 32767 throw.
			this.get_ticket = Convert.ToInt16( obj[1] );
			this.get_money = Convert.ToInt32( obj[2] );
		}
	}
}
