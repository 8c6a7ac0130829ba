/*
 * Builds the paid gacha request from a gacha id and a first-payment flag. IsSync returns true.
 * IsValid gives the flag bounds of 0 and 1, the only bounds narrower than a type's full range in
 * these requests. Form text, Pack and Unpack handle the base class's data first and then gacha_id
 * and first_payment_flag in that order.
 */
using System;
using System.Text;
using System.Collections.Generic;

namespace Talrora.Net
{
    /// <summary>
    /// 課金【ガチャ】
    /// </summary>
    public class ReqPaymentGacha : ReqApiBase 
    {
        public ReqPaymentGacha() : base() { }
        /// <summary>
        /// Using Connect.【プロパティ】 
        /// </summary>
        public override string ApiName
        {
            get { return "payment_gacha"; }
        }
        /// <summary>
        /// Using Connect.【プロパティ】通信时同步或异步 
        /// </summary>
        public override bool IsSync
        {
            get { return true; }
        }
        /// <summary>
        /// ガチャID
        /// </summary>
        public uint gacha_id { get; set; }
        /// <summary>
        /// 初回課金フラグ（0or1）
        /// </summary>
        public uint first_payment_flag { get; set; }
        public override bool IsValid()
        {
            if (!base.IsValid()) { return false; }
            if (!IsValid_uint(this.gacha_id, true, 0, uint.MaxValue)) { return false; }
            // The bounds 0 and 1 are handed to IsValid_uint. The flag is still a uint, so nothing
            // in the type itself stops a value such as 2 from being set.
            if (!IsValid_uint(this.first_payment_flag, true, 0, 1)) { return false; }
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
            // With gacha 8, flag 1 and an empty base output, the text is
            // gacha_id=8&first_payment_flag=1.
            sb.Append("gacha_id=" + this.gacha_id);
            sb.Append("&first_payment_flag=" + this.first_payment_flag);
            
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
            list.AddRange(base.Pack());
            // gacha_id comes first after the base entries, and Unpack reads it from that position.
            list.Add(this.gacha_id);
            list.Add(this.first_payment_flag);
            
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
            this.gacha_id = Convert.ToUInt32(obj[count++]);
            // Unpack applies no 0-or-1 check. Any slot that Convert.ToUInt32 accepts, for example
            // 5, is stored in first_payment_flag unchanged.
            this.first_payment_flag = Convert.ToUInt32(obj[count++]);
        }
    }
}
