/*
 * Builds the "character_tap_bonus" request, which carries a bonus id and a time and is not sync.
 * The two values go out in the same order as form text in ToPostData and as a positional array in
 * Pack, and Unpack reads them back in that order after the base fields. The ConnectPreprocess
 * override looks the bonus up in the character tap bonus template list and adds its money to
 * GameDataManager.TotalInfo.
 */
using MsgPack;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Talrora.Net
{// ReqCharacterTapBonus
	/// <summary>
	/// キャラボーナスのタップ
	/// </summary>
	public class ReqCharacterTapBonus : ReqApiBase
	{
		public ReqCharacterTapBonus()
			: base()
		{
		}

		/// <summary>
		/// API名を取得します
		/// </summary>
		public override string ApiName { get { return "character_tap_bonus"; } }

		/// <summary>
		/// 同期切り替え
		/// </summary>
		public override bool IsSync { get { return false; } }

		/// <summary>
		/// キャラボーナスID
		/// </summary>
		/// <value>The bonus_id.</value>
		public uint bonus_id { get; set; }
		/// <summary>
		/// 時刻
		/// </summary>
		/// <value>The time.</value>
		public uint time { get; set; }
		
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
			if (!IsValid_uint(this.bonus_id, bRequired: true, 0, uint.MaxValue))
			{
				return false;
			}
			if (!IsValid_uint(this.time, bRequired: true, 0, uint.MaxValue))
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
			stringBuilder.Append(base.ToPostData());
			// The "&" goes in only when the base wrote fields, so with an empty base, bonus_id 5
			// and time 100 the result is "bonus_id=5&time=100".
			if (stringBuilder.Length > 0)
			{
				stringBuilder.Append("&");
			}
			stringBuilder.Append("bonus_id" + "=" + this.bonus_id);
			stringBuilder.Append("&" + "time" + "=" + this.time);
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
			list.AddRange(base.Pack());
			list.Add(this.bonus_id);
			list.Add(this.time);
			return list.ToArray();
		}
		/// <summary>
		/// アンパックを行います.
		/// </summary>
		/// <param name="obj">unity送信受信用object.</param>
		/// <param name="count">マルチ配列を指定する場合は、次のカウントに指定する必要があります。</param>
		public override void Unpack(object[] obj, ref int count)
		{
			// count is passed by ref: if base.Unpack leaves it at 2, bonus_id comes from slot 2,
			// time from slot 3, and count ends at 4 for the next reader.
			base.Unpack(obj, ref count);
			bonus_id = Convert.ToUInt32(obj[count++]);
			time = Convert.ToUInt32(obj[count++]);
		}

		protected override void ConnectPreprocess()
		{
			// A missing total, app, template list or entry ends this step with nothing added.
			if (GameDataManager.TotalInfo == null) {
				return;
			}
			var talrora = TalroraApp.SharedInstance;
			if (talrora == null) {
				return;
			}
			var mtm = talrora.ItemTemplateManager;
			var list = mtm.Get<tm_character_tap_bonus_info>();
			
			if (list == null) {
				return;
			}
			
			var info = list.Get((int)bonus_id);
			if (info == null) {
				return;
			}
			
			var money = info.get_money;
			// A zero amount leaves the totals unchanged.
			if (money > 0) {
				GameDataManager.TotalInfo.AddCharacterTapMoney(money);
			}
		}
	}
}
