/*
 * Handles the nickname entry screen and creates the player on the server. OnClickOK locks input,
 * rejects an empty name, and asks for confirmation. Choosing yes starts CheckName, which rejects
 * NG words, sends the create request with the optional invite code, and polls until it finishes.
 * On success it fades out to the loading scene. On any other outcome it turns input back on.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using Talrora;
using Talrora.Net;
using MeldavelMC.Unity;

public class NickNameController : MonoBehaviour
{
	public UISysFontInput inputName;
	
	public UISysFontInput inputInviteCode;
	
	public GameObject saveEraseGo;

	private void Start()
	{
		inputName.label.FontName = string.Empty;
		
		if (saveEraseGo != null)
		{
			saveEraseGo.SetActiveRecursively(false);
		}
		// Input stays locked until the fade-in completes.
		Fade.SharedInstance.In(0.5f, ()=>{
			UICamera.allowInput = true;	
		});
	}
	
	private void OnClickOK()
	{
		UICamera.allowInput = false;
		
		if (string.IsNullOrEmpty(inputName.text))
		{
			PopUpWindowFactory.CreateOkLocalize("NICKNAME_002", ()=>{
				UICamera.allowInput = true;
			});		
		}
		else
		{
			string text = string.Format(Localization.instance.Get("NICKNAME_001"), inputName.text);
			PopUpWindowFactory.CreateYesNo(text, 
				delegate (){
					StartCoroutine(CheckName());
				}, 
				()=>{
					UICamera.allowInput = true;	
				},
				true);
		}		
	}
	
	private IEnumerator CheckName()
	{
		if (IsNgWord(inputName.text))
		{
			PopUpWindowFactory.CreateOkLocalize("NICKNAME_003", ()=>{
				UICamera.allowInput = true;
			});
			yield break;
		}
		
		ReqCreatePlayerInfo req= TalroraNetCommandExtension.ToRequest(TalroraNetCommand.REQ_CREATE_PLAYER_INFO) as ReqCreatePlayerInfo;
		req.player_name = inputName.text;
		// If the invite field is absent or empty, an empty string is sent rather than null.
		req.invite_code = (inputInviteCode != null && !string.IsNullOrEmpty(inputInviteCode.text))  ? inputInviteCode.text : string.Empty;
		req.Connect(null);
		// The request is polled once per frame until it finishes connecting.
		while(req.IsConnecting)
		{
			yield return null;
		}
		
		// On error only input is restored here, so the player stays on this screen and can try
		// again.
		if (req.IsError)
		{
			UICamera.allowInput = true;
			yield break;
		}
		
		Fade.SharedInstance.Out(0.5f, ()=>{
			TalroraApp.SharedInstance.SceneManager.GoToScene("Scene_LoadingGameData");		
		});
		yield break;
	}
	
	public static bool IsNgWord(string name)
	{
		TemplateDataManager itemTemplateManager = TalroraApp.SharedInstance.ItemTemplateManager;
		tm_ng_word_text dataList = itemTemplateManager.Get<tm_ng_word_text>();
		// Checks for an exact match against the whole-word list first. Any hit returns true
		// without consulting the partial list.
		tm_ng_word_text_list[] tm_ng_word_text_list = dataList.items.Where(delegate (tm_ng_word_text_list p){
			return p.ng_word == name;
		}).ToArray();
		
		if (tm_ng_word_text_list.Length > 0)
		{
			return true;
		}
		tm_ng_word_part_text dataList2 = itemTemplateManager.Get<tm_ng_word_part_text>();
		// A name fails if it contains any listed fragment. For example, if "abc" is listed,
		// "xabcx" is rejected.
		tm_ng_word_part_text_list[] tm_ng_word_part_text_list = dataList2.items.Where(delegate (tm_ng_word_part_text_list p){
			return name.Contains(p.ng_word);
		}).ToArray();
		
		if (tm_ng_word_part_text_list.Length > 0)
		{
			return true;
		}

		return false;
	}
	
	private void OnClickSaveErase()
	{
		PopUpWindowFactory.CreateOkLocalize("NICKNAME_006", null);
	}
}
