/*
 * Describes the select_twitter_player_list request, a ReqApiBase subclass with IsSync true that
 * has one string field, twitter_ids. The field is escaped with EscapeURL for post data and
 * appended as is to the packed array after the base entries. Unpack decodes it from UTF-8 bytes.
 */
using System.Collections.Generic;

namespace Talrora.Net
{
	/// <summary>
	/// Twitterで出会ったプレイヤーリスト Request
	/// </summary>
	public class ReqSelectTwitterPlayerList : ReqApiBase
	{
		/// <summary>
		/// リクエスト名
		/// </summary>
		public override string   ApiName { get { return "select_twitter_player_list"; } }

		/// <summary>
		/// trueで同期通信、　falseで非同期通信になります。
		/// </summary>
		public override bool     IsSync  { get { return true; } }

		#region ■メンバー変数
		/// <summary>
		/// twitterのuid
		/// </summary>
		public string twitter_ids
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

			if( !IsValid_string( twitter_ids	   , true)) return false;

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
				// The key is literal, and only twitter_ids passes through EscapeURL; a non-empty
				// base is joined to it with "&".
				builder.Append( "twitter_ids=" + EscapeURL(twitter_ids) );
			

			return builder.ToString();
		}

		/// <summary>
		/// 暗号化用によくつかうObject配列に変換
		/// </summary>
		public override object[] Pack()
		{
			List<object> list = new List<object>();
			list.AddRange(base.Pack());
				list.Add( twitter_ids );

			return list.ToArray();
		}

		/// <summary>
		/// 暗号化用によくつかうObject配列から変換
		/// </summary>
		public override void Unpack(object[] obj,ref int count)
		{
			base.Unpack(obj,ref count);
			// If the element is not a byte array, twitter_ids is set to empty and ++count skips
			// it, matching the one-slot advance of the decode branch.
			if( obj[count] is byte[] ) {
				twitter_ids = System.Text.Encoding.UTF8.GetString (obj[count++] as byte[]);
			} else {
				twitter_ids = string.Empty;
				++count;
			}
		}
	} // ReqSelectTwitterPlayerList
} // Talrora
