namespace Talrora.Net
{
    // update_twitter
    public class ReqUpdateTwitter : ReqApiBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Talrora.Net.ReqUpdateTwitter"/> class.
        /// </summary>
        public ReqUpdateTwitter () {
        }
    
        /// <summary>
        /// Gets the name of the API.
        /// </summary>
        /// <value>The name of the API.</value>
        public override string ApiName {
            get {
                return "update_twitter";
            }
        }
    
        /// <summary>
        /// Gets a value indicating whether this instance is sync.
        /// </summary>
        /// <value><c>true</c> if this instance is sync; otherwise, <c>false</c>.</value>
        public override bool IsSync {
            get {
                return true;
            }
        }
    
    
        /// Gets or sets the twitter_id.
        public string twitter_id {get; set;}

    
        /// <summary>
        /// チェックメソッド.
        /// </summary>
        public override bool IsValid()
        {
            if (!base.IsValid ()) {
                return false;
            }
            // The same string check as the other id requests applies: a rejected id fails the
            // whole request.
            if (!IsValid_string(twitter_id, true)) {
                return false;
            }
            return true;
        }
    
        /// <summary>
        /// サーバーに渡すPOSTデータ作成を作成する.
        /// </summary>
        public override string ToPostData()
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            builder.Append(base.ToPostData ());
            
            if(builder.Length > 0) builder.Append("&");
            // Escaping keeps characters like "&" or "=" inside the id from splitting the form
            // data.
            builder.Append("twitter_id=" + EscapeURL(twitter_id));
            return builder.ToString();
        }

        /// <summary>
        /// パック処理.
        /// </summary>
        public override object[] Pack()
        {
            System.Collections.Generic.List<object> list = new System.Collections.Generic.List<object>();
            list.AddRange(base.Pack ());
            // Unpack reads this slot back as UTF-8 bytes at the same position.
            list.Add(twitter_id); // [string]twitter_id
            return list.ToArray();
        }
    
        /// <summary>
        /// アンパック処理.
        /// </summary>
        public override void Unpack(object[] obj, ref int count)
        {
            base.Unpack (obj, ref count);
            // Non-byte[] values decode to string.Empty rather than null.
            if(obj[count] is byte[]) {
                twitter_id = System.Text.Encoding.UTF8.GetString((byte[])(obj[count++])); // [string]twitter_id
            } else {
                twitter_id = string.Empty;
                // The slot is skipped even when empty, so the cursor stays aligned with Pack.
                count++;
            }
        }
    }
}
