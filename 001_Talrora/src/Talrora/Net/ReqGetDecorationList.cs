using MsgPack;
using UnityEngine;
using Talrora.Net;

namespace Talrora.Net
{
	/// <summary>
	/// 飾り(プレイヤーオブジェクトに選択している)のリストを取得する。
	/// </summary>
	public class ReqGetDecorationList : ReqApiBase
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="Talrora.Net.ReqGetDecorationList"/> class.
		/// </summary>
		public ReqGetDecorationList()
			: base()
		{
		}
		
		/// <summary>
		/// Gets the name of the API.
		/// </summary>
		/// <value>The name of the API.</value>
		public override string ApiName { get { return "get_decoration_list"; } }
		
		/// <summary>
		/// Gets a value indicating whether this <see cref="Talrora.Net.ReqGetDecorationList"/> is sync.
		/// </summary>
		/// <value><c>true</c> if is sync; otherwise, <c>false</c>.</value>
		public override bool IsSync { get { return true; } }
	}
}
