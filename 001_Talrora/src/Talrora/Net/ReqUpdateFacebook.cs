namespace Talrora.Net
{
    // update_facebook
    public class ReqUpdateFacebook : ReqApiBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Talrora.Net.ReqUpdateFacebook"/> class.
        /// </summary>
        public ReqUpdateFacebook () {
        }
    
        /// <summary>
        /// Gets the name of the API.
        /// </summary>
        /// <value>The name of the API.</value>
        public override string ApiName {
            get {
                return "update_facebook";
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
    
    
        /// Gets or sets the facebook_id.
        public string facebook_id {get; set;}

    
        /// <summary>
        /// チェックメソッド.
        /// </summary>
        public override bool IsValid()
        {
            if (!base.IsValid ()) {
                return false;
            }
            // The id is checked through IsValid_string with the true flag, and a failure rejects
            // the whole request.
            if (!IsValid_string(facebook_id, true)) {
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
            // The id is escaped so that reserved form characters in it cannot break the key=value
            // pairs.
            builder.Append("facebook_id=" + EscapeURL(facebook_id));
            return builder.ToString();
        }

        /// <summary>
        /// パック処理.
        /// </summary>
        public override object[] Pack()
        {
            System.Collections.Generic.List<object> list = new System.Collections.Generic.List<object>();
            list.AddRange(base.Pack ());
            // This single slot follows the base slots and is read back at the same position by
            // Unpack.
            list.Add(facebook_id); // [string]facebook_id
            return list.ToArray();
        }
    
        /// <summary>
        /// アンパック処理.
        /// </summary>
        public override void Unpack(object[] obj, ref int count)
        {
            base.Unpack (obj, ref count);
            // A byte[] is decoded as UTF-8. Any other value, such as null, yields an empty id.
            if(obj[count] is byte[]) {
                facebook_id = System.Text.Encoding.UTF8.GetString((byte[])(obj[count++])); // [string]facebook_id
            } else {
                facebook_id = string.Empty;
                // count advances in both branches, so the cursor always moves by exactly one slot.
                count++;
            }
        }
    }
}
