namespace Talrora.Net
{
	/// <summary>
	/// プレイヤーの累計実績データ取得
	/// </summary>
	public class ReqGetTotalInfo : ReqApiBase
	{
		public ReqGetTotalInfo()
			: base()
		{
		}

		/// <summary>
		/// API名を取得します
		/// </summary>
		public override string ApiName { get { return "get_total_info"; } }

		/// <summary>
		/// 同期切り替え
		/// </summary>
		public override bool IsSync { get { return true; } }
	}
}
