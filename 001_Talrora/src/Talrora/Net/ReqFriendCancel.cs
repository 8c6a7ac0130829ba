using System;
using System.Collections.Generic;
using System.Text;
using MsgPack;
using UnityEngine;
using Talrora.Net;

namespace Talrora.Net
{
	/// <summary>
	/// フレンド解除
	/// </summary>
	public class ReqFriendCancel : ReqApiBase
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="Talrora.Net.ReqFriendCancel"/> class.
		/// </summary>
		public ReqFriendCancel()
			: base()
		{
		}
		/// <summary>
		/// Gets the name of the API.
		/// </summary>
		/// <value>The name of the API.</value>
		public override string ApiName { get { return "friend_cancel"; } }
		/// <summary>
		/// Gets a value indicating whether this <see cref="Talrora.Net.ReqFriendCancel"/> is sync.
		/// </summary>
		/// <value><c>true</c> if is sync; otherwise, <c>false</c>.</value>
		public override bool IsSync { get { return true; } }
		/// <summary>
		/// Gets or sets the target_player_id.
		/// </summary>
		/// <value>The target_player_id.</value>
		public uint target_player_id { get; set; }
		
		/// <summary>
		/// 入力値のチェックを行います
		/// </summary>
		/// <returns>入力値が正常であれば「true」それ以外は「false」を返します</returns>
		public override bool IsValid()
		{
			// Any uint passes for target_player_id.
			if (!base.IsValid())
			{
				return false;
			}
			if (!IsValid_uint(this.target_player_id, bRequired: true, 0, uint.MaxValue))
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
			// The "&" is conditional on non-empty base data.
			stringBuilder.Append(base.ToPostData());
			if (stringBuilder.Length > 0)
			{
				stringBuilder.Append("&");
			}
			stringBuilder.Append("target_player_id" + "=" + this.target_player_id);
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
			// Layout is base elements, then target_player_id, matching Unpack.
			list.AddRange(base.Pack());
			list.Add(this.target_player_id);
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
			// Consumes exactly one element after the base ones.
			target_player_id = Convert.ToUInt32(obj[count++]);
		}
	}
}
