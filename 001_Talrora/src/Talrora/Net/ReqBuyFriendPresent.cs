/*
 * Sync buy_friend_present request that sends a target player id and an item template id after the
 * base fields, in the same order in the body, Pack and Unpack.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Talrora.Net
{
	public class ReqBuyFriendPresent : ReqApiBase
	{
		public override string ApiName
		{
			get{ return "buy_friend_present"; }
		}

		public override bool IsSync
		{
			// Because it is sync, a transport failure shows the error dialog and returns to
			// Scene_Title.
			get{ return true; }
		}

		public uint target_player_id { get; set; }
		public uint item_template_id { get; set; }

		public override bool IsValid()
		{
			if (base.IsValid() == false) return false;
			// target_player_id is separate from player_id, which Connect fills from
			// CurrentPlayerID.
			if (IsValid_uint(target_player_id, true) == false) return false;
			if (IsValid_uint(item_template_id, true) == false) return false;
			return true;
		}

		public override string ToPostData()
		{
			var sb = new StringBuilder();
			sb.Append(base.ToPostData());
			if (sb.Length > 0) sb.Append("&");
			sb.Append("target_player_id=" + target_player_id);
			sb.Append("&item_template_id=" + item_template_id);
			return sb.ToString();
		}

		public override object[] Pack()
		{
			var objList = new List<object>();
			objList.AddRange(base.Pack());
			objList.Add(target_player_id);
			objList.Add(item_template_id);
			return objList.ToArray();
		}

		public override void Unpack(object[] obj, ref int count)
		{
			base.Unpack(obj, ref count);
			target_player_id = Convert.ToUInt32(obj[count++]);
			item_template_id = Convert.ToUInt32(obj[count++]);
		}
	}
}
