using System;
using System.Collections.Generic;
using System.Text;
using MsgPack;
using UnityEngine;
using Talrora.Net;

namespace Talrora.Net
{
	/// <summary>
	/// フレンドの赤の他人タップ
	/// </summary>
	public class ReqFriendTapBonus : ReqApiBase
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="Talrora.Net.ReqFriendTapBonus"/> class.
		/// </summary>
		public ReqFriendTapBonus()
			: base()
		{
		}
		/// <summary>
		/// Gets the name of the API.
		/// </summary>
		/// <value>The name of the API.</value>
		public override string ApiName { get { return "friend_tap_bonus"; } }
		/// <summary>
		/// Gets a value indicating whether this <see cref="Talrora.Net.ReqFriendTapBonus"/> is sync.
		/// </summary>
		/// <value><c>true</c> if is sync; otherwise, <c>false</c>.</value>
		public override bool IsSync { get { return true; } }
		/// <summary>
		/// Gets or sets the target_player_id.
		/// </summary>
		/// <value>The target_player_id.</value>
		public uint target_player_id { get; set; }
		/// <summary>
		/// Gets or sets the item_template_id.
		/// </summary>
		/// <value>The item_template_id.</value>
		public uint item_template_id { get; set; }
		
		/// <summary>
		/// 入力値のチェックを行います
		/// </summary>
		/// <returns>入力値が正常であれば「true」それ以外は「false」を返します</returns>
		public override bool IsValid()
		{
			if (!base.IsValid())
			{
				return false;
			}
			// Both ids accept the full uint range.
			if (!IsValid_uint(this.target_player_id, bRequired: true, 0, uint.MaxValue))
			{
				return false;
			}
			if (!IsValid_uint(this.item_template_id, bRequired: true, 0, uint.MaxValue))
			{
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// 送信用文字列に変換します
		/// </summary>
		/// <returns>送信用文字列</returns>
		public override string ToPostData()
		{
			StringBuilder stringBuilder = new StringBuilder();
			// The base data comes first. The separator is added only when it is non-empty.
			stringBuilder.Append(base.ToPostData());
			if (stringBuilder.Length > 0)
			{
				stringBuilder.Append("&");
			}
			stringBuilder.Append("target_player_id" + "=" + this.target_player_id);
			stringBuilder.Append("&" + "item_template_id" + "=" + this.item_template_id);
			return stringBuilder.ToString();
		}
		
		/// <summary>
		/// パックを行います.
		/// 引き数はデフォルトの要素数で、既に生成されたobject配列です
		/// </summary>
		/// <returns>The Pack result array.</returns>
		public override object[] Pack()
		{
			List<object> list = new List<object>();
			// The order is base, target_player_id, item_template_id. Unpack reads the same way.
			list.AddRange(base.Pack());
			list.Add(this.target_player_id);
			list.Add(this.item_template_id);
			return list.ToArray();
		}
		/// <summary>
		/// アンパックを行います.
		/// </summary>
		/// <param name="obj">unity送信受信用object.</param>
		/// <param name="count">マルチ配列を指定する場合は、次のカウントに指定する必要があります。</param>
		public override void Unpack(object[] obj, ref int count)
		{
			base.Unpack(obj, ref count);
			target_player_id = Convert.ToUInt32(obj[count++]);
			item_template_id = Convert.ToUInt32(obj[count++]);
		}

		/// <summary>
		/// The tap count goes up before the bonus lookup, so it is counted even when no money entry
		/// is found.
		/// </summary>
		protected override void ConnectPreprocess()
		{
			if (GameDataManager.TotalInfo == null) {
				return;
			}
			
			GameDataManager.TotalInfo.AddFriendTapCount(1);

			// Unlike ReqCharacterTapBonus, there is no null check on the app instance before using
			// its template manager.
			var talrora = TalroraApp.SharedInstance;
			var mtm = talrora.ItemTemplateManager;
			var list = mtm.Get<tm_friend_tap_bonus_info>();

			if (list == null) {
				return;
			}

			// Looks up by item_template_id cast to int, using GetFromId rather than Get.
			var info = list.GetFromId((int)item_template_id);
			if (info == null) {
				return;
			}

			var money = info.get_money;
			// Only positive money is added to the totals.
			if (money > 0) {
				GameDataManager.TotalInfo.AddFriendTapMoney(money);
			}
		}
	}
}
