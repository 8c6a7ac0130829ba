using MsgPack;
using UnityEngine;

namespace Talrora.Net
{
	/// <summary>
	/// 時間毎のボーナス獲得
	/// </summary>
	public class ReqFeedTimeBonus : ReqApiBase
	{
		/// <summary>
		/// Claims the periodic time bonus. It sends only base fields. This request is sync.
		/// </summary>
		public ReqFeedTimeBonus()
			: base()
		{
		}
		
		/// <summary>
		/// API名を取得します
		/// </summary>
		public override string ApiName { get { return "feed_time_bonus"; } }

		/// <summary>
		/// 同期切り替え
		/// </summary>
		public override bool IsSync { get { return true; } }
	}
}
