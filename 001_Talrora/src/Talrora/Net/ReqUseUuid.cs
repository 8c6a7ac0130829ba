namespace Talrora.Net
{
    // use_uuid
    public class ReqUseUuid : ReqApiBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Talrora.Net.ReqUseUuid"/> class.
        /// </summary>
        public ReqUseUuid () {
        }
    
        /// <summary>
        /// Gets the name of the API.
        /// </summary>
        /// <value>The name of the API.</value>
        public override string ApiName {
            get {
                return "use_uuid";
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
            // Like use_gid, this request checks only the base fields, so gid and uuid are never
            // validated.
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
            // The field names and order are the same as use_gid. Only the API name differs.
            builder.Append("gid=" + EscapeURL(gid));
            builder.Append("&uuid=" + EscapeURL(uuid));
            return builder.ToString();
        }

        /// <summary>
        /// パック処理.
        /// </summary>
        public override object[] Pack()
        {
            // The slot layout is gid then uuid, matching Unpack below.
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
            // A non-byte[] slot gives string.Empty and still consumes one position.
            if(obj[count] is byte[]) {
                gid = System.Text.Encoding.UTF8.GetString((byte[])(obj[count++])); // [string]gid
            } else {
                gid = string.Empty;
                count++;
            }
            // The uuid read depends on the gid block leaving count on the next slot.
            if(obj[count] is byte[]) {
                uuid = System.Text.Encoding.UTF8.GetString((byte[])(obj[count++])); // [string]uuid
            } else {
                uuid = string.Empty;
                count++;
            }
        }
    }
}
