/*
 * Describes the quest_clear request, a ReqApiBase subclass with IsSync false that sends a quest ID
 * and a time. IsValid, ToPostData and Pack each build on the base class result and add quest_id
 * before time. Unpack reads the two values back in that order.
 */
using System.Collections.Generic;

namespace Talrora.Net
{
	/// <summary>
	/// クエストクリア Request
	/// </summary>
	public class ReqQuestClear : ReqApiBase
{
		/// <summary>
		/// リクエスト名
		/// </summary>
		public override string   ApiName { get { return "quest_clear"; } }

		/// <summary>
		/// trueで同期通信、　falseで非同期通信になります。
		/// </summary>
		public override bool     IsSync  { get { return false; } }

		#region ■メンバー変数
		/// <summary>
		/// クエストトップID
		/// </summary>
		public uint quest_id
		{
			get;set;
		}

		/// <summary>
		/// タイム
		/// </summary>
		public uint time
		{
			get;set;
		}
		#endregion

		/// <summary>
		/// パラメーターのチェック
		/// true:正常値
		/// </summary>
		public override bool IsValid()
		{
			if( !base.IsValid() ) return false;

			// quest_id and time are checked with bounds that span every uint value, and only after
			// the base check has passed.
			if( !IsValid_uint( quest_id	   , true, 0, uint.MaxValue)) return false;
			if( !IsValid_uint( time	   , true, 0, uint.MaxValue)) return false;

			return true;
		}

		/// <summary>
		/// オプションごとのポストデータ取得
		/// </summary>
		public override string ToPostData()
		{
			System.Text.StringBuilder builder = new System.Text.StringBuilder();
			builder.Append(base.ToPostData());

			if( builder.Length > 0 ) builder.Append("&");
			// For quest_id 5 and time 100 with an empty base, this yields "quest_id=5&time=100".
			builder.Append( "quest_id=" + quest_id );
			builder.Append( "&time=" + time );
			

			return builder.ToString();
		}

		/// <summary>
		/// 暗号化用によくつかうObject配列に変換
		/// </summary>
		public override object[] Pack()
		{
			List<object> list = new List<object>();
			list.AddRange(base.Pack());
			list.Add( quest_id );
			list.Add( time );

			return list.ToArray();
		}

		/// <summary>
		/// 暗号化用によくつかうObject配列から変換
		/// </summary>
		public override void Unpack(object[] obj,ref int count)
		{
			base.Unpack(obj,ref count);
			// count is shared with base.Unpack, so these two reads pick up right after the base's
			// elements.
			quest_id = System.Convert.ToUInt32(obj[count++]);
			time = System.Convert.ToUInt32(obj[count++]);
		}
	} // ReqQuestClear
} // Talrora
