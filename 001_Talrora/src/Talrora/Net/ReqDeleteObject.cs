using System;
using System.Collections.Generic;
using System.Text;
using MsgPack;
using UnityEngine;
using Talrora.Net;

namespace Talrora.Net
{
	/// <summary>
	/// オブジェクトの削除
	/// </summary>
	public class ReqDeleteObject : ReqApiBase
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="Talrora.Net.ReqDeleteObject"/> class.
		/// </summary>
		public ReqDeleteObject()
			: base()
		{
		}
		
		/// <summary>
		/// Gets the name of the API.
		/// </summary>
		/// <value>The name of the API.</value>
		public override string ApiName { get { return "delete_object"; } }
		
		/// <summary>
		/// Gets a value indicating whether this <see cref="Talrora.Net.ReqDeleteObject"/> is sync.
		/// </summary>
		/// <value><c>true</c> if is sync; otherwise, <c>false</c>.</value>
		public override bool IsSync { get { return false; } }
		/// <summary>
		/// アイテムマスタ id
		/// </summary>
		/// <value>The item_template_id.</value>
		public uint item_template_id { get; set; }
		/// <summary>
		/// Gets or sets the item_index_x_y.　配置した場所 int:32bit 左16ビット:x 右16ビット:y
		/// </summary>
		/// <value>The item_index_x_y.</value>
		public int item_index_x_y { get; set; }
		/// <summary>
		/// 時刻
		/// </summary>
		/// <value>The time.</value>
		public uint time { get; set; }
		
		/// <summary>
		/// 入力値のチェックを行います
		/// </summary>
		/// <returns>入力値が正常であれば「true」それ以外は「false」を返します</returns>
		public override bool IsValid()
		{
			// Deletes a placed object, identified by its template id and position.
			if (!base.IsValid())
			{
				return false;
			}
			if (!IsValid_uint(this.item_template_id, bRequired: true, 0, uint.MaxValue))
			{
				return false;
			}
			// The int range is full, so negative packed positions are accepted.
			if (!IsValid_int(this.item_index_x_y, bRequired: true, int.MinValue, int.MaxValue))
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
			// The base data comes first. The separator is only added when the base data is
			// non-empty.
			stringBuilder.Append(base.ToPostData());
			if (stringBuilder.Length > 0)
			{
				stringBuilder.Append("&");
			}
			stringBuilder.Append("item_template_id" + "=" + this.item_template_id);
			// The position is sent as a signed decimal, so a high bit set in the packed value
			// shows up as a minus sign.
			stringBuilder.Append("&" + "item_index_x_y" + "=" + this.item_index_x_y);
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
			// The order is base, item_template_id, item_index_x_y, time. Unpack reads the same
			// order.
			list.AddRange(base.Pack());
			list.Add(this.item_template_id);
			list.Add(this.item_index_x_y);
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
			base.Unpack(obj, ref count);
			item_template_id = Convert.ToUInt32(obj[count++]);
			// The position is read back as Int32, matching its signed type in Pack.
			item_index_x_y = Convert.ToInt32(obj[count++]);
			time = Convert.ToUInt32(obj[count++]);
		}
	}
}
