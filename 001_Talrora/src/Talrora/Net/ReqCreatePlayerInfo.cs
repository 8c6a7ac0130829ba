using MsgPack;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Talrora.Net
{// ReqCreatePlayerInfo
	/// <summary>
	/// プレイヤー新規作成
	/// </summary>
	public class ReqCreatePlayerInfo : ReqApiBase
	{
		/// <summary>
		/// Creates a new player. This request is sync.
		/// </summary>
		public ReqCreatePlayerInfo()
			: base()
		{
		}

		/// <summary>
		/// API名を取得します
		/// </summary>
		public override string ApiName { get { return "create_player_info"; } }

		/// <summary>
		/// 同期切り替え
		/// </summary>
		public override bool IsSync { get { return true; } }

		/// <summary>
		/// プレイヤー名
		/// </summary>
		/// <value>The player_name.</value>
		public string player_name { get; set; }
		/// <summary>
		/// Gets or sets the Invite code.
		/// </summary>
		/// <value>Invite code.</value>
		public string invite_code { get; set; }
		
		/// <summary>
		/// 入力値のチェックを行います
		/// </summary>
		/// <returns>入力値が正常であれば「true」それ以外は「false」を返します</returns>
		public override bool IsValid()
		{
			if (!base.IsValid())
			{
				return false;
			}
			// Only player_name is checked; invite_code is sent without validation.
			if (!IsValid_string(this.player_name, bRequired: true))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// 送信用文字列に変換します
		/// </summary>
		/// <returns>送信用文字列</returns>
		public override string ToPostData()
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append(base.ToPostData());
			if (stringBuilder.Length > 0)
			{
				stringBuilder.Append("&");
			}
			// Both strings are URL-escaped because, unlike the numeric fields, they can contain
			// separators such as "&" or "=".
			stringBuilder.Append("player_name" + "=" + EscapeURL(this.player_name));
			stringBuilder.Append("&" + "invite_code" + "=" + EscapeURL(this.invite_code));
			return stringBuilder.ToString();
		}

		/// <summary>
		/// パックを行います.
		/// 引き数はデフォルトの要素数で、既に生成されたobject配列です
		/// </summary>
		/// <returns>The Pack result array.</returns>
		public override object[] Pack()
		{
			List<object> list = new List<object>();
			// Strings are packed as-is after the base fields. Unpack expects them back as UTF-8
			// byte arrays.
			list.AddRange(base.Pack());
			list.Add(this.player_name);
			list.Add(this.invite_code);
			return list.ToArray();
		}
		/// <summary>
		/// アンパックを行います.
		/// </summary>
		/// <param name="obj">unity送信受信用object.</param>
		/// <param name="count">マルチ配列を指定する場合は、次のカウントに指定する必要があります。</param>
		public override void Unpack(object[] obj, ref int count)
		{
			base.Unpack(obj, ref count);
			int num;
			// A byte array is decoded as UTF-8. Any other element (such as nil) yields an empty
			// string but still advances count, so later fields stay aligned.
			if (obj[count] is byte[])
			{
				System.Text.Encoding u8 = System.Text.Encoding.UTF8;

				player_name = u8.GetString((byte[])(obj[num = count++]));
			}
			else
			{
				player_name = string.Empty;
				count++;
			}
			if (obj[count] is byte[])
			{
				System.Text.Encoding u8 = System.Text.Encoding.UTF8;

				invite_code = u8.GetString((byte[])(obj[num = count++]));
			}
			else
			{
				invite_code = string.Empty;
				count++;
			}
		}
	}
}
