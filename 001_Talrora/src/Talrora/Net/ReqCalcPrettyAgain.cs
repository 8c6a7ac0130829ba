using MsgPack;
using UnityEngine;

namespace Talrora.Net
{// ReqCalcPrettyAgain
	/// <summary>
	/// かわいさ再計算
	/// </summary>
	public class ReqCalcPrettyAgain : ReqApiBase
	{
		/// <summary>
		/// Asks the server to recalculate prettiness. It sends no fields beyond the base ones.
		/// </summary>
		public ReqCalcPrettyAgain()
			: base()
		{
		}

		/// <summary>
		/// API名を取得します
		/// </summary>
		public override string ApiName { get { return "calc_pretty_again"; } }

		/// <summary>
		/// 同期切り替え
		/// </summary>
		public override bool IsSync { get { return false; } }
	}
}
