namespace Talrora.Net
{
	/// <summary>
	/// 配置中のオブジェクトの取得
	/// </summary>
	public class ReqGetObjectList : ReqApiBase
	{
		public ReqGetObjectList()
			: base()
		{
		}

		/// <summary>
		/// API名を取得します
		/// </summary>
		public override string ApiName { get { return "get_object_list"; } }

		/// <summary>
		/// 同期切り替え
		/// </summary>
		public override bool IsSync { get { return true; } }
	}
}
