namespace Talrora.Net
{
	/// <summary>
	/// IOSのアプリ課金を始める
	/// </summary>
	public class ReqIosPaymentStart : ReqApiBase
	{
		public ReqIosPaymentStart()
			: base()
		{
		}

		/// <summary>
		/// API名を取得します
		/// </summary>
		public override string ApiName { get { return "ios_payment_start"; } }

		/// <summary>
		/// 同期切り替え
		/// </summary>
		public override bool IsSync { get { return true; } }
	}
}
