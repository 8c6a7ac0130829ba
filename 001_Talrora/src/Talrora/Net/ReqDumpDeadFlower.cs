using MsgPack;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Talrora.Net
{// ReqDumpDeadFlower
	/// <summary>
	/// オブジェクトの枯れた花を捨てる
	/// </summary>
	public class ReqDumpDeadFlower : ReqApiBase
	{
		/// <summary>
		/// Throws away a dead flower from a placer. Before connecting, the local dump count goes up
		/// by one.
		/// </summary>
		public ReqDumpDeadFlower()
			: base()
		{
		}

		/// <summary>
		/// API名を取得します
		/// </summary>
		public override string ApiName { get { return "dump_dead_flower"; } }

		/// <summary>
		/// 同期切り替え
		/// </summary>
		public override bool IsSync { get { return false; } }

		/// <summary>
		/// 配置機のアイテムテンプレートID
		/// </summary>
		/// <value>The item_template_id.</value>
		public uint item_template_id { get; set; }
		/// <summary>
		/// Gets or sets the item_index_x_y.　対象花がいる配置機のインデックス int:32bit 左16ビット:x 右16ビット:y
		/// </summary>
		/// <value>The item_index_x_y.</value>
		public int item_index_x_y { get; set; }
		/// <summary>
		/// 花のID
		/// </summary>
		/// <value>The seed_id.</value>
		public uint seed_id { get; set; }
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
			if (!base.IsValid())
			{
				return false;
			}
			// Every field accepts its full type range, so only the base check can really reject.
			if (!IsValid_uint(this.item_template_id, bRequired: true, 0, uint.MaxValue))
			{
				return false;
			}
			if (!IsValid_int(this.item_index_x_y, bRequired: true, int.MinValue, int.MaxValue))
			{
				return false;
			}
			if (!IsValid_uint(this.seed_id, bRequired: true, 0, uint.MaxValue))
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
			// The "&" goes in only when the base wrote fields.
			stringBuilder.Append(base.ToPostData());
			if (stringBuilder.Length > 0)
			{
				stringBuilder.Append("&");
			}
			// The field order is item_template_id, item_index_x_y, seed_id, time. It matches Pack
			// and Unpack.
			stringBuilder.Append("item_template_id" + "=" + this.item_template_id);
			stringBuilder.Append("&" + "item_index_x_y" + "=" + this.item_index_x_y);
			stringBuilder.Append("&" + "seed_id" + "=" + this.seed_id);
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
			// The order of the adds must match the reads in Unpack below.
			list.AddRange(base.Pack());
			list.Add(this.item_template_id);
			list.Add(this.item_index_x_y);
			list.Add(this.seed_id);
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
			// Reads four elements past the base ones, in Pack order.
			base.Unpack(obj, ref count);
			item_template_id = Convert.ToUInt32(obj[count++]);
			item_index_x_y = Convert.ToInt32(obj[count++]);
			seed_id = Convert.ToUInt32(obj[count++]);
			time = Convert.ToUInt32(obj[count++]);
		}

		/// <summary>
		/// Counts one dump per request, regardless of the flower. It is skipped only when the
		/// totals are not loaded.
		/// </summary>
		protected override void ConnectPreprocess()
		{
			if (GameDataManager.TotalInfo == null) {
				return;
			}
			
			GameDataManager.TotalInfo.AddDumpDeadCount(1);
		}
	}
}
