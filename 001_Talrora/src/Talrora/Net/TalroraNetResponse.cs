/*
 * Wraps one server reply: the constructor pushes the raw bytes into the shared cache, then reads
 * back the base result code and the parsed objects for that command, so the properties reflect the
 * cache right after this update.
 */
using System.Collections.Generic;
using Talrora.Net.Cache;

namespace Talrora.Net
{
	public class TalroraNetResponse
	{
		public TalroraNetResponse(TalroraNetCommand cmd, byte[] responseData)
		{
			// The reads below take their values from the shared cache, so this update has to come
			// first.
			TalroraNetCache.SharedInstance.Update (cmd, responseData);

			ResultBase = TalroraNetCache.SharedInstance.ResultBase;
			Result = TalroraNetCache.SharedInstance.Get (cmd);
			ResultFull = TalroraNetCache.SharedInstance.GetFull (cmd);
		}

		public roc_result_code ResultBase { get; private set; }

		public Dictionary<ServerClassCode,IMsgPack> Result { get; private set; }

		public List<KeyValuePair<ServerClassCode,IMsgPack>> ResultFull { get; private set; }

		public ServerResultCode ResultCode {
			get {
				// A missing base result is reported as ERR_FATAL instead of throwing on the null.
				if (ResultBase == null) {
					return ServerResultCode.ERR_FATAL;
				}
				return ServerResultCodeHelper.ToResult( ResultBase.ResultCode );
			}
		}
	}
}
