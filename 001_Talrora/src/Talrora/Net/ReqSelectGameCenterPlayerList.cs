/*
 * Describes the select_game_center_player_list request, a ReqApiBase subclass with IsSync true
 * that carries one string, game_center_ids. ToPostData passes it through EscapeURL after the base
 * text, and Pack appends it to the base entries. Unpack restores it from a UTF-8 byte array.
 */
using System.Collections.Generic;

namespace Talrora.Net
{
	/// <summary>
	/// GameCenterで出会ったプレイヤーリスト Request
	/// </summary>
	public class ReqSelectGameCenterPlayerList : ReqApiBase
	{
		/// <summary>
		/// リクエスト名
		/// </summary>
		public override string   ApiName { get { return "select_game_center_player_list"; } }

		/// <summary>
		/// trueで同期通信、　falseで非同期通信になります。
		/// </summary>
		public override bool     IsSync  { get { return true; } }

		#region ■メンバー変数
		/// <summary>
		/// gameCenterのuid
		/// </summary>
		public string game_center_ids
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

			if( !IsValid_string( game_center_ids	   , true)) return false;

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
				// Only the value is passed to EscapeURL; with an empty base the text begins
				// directly with "game_center_ids=".
				builder.Append( "game_center_ids=" + EscapeURL(game_center_ids) );
			

			return builder.ToString();
		}

		/// <summary>
		/// 暗号化用によくつかうObject配列に変換
		/// </summary>
		public override object[] Pack()
		{
			List<object> list = new List<object>();
			list.AddRange(base.Pack());
				list.Add( game_center_ids );

			return list.ToArray();
		}

		/// <summary>
		/// 暗号化用によくつかうObject配列から変換
		/// </summary>
		public override void Unpack(object[] obj,ref int count)
		{
			base.Unpack(obj,ref count);
			// Only a byte[] element is decoded. Any other value, such as null, gives an empty
			// string while count still moves one slot, so the reads that follow stay aligned.
			if( obj[count] is byte[] ) {
				game_center_ids = System.Text.Encoding.UTF8.GetString (obj[count++] as byte[]);
			} else {
				game_center_ids = string.Empty;
				++count;
			}
		}
	} // ReqSelectGameCenterPlayerList
} // Talrora
