namespace Talrora.Net
{
	/// <summary>
	/// ランダム検索友達一覧
	/// </summary>
	public class ReqGetRandomPlayerList : ReqApiBase
	{
		public ReqGetRandomPlayerList()
			: base()
		{
		}

		/// <summary>
		/// API名を取得します
		/// </summary>
		public override string ApiName { get { return "get_random_player_list"; } }

		/// <summary>
		/// 同期切り替え
		/// </summary>
		public override bool IsSync { get { return true; } }
	}
}
