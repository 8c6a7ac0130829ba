/*
 * Keeps the header HUD (level, experience bar and percent, name, money, tickets) in sync with
 * GameDataManager. Start subscribes the setters to its change delegates and then fills the initial
 * values. OnDestroy unsubscribes them, so a destroyed scene no longer reacts to updates.
 */
using UnityEngine;
using Talrora;
using Talrora.Net;

public class PlayerInfoController : MonoBehaviour {
	//--- コンポーネント公開変数 ---
	public UISysFontLabel	labelLevel;
	public UISlider			expBar;
	public UISysFontLabel	labelPlayerName;
	public UISysFontLabel	labelExpPercent;
	public UISysFontLabel	labelMoney;
	public UISysFontLabel	labelTicket;

	void Start()
	{
		// 各種更新ハンドラ登録
		GameDataManager.ChangeExpDelegate += SetExp;
		GameDataManager.ChangeMoneyDelegate += SetMoney;
		GameDataManager.ChangeTicketDelegate += SetTicket;
		GameDataManager.LevelupDelegate += SetLevel;
		
		// プレイヤー名
		labelPlayerName.Text = GameDataManager.PlayerInfo.player_name;
		// FontName is cleared after the player's name is assigned.
		labelPlayerName.FontName = string.Empty;
		
		// 各種初期値
		SetLevel();
		SetExp();
		SetMoney();
		SetTicket();
	}
	
	void OnDestroy()
	{
		// 破棄対象オブジェクトにアタッチされている場合
		// Fade中等に破棄されるシーンがDestroyの直前に更新されても反応しない様にする為
		GameDataManager.ChangeExpDelegate -= SetExp;
		GameDataManager.ChangeMoneyDelegate -= SetMoney;
		GameDataManager.ChangeTicketDelegate -= SetTicket;
		GameDataManager.LevelupDelegate -= SetLevel;
	}
	
	/// <summary>
	/// 経験値の更新.
	/// </summary>
	void SetExp()
	{
		// A disabled component ignores the update, and this class does not refresh the value when
		// it is re-enabled.
		if(!enabled){
			return;
		}
		
		// 計算式
		roc_town_info	info	= GameDataManager.TownInfo;
		// Subtracting as long lets next_exp at or below base_exp give a max of zero or less, which
		// selects the Max branch.
		long	max	= (long)info.next_exp - (long)info.base_exp;
		if(max > 0) {
			// E.g. base 100, next 200 and experience 150 give a rate of 0.5 and a label of 50%.
			float	rate	= Mathf.Clamp01( (float)(info.experience - info.base_exp) / max );
			expBar.sliderValue	= rate;
			// The percent is capped at 99, so a rate of 0.999 still shows 99% rather than 100%.
			int	nPercent = (int)Mathf.Clamp( rate * 100.0f, 0, 99 );
			labelExpPercent.Text = nPercent.ToString() + "%";
			
		} else {
			expBar.sliderValue	= 0;
			labelExpPercent.Text = "Max";	// 最大
		}
	}
	
	/// <summary>
	/// レベルの更新.
	/// </summary>
	void SetLevel()
	{
		if(!enabled){
			return;
		}

		roc_town_info	info	= GameDataManager.TownInfo;
		labelLevel.Text	= info.level.ToString();
	}
	
	/// <summary>
	/// お金の更新.
	/// </summary>
	void SetMoney()
	{
		if(!enabled){
			return;
		}

		roc_player_info	info	= GameDataManager.PlayerInfo;
		labelMoney.Text	= info.money.ToString();
	}
	
	/// <summary>
	/// チケットの更新.
	/// </summary>
	void SetTicket()
	{
		if(!enabled){
			return;
		}

		roc_player_info	info	= GameDataManager.PlayerInfo;
		labelTicket.Text	= info.total_ticket.ToString();
	}
}
