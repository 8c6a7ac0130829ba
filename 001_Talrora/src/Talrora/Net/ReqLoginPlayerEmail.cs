/*
 * Builds the email-and-password login request from four caller-set strings: mail, password,
 * language and device. IsValid checks the base first and then the two credentials. ToPostData
 * turns the fields into a form-style string, and Pack turns them into an object array; both start
 * with whatever the base class produces. Unpack reads the same fields back from an object array,
 * moving a shared ref index forward. All three methods keep the order mail, password, language,
 * device, so a field added to one must be added to the other two in the same position.
 */
using System.Text;
using System.Collections.Generic;

namespace Talrora.Net
{
    /// <summary>
    /// プレイヤーログイン（mail&password認証）
    /// </summary>
    public class ReqLoginPlayerEmail : ReqApiBase 
    {
        public ReqLoginPlayerEmail() : base() { }
        /// <summary>
        /// Using Connect.【プロパティ】 
        /// </summary>
        public override string ApiName
        {
            get { return "login_player_email"; }
        }
        /// <summary>
        /// Using Connect.【プロパティ】通信时同步或异步 
        /// </summary>
        public override bool IsSync
        {
            get { return true; }
        }
        public string mail { get; set; }
        public string password { get; set; }
        /// <summary>
        /// language and device are sent and packed like the credentials, but IsValid never checks
        /// them, so null or empty values still pass validation.
        /// </summary>
        public string language { get; set; }
        public string device { get; set; }
        public override bool IsValid()
        {
            // The base check runs first and returns early, so a base failure returns false before
            // mail or password are examined.
            if (!base.IsValid()) { return false; }
            if (!IsValid_string(this.mail, true)) { return false; }
            if (!IsValid_string(this.password, true)) { return false; }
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
            // The separator is added only when the base wrote something, so an empty base output
            // yields a string that starts directly with mail= rather than with a leading &.
            if (sb.Length > 0) { sb.Append("&"); }
            // Every value, the password included, is passed through EscapeURL before it is joined.
            // The numeric requests, by contrast, append raw digits.
            sb.Append("mail=" + EscapeURL(this.mail));
            sb.Append("&password=" + EscapeURL(this.password));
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
            // Base values come first, so the array layout is the base entries, then mail,
            // password, language and device. Unpack depends on exactly this order.
            list.AddRange(base.Pack());
            list.Add(this.mail);
            list.Add(this.password);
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
            // obj[count] is read without a bounds check, so an array shorter than the base entries
            // plus four throws IndexOutOfRangeException. A byte[] slot is decoded as UTF-8 and
            // count moves past it.
            if (obj[count] is byte[])
            {
                this.mail = Encoding.UTF8.GetString(obj[count++] as byte[]);
            }
            else
            {
                // Any slot that is not a byte[], including null or a string, becomes string.Empty.
                // count still advances so the later fields stay aligned. For example, with count 3
                // after the base, a null at obj[3] gives an empty mail, and password is then read
                // from obj[4].
                this.mail = string.Empty;
                ++count;
            }
            if (obj[count] is byte[])
            {
                this.password = Encoding.UTF8.GetString(obj[count++] as byte[]);
            }
            else
            {
                this.password = string.Empty;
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
