namespace Talrora.Net
{
	/// <summary>
	/// 配置中のパズルの取得
	/// </summary>
	public class ReqGetPuzzleList : ReqApiBase
	{
		public ReqGetPuzzleList()
			: base()
		{
		}

		/// <summary>
		/// API名を取得します
		/// </summary>
		public override string ApiName { get { return "get_puzzle_list"; } }

		/// <summary>
		/// 同期切り替え
		/// </summary>
		public override bool IsSync { get { return true; } }
	}
}
