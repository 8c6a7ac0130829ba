namespace Talrora.Net
{
	/// <summary>
	/// 名前検索友達一覧
	/// </summary>
	public class ReqGetSearchNamePlayerList : ReqApiBase
	{
		public ReqGetSearchNamePlayerList()
			: base()
		{
		}

		/// <summary>
		/// API名を取得します
		/// </summary>
		public override string ApiName { get { return "get_search_name_player_list"; } }

		/// <summary>
		/// 同期切り替え
		/// </summary>
		public override bool IsSync { get { return true; } }
	}
}
