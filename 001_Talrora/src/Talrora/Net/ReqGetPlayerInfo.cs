namespace Talrora.Net
{
	/// <summary>
	/// プレイヤーの情報の取得
	/// </summary>
	public class ReqGetPlayerInfo : ReqApiBase
	{
		public ReqGetPlayerInfo()
			: base()
		{
		}

		/// <summary>
		/// API名を取得します
		/// </summary>
		public override string ApiName { get { return "get_player_info"; } }

		/// <summary>
		/// 同期切り替え
		/// </summary>
		public override bool IsSync { get { return true; } }
	}
}
