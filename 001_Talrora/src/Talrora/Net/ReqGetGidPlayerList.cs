namespace Talrora.Net
{
	/// <summary>
	/// スマフォのGID情報からアカウント情報を取得
	/// </summary>
	public class ReqGetGidPlayerList : ReqApiBase
	{
		public ReqGetGidPlayerList()
			: base()
		{
		}

		/// <summary>
		/// API名を取得します
		/// </summary>
		public override string ApiName { get { return "get_gid_player_list"; } }

		/// <summary>
		/// 同期切り替え
		/// </summary>
		public override bool IsSync { get { return true; } }
	}
}
