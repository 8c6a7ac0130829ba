namespace Talrora.Net
{
	/// <summary>
	/// 遊ぶできるガチャの取得
	/// </summary>
	public class ReqGetGachaPlayList : ReqApiBase
	{
		public ReqGetGachaPlayList()
			: base()
		{
		}

		/// <summary>
		/// API名を取得します
		/// </summary>
		public override string ApiName { get { return "get_gacha_play_list"; } }

		/// <summary>
		/// 同期切り替え
		/// </summary>
		public override bool IsSync { get { return true; } }
	}
}
