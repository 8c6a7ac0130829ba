namespace Talrora.Net
{
	/// <summary>
	/// 街情報の取得
	/// </summary>
	public class ReqGetTownInfo : ReqApiBase
	{
		public ReqGetTownInfo()
			: base()
		{
		}

		/// <summary>
		/// API名を取得します
		/// </summary>
		public override string ApiName { get { return "get_town_info"; } }

		/// <summary>
		/// 同期切り替え
		/// </summary>
		public override bool IsSync { get { return true; } }
	}
}
