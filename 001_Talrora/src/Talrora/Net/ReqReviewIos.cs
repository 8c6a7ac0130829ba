namespace Talrora.Net
{
	/// <summary>
	/// iosレビュー Request
	/// </summary>
	public class ReqReviewIos : ReqApiBase
{
		/// <summary>
		/// リクエスト名
		/// </summary>
		public override string   ApiName { get { return "review_ios"; } }

		/// <summary>
		/// trueで同期通信、　falseで非同期通信になります。
		/// </summary>
		public override bool     IsSync  { get { return true; } }
	} // ReqReviewIos
} // Talrora
