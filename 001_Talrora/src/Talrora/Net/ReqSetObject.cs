namespace Talrora.Net
{
    // set_object
    public class ReqSetObject : ReqApiBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Talrora.Net.ReqSetObject"/> class.
        /// </summary>
        public ReqSetObject () {
        }
    
        /// <summary>
        /// Gets the name of the API.
        /// </summary>
        /// <value>The name of the API.</value>
        public override string ApiName {
            get {
                return "set_object";
            }
        }
    
        /// <summary>
        /// Gets a value indicating whether this instance is sync.
        /// </summary>
        /// <value><c>true</c> if this instance is sync; otherwise, <c>false</c>.</value>
        public override bool IsSync {
            get {
                return false;
            }
        }
    
    
        /// Gets or sets the item_template_id.
        public uint item_template_id {get; set;}

        /// Gets or sets the item_index_x_y.
        public int item_index_x_y {get; set;}

        /// Gets or sets the way.
        public short way {get; set;}

        /// Gets or sets the time.
        public uint time {get; set;}
    
    
        /// <summary>
        /// チェックメソッド.
        /// </summary>
        public override bool IsValid()
        {
            // Base fields are checked first, so a failing base check rejects the request before
            // any field of this class is looked at.
            if (!base.IsValid ()) {
                return false;
            }
            // Each bound spans the type's whole range, so these checks leave range alone and only
            // apply whatever else the helper tests under the true flag.
            if (!IsValid_uint(item_template_id, true, uint.MinValue, uint.MaxValue)) {
                return false;
            }
            if (!IsValid_int(item_index_x_y, true, int.MinValue, int.MaxValue)) {
                return false;
            }
            if (!IsValid_short(way, true, short.MinValue, short.MaxValue)) {
                return false;
            }
            if (!IsValid_uint(time, true, uint.MinValue, uint.MaxValue)) {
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
            
            // The separator is added only when the base wrote something, so the result never
            // starts with "&".
            if(builder.Length > 0) builder.Append("&");
            // Numbers are written in their decimal form without escaping. For example,
            // item_template_id 42 and way -1 give "item_template_id=42&...&way=-1".
            builder.Append("item_template_id=" + item_template_id);
            builder.Append("&item_index_x_y=" + item_index_x_y);
            builder.Append("&way=" + way);
            builder.Append("&time=" + time);
            return builder.ToString();
        }

        /// <summary>
        /// パック処理.
        /// </summary>
        public override object[] Pack()
        {
            // Unpack reads these slots by position, so this order must match Unpack exactly.
            // Adding, removing or reordering a field here without doing the same there shifts
            // every later read.
            System.Collections.Generic.List<object> list = new System.Collections.Generic.List<object>();
            list.AddRange(base.Pack ());
            // The value is boxed as its declared type (uint here, short for way), whatever the
            // trailing type note says.
            list.Add(item_template_id); // [int]item_template_id
            list.Add(item_index_x_y); // [int]item_index_x_y
            list.Add(way); // [int]way
            list.Add(time); // [int]time
            return list.ToArray();
        }
    
        /// <summary>
        /// アンパック処理.
        /// </summary>
        public override void Unpack(object[] obj, ref int count)
        {
            // count is a cursor shared with the base. The base consumes its own slots first and
            // leaves count on this class's first slot.
            base.Unpack (obj, ref count);
            item_template_id = System.Convert.ToUInt32(obj[count++]); // [int]item_template_id
            item_index_x_y = System.Convert.ToInt32(obj[count++]); // [int]item_index_x_y
            // Convert.ToInt16 throws OverflowException if the stored value is outside
            // -32768..32767.
            way = System.Convert.ToInt16(obj[count++]); // [int]way
            time = System.Convert.ToUInt32(obj[count++]); // [int]time
        }
    }
}
