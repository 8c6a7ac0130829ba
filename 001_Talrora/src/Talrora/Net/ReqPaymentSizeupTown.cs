/*
 * Describes the payment_sizeup_town request, a ReqApiBase subclass with IsSync false that carries
 * a size flag and a time. Validation, post-data text and packing all extend the base class result
 * with these two fields, size_flag first, and Unpack reads them back in that order.
 */
using System.Collections.Generic;

namespace Talrora.Net
{
	/// <summary>
	/// 村の大きさアップ Request
	/// </summary>
	public class ReqPaymentSizeupTown : ReqApiBase
{
		/// <summary>
		/// リクエスト名
		/// </summary>
		public override string   ApiName { get { return "payment_sizeup_town"; } }

		/// <summary>
		/// trueで同期通信、　falseで非同期通信になります。
		/// </summary>
		public override bool     IsSync  { get { return false; } }

		#region ■メンバー変数
		/// <summary>
		/// サイズフラグ
		/// </summary>
		public uint size_flag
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

			// Both bounds cover every uint, so neither field is limited beyond what its type
			// already allows.
			if( !IsValid_uint( size_flag	   , true, 0, uint.MaxValue)) return false;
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

			// With an empty base the result is just "size_flag=2&time=..."; otherwise "&" joins it
			// to the base text.
			if( builder.Length > 0 ) builder.Append("&");
			builder.Append( "size_flag=" + size_flag );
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
			list.Add( size_flag );
			list.Add( time );

			return list.ToArray();
		}

		/// <summary>
		/// 暗号化用によくつかうObject配列から変換
		/// </summary>
		public override void Unpack(object[] obj,ref int count)
		{
			base.Unpack(obj,ref count);
			// count must point just past the base's entries, and each read moves it one further.
			size_flag = System.Convert.ToUInt32(obj[count++]);
			time = System.Convert.ToUInt32(obj[count++]);
		}
	} // ReqPaymentSizeupTown
} // Talrora
