using MsgPack;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Talrora.Net
{
	/// <summary>
	/// 街Lvアップボーナス
	/// </summary>
	public class ReqFeedLvBonus : ReqApiBase
	{
		/// <summary>
		/// Claims the bonus for a town level. This request is sync.
		/// </summary>
		public ReqFeedLvBonus()
			: base()
		{
		}
		
		/// <summary>
		/// API名を取得します
		/// </summary>
		public override string ApiName { get { return "feed_lv_bonus"; } }

		/// <summary>
		/// 同期切り替え
		/// </summary>
		public override bool IsSync { get { return true; } }

		/// <summary>
		/// Gets or sets the town_lv.
		/// </summary>
		/// <value>The town_lv.</value>
		public short town_lv { get; set; }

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
			// Unlike the other fields here, town_lv has a lower bound: values 0 and below are
			// rejected.
			if (!IsValid_short(this.town_lv, bRequired: true, 1, short.MaxValue))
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
			// The separator is only added if the base produced data.
			stringBuilder.Append(base.ToPostData());
			if (stringBuilder.Length > 0)
			{
				stringBuilder.Append("&");
			}
			stringBuilder.Append("town_lv" + "=" + this.town_lv);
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
			// town_lv is packed as a short after the base elements.
			list.AddRange(base.Pack());
			list.Add(this.town_lv);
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
			// Convert.ToInt16 throws OverflowException if the element is outside the short range.
			town_lv = Convert.ToInt16(obj[count++]);
		}
	}
}
