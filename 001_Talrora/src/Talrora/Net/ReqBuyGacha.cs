/*
 * Sync buy_gacha request that adds one gacha_id after the base fields in the body, Pack and
 * Unpack.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Talrora.Net
{
	/// <summary>
	/// <para>購入リクエスト</para>
	/// <para>ガチャを引く</para>
	/// </summary>
	public class ReqBuyGacha : ReqApiBase
	{
		public override string ApiName
		{
			get{ return "buy_gacha"; }
		}

		public override bool IsSync
		{
			// Because it is sync, a transport failure in DidLoad shows a dialog and goes back to
			// the title.
			get{ return true; }
		}

		public uint gacha_id { get; set; }

		public override bool IsValid()
		{
			if (base.IsValid() == false) return false;
			if (IsValid_uint(gacha_id, true) == false) return false;
			return true;
		}

		public override string ToPostData()
		{
			var sb = new StringBuilder();
			sb.Append(base.ToPostData());
			if (sb.Length > 0) sb.Append("&");
			// The body ends with the decimal id, for example "&gacha_id=7".
			sb.Append("gacha_id=" + gacha_id);
			return sb.ToString();
		}

		public override object[] Pack()
		{
			var objList = new List<object>();
			objList.AddRange(base.Pack());
			// One slot follows the base twelve, so the packed array has 13 entries.
			objList.Add(gacha_id);
			return objList.ToArray();
		}

		public override void Unpack(object[] obj, ref int count)
		{
			base.Unpack(obj, ref count);
			gacha_id = Convert.ToUInt32(obj[count++]);
		}
	}
}
