namespace Talrora.Net
{
	/// <summary>
	/// アンドロイドレビュー Request
	/// </summary>
	public class ReqReviewAndroid : ReqApiBase
{
		/// <summary>
		/// リクエスト名
		/// </summary>
		public override string   ApiName { get { return "review_android"; } }

		/// <summary>
		/// trueで同期通信、　falseで非同期通信になります。
		/// </summary>
		public override bool     IsSync  { get { return true; } }
	} // ReqReviewAndroid
} // Talrora
