/*
 * A request for get_friend_shop_list with a single added field, target_player_id. Validation, the
 * post string and packing each let the base class go first and then handle that field.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Talrora.Net
{
	/// <summary>
	/// フレンドの配置中のショップの取得
	/// </summary>
	public class ReqGetFriendShopList : ReqApiBase
	{
		public ReqGetFriendShopList()
			: base()
		{
		}

		/// <summary>
		/// API名を取得します
		/// </summary>
		public override string ApiName { get { return "get_friend_shop_list"; } }

		/// <summary>
		/// 同期切り替え
		/// </summary>
		public override bool IsSync { get { return true; } }

		public uint target_player_id { get; set; }

		/// <summary>
		/// 入力値のチェックを行います
		/// </summary>
		public override bool IsValid()
		{
			if (!base.IsValid())
			{
				return false;
			}
			// Lower and upper bounds are the full uint range.
			if (!IsValid_uint(this.target_player_id, true, 0, uint.MaxValue))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// 送信用文字列に変換します
		/// </summary>
		public override string ToPostData()
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append(base.ToPostData());
			// The "&" goes in only if the base string is non-empty. With base "a=1" and id 12 the
			// result is "a=1&target_player_id=12".
			if (stringBuilder.Length > 0)
			{
				stringBuilder.Append("&");
			}
			stringBuilder.Append("target_player_id" + "=" + this.target_player_id);
			return stringBuilder.ToString();
		}

		/// <summary>
		/// パックを行います.
		/// </summary>
		public override object[] Pack()
		{
			List<object> list = new List<object>();
			list.AddRange(base.Pack());
			list.Add(this.target_player_id);
			// The array holds the base values first and the id last; Unpack reads them back in
			// this order.
			return list.ToArray();
		}

		/// <summary>
		/// アンパックを行います.
		/// </summary>
		public override void Unpack(object[] obj, ref int count)
		{
			base.Unpack(obj, ref count);
			// count arrives already past the base fields and is advanced once more, so a caller
			// can continue reading after this request.
			this.target_player_id = Convert.ToUInt32(obj[count++]);
		}
	}
}
