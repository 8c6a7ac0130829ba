/*
 * Async buy_object request that adds an item template id, item_index_x_y, way and a time after the
 * base fields, in the same order in the body, Pack and Unpack. Its ConnectPreprocess hook adds to
 * the shared purchase count before the request is queued.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Talrora.Net
{
	/// <summary>
	/// <para>購入リクエスト</para>
	/// <para>仕掛け、アクセサリ</para>
	/// </summary>
	public class ReqBuyObject : ReqApiBase
	{
		public override string ApiName
		{
			get{ return "buy_object"; }
		}

		public override bool IsSync
		{
			get{ return false; }
		}

		public uint item_template_id { get; set; }
		public int item_index_x_y { get; set; }
		public short way { get; set; }
		public uint time { get; set; }

		public override bool IsValid()
		{
			if (base.IsValid() == false) return false;
			if (IsValid_uint(item_template_id, true) == false) return false;
			if (IsValid_int(item_index_x_y, true) == false) return false;
			if (IsValid_short(way, true) == false) return false;
			if (IsValid_uint(time, true) == false) return false;
			return true;
		}

		public override string ToPostData()
		{
			var sb = new StringBuilder();
			sb.Append(base.ToPostData());
			if (sb.Length > 0) sb.Append("&");
			sb.Append("item_template_id=" + item_template_id);
			sb.Append("&item_index_x_y=" + item_index_x_y);
			sb.Append("&way=" + way);
			sb.Append("&time=" + time);
			return sb.ToString();
		}

		public override object[] Pack()
		{
			var objList = new List<object>();
			objList.AddRange(base.Pack());
			objList.Add(item_template_id);
			objList.Add(item_index_x_y);
			objList.Add(way);
			objList.Add(time);
			return objList.ToArray();
		}

		public override void Unpack(object[] obj, ref int count)
		{
			base.Unpack(obj, ref count);
			item_template_id = Convert.ToUInt32(obj[count++]);
			item_index_x_y = Convert.ToInt32(obj[count++]);
			// way is read back as a 16-bit value; a stored number outside the short range makes
			// Convert.ToInt16 throw OverflowException.
			way = Convert.ToInt16(obj[count++]);
			time = Convert.ToUInt32(obj[count++]);
		}

		/// <summary>
		/// Connect calls this on every send, so each Connect call adds 1; nothing is counted when
		/// TotalInfo is null.
		/// </summary>
		protected override void ConnectPreprocess()
		{
			// 配置物リクエスト回数の更新 定期的にお知らせする
			if (GameDataManager.TotalInfo != null)
				GameDataManager.TotalInfo.AddBuyObjectCount(1);
		}
	}
}
