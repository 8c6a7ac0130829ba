using MsgPack;
using UnityEngine;

namespace Talrora.Net
{
	/// <summary>
	/// フレンドリストを取得する
	/// </summary>
	public class ReqGetFriendList : ReqApiBase
	{
		/// <summary>
		/// Fetches the friend list. It sends only base fields. This request is sync.
		/// </summary>
		public ReqGetFriendList()
			: base()
		{
		}

		/// <summary>
		/// API名を取得します
		/// </summary>
		public override string ApiName { get { return "get_friend_list"; } }

		/// <summary>
		/// 同期切り替え
		/// </summary>
		public override bool IsSync { get { return true; } }
	}
}
