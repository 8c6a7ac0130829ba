/*
 * Describes the select_facebook_player_list request, a ReqApiBase subclass with IsSync true that
 * sends one string, facebook_ids. The string goes through EscapeURL in post data and is added
 * unchanged to the packed array after the base entries. Unpack decodes it from UTF-8 bytes.
 */
using System.Collections.Generic;

namespace Talrora.Net
{
	/// <summary>
	/// フェイスブックで出会ったプレイヤーリスト Request
	/// </summary>
	public class ReqSelectFacebookPlayerList : ReqApiBase
{
		/// <summary>
		/// リクエスト名
		/// </summary>
		public override string   ApiName { get { return "select_facebook_player_list"; } }

		/// <summary>
		/// trueで同期通信、　falseで非同期通信になります。
		/// </summary>
		public override bool     IsSync  { get { return true; } }

		#region ■メンバー変数
		/// <summary>
		/// facebookのuid
		/// </summary>
		public string facebook_ids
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

			if( !IsValid_string( facebook_ids	   , true)) return false;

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
				// facebook_ids is escaped as one value, whatever list of IDs it holds, and the key
				// stays literal.
				builder.Append( "facebook_ids=" + EscapeURL(facebook_ids) );
			

			return builder.ToString();
		}

		/// <summary>
		/// 暗号化用によくつかうObject配列に変換
		/// </summary>
		public override object[] Pack()
		{
			List<object> list = new List<object>();
			list.AddRange(base.Pack());
				list.Add( facebook_ids );

			return list.ToArray();
		}

		/// <summary>
		/// 暗号化用によくつかうObject配列から変換
		/// </summary>
		public override void Unpack(object[] obj,ref int count)
		{
			base.Unpack(obj,ref count);
			// An element that is not a byte[] leaves facebook_ids empty but still consumes one
			// slot.
			if( obj[count] is byte[] ) {
				facebook_ids = System.Text.Encoding.UTF8.GetString (obj[count++] as byte[]);
			} else {
				facebook_ids = string.Empty;
				++count;
			}
		}
	} // ReqSelectFacebookPlayerList
} // Talrora
