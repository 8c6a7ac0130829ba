/*
 * Builds the payment request for ending a town size-up from two uints, size_flag and time. Every
 * method processes the base class's data first and then these two values in that order. Unpack
 * converts the object slots back with System.Convert at the positions Pack wrote them.
 */
using System;
using System.Text;
using System.Collections.Generic;

namespace Talrora.Net
{
    /// <summary>
    /// 課金【街サイズ拡張終了】
    /// </summary>
    public class ReqPaymentEndSizeupTown : ReqApiBase 
    {
        public ReqPaymentEndSizeupTown() : base() { }
        /// <summary>
        /// Using Connect.【プロパティ】 
        /// </summary>
        public override string ApiName
        {
            get { return "payment_end_sizeup_town"; }
        }
        /// <summary>
        /// Using Connect.【プロパティ】通信时同步或异步 
        /// </summary>
        public override bool IsSync
        {
            get { return false; }
        }
        /// <summary>
        /// サイズ拡張フラグ
        /// </summary>
        public uint size_flag { get; set; }
        /// <summary>
        /// タイムスタンプ
        /// </summary>
        public uint time { get; set; }
        public override bool IsValid()
        {
            if (!base.IsValid()) { return false; }
            // Despite being a flag, size_flag is given the full uint range, so any value from 0 to
            // 4294967295 passes the range arguments.
            if (!IsValid_uint(this.size_flag, true, 0, uint.MaxValue)) { return false; }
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
            // With size_flag 1, time 300 and an empty base output, the text is
            // size_flag=1&time=300.
            sb.Append("size_flag=" + this.size_flag);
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
            list.AddRange(base.Pack());
            // size_flag comes first after the base entries, which Unpack relies on.
            list.Add(this.size_flag);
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
            // A negative slot throws OverflowException from Convert.ToUInt32, and null gives 0.
            this.size_flag = Convert.ToUInt32(obj[count++]);
            this.time = Convert.ToUInt32(obj[count++]);
        }
    }
}
