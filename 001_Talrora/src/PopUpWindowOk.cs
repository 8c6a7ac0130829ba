/*
 * A one-button popup. Awake wires the button to DidTap by name. Start saves UICamera.allowInput
 * and forces it to true. DidTap disables further taps, restores the saved flag, runs
 * DidTapButtonDelegate if set, and destroys the window.
 */
using UnityEngine;

/// <summary>
/// UIButtonMessageを使用してください.
/// </summary>
public class PopUpWindowOk : MonoBehaviour
{
	public UIButtonMessage ButtonMessage;
	public UISysFontLabel Message;
	public System.Action DidTapButtonDelegate;
	
	public bool bForceNormalFont;
	
	bool bSaveAllowInput;

	public void Awake()
	{
		this.ButtonMessage.target = this.gameObject;
		this.ButtonMessage.functionName = "DidTap";
	}
	
	void DidTap()
	{
		// A null name makes later taps do nothing before Destroy takes effect.
		this.ButtonMessage.functionName = null;
		UICamera.allowInput = this.bSaveAllowInput;
		if (this.DidTapButtonDelegate != null)
			this.DidTapButtonDelegate();
		GameObject.Destroy(this.gameObject);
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
