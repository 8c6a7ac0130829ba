/*
 * Builds the payment change request from two numbers, an item template id and a time value.
 * Validation, form text, packing and unpacking all handle the base class's data first and then
 * these two uints in the same order. That keeps Pack's array and Unpack's index walk in step.
 */
using System;
using System.Text;
using System.Collections.Generic;

namespace Talrora.Net
{
    /// <summary>
    /// 課金【姿に入った】
    /// </summary>
    public class ReqPaymentChange : ReqApiBase 
    {
        public ReqPaymentChange() : base() { }
        /// <summary>
        /// Using Connect.【プロパティ】 
        /// </summary>
        public override string ApiName
        {
            get { return "payment_change"; }
        }
        /// <summary>
        /// Using Connect.【プロパティ】通信时同步或异步 
        /// </summary>
        public override bool IsSync
        {
            get { return false; }
        }
        /// <summary>
        /// 使用するアイテムID
        /// </summary>
        public uint item_template_id { get; set; }
        /// <summary>
        /// タイムスタンプ
        /// </summary>
        public uint time { get; set; }
        public override bool IsValid()
        {
            if (!base.IsValid()) { return false; }
            // Both checks use the full uint range, so the range alone rejects nothing.
            if (!IsValid_uint(this.item_template_id, true, 0, uint.MaxValue)) { return false; }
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
            // With item_template_id 7, time 100 and an empty base output, the result is
            // item_template_id=7&time=100.
            if (sb.Length > 0) { sb.Append("&"); }
            sb.Append("item_template_id=" + this.item_template_id);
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
            // The two values follow the base entries. Unpack reads them back from the same
            // positions.
            list.AddRange(base.Pack());
            list.Add(this.item_template_id);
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
            // Two slots are read after the base. Each Convert.ToUInt32 throws for negative,
            // oversized or non-convertible values and returns 0 for null.
            this.item_template_id = Convert.ToUInt32(obj[count++]);
            this.time = Convert.ToUInt32(obj[count++]);
        }
    }
}
