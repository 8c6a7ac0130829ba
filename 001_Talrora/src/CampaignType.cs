/// <summary>
/// キャンペーンタイプ
/// </summary>
public enum CampaignType
{
	NONE = 0,
	NORMAL,						//ノーマルキャンペーン
	XPROMOTION, 				//クロスプロモーションキャンペーン
	/// <summary>
	/// ALL takes the implicit value 3, following XPROMOTION at 2.
	/// </summary>
	ALL, 						
}
