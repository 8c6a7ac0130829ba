/*
 * Describes the harvest_flower request, the only one in these files with IsSync false. It sends
 * the item template, a position, the seed and a timestamp. Each of the four fields is
 * range-checked, written as form text and packed in one fixed order. Unpack reads them back in
 * that order by advancing a shared index.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Talrora.Net
{
	/// <summary>
	/// 待機中の花の収穫
	/// </summary>
	public class ReqHarvestFlower : ReqApiBase
	{
		public ReqHarvestFlower()
			: base()
		{
		}

		/// <summary>
		/// API名を取得します
		/// </summary>
		public override string ApiName { get { return "harvest_flower"; } }

		/// <summary>
		/// 同期切り替え
		/// </summary>
		public override bool IsSync { get { return false; } }

		/// <summary>
		/// 使用アイテムID
		/// </summary>
		public uint item_template_id { get; set; }
		/// <summary>
		/// 設置場所
		/// </summary>
		public int item_index_x_y { get; set; }
		/// <summary>
		/// タネID
		/// </summary>
		public uint seed_id { get; set; }
		/// <summary>
		/// タイムスタンプ
		/// </summary>
		public uint time { get; set; }

		/// <summary>
		/// 入力値のチェックを行います
		/// </summary>
		public override bool IsValid()
		{
			// Base checks run first, and any failure returns false before the field ranges are
			// tested.
			if (!base.IsValid())
			{
				return false;
			}
			if (!IsValid_uint(this.item_template_id, true, 0, uint.MaxValue))
			{
				return false;
			}
			// The range is the full int span, so this check never fails on range, and negative
			// positions pass.
			if (!IsValid_int(this.item_index_x_y, true, int.MinValue, int.MaxValue))
			{
				return false;
			}
			if (!IsValid_uint(this.seed_id, true, 0, uint.MaxValue))
			{
				return false;
			}
			if (!IsValid_uint(this.time, true, 0, uint.MaxValue))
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
			StringBuilder sb = new StringBuilder();
			sb.Append(base.ToPostData());
			// With base text k=v the result is
			// k=v&item_template_id=5&item_index_x_y=-3&seed_id=7&time=100, and the numbers need no
			// URL escaping.
			if (sb.Length > 0) { sb.Append("&"); }
			sb.Append("item_template_id=" + this.item_template_id);
			sb.Append("&item_index_x_y=" + this.item_index_x_y);
			sb.Append("&seed_id=" + this.seed_id);
			sb.Append("&time=" + this.time);
			return sb.ToString();
		}

		/// <summary>
		/// パックを行います.
		/// </summary>
		public override object[] Pack()
		{
			List<object> list = new List<object>();
			list.AddRange(base.Pack());
			list.Add(this.item_template_id);
			list.Add(this.item_index_x_y);
			list.Add(this.seed_id);
			list.Add(this.time);
			return list.ToArray();
		}

		/// <summary>
		/// アンパックを行います.
		/// </summary>
		public override void Unpack(object[] obj, ref int count)
		{
			base.Unpack(obj, ref count);
			// count is advanced in the index expression before conversion, so it moves past each
			// element even if Convert.ToUInt32 throws OverflowException on a negative incoming
			// value.
			this.item_template_id = Convert.ToUInt32(obj[count++]);
			this.item_index_x_y = Convert.ToInt32(obj[count++]);
			this.seed_id = Convert.ToUInt32(obj[count++]);
			this.time = Convert.ToUInt32(obj[count++]);
		}
	}
}
