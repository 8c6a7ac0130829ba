/*
 * Describes the line_lv_bonus request, which sends one town level on top of the base fields and
 * round-trips it through packing.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Talrora.Net
{
	/// <summary>
	/// LINEレベル報酬
	/// </summary>
	public class ReqLineLvBonus : ReqApiBase
	{
		public ReqLineLvBonus()
			: base()
		{
		}

		/// <summary>
		/// API名を取得します
		/// </summary>
		public override string ApiName { get { return "line_lv_bonus"; } }

		/// <summary>
		/// 同期切り替え
		/// </summary>
		public override bool IsSync { get { return true; } }

		/// <summary>
		/// IsValid requires 1..short.MaxValue, so the default 0 leaves an unset request invalid.
		/// </summary>
		public short town_lv { get; set; }

		/// <summary>
		/// 入力値のチェックを行います
		/// </summary>
		public override bool IsValid()
		{
			if (!base.IsValid())
			{
				return false;
			}
			if (!IsValid_short(this.town_lv, true, 1, short.MaxValue))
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
			// Produces town_lv=12 after the base fields, joined by '&' only when the base wrote
			// something.
			stringBuilder.Append("town_lv" + "=" + this.town_lv);
			return stringBuilder.ToString();
		}

		/// <summary>
		/// パックを行います.
		/// </summary>
		public override object[] Pack()
		{
			List<object> list = new List<object>();
			// Base values come first to match the order in which Unpack reads.
			list.AddRange(base.Pack());
			list.Add(this.town_lv);
			return list.ToArray();
		}

		/// <summary>
		/// アンパックを行います.
		/// </summary>
		public override void Unpack(object[] obj, ref int count)
		{
			base.Unpack(obj, ref count);
			// Convert.ToInt16 throws OverflowException for values above 32767, since the field is
			// a short.
			this.town_lv = Convert.ToInt16(obj[count++]);
		}
	}
}
