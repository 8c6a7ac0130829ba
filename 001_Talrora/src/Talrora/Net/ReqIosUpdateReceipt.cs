namespace Talrora.Net
{
	/// <summary>
	/// IOSのアプリ課金処理完了
	/// </summary>
	public class ReqIosUpdateReceipt : ReqApiBase
	{
		public ReqIosUpdateReceipt()
			: base()
		{
		}

		/// <summary>
		/// API名を取得します
		/// </summary>
		public override string ApiName { get { return "ios_update_receipt"; } }

		/// <summary>
		/// 同期切り替え
		/// </summary>
		public override bool IsSync { get { return true; } }
	}
}
