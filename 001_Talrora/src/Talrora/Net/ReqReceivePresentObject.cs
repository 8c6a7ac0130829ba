/*
 * Describes the receive_present_object request, a ReqApiBase subclass with IsSync true whose
 * fields are a player item index, an item template ID, an x,y list index and a way value.
 * Validation checks the base and then the fields in turn. ToPostData, Pack and Unpack all place
 * the four fields after the base class data in the same order.
 */
using System.Collections.Generic;

namespace Talrora.Net
{
	/// <summary>
	/// プレゼントオブジェクトを受け取る Request
	/// </summary>
	public class ReqReceivePresentObject : ReqApiBase
	{
		/// <summary>
		/// リクエスト名
		/// </summary>
		public override string   ApiName { get { return "receive_present_object"; } }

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
		/// プレイヤーアイテム一覧のx,y指定インデックス
		/// </summary>
		public int item_index_x_y
		{
			get;set;
		}

		/// <summary>
		/// 村での向き
		/// </summary>
		public short way
		{
			// Stored as a short, so Unpack narrows the incoming element with Convert.ToInt16.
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

			// Each check returns false at once on failure, so later fields are not examined; every
			// bound here spans its field's whole type.
			if( !IsValid_int( item_index	   , true, int.MinValue, int.MaxValue)) return false;
			if( !IsValid_uint( item_template_id	   , true, 0, uint.MaxValue)) return false;
			if( !IsValid_int( item_index_x_y	   , true, int.MinValue, int.MaxValue)) return false;
			if( !IsValid_short( way	   , true, short.MinValue, short.MaxValue)) return false;

			return true;
		}

		/// <summary>
		/// オプションごとのポストデータ取得
		/// </summary>
		public override string ToPostData()
		{
			System.Text.StringBuilder builder = new System.Text.StringBuilder();
			builder.Append(base.ToPostData());

			// The separator is appended only when the base wrote something, so the text never
			// starts with "&".
			if( builder.Length > 0 ) builder.Append("&");
			builder.Append( "item_index=" + item_index );
			builder.Append( "&item_template_id=" + item_template_id );
			builder.Append( "&item_index_x_y=" + item_index_x_y );
			builder.Append( "&way=" + way );
			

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
			list.Add( item_index_x_y );
			list.Add( way );

			return list.ToArray();
		}

		/// <summary>
		/// 暗号化用によくつかうObject配列から変換
		/// </summary>
		public override void Unpack(object[] obj,ref int count)
		{
			base.Unpack(obj,ref count);
			// The reads continue from the index that base.Unpack left in count, in the order Pack
			// wrote them.
			item_index = System.Convert.ToInt32(obj[count++]);
			item_template_id = System.Convert.ToUInt32(obj[count++]);
			item_index_x_y = System.Convert.ToInt32(obj[count++]);
			way = System.Convert.ToInt16(obj[count++]);
		}
	} // ReqReceivePresentObject
} // Talrora
