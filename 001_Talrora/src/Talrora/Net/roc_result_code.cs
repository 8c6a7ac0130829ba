using System;
using System.Text;

namespace Talrora.Net
{
	/// <summary>
	/// First element of every response; unlike the roc_ objects it carries no class code.
	/// </summary>
	public class roc_result_code : IMsgPack
	{
		public ushort ResultCode;
		public uint PlayerID;
		public string NewSessionID;

		public void Parse( object[] obj )
		{
			this.ResultCode = Convert.ToUInt16( obj[0] );
			this.PlayerID = Convert.ToUInt32( obj[1] );
			this.NewSessionID = Encoding.UTF8.GetString( obj[2] as byte[] );
		}
	}
}
