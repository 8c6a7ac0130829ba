namespace Talrora.Net
{
	/// <summary>
	/// フレンドリストのタップ状態
	/// </summary>
	public class ReqGetFriendTapPlayerList : ReqApiBase
	{
		public ReqGetFriendTapPlayerList()
			: base()
		{
		}

		/// <summary>
		/// API名を取得します
		/// </summary>
		public override string ApiName { get { return "get_friend_tap_player_list"; } }

		/// <summary>
		/// 同期切り替え
		/// </summary>
		public override bool IsSync { get { return true; } }
	}
}
