/*
 * Describes the receive_present_decoration request, a ReqApiBase subclass with IsSync true that
 * sends a player item index, an item template ID, a decoration ID and an old decoration ID.
 * IsValid checks the base class first and then each field. ToPostData, Pack and Unpack all place
 * the fields after the base class data in one order: item_index, item_template_id, decoration_id,
 * old_decoration_id.
 */
using System.Collections.Generic;

namespace Talrora.Net
{
	/// <summary>
	/// プレゼントデコレーションを受け取る Request
	/// </summary>
	public class ReqReceivePresentDecoration : ReqApiBase
{
		/// <summary>
		/// リクエスト名
		/// </summary>
		public override string   ApiName { get { return "receive_present_decoration"; } }

		/// <summary>
		/// trueで同期通信、　falseで非同期通信になります。
		/// </summary>
		public override bool     IsSync  { get { return true; } }

		#region ■メンバー変数
		/// <summary>
		/// プレイヤーアイテムインデックス
		/// </summary>
		public int item_index
		{
			get;set;
		}

		/// <summary>
		/// アイテムテンプレートのトップID
		/// </summary>
		public uint item_template_id
		{
			get;set;
		}

		/// <summary>
		/// デコレーションID
		/// </summary>
		public uint decoration_id
		{
			get;set;
		}

		/// <summary>
		/// 古いデコレーションID
		/// </summary>
		public uint old_decoration_id
		{
			// Sent next to decoration_id as a separate value; nothing here relates or compares the
			// two.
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

			if( !IsValid_int( item_index	   , true, int.MinValue, int.MaxValue)) return false;
			if( !IsValid_uint( item_template_id	   , true, 0, uint.MaxValue)) return false;
			// Both decoration IDs are bounded by 0 and uint.MaxValue, so an old_decoration_id of 0
			// is within range like any other value.
			if( !IsValid_uint( decoration_id	   , true, 0, uint.MaxValue)) return false;
			if( !IsValid_uint( old_decoration_id	   , true, 0, uint.MaxValue)) return false;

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
			// With base "a=1" and the values 4, 9, 20 and 15, this yields
			// "a=1&item_index=4&item_template_id=9&decoration_id=20&old_decoration_id=15".
			builder.Append( "item_index=" + item_index );
			builder.Append( "&item_template_id=" + item_template_id );
			builder.Append( "&decoration_id=" + decoration_id );
			builder.Append( "&old_decoration_id=" + old_decoration_id );
			

			return builder.ToString();
		}

		/// <summary>
		/// 暗号化用によくつかうObject配列に変換
		/// </summary>
		public override object[] Pack()
		{
			List<object> list = new List<object>();
			list.AddRange(base.Pack());
			list.Add( item_index );
			list.Add( item_template_id   );
			list.Add( decoration_id );
			list.Add( old_decoration_id );

			return list.ToArray();
		}

		/// <summary>
		/// 暗号化用によくつかうObject配列から変換
		/// </summary>
		public override void Unpack(object[] obj,ref int count)
		{
			base.Unpack(obj,ref count);
			// Mirrors Pack element for element; count ends four past where base.Unpack left it.
			item_index = System.Convert.ToInt32(obj[count++]);
			item_template_id = System.Convert.ToUInt32(obj[count++]);
			decoration_id = System.Convert.ToUInt32(obj[count++]);
			old_decoration_id = System.Convert.ToUInt32(obj[count++]);
		}
	} // ReqReceivePresentDecoration
} // Talrora
