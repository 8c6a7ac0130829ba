/*
 * Describes the receive_proceeds request, a ReqApiBase subclass with IsSync false that sends an
 * item template ID, an x,y list index and a time, each validated, serialized and packed after the
 * base class data in that order. Its ConnectPreprocess override also updates running totals in
 * GameDataManager.TotalInfo. It looks up the item's money value through the shop template table.
 */
using System.Collections.Generic;

namespace Talrora.Net
{
	/// <summary>
	/// オブジェクト売却リクエスト
	/// </summary>
	public class ReqReceiveProceeds : ReqApiBase
	{
		/// <summary>
		/// リクエスト名
		/// </summary>
		public override string   ApiName { get { return "receive_proceeds"; } }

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
			item_template_id = System.Convert.ToUInt32(obj[count++]);
			item_index_x_y = System.Convert.ToInt32(obj[count++]);
			time = System.Convert.ToUInt32(obj[count++]);
		}
		/// <summary>
		/// 接続前処理.
		/// </summary>
		protected override void ConnectPreprocess()
		{
			// With no TotalInfo nothing is recorded; otherwise the count rises by one even when
			// the money lookup below finds nothing.
			if (GameDataManager.TotalInfo != null) {
				GameDataManager.TotalInfo.AddReceiveProceedsCount(1);
				tm_shop_info scoreData = TalroraApp.SharedInstance.ItemTemplateManager.Get<tm_shop_info>();
				if (scoreData != null)
				{
					// The uint ID is cast to int for the lookup; in the default unchecked context,
					// an ID above int.MaxValue wraps to a negative key.
					tm_shop_info_list shopInfo = scoreData.Get((int)this.item_template_id);
					if (shopInfo != null)
					{				
						// Adds the shop entry's get_money, so one call raises the count by 1 and
						// the money total by that entry's value, for example 1 and 50 for an entry
						// whose get_money is 50.
						GameDataManager.TotalInfo.AddReceiveProceedsMoney(shopInfo.get_money);
					}
				}
			}
		}
	} // ReqReceiveProceeds
} // Talrora
