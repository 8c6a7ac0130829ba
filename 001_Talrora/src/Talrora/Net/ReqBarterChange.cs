/*
 * Async barter_change request that adds an item template id and a time after the base fields, in
 * the same order in the body, in Pack and in Unpack.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Talrora.Net
{
	public class ReqBarterChange : ReqApiBase
	{
		public override string ApiName
		{
			get{ return "barter_change"; }
		}

		public override bool IsSync
		{
			get{ return false; }
		}

		public uint item_template_id { get; set; }
		public uint time { get; set; }

		public override bool IsValid()
		{
			if (base.IsValid() == false) return false;
			if (IsValid_uint(item_template_id, true) == false) return false;
			if (IsValid_uint(time, true) == false) return false;
			return true;
		}

		public override string ToPostData()
		{
			var sb = new StringBuilder();
			sb.Append(base.ToPostData());
			// The base body is never empty, so this separator is always added.
			if (sb.Length > 0) sb.Append("&");
			sb.Append("item_template_id=" + item_template_id);
			sb.Append("&time=" + time);
			return sb.ToString();
		}

		public override object[] Pack()
		{
			var objList = new List<object>();
			objList.AddRange(base.Pack());
			objList.Add(item_template_id);
			objList.Add(time);
			return objList.ToArray();
		}

		public override void Unpack(object[] obj, ref int count)
		{
			// Base slots are read first, so count reaches the two slots written after base.Pack.
			base.Unpack(obj, ref count);
			item_template_id = Convert.ToUInt32(obj[count++]);
			time = Convert.ToUInt32(obj[count++]);
		}
	}
}
