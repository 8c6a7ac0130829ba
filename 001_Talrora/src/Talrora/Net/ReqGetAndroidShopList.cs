/*
 * Asks for the Android shop list through the "get_android_shop_list" API as a sync request, adding
 * no fields beyond the base request's.
 */
using MsgPack;
using UnityEngine;

namespace Talrora.Net
{// ReqGetAndroidShopList
	public class ReqGetAndroidShopList : ReqApiBase
	{
		public ReqGetAndroidShopList()
			: base()
		{
		}

		/// <summary>
		/// API名を取得します
		/// </summary>
		public override string ApiName { get { return "get_android_shop_list"; } }

		/// <summary>
		/// 同期切り替え
		/// </summary>
		public override bool IsSync { get { return true; } }
	}
}
