namespace Talrora.Net
{
    // tweet_lv_bonus
    public class ReqTweetLvBonus : ReqApiBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Talrora.Net.ReqTweetLvBonus"/> class.
        /// </summary>
        public ReqTweetLvBonus () {
        }
    
        /// <summary>
        /// Gets the name of the API.
        /// </summary>
        /// <value>The name of the API.</value>
        public override string ApiName {
            get {
                return "tweet_lv_bonus";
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
    
    
        /// Gets or sets the town_lv.
        public short town_lv {get; set;}

    
        /// <summary>
        /// チェックメソッド.
        /// </summary>
        public override bool IsValid()
        {
            if (!base.IsValid ()) {
                return false;
            }
            // The lower bound of 1 rejects a town level of zero or below. For example, town_lv 0
            // makes IsValid return false.
            if (!IsValid_short(town_lv, true, 1, short.MaxValue)) {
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
            // With a base string of "a=1" and town_lv 5, the result is "a=1&town_lv=5".
            builder.Append("town_lv=" + town_lv);
            return builder.ToString();
        }

        /// <summary>
        /// パック処理.
        /// </summary>
        public override object[] Pack()
        {
            // The single town_lv slot sits right after the base slots, in the same position Unpack
            // reads it from.
            System.Collections.Generic.List<object> list = new System.Collections.Generic.List<object>();
            list.AddRange(base.Pack ());
            list.Add(town_lv); // [int]town_lv
            return list.ToArray();
        }
    
        /// <summary>
        /// アンパック処理.
        /// </summary>
        public override void Unpack(object[] obj, ref int count)
        {
            base.Unpack (obj, ref count);
            // The value is narrowed to short, and Convert throws if it is outside the short range.
            town_lv = System.Convert.ToInt16(obj[count++]); // [int]town_lv
        }
    }
}
