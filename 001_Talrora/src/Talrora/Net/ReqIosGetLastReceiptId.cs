namespace Talrora.Net
{
	/// <summary>
	/// IOSのレシートID一覧を取得する
	/// </summary>
	public class ReqIosGetLastReceiptId : ReqApiBase
	{
		public ReqIosGetLastReceiptId()
			: base()
		{
		}

		/// <summary>
		/// API名を取得します
		/// </summary>
		public override string ApiName { get { return "ios_get_last_receipt_id"; } }

		/// <summary>
		/// 同期切り替え
		/// </summary>
		public override bool IsSync { get { return true; } }
	}
}
