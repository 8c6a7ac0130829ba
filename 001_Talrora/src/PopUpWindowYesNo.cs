/*
 * A Yes/No popup with the same flow as the two-button window. Awake names DidTapYes and DidTapNo
 * as the handlers for its two UIButtonMessage components. Start saves UICamera.allowInput and
 * forces it to true. Either tap clears both handler names, restores the saved flag, runs its
 * delegate when set, and destroys the window.
 */
using UnityEngine;

/// <summary>
/// UIButtonMessageを使用してください.
/// </summary>
public class PopUpWindowYesNo : MonoBehaviour
{
	public UIButtonMessage YesButtonMessage;
	public UIButtonMessage NoButtonMessage;
	public UISysFontLabel Message;
	public System.Action DidTapYesButtonDelegate;
	public System.Action DidTapNoButtonDelegate;
	
	public bool bForceNormalFont;
	
	bool bSaveAllowInput;

	// Use this for initialization
	public void Awake()
	{
		this.YesButtonMessage.target = this.gameObject;
		this.YesButtonMessage.functionName = "DidTapYes";

		this.NoButtonMessage.target = this.gameObject;
		this.NoButtonMessage.functionName = "DidTapNo";
	}
	
	void DidTapYes()
	{
		// Clearing both names is what keeps one popup from answering twice, for example Yes and
		// then No in quick succession.
		this.YesButtonMessage.functionName = null;
		this.NoButtonMessage.functionName = null;
		// This puts back the value Start saved, so this must not run before Start.
		UICamera.allowInput = this.bSaveAllowInput;
		if (this.DidTapYesButtonDelegate != null)
			this.DidTapYesButtonDelegate();
		Destroy(this.gameObject);
	}

	void DidTapNo()
	{
		this.YesButtonMessage.functionName = null;
		this.NoButtonMessage.functionName = null;
		UICamera.allowInput = this.bSaveAllowInput;
		if (this.DidTapNoButtonDelegate != null)
			this.DidTapNoButtonDelegate();
		Destroy(this.gameObject);
	}
	
	/// <summary>
	/// 開始時の処理.
	/// 素早く何度もタッチしてた時にOnClick以下が呼ばれる現象が発生しうるとのことなので、
	/// このクラスが表示されたら先にAllowInputを保存してtrueにしておき、
	/// OnClickが呼ばれたら復帰させる.
	/// またOnClickが呼ばれたら内部的にOnClickに処理させないようにしている.
	/// </summary>
	void Start()
	{
		bSaveAllowInput = UICamera.allowInput;
		UICamera.allowInput = true;
		
		if (this.bForceNormalFont && this.Message != null) {
			this.Message.FontName = string.Empty;
		}
	}
}
