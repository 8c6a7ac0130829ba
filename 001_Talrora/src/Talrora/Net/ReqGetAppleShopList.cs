/*
 * Asks for the Apple shop list through the "get_apple_shop_list" API as a sync request, adding no
 * fields beyond the base request's.
 */
using MsgPack;
using UnityEngine;

namespace Talrora.Net
{// ReqGetAppleShopList
	public class ReqGetAppleShopList : ReqApiBase
	{
		public ReqGetAppleShopList()
			: base()
		{
		}

		/// <summary>
		/// API名を取得します
		/// </summary>
		public override string ApiName { get { return "get_apple_shop_list"; } }

		/// <summary>
		/// 同期切り替え
		/// </summary>
		public override bool IsSync { get { return true; } }
	}
}
