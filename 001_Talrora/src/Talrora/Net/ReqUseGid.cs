namespace Talrora.Net
{
    // use_gid
    public class ReqUseGid : ReqApiBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Talrora.Net.ReqUseGid"/> class.
        /// </summary>
        public ReqUseGid () {
        }
    
        /// <summary>
        /// Gets the name of the API.
        /// </summary>
        /// <value>The name of the API.</value>
        public override string ApiName {
            get {
                return "use_gid";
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
    
    
        /// Gets or sets the gid.
        public string gid {get; set;}

        /// Gets or sets the uuid.
        public string uuid {get; set;}

    
        /// <summary>
        /// チェックメソッド.
        /// </summary>
        public override bool IsValid()
        {
            // Only the base fields are checked. gid and uuid pass IsValid whether they are null or
            // empty.
            if (!base.IsValid ()) {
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
            // Both values pass through EscapeURL. Their order in the form string is gid, then
            // uuid.
            builder.Append("gid=" + EscapeURL(gid));
            builder.Append("&uuid=" + EscapeURL(uuid));
            return builder.ToString();
        }

        /// <summary>
        /// パック処理.
        /// </summary>
        public override object[] Pack()
        {
            // gid is packed before uuid, and Unpack reads them in that same order.
            System.Collections.Generic.List<object> list = new System.Collections.Generic.List<object>();
            list.AddRange(base.Pack ());
            list.Add(gid); // [string]gid
            list.Add(uuid); // [string]uuid
            return list.ToArray();
        }
    
        /// <summary>
        /// アンパック処理.
        /// </summary>
        public override void Unpack(object[] obj, ref int count)
        {
            base.Unpack (obj, ref count);
            // Each string slot is handled separately: a non-byte[] value becomes empty without
            // stopping the next read.
            if(obj[count] is byte[]) {
                gid = System.Text.Encoding.UTF8.GetString((byte[])(obj[count++])); // [string]gid
            } else {
                gid = string.Empty;
                count++;
            }
            // This read relies on the previous block having advanced count by exactly one.
            if(obj[count] is byte[]) {
                uuid = System.Text.Encoding.UTF8.GetString((byte[])(obj[count++])); // [string]uuid
            } else {
                uuid = string.Empty;
                count++;
            }
        }
    }
}
