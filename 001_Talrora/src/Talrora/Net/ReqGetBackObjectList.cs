using MsgPack;
using UnityEngine;

namespace Talrora.Net
{
	/// <summary>
	/// オブジェクトリストを返す
	/// </summary>
	public class ReqGetBackObjectList : ReqApiBase
	{
		/// <summary>
		/// Fetches the object list. It sends only base fields. This request is sync.
		/// </summary>
		public ReqGetBackObjectList()
			: base()
		{
		}
		
		/// <summary>
		/// API名を取得します
		/// </summary>
		public override string ApiName { get { return "get_back_object_list"; } }

		/// <summary>
		/// 同期切り替え
		/// </summary>
		public override bool IsSync { get { return true; } }
	}
}
