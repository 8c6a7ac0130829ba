/*
 * Describes the pop_object request, a ReqApiBase subclass with IsSync false whose fields are an
 * item template ID, an x,y list index, a way value and a time. IsValid checks the base before the
 * fields. ToPostData and Pack each add the fields after the base output in the same order, and
 * Unpack consumes them from the shared cursor in that order too.
 */
using System.Collections.Generic;

namespace Talrora.Net
{
	/// <summary>
	/// オブジェクトを出す Request
	/// </summary>
	public class ReqPopObject : ReqApiBase
{
		/// <summary>
		/// リクエスト名
		/// </summary>
		public override string   ApiName { get { return "pop_object"; } }

		/// <summary>
		/// trueで同期通信、　falseで非同期通信になります。
		/// </summary>
		public override bool     IsSync  { get { return false; } }

		#region ■メンバー変数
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
		/// オブジェクトが上に出てくるか、下に出てくるか
		/// </summary>
		public short way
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

			if( !IsValid_uint( item_template_id	   , true, 0, uint.MaxValue)) return false;
			if( !IsValid_int( item_index_x_y	   , true, int.MinValue, int.MaxValue)) return false;
			// way is a short checked against short.MinValue and short.MaxValue, so any value, such
			// as -1 or 1, is within range.
			if( !IsValid_short( way	   , true, short.MinValue, short.MaxValue)) return false;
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

			// The separator is added only after non-empty base text, so base "a=1" with
			// item_template_id 3 gives "a=1&item_template_id=3&...", and an empty base yields no
			// leading "&".
			if( builder.Length > 0 ) builder.Append("&");
			builder.Append( "item_template_id=" + item_template_id );
			builder.Append( "&item_index_x_y=" + item_index_x_y );
			builder.Append( "&way=" + way );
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
			list.Add( item_template_id );
			list.Add( item_index_x_y   );
			list.Add( way );
			list.Add( time );

			return list.ToArray();
		}

		/// <summary>
		/// 暗号化用によくつかうObject配列から変換
		/// </summary>
		public override void Unpack(object[] obj,ref int count)
		{
			base.Unpack(obj,ref count);
			item_template_id = System.Convert.ToUInt32(obj[count++]);
			item_index_x_y = System.Convert.ToInt32(obj[count++]);
			// Convert.ToInt16 throws OverflowException when the element lies outside the short
			// range, for example 40000.
			way = System.Convert.ToInt16(obj[count++]);
			time = System.Convert.ToUInt32(obj[count++]);
		}
	} // ReqPopObject
} // Talrora
