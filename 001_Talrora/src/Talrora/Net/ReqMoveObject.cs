/*
 * Builds the move request for a placed item from five values: a template id, old and new indices,
 * a short way value and a time. The five values pass through IsValid, ToPostData, Pack and Unpack
 * in one fixed order after the base class's data, and Unpack converts each slot with
 * System.Convert. Before connecting, ConnectPreprocess also adds one to the move count held on
 * GameDataManager.TotalInfo. It skips that step when TotalInfo is null, instead of throwing
 * NullReferenceException.
 */
using System;
using System.Text;
using System.Collections.Generic;

namespace Talrora.Net
{
    /// <summary>
    /// 物体移動
    /// </summary>
    public class ReqMoveObject : ReqApiBase 
    {
        public ReqMoveObject() : base() { }
        /// <summary>
        /// Using Connect.【プロパティ】 
        /// </summary>
        public override string ApiName
        {
            get { return "move_object"; }
        }
        /// <summary>
        /// Using Connect.【プロパティ】通信时同步或异步 
        /// </summary>
        public override bool IsSync
        {
            get { return false; }
        }
        /// <summary>
        /// アイテムID
        /// </summary>
        public uint item_template_id { get; set; }
        /// <summary>
        /// 移動場所（移動元）
        /// </summary>
        public int old_item_index_x_y { get; set; }
        /// <summary>
        /// 移動場所（移動先）
        /// </summary>
        public int new_item_index_x_y { get; set; }
        /// <summary>
        /// 向き
        /// </summary>
        public short way { get; set; }
        /// <summary>
        /// タイムスタンプ
        /// </summary>
        public uint time { get; set; }
        public override bool IsValid()
        {
            if (!base.IsValid()) { return false; }
            if (!IsValid_uint(this.item_template_id, true, 0, uint.MaxValue)) { return false; }
            // The old and new indices are checked separately and never compared, so a move to the
            // same index still passes here.
            if (!IsValid_int(this.old_item_index_x_y, true, int.MinValue, int.MaxValue)) { return false; }
            if (!IsValid_int(this.new_item_index_x_y, true, int.MinValue, int.MaxValue)) { return false; }
            // way is a short, and its bounds are the full short range.
            if (!IsValid_short(this.way, true, short.MinValue, short.MaxValue)) { return false; }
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
            sb.Append("item_template_id=" + this.item_template_id);
            sb.Append("&old_item_index_x_y=" + this.old_item_index_x_y);
            sb.Append("&new_item_index_x_y=" + this.new_item_index_x_y);
            // way is appended as signed decimal text, so -1 becomes way=-1.
            sb.Append("&way=" + this.way);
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
            list.Add(this.item_template_id);
            // In Pack and Unpack the old index comes before the new one only by position. Swapping
            // either pair of lines would silently exchange the two values, while the named form
            // text would still look correct.
            list.Add(this.old_item_index_x_y);
            list.Add(this.new_item_index_x_y);
            list.Add(this.way);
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
            this.item_template_id = Convert.ToUInt32(obj[count++]);
            this.old_item_index_x_y = Convert.ToInt32(obj[count++]);
            this.new_item_index_x_y = Convert.ToInt32(obj[count++]);
            // Convert.ToInt16 throws OverflowException for a slot outside -32768..32767, such as
            // 40000, even though int and uint slots with that value would be accepted.
            this.way = Convert.ToInt16(obj[count++]);
            this.time = Convert.ToUInt32(obj[count++]);
        }
        /// <summary>
        /// Connect 處理開始前
        /// 處理 Connect 之前，繼承此處理可做客製化的處理。
        /// </summary>
        protected override void ConnectPreprocess()
        {
            // game data
            if (GameDataManager.TotalInfo != null) { GameDataManager.TotalInfo.AddMoveObjectCount(1); }
        }
    }
}
