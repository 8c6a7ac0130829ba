namespace Talrora.Net
{
	/// <summary>
	/// 配置中のショップの取得
	/// </summary>
	public class ReqGetShopList : ReqApiBase
	{
		public ReqGetShopList()
			: base()
		{
		}

		/// <summary>
		/// API名を取得します
		/// </summary>
		public override string ApiName { get { return "get_shop_list"; } }

		/// <summary>
		/// 同期切り替え
		/// </summary>
		public override bool IsSync { get { return true; } }
	}
}
