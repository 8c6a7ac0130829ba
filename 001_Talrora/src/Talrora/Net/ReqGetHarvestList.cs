namespace Talrora.Net
{
	/// <summary>
	/// 花の収穫所持数取得
	/// </summary>
	public class ReqGetHarvestList : ReqApiBase
	{
		public ReqGetHarvestList()
			: base()
		{
		}

		/// <summary>
		/// API名を取得します
		/// </summary>
		public override string ApiName { get { return "get_harvest_list"; } }

		/// <summary>
		/// 同期切り替え
		/// </summary>
		public override bool IsSync { get { return true; } }
	}
}
