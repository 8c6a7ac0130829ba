namespace Talrora.Net
{
	/// <summary>
	/// プレゼントを開く
	/// </summary>
	public class ReqGetPresentList : ReqApiBase
	{
		public ReqGetPresentList()
			: base()
		{
		}

		/// <summary>
		/// API名を取得します
		/// </summary>
		public override string ApiName { get { return "get_present_list"; } }

		/// <summary>
		/// 同期切り替え
		/// </summary>
		public override bool IsSync { get { return true; } }
	}
}
