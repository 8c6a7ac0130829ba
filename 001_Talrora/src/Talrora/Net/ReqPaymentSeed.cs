/*
 * Describes the payment_seed request, a ReqApiBase subclass with IsSync false that carries an item
 * template ID, an x,y list index, a seed ID, an exchange flag and a time. IsValid applies the base
 * checks and then one check per field. ToPostData and Pack append the five fields after the base
 * output in one order, and Unpack consumes them in that same order.
 */
using System.Collections.Generic;

namespace Talrora.Net
{
	/// <summary>
	/// 種を買う Request
	/// </summary>
	public class ReqPaymentSeed : ReqApiBase
{
		/// <summary>
		/// リクエスト名
		/// </summary>
		public override string   ApiName { get { return "payment_seed"; } }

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
		/// TemplateID
		/// </summary>
		public uint seed_id
		{
			get;set;
		}

		/// <summary>
		/// 交換フラグ生存時間
		/// </summary>
		public uint exchange_flag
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
			if( !IsValid_uint( seed_id	   , true, 0, uint.MaxValue)) return false;
			// exchange_flag is checked against the bounds 0 and 1, while every other field's
			// bounds span its whole type.
			if( !IsValid_uint( exchange_flag	   , true, 0, 1)) return false;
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
			// Field order matches Pack; with base "a=1", seed_id 12 and exchange_flag 1, the tail
			// reads "...&seed_id=12&exchange_flag=1&time=...".
			builder.Append( "item_template_id=" + item_template_id );
			builder.Append( "&item_index_x_y=" + item_index_x_y );
			builder.Append( "&seed_id=" + seed_id );
			builder.Append( "&exchange_flag=" + exchange_flag );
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
			list.Add( seed_id );
			list.Add( exchange_flag );
			list.Add( time );

			return list.ToArray();
		}

		/// <summary>
		/// 暗号化用によくつかうObject配列から変換
		/// </summary>
		public override void Unpack(object[] obj,ref int count)
		{
			base.Unpack(obj,ref count);
			// Five elements are consumed after the base's, each read advancing count; reordering
			// these lines without changing Pack would assign values to the wrong fields.
			item_template_id = System.Convert.ToUInt32(obj[count++]);
			item_index_x_y = System.Convert.ToInt32(obj[count++]);
			seed_id = System.Convert.ToUInt32(obj[count++]);
			exchange_flag = System.Convert.ToUInt32(obj[count++]);
			time = System.Convert.ToUInt32(obj[count++]);
		}
	} // ReqPaymentSeed
} // Talrora
