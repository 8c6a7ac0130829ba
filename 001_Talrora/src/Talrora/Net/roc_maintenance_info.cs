/*
 * Decodes a maintenance window's start and end times as unsigned 64-bit values; negative input
 * throws OverflowException.
 */
using System;

namespace Talrora.Net
{
	public class roc_maintenance_info : IMsgPack
	{
		public int class_code;
		public ulong start_time;
		public ulong end_time;

		public void Parse( object[] obj )
		{
			this.class_code = Convert.ToInt32( obj[0] );
			this.start_time = Convert.ToUInt64( obj[1] );
			this.end_time = Convert.ToUInt64( obj[2] );
		}
	}
}
