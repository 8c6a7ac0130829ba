/*
 * Maps each TalroraNetCommand value to a concrete request class and defines some of those request
 * classes. ToRequest uses the command's integer value as an index into a type table, creates that
 * type by reflection, and stamps the command on the new object. Each request class supplies its
 * API name and IsSync flag, validates its fields, and builds a URL-encoded POST body. It also
 * flattens itself into an object array with Pack and rebuilds from one with Unpack.
 * TalroraRequestManager uses Pack, the command value, ToRequest and Unpack to save and restore
 * queued requests, so the field order in Pack and Unpack must match.
 */
using System;

namespace Talrora.Net
{
    //--------------------------------------------------
	// 通信コマンド関連のクラスを生成する為の拡張メソッド
	//--------------------------------------------------
	public static class TalroraNetCommandExtension
	{
		/// <summary>
		/// The type at index n is created for the command whose integer value is n, so this table
		/// must follow the enum's order exactly. Inserting, removing or reordering an entry shifts
		/// the mapping of every later command. It would then also misread saved queue files, which
		/// store only the integer command value. A value past the end of the table throws
		/// IndexOutOfRangeException.
		/// </summary>
		static Type[] API_LIST = new Type[]
		{
			typeof(ReqLoginPlayerEmail), // TalroraNetCommand.REQ_LOGIN_PLAYER_EMAIL
			typeof(ReqLoginPlayerGidUuid), // TalroraNetCommand.REQ_LOGIN_PLAYER_GID_UUID
			typeof(ReqLoginPlayerUdid), // TalroraNetCommand.REQ_LOGIN_PLAYER_UDID
			typeof(ReqGetPlayerInfoGidUuid), // TalroraNetCommand.REQ_GET_PLAYER_INFO_GID_UUID
			typeof(ReqUseGid), // TalroraNetCommand.REQ_USE_GID
			typeof(ReqUseUuid), // TalroraNetCommand.REQ_USE_UUID
			typeof(ReqGetMaintenance), // TalroraNetCommand.REQ_GET_MAINTENANCE
			typeof(ReqGetServerTime), // TalroraNetCommand.REQ_GET_SERVER_TIME
			typeof(ReqGetPlayerInfo), // TalroraNetCommand.REQ_GET_PLAYER_INFO
			typeof(ReqGetInviteInfo), // TalroraNetCommand.REQ_GET_INVITE_INFO
			typeof(ReqCreatePlayerInfo), // TalroraNetCommand.REQ_CREATE_PLAYER_INFO
			typeof(ReqAddTutorialCount), // TalroraNetCommand.REQ_ADD_TUTORIAL_COUNT
			typeof(ReqPaymentChange), // TalroraNetCommand.REQ_PAYMENT_CHANGE
			typeof(ReqBuyChange), // TalroraNetCommand.REQ_BUY_CHANGE
			typeof(ReqBarterChange), // TalroraNetCommand.REQ_BARTER_CHANGE
			typeof(ReqGetTownInfo), // TalroraNetCommand.REQ_GET_TOWN_INFO
			typeof(ReqLvupTown), // TalroraNetCommand.REQ_LVUP_TOWN
			typeof(ReqBuySizeupTown), // TalroraNetCommand.REQ_BUY_SIZEUP_TOWN
			typeof(ReqPaymentSizeupTown), // TalroraNetCommand.REQ_PAYMENT_SIZEUP_TOWN
			typeof(ReqEndSizeupTown), // TalroraNetCommand.REQ_END_SIZEUP_TOWN
			typeof(ReqPaymentEndSizeupTown), // TalroraNetCommand.REQ_PAYMENT_END_SIZEUP_TOWN
			typeof(ReqCharacterTapBonus), // TalroraNetCommand.REQ_CHARACTER_TAP_BONUS
			typeof(ReqGetObjectList), // TalroraNetCommand.REQ_GET_OBJECT_LIST
			typeof(ReqGetPlanterList), // TalroraNetCommand.REQ_GET_PLANTER_LIST
			typeof(ReqGetShopList), // TalroraNetCommand.REQ_GET_SHOP_LIST
			typeof(ReqGetPuzzleList), // TalroraNetCommand.REQ_GET_PUZZLE_LIST
			typeof(ReqGetHouseList), // TalroraNetCommand.REQ_GET_HOUSE_LIST
			typeof(ReqGetDecorationList), // TalroraNetCommand.REQ_GET_DECORATION_LIST
			typeof(ReqGetBackObjectList), // TalroraNetCommand.REQ_GET_BACK_OBJECT_LIST
			typeof(ReqBuyObject), // TalroraNetCommand.REQ_BUY_OBJECT
			typeof(ReqPaymentObject), // TalroraNetCommand.REQ_PAYMENT_OBJECT
			typeof(ReqSetObject), // TalroraNetCommand.REQ_SET_OBJECT
			typeof(ReqEndSetObject), // TalroraNetCommand.REQ_END_SET_OBJECT
			typeof(ReqPaymentEndSetObject), // TalroraNetCommand.REQ_PAYMENT_END_SET_OBJECT
			typeof(ReqMoveObject), // TalroraNetCommand.REQ_MOVE_OBJECT
			typeof(ReqDeleteObject), // TalroraNetCommand.REQ_DELETE_OBJECT
			typeof(ReqBuySeed), // TalroraNetCommand.REQ_BUY_SEED
			typeof(ReqPaymentSeed), // TalroraNetCommand.REQ_PAYMENT_SEED
			typeof(ReqHarvestFlower), // TalroraNetCommand.REQ_HARVEST_FLOWER
			typeof(ReqPaymentHarvestFlower), // TalroraNetCommand.REQ_PAYMENT_HARVEST_FLOWER
			typeof(ReqDumpDeadFlower), // TalroraNetCommand.REQ_DUMP_DEAD_FLOWER
			typeof(ReqPaymentDumpDeadFlower), // TalroraNetCommand.REQ_PAYMENT_DUMP_DEAD_FLOWER
			typeof(ReqReceiveProceeds), // TalroraNetCommand.REQ_RECEIVE_PROCEEDS
			typeof(ReqPaymentReceiveProceeds), // TalroraNetCommand.REQ_PAYMENT_RECEIVE_PROCEEDS
			typeof(ReqLvupShop), // TalroraNetCommand.REQ_LVUP_SHOP
			typeof(ReqPaymentLvupShop), // TalroraNetCommand.REQ_PAYMENT_LVUP_SHOP
			typeof(ReqBuyDecoration), // TalroraNetCommand.REQ_BUY_DECORATION
			typeof(ReqPaymentDecoration), // TalroraNetCommand.REQ_PAYMENT_DECORATION
			typeof(ReqChangeDecoration), // TalroraNetCommand.REQ_CHANGE_DECORATION
			typeof(ReqPushObject), // TalroraNetCommand.REQ_PUSH_OBJECT
			typeof(ReqPopObject), // TalroraNetCommand.REQ_POP_OBJECT
			typeof(ReqGetQuestList), // TalroraNetCommand.REQ_GET_QUEST_LIST
			typeof(ReqGetTotalInfo), // TalroraNetCommand.REQ_GET_TOTAL_INFO
			typeof(ReqGetHarvestList), // TalroraNetCommand.REQ_GET_HARVEST_LIST
			typeof(ReqQuestClear), // TalroraNetCommand.REQ_QUEST_CLEAR
			typeof(ReqGetFriendPresentPlayerList), // TalroraNetCommand.REQ_GET_FRIEND_PRESENT_PLAYER_LIST
			typeof(ReqGetFriendTapPlayerList), // TalroraNetCommand.REQ_GET_FRIEND_TAP_PLAYER_LIST
			typeof(ReqGetPresentList), // TalroraNetCommand.REQ_GET_PRESENT_LIST
			typeof(ReqReceivePresent), // TalroraNetCommand.REQ_RECEIVE_PRESENT
			typeof(ReqReceivePresentObject), // TalroraNetCommand.REQ_RECEIVE_PRESENT_OBJECT
			typeof(ReqReceivePresentDecoration), // TalroraNetCommand.REQ_RECEIVE_PRESENT_DECORATION
			typeof(ReqGetFriendList), // TalroraNetCommand.REQ_GET_FRIEND_LIST
			typeof(ReqFriendApplication), // TalroraNetCommand.REQ_FRIEND_APPLICATION
			typeof(ReqFriendCancel), // TalroraNetCommand.REQ_FRIEND_CANCEL
			typeof(ReqFriendOk), // TalroraNetCommand.REQ_FRIEND_OK
			typeof(ReqFriendNg), // TalroraNetCommand.REQ_FRIEND_NG
			typeof(ReqFriendKill), // TalroraNetCommand.REQ_FRIEND_KILL
			typeof(ReqGetSearchNamePlayerList), // TalroraNetCommand.REQ_GET_SEARCH_NAME_PLAYER_LIST
			typeof(ReqGetRandomPlayerList), // TalroraNetCommand.REQ_GET_RANDOM_PLAYER_LIST
			typeof(ReqGetRandomPlayerId), // TalroraNetCommand.REQ_GET_RANDOM_PLAYER_ID
			typeof(ReqGetFriendPlayerInfo), // TalroraNetCommand.REQ_GET_FRIEND_PLAYER_INFO
			typeof(ReqGetFriendTownInfo), // TalroraNetCommand.REQ_GET_FRIEND_TOWN_INFO
			typeof(ReqGetFriendObjectList), // TalroraNetCommand.REQ_GET_FRIEND_OBJECT_LIST
			typeof(ReqGetFriendPlanterList), // TalroraNetCommand.REQ_GET_FRIEND_PLANTER_LIST
			typeof(ReqGetFriendShopList), // TalroraNetCommand.REQ_GET_FRIEND_SHOP_LIST
			typeof(ReqGetFriendPuzzleList), // TalroraNetCommand.REQ_GET_FRIEND_PUZZLE_LIST
			typeof(ReqGetFriendHouseList), // TalroraNetCommand.REQ_GET_FRIEND_HOUSE_LIST
			typeof(ReqFriendTapBonus), // TalroraNetCommand.REQ_FRIEND_TAP_BONUS
			typeof(ReqBuyFriendPresent), // TalroraNetCommand.REQ_BUY_FRIEND_PRESENT
			typeof(ReqPaymentFriendPresent), // TalroraNetCommand.REQ_PAYMENT_FRIEND_PRESENT
			typeof(ReqGetGachaList), // TalroraNetCommand.REQ_GET_GACHA_LIST
			typeof(ReqGetGachaPlayList), // TalroraNetCommand.REQ_GET_GACHA_PLAY_LIST
			typeof(ReqBuyGacha), // TalroraNetCommand.REQ_BUY_GACHA
			typeof(ReqPaymentGacha), // TalroraNetCommand.REQ_PAYMENT_GACHA
			typeof(ReqGetAppleShopList), // TalroraNetCommand.REQ_GET_APPLE_SHOP_LIST
			typeof(ReqGetGidPlayerList), // TalroraNetCommand.REQ_GET_GID_PLAYER_LIST
			typeof(ReqIosPaymentStart), // TalroraNetCommand.REQ_IOS_PAYMENT_START
			typeof(ReqIosPaymentEnd), // TalroraNetCommand.REQ_IOS_PAYMENT_END
			typeof(ReqIosGetLastReceiptId), // TalroraNetCommand.REQ_IOS_GET_LAST_RECEIPT_ID
			typeof(ReqIosUpdateReceipt), // TalroraNetCommand.REQ_IOS_UPDATE_RECEIPT
			typeof(ReqGetAndroidShopList), // TalroraNetCommand.REQ_GET_ANDROID_SHOP_LIST
			typeof(ReqAndroidPaymentStart), // TalroraNetCommand.REQ_ANDROID_PAYMENT_START
			typeof(ReqAndroidPaymentEnd), // TalroraNetCommand.REQ_ANDROID_PAYMENT_END
			typeof(ReqRegisterTwitter), // TalroraNetCommand.REQ_REGISTER_TWITTER
			typeof(ReqRegisterFacebook), // TalroraNetCommand.REQ_REGISTER_FACEBOOK
			typeof(ReqUpdateTwitter), // TalroraNetCommand.REQ_UPDATE_TWITTER
			typeof(ReqUpdateFacebook), // TalroraNetCommand.REQ_UPDATE_FACEBOOK
			typeof(ReqSelectTwitterPlayerList), // TalroraNetCommand.REQ_SELECT_TWITTER_PLAYER_LIST
			typeof(ReqSelectFacebookPlayerList), // TalroraNetCommand.REQ_SELECT_FACEBOOK_PLAYER_LIST
			typeof(ReqSelectGameCenterPlayerList), // TalroraNetCommand.REQ_SELECT_GAME_CENTER_PLAYER_LIST
			typeof(ReqReviewIos), // TalroraNetCommand.REQ_REVIEW_IOS
			typeof(ReqReviewAndroid), // TalroraNetCommand.REQ_REVIEW_ANDROID
			typeof(ReqGetTweetTimeText), // TalroraNetCommand.REQ_GET_TWEET_TIME_TEXT
			typeof(ReqTweetTimeBonus), // TalroraNetCommand.REQ_TWEET_TIME_BONUS
			typeof(ReqFeedTimeBonus), // TalroraNetCommand.REQ_FEED_TIME_BONUS
			typeof(ReqLineTimeBonus), // TalroraNetCommand.REQ_LINE_TIME_BONUS
			typeof(ReqTweetLvBonus), // TalroraNetCommand.REQ_TWEET_LV_BONUS
			typeof(ReqFeedLvBonus), // TalroraNetCommand.REQ_FEED_LV_BONUS
			typeof(ReqLineLvBonus), // TalroraNetCommand.REQ_LINE_LV_BONUS
			typeof(ReqStartUpPresent), // TalroraNetCommand.REQ_START_UP_PRESENT
			typeof(ReqUpdateDeviceTokenIos), // TalroraNetCommand.REQ_UPDATE_DEVICE_TOKEN_IOS
			typeof(ReqUpdateDeviceTokenAndroid), // TalroraNetCommand.REQ_UPDATE_DEVICE_TOKEN_ANDROID
		};
		
		public static ReqApiBase ToRequest(this TalroraNetCommand cmd)
		{
			// Activator.CreateInstance needs a public parameterless constructor, which is why each
			// request class declares an empty one. The cast throws InvalidCastException if a
			// listed type does not derive from ReqApiBase.
			var res = (ReqApiBase)Activator.CreateInstance(API_LIST[(int)cmd]);
			// Records the command on the request; TalroraRequestManager.SaveAsyncQueue writes that
			// command as an integer, and LoadAsyncQueue passes it back through ToRequest to
			// rebuild the same type.
			res.SetCommand(cmd);
			return res;
		}
	}
	
	//--------------------------------------------------
	// REQ_ADD_TUTORIAL_COUNTリクエスト
	//--------------------------------------------------
	/// <summary>
	/// リクエスト : チュートリアル回数追加リクエスト
	/// </summary>
	public class ReqAddTutorialCount : ReqApiBase
	{
		/// <summary>
		/// In TalroraRequestManager, an IsSync request that fails is not kept for retry. Enqueueing
		/// one first pulls every deferred non-sync request back into the send queue.
		/// </summary>
		public override string ApiName { get{ return "add_tutorial_count"; } }
		public override bool IsSync { get { return true; } }
		
		/// <summary>
		/// Declares no fields of its own, so validation, POST data and Pack/Unpack all come
		/// unchanged from ReqApiBase.
		/// </summary>
		public ReqAddTutorialCount() : base() {}
	}
	
	//--------------------------------------------------
	// REQ_ANDROID_PAYMENT_ENDリクエスト
	//--------------------------------------------------
	/// <summary>
	/// リクエスト : Android課金終了リクエスト
	/// </summary>
	public class ReqAndroidPaymentEnd : ReqApiBase
	{
		public override string ApiName { get{ return "android_payment_end"; } }
		/// <summary>
		/// Being sync, a failed payment-end call is passed to DidLoad and dropped rather than moved
		/// to the deferred queue for a later retry.
		/// </summary>
		public override bool IsSync { get { return true; } }
		
		/// <summary>
		/// AndroidStore Id
		/// </summary>
		public string productId { get; set; }
		/// <summary>
		/// 署名して返却された文字列
		/// </summary>
		public string signed_data { get; set; }
		/// <summary>
		/// 生成された署名
		/// </summary>
		public string signature { get; set; }
		/// <summary>
		/// Talrora Receipt Id
		/// </summary>
		public string talrora_receipt_id { get; set; }
		
		public ReqAndroidPaymentEnd() : base() {}
		
		/// <summary>
		/// Runs the base checks first, then each string field in declaration order, and returns
		/// false at the first failure. The order therefore only affects which check stops
		/// validation, not the outcome.
		/// </summary>
		public override bool IsValid()
		{
			if (!base.IsValid()) return false;
			if (!IsValid_string(productId, true)) return false;
			if (!IsValid_string(signed_data, true)) return false;
			if (!IsValid_string(signature, true)) return false;
			if (!IsValid_string(talrora_receipt_id, true)) return false;
			return true;
		}
		
		/// <summary>
		/// Starts from the base class's POST text and adds a separator only when that text is
		/// non-empty. If the base yields "a=1", the result is
		/// "a=1&amp;productId=…&amp;signed_data=…&amp;signature=…&amp;talrora_receipt_id=…". If the
		/// base yields "", the result starts directly with "productId=". Every value goes through
		/// EscapeURL, so characters such as '&amp;' or '=' inside the signed data cannot split a
		/// field.
		/// </summary>
		public override string ToPostData()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.Append(base.ToPostData());
			
			if (sb.Length > 0) { sb.Append("&"); }
			sb.Append("productId=" + EscapeURL(productId));
			sb.Append("&signed_data=" + EscapeURL(signed_data));
			sb.Append("&signature=" + EscapeURL(signature));
			sb.Append("&talrora_receipt_id=" + EscapeURL(talrora_receipt_id));
			return sb.ToString();
		}
		
		/// <summary>
		/// Appends this class's four values after everything the base packs, in the same order
		/// Unpack reads them back. Adding a field means adding it at the matching position in both
		/// methods, or saved queues will be read misaligned.
		/// </summary>
		public override object[] Pack()
		{
			var resList = new System.Collections.Generic.List<object>();
			resList.AddRange(base.Pack());
			resList.Add(productId);
			resList.Add(signed_data);
			resList.Add(signature);
			resList.Add(talrora_receipt_id);
			return resList.ToArray();
		}
		
		/// <summary>
		/// count is a cursor shared across the class chain. The base advances it past its own
		/// values, then this method reads exactly four more slots. If the base leaves count at k,
		/// slots k to k+3 are read and count ends at k+4. A slot holding a byte array is decoded as
		/// UTF-8. Any other value, such as nil, becomes an empty string but still advances the
		/// cursor by one so later fields stay aligned. Too short an array throws
		/// IndexOutOfRangeException.
		/// </summary>
		public override void Unpack(object[] obj, ref int count)
		{
			base.Unpack(obj, ref count);
			// The post-increment inside the decode call is the only advance in this branch; the
			// else branch advances explicitly, so both branches move the cursor by one.
			if (obj[count] is byte[]) { productId = System.Text.Encoding.UTF8.GetString(obj[count++] as byte[]); }
			else { productId = string.Empty; ++count; }
			if (obj[count] is byte[]) { signed_data = System.Text.Encoding.UTF8.GetString(obj[count++] as byte[]); }
			else { signed_data = string.Empty; ++count; }
			if (obj[count] is byte[]) { signature = System.Text.Encoding.UTF8.GetString(obj[count++] as byte[]); }
			else { signature = string.Empty; ++count; }
			if (obj[count] is byte[]) { talrora_receipt_id = System.Text.Encoding.UTF8.GetString(obj[count++] as byte[]); }
			else { talrora_receipt_id = string.Empty; ++count; }
		}
	}
	
	//--------------------------------------------------
	// REQ_ANDROID_PAYMENT_STARTリクエスト
	//--------------------------------------------------
	/// <summary>
	/// リクエスト : Android課金開始リクエスト
	/// </summary>
	public class ReqAndroidPaymentStart : ReqApiBase
	{
		public override string ApiName { get{ return "android_payment_start"; } }
		public override bool IsSync { get { return true; } }
		
		/// <summary>
		/// 課金を行なうアイテムのテンプレートId
		/// </summary>
		public int item_template_id { get; set; }
		
		public ReqAndroidPaymentStart() : base() {}
		
		public override bool IsValid()
		{
			if (!base.IsValid()) return false;
			// The range given is the whole int range, so no value is rejected for size; only the
			// meaning of the true flag, defined in the base, can fail this check.
			if (!IsValid_int(item_template_id, true, int.MinValue, int.MaxValue)) return false;
			return true;
		}
		
		public override string ToPostData()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.Append(base.ToPostData());
			
			if (sb.Length > 0) { sb.Append("&"); }
			// An int needs no URL escaping, so it is concatenated as plain decimal text, unlike
			// the string fields of other requests.
			sb.Append("item_template_id=" + item_template_id);
			return sb.ToString();
		}
		
		public override object[] Pack()
		{
			var resList = new System.Collections.Generic.List<object>();
			resList.AddRange(base.Pack());
			// Stored as a boxed int; after a MessagePack round trip it may come back as a
			// different numeric type, which is why Unpack converts instead of casting.
			resList.Add(item_template_id);
			return resList.ToArray();
		}
		
		public override void Unpack(object[] obj, ref int count)
		{
			base.Unpack(obj, ref count);
			// Convert.ToInt32 accepts whatever boxed numeric type the unpacker produced, for
			// example a byte for small values. It throws OverflowException if the stored number
			// does not fit in an int.
			item_template_id = Convert.ToInt32(obj[count++]);
		}
	}
}
