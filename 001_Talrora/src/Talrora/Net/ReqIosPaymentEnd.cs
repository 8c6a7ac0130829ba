namespace Talrora.Net
{
	/// <summary>
	/// IOSのアプリ課金を終了する
	/// </summary>
	public class ReqIosPaymentEnd : ReqApiBase
	{
		public ReqIosPaymentEnd()
			: base()
		{
		}

		/// <summary>
		/// API名を取得します
		/// </summary>
		public override string ApiName { get { return "ios_payment_end"; } }

		/// <summary>
		/// 同期切り替え
		/// </summary>
		public override bool IsSync { get { return true; } }
	}
}
