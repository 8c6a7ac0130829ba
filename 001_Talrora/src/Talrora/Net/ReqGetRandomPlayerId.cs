/*
 * A request for get_random_player_id that adds an int field, count, after the base request's
 * fields. Validation, the post string and packing each run the base version first.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Talrora.Net
{
	/// <summary>
	/// IDでプレイヤー検索（リクエスト）
	/// </summary>
	public class ReqGetRandomPlayerId : ReqApiBase
	{
		public ReqGetRandomPlayerId()
			: base()
		{
		}

		/// <summary>
		/// API名を取得します
		/// </summary>
		public override string ApiName { get { return "get_random_player_id"; } }

		/// <summary>
		/// 同期切り替え
		/// </summary>
		public override bool IsSync { get { return true; } }

		public int count { get; set; }

		/// <summary>
		/// 入力値のチェックを行います
		/// </summary>
		public override bool IsValid()
		{
			if (!base.IsValid())
			{
				return false;
			}
			// The range int.MinValue to int.MaxValue spans every int, so negative values pass the
			// bounds too.
			if (!IsValid_int(this.count, true, int.MinValue, int.MaxValue))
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
			if (stringBuilder.Length > 0)
			{
				stringBuilder.Append("&");
			}
			// With base "a=1" and count 5, this yields "a=1&count=5". An empty base yields
			// "count=5" with no leading "&".
			stringBuilder.Append("count" + "=" + this.count);
			return stringBuilder.ToString();
		}

		/// <summary>
		/// パックを行います.
		/// </summary>
		public override object[] Pack()
		{
			List<object> list = new List<object>();
			list.AddRange(base.Pack());
			list.Add(this.count);
			return list.ToArray();
		}

		/// <summary>
		/// アンパックを行います.
		/// </summary>
		public override void Unpack(object[] obj, ref int count)
		{
			base.Unpack(obj, ref count);
			// The parameter count shadows the property of the same name. this.count is the field
			// being set, and count++ is the read cursor.
			this.count = Convert.ToInt32(obj[count++]);
		}
	}
}
