/*
 * Describes the register_facebook request, a ReqApiBase subclass with IsSync true that sends one
 * string, facebook_id. The string is passed through EscapeURL for post data and packed as is after
 * the base entries. Unpack reads it back from a UTF-8 byte array.
 */
using System.Collections.Generic;

namespace Talrora.Net
{
	/// <summary>
	/// Facebook 登録 Request
	/// </summary>
	public class ReqRegisterFacebook : ReqApiBase
	{
		/// <summary>
		/// リクエスト名
		/// </summary>
		public override string   ApiName { get { return "register_facebook"; } }

		/// <summary>
		/// trueで同期通信、　falseで非同期通信になります。
		/// </summary>
		public override bool     IsSync  { get { return true; } }

		#region ■メンバー変数
		/// <summary>
		/// facebookのuid
		/// </summary>
		public string facebook_id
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

			if( !IsValid_string( facebook_id	   , true)) return false;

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
				// Only the string value goes through EscapeURL; the key and the "&" separator are
				// written as literal text.
				builder.Append( "facebook_id=" + EscapeURL(facebook_id) );
			

			return builder.ToString();
		}

		/// <summary>
		/// 暗号化用によくつかうObject配列に変換
		/// </summary>
		public override object[] Pack()
		{
			List<object> list = new List<object>();
			list.AddRange(base.Pack());
				list.Add( facebook_id );

			return list.ToArray();
		}

		/// <summary>
		/// 暗号化用によくつかうObject配列から変換
		/// </summary>
		public override void Unpack(object[] obj,ref int count)
		{
			base.Unpack(obj,ref count);
			// Any element other than a byte array, null included, yields an empty string, and
			// count still advances so later reads stay aligned.
			if( obj[count] is byte[] ) {
				facebook_id = System.Text.Encoding.UTF8.GetString (obj[count++] as byte[]);
			} else {
				facebook_id = string.Empty;
				++count;
			}
		}
	} // ReqRegisterFacebook
} // Talrora
