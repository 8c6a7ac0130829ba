using MsgPack;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Talrora.Net
{// ReqBuySizeupTown
	/// <summary>
	/// 街アップバイ
	/// </summary>
	public class ReqBuySizeupTown : ReqApiBase
	{
		/// <summary>
		/// Requests the town size-up. Fields go out in the fixed order size_flag then time, in both
		/// the form data and the packed array.
		/// </summary>
		public ReqBuySizeupTown()
			: base()
		{
		}

		/// <summary>
		/// API名を取得します
		/// </summary>
		public override string ApiName { get { return "buy_sizeup_town"; } }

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
			// The range is the whole uint range, so this check fails only if IsValid_uint rejects
			// values for other reasons.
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
			stringBuilder.Append(base.ToPostData());
			// Adds the separator only when the base wrote fields, so the data never starts with
			// "&".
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
			// Base fields come first. Unpack reads them back in the same order, so the order of
			// the adds below must match Unpack.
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
			// Reads in the same order that Pack writes. Each read advances count so a caller can
			// continue with the next record.
			size_flag = Convert.ToUInt32(obj[count++]);
			time = Convert.ToUInt32(obj[count++]);
		}
	}
}
