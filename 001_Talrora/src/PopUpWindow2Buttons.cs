/*
 * A two-button popup that routes each button tap back to itself by method name. Awake points both
 * UIButtonMessage components at this GameObject, naming DidTapNo0 and DidTapNo1. Start saves
 * UICamera.allowInput and then forces it to true. A tap restores the saved flag, runs the matching
 * delegate and destroys the window.
 */
using UnityEngine;

/// <summary>
/// Pop up window 2 buttons.
/// UIButtonMessageを使用してください.
/// </summary>
public class PopUpWindow2Buttons : MonoBehaviour
{
	public UIButtonMessage No0ButtonMessage;
	public UIButtonMessage No1ButtonMessage;
	public UISysFontLabel Message;
	public System.Action DidTapNo0ButtonDelegate;
	public System.Action DidTapNo1ButtonDelegate;
	public UISysFontLabel No0ButtonLabel;
	public UISysFontLabel No1ButtonLabel;

	public bool bForceNormalFont;
	
	bool bSaveAllowInput;

	// Use this for initialization
	public void Awake()
	{
		this.No0ButtonMessage.target = this.gameObject;
		this.No0ButtonMessage.functionName = "DidTapNo0";
		
		this.No1ButtonMessage.target = this.gameObject;
		this.No1ButtonMessage.functionName = "DidTapNo1";
	}
	
	void DidTapNo0()
	{
		// Both names are cleared before anything else, so a fast second tap on either button finds
		// no function to call and cannot run a delegate twice.
		this.No0ButtonMessage.functionName = null;
		this.No1ButtonMessage.functionName = null;
		UICamera.allowInput = this.bSaveAllowInput;
		if (this.DidTapNo0ButtonDelegate != null)
			this.DidTapNo0ButtonDelegate();
		Destroy(this.gameObject);
	}

	void DidTapNo1()
	{
		this.No0ButtonMessage.functionName = null;
		this.No1ButtonMessage.functionName = null;
		UICamera.allowInput = this.bSaveAllowInput;
		if (this.DidTapNo1ButtonDelegate != null)
			this.DidTapNo1ButtonDelegate();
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
		
		// Start runs after the factory has set bForceNormalFont on the new instance, so the flag
		// is already final here.
		if (this.bForceNormalFont && this.Message != null) {
			this.Message.FontName = string.Empty;
		}
	}
}
