namespace Talrora.Net
{
	/// <summary>
	/// 配置中のハウスの取得
	/// </summary>
	public class ReqGetHouseList : ReqApiBase
	{
		public ReqGetHouseList()
			: base()
		{
		}

		/// <summary>
		/// API名を取得します
		/// </summary>
		public override string ApiName { get { return "get_house_list"; } }

		/// <summary>
		/// 同期切り替え
		/// </summary>
		public override bool IsSync { get { return true; } }
	}
}
