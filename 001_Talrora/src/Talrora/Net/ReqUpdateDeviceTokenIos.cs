namespace Talrora.Net
{
    // update_device_token_ios
    public class ReqUpdateDeviceTokenIos : ReqApiBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Talrora.Net.ReqUpdateDeviceTokenIos"/> class.
        /// </summary>
        public ReqUpdateDeviceTokenIos () {
        }
    
        /// <summary>
        /// Gets the name of the API.
        /// </summary>
        /// <value>The name of the API.</value>
        public override string ApiName {
            get {
                return "update_device_token_ios";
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
    
    
        /// Gets or sets the language_id.
        public int language_id {get; set;}

        /// Gets or sets the is_push_notification.
        public uint is_push_notification {get; set;}

        /// Gets or sets the device_token.
        public string device_token {get; set;}
    
    
        /// <summary>
        /// チェックメソッド.
        /// </summary>
        public override bool IsValid()
        {
            // The checks match the Android request: language_id must be 0 or more, and the flag
            // must be 0 or 1.
            if (!base.IsValid ()) {
                return false;
            }
            if (!IsValid_int(language_id, true, 0, int.MaxValue)) {
                return false;
            }
            if (!IsValid_uint(is_push_notification, true, 0, 1)) {
                return false;
            }
            // device_token is not validated, so an empty token passes.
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
            builder.Append("language_id=" + language_id);
            builder.Append("&is_push_notification=" + is_push_notification);
            // The token is URL-escaped because it is arbitrary text inside form data.
            builder.Append("&device_token=" + EscapeURL(device_token));
            return builder.ToString();
        }

        /// <summary>
        /// パック処理.
        /// </summary>
        public override object[] Pack()
        {
            // The layout is identical to the Android request. Unpack depends on this exact order.
            System.Collections.Generic.List<object> list = new System.Collections.Generic.List<object>();
            list.AddRange(base.Pack ());
            list.Add(language_id); // [int]language_id
            list.Add(is_push_notification); // [uint]is_push_notification
            list.Add(device_token); // [string]device_token
            return list.ToArray();
        }
    
        /// <summary>
        /// アンパック処理.
        /// </summary>
        public override void Unpack(object[] obj, ref int count)
        {
            base.Unpack (obj, ref count);
            language_id = System.Convert.ToInt32(obj[count++]); // [int]language_id
            is_push_notification = System.Convert.ToUInt32(obj[count++]); // [uint]is_push_notification
            // Only UTF-8 bytes become the token. Any other slot value becomes string.Empty and is
            // still counted.
            if(obj[count] is byte[]) {
                device_token = System.Text.Encoding.UTF8.GetString((byte[])(obj[count++])); // [string]device_token
            } else {
                device_token = string.Empty;
                count++;
            }
        }
    }
}
