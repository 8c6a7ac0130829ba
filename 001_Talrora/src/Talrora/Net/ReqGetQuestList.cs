namespace Talrora.Net
{
	/// <summary>
	/// 開放されたクエストの一覧とクエスト内容の取得
	/// </summary>
	public class ReqGetQuestList : ReqApiBase
	{
		public ReqGetQuestList()
			: base()
		{
		}

		/// <summary>
		/// API名を取得します
		/// </summary>
		public override string ApiName { get { return "get_quest_list"; } }

		/// <summary>
		/// 同期切り替え
		/// </summary>
		public override bool IsSync { get { return true; } }
	}
}
