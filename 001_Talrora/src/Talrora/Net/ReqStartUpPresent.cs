namespace Talrora.Net
{
    // start_up_present
    public class ReqStartUpPresent : ReqApiBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Talrora.Net.ReqStartUpPresent"/> class.
        /// </summary>
        public ReqStartUpPresent () {
        }
    
        /// <summary>
        /// Gets the name of the API.
        /// </summary>
        /// <value>The name of the API.</value>
        public override string ApiName {
            get {
                return "start_up_present";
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
    
    
        /// Gets or sets the present_code.
        public string present_code {get; set;}

    
        /// <summary>
        /// チェックメソッド.
        /// </summary>
        public override bool IsValid()
        {
            if (!base.IsValid ()) {
                return false;
            }
            if (!IsValid_string(present_code, true)) {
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
            // The code is URL-escaped because it is free text and may contain "&" or "=", which
            // would otherwise split the form field.
            builder.Append("present_code=" + EscapeURL(present_code));
            return builder.ToString();
        }

        /// <summary>
        /// パック処理.
        /// </summary>
        public override object[] Pack()
        {
            System.Collections.Generic.List<object> list = new System.Collections.Generic.List<object>();
            list.AddRange(base.Pack ());
            // The string goes into the packed array as a string, but Unpack expects to find it as
            // UTF-8 bytes.
            list.Add(present_code); // [string]present_code
            return list.ToArray();
        }
    
        /// <summary>
        /// アンパック処理.
        /// </summary>
        public override void Unpack(object[] obj, ref int count)
        {
            base.Unpack (obj, ref count);
            // Only a byte[] slot is decoded as UTF-8. Any other value, including null, becomes
            // string.Empty.
            if(obj[count] is byte[]) {
                present_code = System.Text.Encoding.UTF8.GetString((byte[])(obj[count++])); // [string]present_code
            } else {
                present_code = string.Empty;
                // The slot is still consumed so that count stays aligned with Pack's layout for
                // any fields read after this one.
                count++;
            }
        }
    }
}
