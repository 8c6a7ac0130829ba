/*
 * Describes the payment_receive_proceeds request, a ReqApiBase subclass with IsSync false that
 * carries an item template ID, an x,y list index and a time. IsValid, ToPostData and Pack each
 * defer to the base class first and then handle those three fields in the same order. Unpack reads
 * the fields back in that order, starting from the cursor the base leaves behind.
 */
using System.Collections.Generic;

namespace Talrora.Net
{
	/// <summary>
	/// オブジェクト売却リクエスト
	/// </summary>
	public class ReqPaymentReceiveProceeds : ReqApiBase
{
		/// <summary>
		/// リクエスト名
		/// </summary>
		public override string   ApiName { get { return "payment_receive_proceeds"; } }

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

			// The bounds cover every uint and int value, so these three checks set no range limit
			// of their own.
			if( !IsValid_uint( item_template_id	   , true, 0, uint.MaxValue)) return false;
			if( !IsValid_int( item_index_x_y	   , true, int.MinValue, int.MaxValue)) return false;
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

			// The separator is skipped when the base wrote nothing, so the string never begins
			// with "&".
			if( builder.Length > 0 ) builder.Append("&");
			builder.Append( "item_template_id=" + item_template_id );
			builder.Append( "&item_index_x_y=" + item_index_x_y );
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
			list.Add( time );

			return list.ToArray();
		}

		/// <summary>
		/// 暗号化用によくつかうObject配列から変換
		/// </summary>
		public override void Unpack(object[] obj,ref int count)
		{
			base.Unpack(obj,ref count);
			// Each read increments count, leaving it one past time for any caller that keeps
			// reading the same array.
			item_template_id = System.Convert.ToUInt32(obj[count++]);
			item_index_x_y = System.Convert.ToInt32(obj[count++]);
			time = System.Convert.ToUInt32(obj[count++]);
		}
	} // ReqPaymentReceiveProceeds
} // Talrora
