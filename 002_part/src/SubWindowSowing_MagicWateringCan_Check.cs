/*
 * Drives the magic watering can checkbox. It hides itself when ticket_piece is 0 or
 * TutorialCompletion.PlayFlag is true. It exposes IsUseMagicCan, which SubWindowSowing reads when
 * a seed is chosen, and passes each toggle to SubWindowSowing.OnCheckMagicWateringCan so the rows
 * redraw their grow times.
 */
using UnityEngine;
using Talrora;
using Talrora.Net;

public class SubWindowSowing_MagicWateringCan_Check : MonoBehaviour
{
	public bool IsUseMagicCan
	{ get; private set; }

	public UICheckbox	checkbox;
	public UISysFontLabel	labelMagRest;
	public UISysFontLabel	labelMagRestNum;

	SubWindowSowing	subWindowSowing;

	void Start()
	{
		// 魔法のじょうろ使用チェックボックス
		IsUseMagicCan = false;
		checkbox.isChecked = false;

		if (GameDataManager.PlayerInfo.ticket_piece == 0  ||  TutorialCompletion.PlayFlag()) {	// 魔法のじょうろの回数が0なら非表示
			gameObject.SetActiveRecursively(false);
		} else {
			// 残り使用回数表記
			labelMagRestNum.Text = GameDataManager.PlayerInfo.ticket_piece.ToString();
			labelMagRest.Text = string.Format(Localization.instance.Get("GARDENING_008"), 10);	// 10はビジネス（本当は本ソースにこの値は書きたくないのだが・・・）
		}
	}

	public void SetWindow(SubWindowSowing sws)
	{
		subWindowSowing = sws;
	}

	// 魔法のじょうろ使用チェック
	void	OnActivateWateringCanCheck (bool bCheck)
	{
		// Stored before relaying. SetWindow runs only after the atlas loads, so earlier toggles
		// update only this flag.
		IsUseMagicCan = bCheck;

		if(subWindowSowing != null) {
			subWindowSowing.OnCheckMagicWateringCan(bCheck);
		}
	}
}
