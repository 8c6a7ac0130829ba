/*
 * Builds the login request keyed on a single udid string, plus language and device. IsValid
 * requires udid through IsValid_string and leaves the rest to the base. ToPostData, Pack and
 * Unpack all follow the order udid, language, device after the base class's data, so the object
 * array from Pack lines up with the index walk in Unpack.
 */
using System.Text;
using System.Collections.Generic;

namespace Talrora.Net
{
    /// <summary>
    /// プレイヤーログイン（udid認証）
    /// </summary>
    public class ReqLoginPlayerUdid : ReqApiBase 
    {
        public ReqLoginPlayerUdid() : base() { }
        /// <summary>
        /// Using Connect.【プロパティ】 
        /// </summary>
        public override string ApiName
        {
            get { return "login_player_udid"; }
        }
        /// <summary>
        /// Using Connect.【プロパティ】通信时同步或异步 
        /// </summary>
        public override bool IsSync
        {
            get { return true; }
        }
        public string udid { get; set; }
        public string language { get; set; }
        public string device { get; set; }
        public override bool IsValid()
        {
            if (!base.IsValid()) { return false; }
            // Only udid gets a string check here. language and device are never validated.
            if (!IsValid_string(this.udid, true)) { return false; }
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
            // The separator appears only after non-empty base output. For example, a base output
            // of x=1 gives x=1&udid=...&language=...&device=..., while an empty base output starts
            // directly with udid=.
            if (sb.Length > 0) { sb.Append("&"); }
            sb.Append("udid=" + EscapeURL(this.udid));
            sb.Append("&language=" + EscapeURL(this.language));
            sb.Append("&device=" + EscapeURL(this.device));
            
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
            // Three entries follow the base ones, and Unpack expects exactly this layout.
            list.AddRange(base.Pack());
            list.Add(this.udid);
            list.Add(this.language);
            list.Add(this.device);
            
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
            // A byte[] slot is decoded as UTF-8. Otherwise udid becomes empty, but the slot is
            // still skipped, which keeps language and device on their own slots.
            if (obj[count] is byte[])
            {
                this.udid = Encoding.UTF8.GetString(obj[count++] as byte[]);
            }
            else
            {
                this.udid = string.Empty;
                ++count;
            }
            if (obj[count] is byte[])
            {
                this.language = Encoding.UTF8.GetString(obj[count++] as byte[]);
            }
            else
            {
                this.language = string.Empty;
                ++count;
            }
            // The array must hold at least the base entries plus three, or this read throws
            // IndexOutOfRangeException.
            if (obj[count] is byte[])
            {
                this.device = Encoding.UTF8.GetString(obj[count++] as byte[]);
            }
            else
            {
                this.device = string.Empty;
                ++count;
            }
        }
    }
}
