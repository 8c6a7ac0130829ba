namespace Talrora.Net
{
	/// <summary>
	/// 最後に成功したログインの種類
	/// </summary>
	public enum TalroraLoginType
	{
		None,	// 未ログイン
		Udid,	// login_player_udid
	}
}
