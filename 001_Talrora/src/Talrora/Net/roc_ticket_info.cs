/*
 * Decodes a class code with total_ticket and add_ticket, both read as signed ints.
 */
using System;

namespace Talrora.Net
{
	public class roc_ticket_info : IMsgPack
	{
		public int class_code;
		public int total_ticket;
		public int add_ticket;

		public void Parse( object[] obj )
		{
			this.class_code = Convert.ToInt32( obj[0] );
			this.total_ticket = Convert.ToInt32( obj[1] );
			this.add_ticket = Convert.ToInt32( obj[2] );
		}
	}
}
