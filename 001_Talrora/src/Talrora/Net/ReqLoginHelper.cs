/*
 * Sends udid logins and records the last successful one in static fields, so it can be replayed
 * and checked against the JST day boundary.
 */
using System;
using UnityEngine;
using MeldavelMC.Unity;

namespace Talrora.Net
{
	/// <summary>
	/// ログインリクエストの送信と、最後のログインの記録
	/// </summary>
	public static class ReqLoginHelper
	{
		/// <summary>
		/// 最後に成功したログインの種類（None:未ログイン）
		/// </summary>
		public static TalroraLoginType LastLoginType = TalroraLoginType.None;

		static string lastUdid;
		static ulong lastLoginTime;

		/// <summary>
		/// udidでログインする。成功すると最後のログインとして記録する
		/// </summary>
		public static ReqApiBase LoginByUdid(string udid, Action<bool, TalroraNetResponse> didLoad)
		{
			var req = (ReqLoginPlayerUdid)TalroraNetCommand.REQ_LOGIN_PLAYER_UDID.ToRequest();
			req.udid = udid;
			req.language = ((int)NCLanguageHelper.GetCurrentLanguage()).ToString();
			req.device = SystemInfo.deviceModel;
			req.Connect((IsError, res) =>
			{
				if (!IsError)
				{
					// State is updated before didLoad runs, so the callback already sees the new
					// login, and a failed login keeps the earlier record.
					LastLoginType = TalroraLoginType.Udid;
					lastUdid = udid;
					lastLoginTime = MCSystem.GetUnixTimeNow();
				}
				if (didLoad != null)
					didLoad(IsError, res);
			});
			return req;
		}

		/// <summary>
		/// 最後に成功したログインをやり直す。ログインしていなければnull
		/// </summary>
		public static ReqApiBase LoginByLastLogin()
		{
			if (LastLoginType == TalroraLoginType.Udid)
				return LoginByUdid(lastUdid, null);
			return null;
		}

		/// <summary>
		/// ログイン後に日付が変わっていれば再ログインが必要（日付の区切りはScene_News.IsShowNewsと同じUTC+9）
		/// </summary>
		public static bool IsNeedRelogin()
		{
			if (LastLoginType == TalroraLoginType.None)
				return false;
			const ulong DAY = 60 * 60 * 24;
			const ulong JST = 60 * 60 * 9;
			// Adding 9 hours and dividing by 86400 gives a JST day number. A login at 14:59 UTC is
			// 23:59 JST, and a check at 15:01 UTC falls on the next day, so this returns true.
			return (MCSystem.GetUnixTimeNow() + JST) / DAY != (lastLoginTime + JST) / DAY;
		}
	}
}
