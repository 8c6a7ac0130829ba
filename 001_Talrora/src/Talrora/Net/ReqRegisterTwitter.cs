/*
 * Describes the register_twitter request, a ReqApiBase subclass with IsSync true that carries a
 * single string, twitter_id. ToPostData passes it through EscapeURL, Pack adds it after the base
 * entries, and Unpack decodes it from a UTF-8 byte array.
 */
using System.Collections.Generic;

namespace Talrora.Net
{
	/// <summary>
	/// Twitter 登録 Request
	/// </summary>
	public class ReqRegisterTwitter : ReqApiBase
	{
		/// <summary>
		/// リクエスト名
		/// </summary>
		public override string   ApiName { get { return "register_twitter"; } }

		/// <summary>
		/// trueで同期通信、　falseで非同期通信になります。
		/// </summary>
		public override bool     IsSync  { get { return true; } }

		#region ■メンバー変数
		/// <summary>
		/// twitterのuid
		/// </summary>
		public string twitter_id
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

			if( !IsValid_string( twitter_id	   , true)) return false;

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
				// The value, not the key, passes through EscapeURL before it joins the form text.
				builder.Append( "twitter_id=" + EscapeURL(twitter_id) );
			

			return builder.ToString();
		}

		/// <summary>
		/// 暗号化用によくつかうObject配列に変換
		/// </summary>
		public override object[] Pack()
		{
			List<object> list = new List<object>();
			list.AddRange(base.Pack());
				list.Add( twitter_id );

			return list.ToArray();
		}

		/// <summary>
		/// 暗号化用によくつかうObject配列から変換
		/// </summary>
		public override void Unpack(object[] obj,ref int count)
		{
			base.Unpack(obj,ref count);
			// Only a byte[] element is decoded as UTF-8. For anything else, including null,
			// twitter_id becomes empty, and ++count moves the cursor one element further, just as
			// the decode branch does.
			if( obj[count] is byte[] ) {
				twitter_id = System.Text.Encoding.UTF8.GetString (obj[count++] as byte[]);
			} else {
				twitter_id = string.Empty;
				++count;
			}
		}
	} // ReqRegisterTwitter
} // Talrora
