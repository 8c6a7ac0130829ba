namespace Talrora.Net
{
	/// <summary>
	/// サーバー情報取得
	/// </summary>
	public class ReqGetServerTime : ReqApiBase
	{
		public ReqGetServerTime()
			: base()
		{
		}

		/// <summary>
		/// API名を取得します
		/// </summary>
		public override string ApiName { get { return "get_server_time"; } }

		/// <summary>
		/// 同期切り替え
		/// </summary>
		public override bool IsSync { get { return true; } }
	}
}
