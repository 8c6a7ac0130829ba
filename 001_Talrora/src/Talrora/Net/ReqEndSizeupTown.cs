using MsgPack;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Talrora.Net
{// ReqEndSizeupTown
	/// <summary>
	/// 街アップ終
	/// </summary>
	public class ReqEndSizeupTown : ReqApiBase
	{
		/// <summary>
		/// Finishes the town size-up. It carries the same size_flag and time pair as
		/// ReqBuySizeupTown.
		/// </summary>
		public ReqEndSizeupTown()
			: base()
		{
		}

		/// <summary>
		/// API名を取得します
		/// </summary>
		public override string ApiName { get { return "end_sizeup_town"; } }

		/// <summary>
		/// 同期切り替え
		/// </summary>
		public override bool IsSync { get { return false; } }

		/// <summary>
		/// Gets or sets the size_flag.
		/// </summary>
		/// <value>The size_flag.</value>
		public uint size_flag { get; set; }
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
			if (!base.IsValid())
			{
				return false;
			}
			// Both fields accept any uint.
			if (!IsValid_uint(this.size_flag, bRequired: true, 0, uint.MaxValue))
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
			// The "&" is added only after non-empty base output.
			stringBuilder.Append(base.ToPostData());
			if (stringBuilder.Length > 0)
			{
				stringBuilder.Append("&");
			}
			stringBuilder.Append("size_flag" + "=" + this.size_flag);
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
			// Base elements first, then size_flag and time. Unpack reads them in this order.
			list.AddRange(base.Pack());
			list.Add(this.size_flag);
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
			// Reads the two fields in the order Pack wrote them.
			size_flag = Convert.ToUInt32(obj[count++]);
			time = Convert.ToUInt32(obj[count++]);
		}
	}
}
