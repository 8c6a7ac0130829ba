namespace Talrora.Net
{
	/// <summary>
	/// LINE時間報酬
	/// </summary>
	public class ReqLineTimeBonus : ReqApiBase
	{
		public ReqLineTimeBonus()
			: base()
		{
		}

		/// <summary>
		/// API名を取得します
		/// </summary>
		public override string ApiName { get { return "line_time_bonus"; } }

		/// <summary>
		/// 同期切り替え
		/// </summary>
		public override bool IsSync { get { return true; } }
	}
}
