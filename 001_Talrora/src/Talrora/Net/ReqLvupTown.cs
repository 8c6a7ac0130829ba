/*
 * Builds the town level-up request, whose only field of its own is the time value. IsValid,
 * ToPostData, Pack and Unpack each handle the base class's data first and then add or read that
 * single value, so the array layout is the base entries followed by one uint.
 */
using System;
using System.Text;
using System.Collections.Generic;

namespace Talrora.Net
{
    /// <summary>
    /// 街レベルアップ
    /// </summary>
    public class ReqLvupTown : ReqApiBase 
    {
        public ReqLvupTown() : base() { }
        /// <summary>
        /// Using Connect.【プロパティ】 
        /// </summary>
        public override string ApiName
        {
            get { return "lvup_town"; }
        }
        /// <summary>
        /// Using Connect.【プロパティ】通信时同步或异步 
        /// </summary>
        public override bool IsSync
        {
            get { return false; }
        }
        /// <summary>
        /// タイムスタンプ
        /// </summary>
        public uint time { get; set; }
        public override bool IsValid()
        {
            if (!base.IsValid()) { return false; }
            // The bounds cover every uint, so the range alone excludes no value.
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
            // With an empty base output the result is just time=1200 for a time of 1200. Otherwise
            // it is the base text, then &, then time=1200.
            if (sb.Length > 0) { sb.Append("&"); }
            sb.Append("time=" + this.time);
            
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
            // Exactly one slot is consumed after the base. A missing slot throws
            // IndexOutOfRangeException, and a negative number throws OverflowException from
            // Convert.ToUInt32.
            this.time = Convert.ToUInt32(obj[count++]);
        }
    }
}
