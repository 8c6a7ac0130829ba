namespace Talrora.Net
{
	/// <summary>
	/// フレンドプレゼントPlayer一覧
	/// </summary>
	public class ReqGetFriendPresentPlayerList : ReqApiBase
	{
		public ReqGetFriendPresentPlayerList()
			: base()
		{
		}

		/// <summary>
		/// API名を取得します
		/// </summary>
		public override string ApiName { get { return "get_friend_present_player_list"; } }

		/// <summary>
		/// 同期切り替え
		/// </summary>
		public override bool IsSync { get { return true; } }
	}
}
