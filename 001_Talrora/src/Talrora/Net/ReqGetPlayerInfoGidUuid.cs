/*
 * A request for get_player_info_gid_uuid that appends two strings, gid then uuid, after the base
 * fields. It does not override IsValid, so only the base checks run.
 */
using System.Collections.Generic;
using System.Text;

namespace Talrora.Net
{
	/// <summary>
	/// プレイヤーの情報の取得（gid / uuid）
	/// </summary>
	public class ReqGetPlayerInfoGidUuid : ReqApiBase
	{
		public ReqGetPlayerInfoGidUuid()
			: base()
		{
		}

		/// <summary>
		/// API名を取得します
		/// </summary>
		public override string ApiName { get { return "get_player_info_gid_uuid"; } }

		/// <summary>
		/// 同期切り替え
		/// </summary>
		public override bool IsSync { get { return true; } }

		public string gid { get; set; }
		public string uuid { get; set; }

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
			// Both values pass through EscapeURL before joining, since text, unlike the digit-only
			// numeric fields of the other requests, may hold characters such as "&" or "=".
			stringBuilder.Append("gid=" + EscapeURL(this.gid));
			stringBuilder.Append("&uuid=" + EscapeURL(this.uuid));
			return stringBuilder.ToString();
		}

		/// <summary>
		/// パックを行います.
		/// </summary>
		public override object[] Pack()
		{
			List<object> list = new List<object>();
			list.AddRange(base.Pack());
			// The strings are added as they are, while Unpack expects each slot back as a byte[]
			// holding UTF-8 text.
			list.Add(this.gid);
			list.Add(this.uuid);
			return list.ToArray();
		}

		/// <summary>
		/// アンパックを行います.
		/// </summary>
		public override void Unpack(object[] obj, ref int count)
		{
			base.Unpack(obj, ref count);
			// Anything other than a byte[] in this slot, such as null, yields an empty string and
			// still advances count, so uuid and any later fields stay aligned.
			if (obj[count] is byte[]) { this.gid = Encoding.UTF8.GetString(obj[count++] as byte[]); }
			else { this.gid = string.Empty; ++count; }
			if (obj[count] is byte[]) { this.uuid = Encoding.UTF8.GetString(obj[count++] as byte[]); }
			else { this.uuid = string.Empty; ++count; }
		}
	}
}
