namespace Talrora.Net
{
	/// <summary>
	/// ガチャオブジェクトの取得
	/// </summary>
	public class ReqGetGachaList : ReqApiBase
	{
		public ReqGetGachaList()
			: base()
		{
		}

		/// <summary>
		/// API名を取得します
		/// </summary>
		public override string ApiName { get { return "get_gacha_list"; } }

		/// <summary>
		/// 同期切り替え
		/// </summary>
		public override bool IsSync { get { return true; } }
	}
}
