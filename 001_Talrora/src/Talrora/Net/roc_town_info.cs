/*
 * Decodes the town's level, experience figures and size-up state; experience values are unsigned,
 * level and now_sizeup_pos shorts, and the size-up times 32-bit ints.
 */
using System;

namespace Talrora.Net
{
	public class roc_town_info : IMsgPack
	{
		public int class_code;
		public short level;
		public uint experience;
		public uint base_exp;
		public uint next_exp;
		public uint sizeup_flag;
		public short now_sizeup_pos;
		public int sizeup_start_time;
		public int sizeup_end_time;

		public void Parse( object[] obj )
		{
			this.class_code = Convert.ToInt32( obj[0] );
			this.level = Convert.ToInt16( obj[1] );
			this.experience = Convert.ToUInt32( obj[2] );
			this.base_exp = Convert.ToUInt32( obj[3] );
			this.next_exp = Convert.ToUInt32( obj[4] );
			// Bit (world-1) set: that world is open.
			this.sizeup_flag = Convert.ToUInt32( obj[5] );
			this.now_sizeup_pos = Convert.ToInt16( obj[6] );
			// These times are int while object and planter times are long, so a value past
			// 2147483647 throws here.
			this.sizeup_start_time = Convert.ToInt32( obj[7] );
			this.sizeup_end_time = Convert.ToInt32( obj[8] );
		}
	}
}
