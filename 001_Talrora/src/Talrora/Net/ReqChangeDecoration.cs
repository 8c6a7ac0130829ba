using System;
using System.Collections.Generic;
using System.Text;
using MsgPack;
using UnityEngine;
using Talrora.Net;

namespace Talrora.Net
{
	/// <summary>
	/// 飾り変更
	/// </summary>
	public class ReqChangeDecoration : ReqApiBase
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="Talrora.Net.ReqChangeDecoration"/> class.
		/// </summary>
		public ReqChangeDecoration()
			: base()
		{
		}
		
		/// <summary>
		/// Gets the name of the API.
		/// </summary>
		/// <value>The name of the API.</value>
		public override string ApiName { get { return "change_decoration"; } }
		
		/// <summary>
		/// Gets a value indicating whether this <see cref="Talrora.Net.ReqChangeDecoration"/> is sync.
		/// </summary>
		/// <value><c>true</c> if is sync; otherwise, <c>false</c>.</value>
		public override bool IsSync { get { return false; } }
		/// <summary>
		/// アイテムマスタ id
		/// </summary>
		/// <value>The item_template_id.</value>
		public uint item_template_id { get; set; }
		/// <summary>
		/// Gets or sets the decoration_id.
		/// </summary>
		/// <value>The decoration_id.</value>
		public uint decoration_id { get; set; }
		/// <summary>
		/// Gets or sets the old_decoration_id.
		/// </summary>
		/// <value>The old_decoration_id.</value>
		public uint old_decoration_id { get; set; }
		/// <summary>
		/// Gets or sets the time.
		/// </summary>
		/// <value>The time.</value>
		public uint time { get; set; }
		
		/// <summary>
		/// 入力値のチェックを行います
		/// </summary>
		/// <returns>入力値が正常であれば「true」それ以外は「false」を返します</returns>
		public override bool IsValid()
		{
			// Base validation runs first, so a base failure rejects the request before any field
			// is checked.
			if (!base.IsValid())
			{
				return false;
			}
			// All four ids accept the full uint range, including 0.
			if (!IsValid_uint(this.item_template_id, bRequired: true, 0, uint.MaxValue))
			{
				return false;
			}
			if (!IsValid_uint(this.decoration_id, bRequired: true, 0, uint.MaxValue))
			{
				return false;
			}
			if (!IsValid_uint(this.old_decoration_id, bRequired: true, 0, uint.MaxValue))
			{
				return false;
			}
			if (!IsValid_uint(this.time, bRequired: true, 0, uint.MaxValue))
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
			// The base fields are written first. The "&" below is added only if the base produced
			// output.
			stringBuilder.Append(base.ToPostData());
			if (stringBuilder.Length > 0)
			{
				stringBuilder.Append("&");
			}
			// The field order here is item_template_id, decoration_id, old_decoration_id, time.
			// Pack and Unpack use the same order.
			stringBuilder.Append("item_template_id" + "=" + this.item_template_id);
			stringBuilder.Append("&" + "decoration_id" + "=" + this.decoration_id);
			stringBuilder.Append("&" + "old_decoration_id" + "=" + this.old_decoration_id);
			stringBuilder.Append("&" + "time" + "=" + this.time);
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
			// The elements follow the base elements positionally. Reordering the adds breaks
			// Unpack on the other side.
			list.AddRange(base.Pack());
			list.Add(this.item_template_id);
			list.Add(this.decoration_id);
			list.Add(this.old_decoration_id);
			list.Add(this.time);
			return list.ToArray();
		}
		/// <summary>
		/// アンパックを行います.
		/// </summary>
		/// <param name="obj">unity送信受信用object.</param>
		/// <param name="count">マルチ配列を指定する場合は、次のカウントに指定する必要があります。</param>
		public override void Unpack(object[] obj, ref int count)
		{
			// Consumes four elements after the base ones. An array shorter than that throws on
			// indexing.
			base.Unpack(obj, ref count);
			item_template_id = Convert.ToUInt32(obj[count++]);
			decoration_id = Convert.ToUInt32(obj[count++]);
			old_decoration_id = Convert.ToUInt32(obj[count++]);
			time = Convert.ToUInt32(obj[count++]);
		}
	}
}
