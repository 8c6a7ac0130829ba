namespace Talrora.Net
{
	/// <summary>
	/// 配置中のプランターの取得
	/// </summary>
	public class ReqGetPlanterList : ReqApiBase
	{
		public ReqGetPlanterList()
			: base()
		{
		}

		/// <summary>
		/// API名を取得します
		/// </summary>
		public override string ApiName { get { return "get_planter_list"; } }

		/// <summary>
		/// 同期切り替え
		/// </summary>
		public override bool IsSync { get { return true; } }
	}
}
