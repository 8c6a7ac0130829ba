/*
 * Builds the paid flower-harvest request from four numbers: item_template_id, item_index_x_y,
 * seed_id and time. IsValid runs the base check and then the typed helpers with full-range bounds.
 * ToPostData appends decimal text. Pack and Unpack use the same four positions after the base
 * class's entries, so the order must stay identical in both.
 */
using System;
using System.Text;
using System.Collections.Generic;

namespace Talrora.Net
{
    /// <summary>
    /// 課金【花を収穫】
    /// </summary>
    public class ReqPaymentHarvestFlower : ReqApiBase 
    {
        public ReqPaymentHarvestFlower() : base() { }
        /// <summary>
        /// Using Connect.【プロパティ】 
        /// </summary>
        public override string ApiName
        {
            get { return "payment_harvest_flower"; }
        }
        /// <summary>
        /// Using Connect.【プロパティ】通信时同步或异步 
        /// </summary>
        public override bool IsSync
        {
            get { return false; }
        }
        /// <summary>
        /// 使用アイテムID
        /// </summary>
        public uint item_template_id { get; set; }
        /// <summary>
        /// 設置場所
        /// </summary>
        public int item_index_x_y { get; set; }
        /// <summary>
        /// タネID
        /// </summary>
        public uint seed_id { get; set; }
        /// <summary>
        /// タイムスタンプ
        /// </summary>
        public uint time { get; set; }
        public override bool IsValid()
        {
            if (!base.IsValid()) { return false; }
            if (!IsValid_uint(this.item_template_id, true, 0, uint.MaxValue)) { return false; }
            // Only the index is signed. A negative item_index_x_y is within its bounds, while the
            // uint fields cannot be negative.
            if (!IsValid_int(this.item_index_x_y, true, int.MinValue, int.MaxValue)) { return false; }
            if (!IsValid_uint(this.seed_id, true, 0, uint.MaxValue)) { return false; }
            if (!IsValid_uint(this.time, true, 0, uint.MaxValue)) { return false; }
            return true;
        }
        /// <summary>
        /// Using Connect.【 】 】参数文字列作成
        /// </summary>
        /// <returns>参数文字列</returns>
        public override string ToPostData()
        {
            // ﾊﾟﾗﾒｰﾀ文字列置換実行 ----------
            StringBuilder sb = new StringBuilder();
            sb.Append(base.ToPostData());
            if (sb.Length > 0) { sb.Append("&"); }
            // The fields appear in the same order as in Pack. With an empty base, item 6, index
            // 20, seed 3 and time 500 give
            // item_template_id=6&item_index_x_y=20&seed_id=3&time=500.
            sb.Append("item_template_id=" + this.item_template_id);
            sb.Append("&item_index_x_y=" + this.item_index_x_y);
            sb.Append("&seed_id=" + this.seed_id);
            sb.Append("&time=" + this.time);
            
            return sb.ToString();
        }
        /// <summary>
        /// Using Connect
        /// クラスに保持されたデータを、サーバー送信向けのobject[]に変換します
        /// </summary>
        /// <returns>Using object[]</returns>
        public override object[] Pack()
        {
            List<object> list = new List<object>();
            // The order after the base entries is template id, index, seed id, time, and Unpack
            // reads these positions in that order.
            list.AddRange(base.Pack());
            list.Add(this.item_template_id);
            list.Add(this.item_index_x_y);
            list.Add(this.seed_id);
            list.Add(this.time);
            
            return list.ToArray();
        }
        /// <summary>
        /// Using Connect
        /// サーバーから取得したobject[]データを、クラスに保持するデータに変換します
        /// </summary>
        /// <param name="obj">サーバーから取得したobject[]データ</param>
        /// <param name="count">評価開始indexと、次indexを指定したい場合は refパラメータとして使える</param>
        public override void Unpack(object[] obj, ref int count)
        {
            base.Unpack(obj, ref count);
            // Four slots are consumed. The index uses Convert.ToInt32 and the rest use
            // Convert.ToUInt32, which throws OverflowException for a negative slot.
            this.item_template_id = Convert.ToUInt32(obj[count++]);
            this.item_index_x_y = Convert.ToInt32(obj[count++]);
            this.seed_id = Convert.ToUInt32(obj[count++]);
            this.time = Convert.ToUInt32(obj[count++]);
        }
    }
}
