namespace Talrora.Net
{
	/// <summary>
	/// 紹介系情報の取得
	/// </summary>
	public class ReqGetInviteInfo : ReqApiBase
	{
		public ReqGetInviteInfo()
			: base()
		{
		}

		/// <summary>
		/// API名を取得します
		/// </summary>
		public override string ApiName { get { return "get_invite_info"; } }

		/// <summary>
		/// 同期切り替え
		/// </summary>
		public override bool IsSync { get { return true; } }
	}
}
