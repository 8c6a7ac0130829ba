/*
 * Builds the payment request for sending a present to a friend, from two uints: the target player
 * id and the item template id. Unlike the other payment requests here, it carries no time field,
 * and IsSync returns true. Every method handles the base class's data first and then
 * target_player_id and item_template_id in that order, so Pack and Unpack share one positional
 * layout.
 */
using System;
using System.Text;
using System.Collections.Generic;

namespace Talrora.Net
{
    /// <summary>
    /// 課金【フレンドプレゼント】
    /// </summary>
    public class ReqPaymentFriendPresent : ReqApiBase 
    {
        public ReqPaymentFriendPresent() : base() { }
        /// <summary>
        /// Using Connect.【プロパティ】 
        /// </summary>
        public override string ApiName
        {
            get { return "payment_friend_present"; }
        }
        /// <summary>
        /// Using Connect.【プロパティ】通信时同步或异步 
        /// </summary>
        public override bool IsSync
        {
            get { return true; }
        }
        /// <summary>
        /// 送りたいフレンドのプレイヤーID
        /// </summary>
        public uint target_player_id { get; set; }
        /// <summary>
        /// 使用アイテムID
        /// </summary>
        public uint item_template_id { get; set; }
        public override bool IsValid()
        {
            if (!base.IsValid()) { return false; }
            // target_player_id is given the full uint range, so 0 is not excluded by the range
            // arguments.
            if (!IsValid_uint(this.target_player_id, true, 0, uint.MaxValue)) { return false; }
            if (!IsValid_uint(this.item_template_id, true, 0, uint.MaxValue)) { return false; }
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
            // With target 42, item 5 and an empty base output, the text is
            // target_player_id=42&item_template_id=5.
            sb.Append("target_player_id=" + this.target_player_id);
            sb.Append("&item_template_id=" + this.item_template_id);
            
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
            // The target id comes before the item id by position only. Swapping these lines, or
            // the reads in Unpack, would exchange the two values.
            list.Add(this.target_player_id);
            list.Add(this.item_template_id);
            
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
            // Two slots are read after the base. Conversion failures throw, and a null slot
            // becomes 0.
            this.target_player_id = Convert.ToUInt32(obj[count++]);
            this.item_template_id = Convert.ToUInt32(obj[count++]);
        }
    }
}
