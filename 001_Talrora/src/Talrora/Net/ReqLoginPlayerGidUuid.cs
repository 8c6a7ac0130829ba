/*
 * Builds the login request that identifies a player by gid and uuid, together with language and
 * device. The caller sets the four strings. ToPostData, Pack and Unpack then handle them in one
 * fixed order, gid, uuid, language, device, after whatever the base class contributes. Unpack
 * walks an object array with a shared ref index, so its order must match Pack's for each value to
 * land in the right field.
 */
using System.Text;
using System.Collections.Generic;

namespace Talrora.Net
{
    /// <summary>
    /// プレイヤーログイン（gid&uuid認証）
    /// </summary>
    public class ReqLoginPlayerGidUuid : ReqApiBase 
    {
        public ReqLoginPlayerGidUuid() : base() { }
        /// <summary>
        /// Using Connect.【プロパティ】 
        /// </summary>
        public override string ApiName
        {
            get { return "login_player_gid_uuid"; }
        }
        /// <summary>
        /// Using Connect.【プロパティ】通信时同步或异步 
        /// </summary>
        public override bool IsSync
        {
            get { return true; }
        }
        public string gid { get; set; }
        public string uuid { get; set; }
        public string language { get; set; }
        public string device { get; set; }
        public override bool IsValid()
        {
            // Only the base checks apply. None of the four string fields is checked here, so a
            // null or empty gid or uuid still leaves the request valid, whereas the email and udid
            // logins do check their credentials.
            if (!base.IsValid()) { return false; }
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
            // & is written only if the base output is non-empty, which avoids a leading separator.
            if (sb.Length > 0) { sb.Append("&"); }
            // Each value is handed to EscapeURL as it stands, so a null field reaches that helper
            // unchanged.
            sb.Append("gid=" + EscapeURL(this.gid));
            sb.Append("&uuid=" + EscapeURL(this.uuid));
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
            // Base entries come before gid, uuid, language and device, and Unpack consumes them in
            // that order.
            list.AddRange(base.Pack());
            list.Add(this.gid);
            list.Add(this.uuid);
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
            // Each step reads obj[count]. A byte[] is decoded as UTF-8 and anything else gives
            // string.Empty. count advances by one in both branches, so exactly four slots after
            // the base are always consumed.
            if (obj[count] is byte[])
            {
                this.gid = Encoding.UTF8.GetString(obj[count++] as byte[]);
            }
            else
            {
                this.gid = string.Empty;
                ++count;
            }
            if (obj[count] is byte[])
            {
                this.uuid = Encoding.UTF8.GetString(obj[count++] as byte[]);
            }
            else
            {
                this.uuid = string.Empty;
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
            // device is the last slot read. If the array ends before it, the read throws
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
