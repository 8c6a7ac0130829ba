/*
 * Builds the get_tweet_time_text request, which adds one language_id after the base fields and
 * carries it through validation, form posting and object-array packing.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Talrora.Net
{
	/// <summary>
	/// ツイート定型文生成
	/// </summary>
	public class ReqGetTweetTimeText : ReqApiBase
	{
		public ReqGetTweetTimeText()
			: base()
		{
		}

		/// <summary>
		/// API名を取得します
		/// </summary>
		public override string ApiName { get { return "get_tweet_time_text"; } }

		/// <summary>
		/// 同期切り替え
		/// </summary>
		public override bool IsSync { get { return true; } }

		/// <summary>
		/// IsValid requires this to lie in 0..int.MaxValue, so a negative id makes the request
		/// invalid.
		/// </summary>
		public int language_id { get; set; }

		/// <summary>
		/// 入力値のチェックを行います
		/// </summary>
		public override bool IsValid()
		{
			if (!base.IsValid())
			{
				return false;
			}
			if (!IsValid_int(this.language_id, true, 0, int.MaxValue))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// 送信用文字列に変換します
		/// </summary>
		public override string ToPostData()
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append(base.ToPostData());
			// The separator is added only when the base wrote fields, so an empty base gives just
			// language_id=3 with no leading '&'.
			if (stringBuilder.Length > 0)
			{
				stringBuilder.Append("&");
			}
			stringBuilder.Append("language_id" + "=" + this.language_id);
			return stringBuilder.ToString();
		}

		/// <summary>
		/// パックを行います.
		/// </summary>
		public override object[] Pack()
		{
			List<object> list = new List<object>();
			// Base values go first, and Unpack reads in the same order, so moving this line would
			// misalign count.
			list.AddRange(base.Pack());
			list.Add(this.language_id);
			return list.ToArray();
		}

		/// <summary>
		/// アンパックを行います.
		/// </summary>
		public override void Unpack(object[] obj, ref int count)
		{
			base.Unpack(obj, ref count);
			this.language_id = Convert.ToInt32(obj[count++]);
		}
	}
}
