/*
 * Shows a news page in a web view and offers once-a-day Twitter, Facebook and LINE shares for a
 * server bonus. IsShowNews decides whether the scene is due. Start creates the page and its
 * message handler, fits the view to the margins, greys icons already used today, and prefetches
 * share text if any network is still available. ReqWait and ReqWaitLine wait for that text, hide
 * the view during dialogs, request the bonus and restore the view. bBackBlocked stops the back
 * button during a share. Both exits record lastShowNews before going to Scene_GameMain.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Talrora;
using Talrora.Net;
using MeldavelMC.Unity;

public class Scene_News : MonoBehaviour
{
	public float margin_left;
	public float margin_right;
	public float margin_top;
	public float margin_bottom;

	public GameObject loadingGo;

	public GameObject contributionPrefab;
	public GameObject snsPostSendPrefab;

	public UISprite spriteTwitter;
	public UISprite spriteFacebook;
	public UISprite spriteLine;
	
	public static bool IsShowNews()
	{
		// Players below tutorial count 7 never see news. When LoginPlayer is null, this check is
		// skipped.
		if (GameDataManager.LoginPlayer != null && GameDataManager.LoginPlayer.tutorial_count < 7)
		{
			return false;		
		}
		
		ulong now = MCSystem.GetUnixTimeServerTime();
		// Both times are shifted by nine hours before being floored to whole days. Each day
		// therefore starts when the shifted time crosses a multiple of 86400.
		now += 60*60*9;
		
		ulong DAY = 60*60*24;
		ulong lastTime = (ulong)(SaveDataManager.SaveData.lastShowNews + 60*60*9);
		ulong lastTimeDate = lastTime/DAY * DAY;
		ulong nowDate = now/DAY * DAY;
		
		// Example: last shown at shifted day 100 plus 10 h, now at shifted day 101 plus 30 min.
		// The difference is 86400, which is not less than DAY, so the check moves on.
		ulong dt = nowDate - lastTimeDate;
		if (dt < DAY)
		{
			return false;
		}
		
		// These are the seconds elapsed in the current shifted day. Within the first 60 seconds
		// the result is false; in the example above, 1800 gives true.
		ulong lastLocaldate = now - nowDate;
		
		return (lastLocaldate >= 60);
	}
	
	WebViewObject webViewObject;
	private void Awake()
	{
		// The web view object is created in Awake so it exists when Start calls Init on it.
		webViewObject = (new GameObject("WebViewObject")).AddComponent<WebViewObject>();
	}
	
	bool bEnd;
	private void Start ()
	{
		if (Fade.SharedInstance != null)
		{
			Fade.SharedInstance.In(0.5f);
		}
		
		//============================================
		webViewObject.Init(
		Localization.instance.Get("CONNECTION_ERROR_000"),
		string.Empty,
		delegate(string msg) {
			// "WebViewClose" leaves the scene. Any other message is treated as a link and opened
			// externally only if it is an absolute http or https URI; anything else is ignored.
			switch (msg) {
			
			case "WebViewClose":
			{
				// The page's own close records the show in lastShowNews, as End() does.
				Destroy(webViewObject);
				if (Fade.SharedInstance != null)
				{
					Fade.SharedInstance.Out(0.5f, ()=>{
						SaveDataManager.SaveData.lastShowNews = (int)MCSystem.GetUnixTimeServerTime();
						SaveDataManager.Save();
						TalroraApp.SharedInstance.SceneManager.GoToScene("Scene_GameMain");
					} );		
				}
			}
			break;
			
			default:
			{
				Uri linkUri;
				if (Uri.TryCreate(msg, UriKind.Absolute, out linkUri)
				 && (linkUri.Scheme == Uri.UriSchemeHttp || linkUri.Scheme == Uri.UriSchemeHttps))
				{
					Application.OpenURL(linkUri.AbsoluteUri);
				}
			}
			break;
			
			}
		});
		
		// The path includes the client version. Japanese loads the directory's default page, and
		// other languages load indexeng.html.
		string url ="http://appinfo.news-host.example/" + ClientVersion.CurrentVersion + "/android/" + (NCLanguageHelper.GetCurrentLanguage() == NCLanguage.Japanese ? string.Empty : "indexeng.html");
		webViewObject.LoadURL(url);
		
		webViewObject.SetVisibility(true);
		webViewObject.SetVisibilityButton(false);
		
		UICamera camera = UICamera.FindCameraForLayer(0);
		if (camera != null)
		{
			Camera c = camera.cachedCamera;
			if (c != null)
			{
				// The two UI corners, inset by the margin fields, are projected to screen pixels.
				// The view's margins are then taken from the screen edges. This only happens when
				// a UI camera for layer 0 is found.
				Vector3 v = c.WorldToScreenPoint(new Vector3(-480 + this.margin_left, -320 + this.margin_top, 0));
				Vector3 v2 = c.WorldToScreenPoint(new Vector3(480 - this.margin_right, 320 - this.margin_bottom, 0));
				webViewObject.SetMargins((int)v.x, (int)v.y, (int)(Screen.width-v2.x), (int)(Screen.height-v2.y));
			}
		}
		
		switch (Application.platform) {
		case RuntimePlatform.OSXEditor:
		case RuntimePlatform.OSXPlayer:
		case RuntimePlatform.IPhonePlayer:
		{
			// On macOS and iOS this adds window.Unity.call after page load. It delivers a message
			// by briefly inserting an iframe whose src is "unity:" plus the message.
			webViewObject.EvaluateJS(
			@"window.addEventListener('load', function() {    window.Unity = {        call:function(msg) {            var iframe = document.createElement('IFRAME');            iframe.setAttribute('src', 'unity:' + msg);            document.documentElement.appendChild(iframe);            iframe.parentNode.removeChild(iframe);            iframe = null;        }    }}, false);");
		}
		break;
		}
		
		//============================================
		if (GameDataManager.PlayerInfo != null)
		{
			// Networks already used today get their disabled icon. Their click handlers also
			// return early.
			if (GameDataManager.PlayerInfo.is_tweet_today != 0)
			{
				spriteTwitter.spriteName = "Icon_Twitter_Dis";
			}
			if (GameDataManager.PlayerInfo.is_feed_today != 0)
			{
				spriteFacebook.spriteName = "Icon_Facebook_Dis";
			}
			if (GameDataManager.PlayerInfo.is_line_today != 0)
			{
				spriteLine.spriteName = "Icon_Line_Dis";
			}
		
			// The text request is made only if at least one network is still open. Otherwise
			// reqGetTweetTimeText stays null and the shares fall back to SNS_005.
			if (GameDataManager.PlayerInfo.is_tweet_today == 0
			 || GameDataManager.PlayerInfo.is_feed_today  == 0
			 || GameDataManager.PlayerInfo.is_line_today  == 0)
			{
				reqGetTweetTimeText = TalroraNetCommandExtension.ToRequest(TalroraNetCommand.REQ_GET_TWEET_TIME_TEXT) as ReqGetTweetTimeText;
				reqGetTweetTimeText.language_id = (int)NCLanguageHelper.GetCurrentLanguage();
				reqGetTweetTimeText.Connect(null);
			}
		}
		
		UICamera.allowInput = true;
		bBackBlocked = false;
	}

	private void OnClickCancel()
	{
		// Back is ignored while a share flow is in progress.
		if (bBackBlocked)
		{
			return;
		}
		UICamera.allowInput = false;
		StartCoroutine(End());
	}
	
	IEnumerator End()
	{
		// Hides the loading object and waits a frame before destroying the web view and fading
		// out.
		loadingGo.SetActiveRecursively(false);
		yield return null;
		Destroy(webViewObject);
		if (Fade.SharedInstance != null)
		{
			Fade.SharedInstance.Out(0.5f, ()=>{
				// This exit, like the page's own close, records lastShowNews, the value IsShowNews
				// compares against.
				SaveDataManager.SaveData.lastShowNews = (int)MCSystem.GetUnixTimeServerTime();
				SaveDataManager.Save();
				TalroraApp.SharedInstance.SceneManager.GoToScene("Scene_GameMain");
			} );		
		}
	}
	
	private void OnClickTwitter()
	{
		if (GameDataManager.PlayerInfo.is_tweet_today != 0)
		{
			return;
		}
		UICamera.allowInput = false;
		StartCoroutine(ReqWait(SnsContributionDialog.SnsType.Twitter));
	}
	
	private void OnClickFacebook()
	{
		if (GameDataManager.PlayerInfo.is_feed_today != 0)
		{
			return;
		}
		UICamera.allowInput = false;
		StartCoroutine(ReqWait(SnsContributionDialog.SnsType.Facebook));	
	}
	
	private void OnClickLine()
	{
		if (GameDataManager.PlayerInfo.is_line_today != 0)
		{
			return;
		}
		UICamera.allowInput = false;
		StartCoroutine(ReqWaitLine());	
	}
	
	ReqGetTweetTimeText reqGetTweetTimeText;
	GameObject snsPostSendGo;
	System.Action snsPostSendFinishedCallback;
	bool bBackBlocked;
	
	IEnumerator ReqWait(SnsContributionDialog.SnsType type)
	{
		// テキスト
		string text = Localization.instance.Get("SNS_005");
		// Waits for the prefetched request and uses its text if it succeeded and returned a tweet
		// info; otherwise SNS_005 is kept.
		if (reqGetTweetTimeText != null)
		{
			while (reqGetTweetTimeText.IsConnecting)
			{
				yield return null;
			}
			yield return null;
			if (!reqGetTweetTimeText.IsError)
			{
				roc_tweet_info info = reqGetTweetTimeText.Response.Result[ServerClassCode.roc_tweet_info] as roc_tweet_info;
				if (info != null)
				{
					text = info.text;
				}
			}
		}
		
		// This gives the server day number. On even days a trailing space is appended, so the text
		// differs between consecutive days; for example, 172800 / 86400 = 2 adds the space.
		ulong e = MCSystem.GetUnixTimeServerTime();
		e /= 86400;
		if (e % 2 == 0)
		{
			text += " ";
		}
		
		loadingGo.SetActiveRecursively(false);
		yield return null;
		// The web view stays hidden until a dialog callback turns it back on.
		webViewObject.SetVisibility(false);
		
		UICamera.allowInput = true;
		// Back stays blocked until one of the callbacks below clears it.
		bBackBlocked = true;
		GameObject go = Instantiate(contributionPrefab) as GameObject;
		SnsContributionDialog dialog = go.GetComponent<SnsContributionDialog>();
		dialog.Init(type,
		delegate(bool dialogError){
			UICamera.allowInput = false;
			// エラーの場合は連続して投稿記録取る必要はないです、キャンセルと同じ扱い
			if (dialogError)
			{
				PopUpWindowFactory.CreateOkLocalize("SNS_008", ()=>{
					UICamera.allowInput = true;
					webViewObject.SetVisibility(true);
					webViewObject.SetVisibilityButton(false);
					bBackBlocked = false;});
				return;
			}
			// After a confirmed post, the bonus request for that network is sent. The day is only
			// marked as used once it succeeds.
			switch (type)
			{
			case SnsContributionDialog.SnsType.Twitter:
				{
					TalroraNetCommand r = TalroraNetCommand.REQ_TWEET_TIME_BONUS;
					r.ToRequest().Connect(
					new System.Action<bool, TalroraNetResponse>(
						  delegate(bool IsError, TalroraNetResponse res)
						  {
						  	if (!IsError)
						  	{
						  		// On success a post-send dialog opens. Its OK marks the network
						  		// used today, greys the icon, restores the web view and unblocks
						  		// back.
						  		MakePostSendDialog(() => {
						  			GameDataManager.PlayerInfo.is_tweet_today = 1;
									spriteTwitter.spriteName = "Icon_Twitter_Dis";
									webViewObject.SetVisibility(true);
									webViewObject.SetVisibilityButton(false);
									bBackBlocked = false;});
						  	}
						  	else
						  	{
						  		// On a server error, input and the web view are restored here.
						  		UICamera.allowInput = true;
						  		webViewObject.SetVisibility(true);
						  		webViewObject.SetVisibilityButton(false);
						  		bBackBlocked = false;
						  	}
						 }),1000);
				}
				break;
			case SnsContributionDialog.SnsType.Facebook:
				{
					TalroraNetCommand r = TalroraNetCommand.REQ_FEED_TIME_BONUS;
					r.ToRequest().Connect(
					new System.Action<bool, TalroraNetResponse>(
						  delegate(bool IsError, TalroraNetResponse res)
						  {
						  	if (!IsError)
						  	{
						  		MakePostSendDialog(() => {
						  			GameDataManager.PlayerInfo.is_feed_today = 1;
									spriteFacebook.spriteName = "Icon_Facebook_Dis";
									webViewObject.SetVisibility(true);
									webViewObject.SetVisibilityButton(false);
									bBackBlocked = false;});
						  	}
						  	else
						  	{
						  		UICamera.allowInput = true;
						  		webViewObject.SetVisibility(true);
						  		webViewObject.SetVisibilityButton(false);
						  		bBackBlocked = false;
						  	}
						 }),1000);
				}
				break;
			}
		},
		delegate(){
			// Cancelling the contribution dialog restores input, back and the web view without any
			// request.
			UICamera.allowInput = true;
			bBackBlocked = false;
			webViewObject.SetVisibility(true);
			webViewObject.SetVisibilityButton(false);
		},
		text);
	}
	
	IEnumerator ReqWaitLine()
	{
		// テキスト
		string text = Localization.instance.Get("SNS_005");
		if (reqGetTweetTimeText != null)
		{
			while (reqGetTweetTimeText.IsConnecting)
			{
				yield return null;
			}
			yield return null;
			if (!reqGetTweetTimeText.IsError)
			{
				roc_tweet_info info = reqGetTweetTimeText.Response.Result[ServerClassCode.roc_tweet_info] as roc_tweet_info;
				if (info != null)
				{
					text = info.text;
				}
			}
		}
		
		// The localized LINE link is appended after a space when it is not empty.
		string linkUrl = Localization.instance.Get("SNS_URL_LINE");
		if (!string.IsNullOrEmpty(linkUrl))
		{
			text = text + " " + linkUrl;
		}
		
		loadingGo.SetActiveRecursively(false);
		yield return null;
		webViewObject.SetVisibility(false);
		
		bool bDialogFinished = false;
		// Waits until the notice popup is dismissed.
		PopUpWindowFactory.CreateOkLocalize("SNS_LINE_000", ()=>{bDialogFinished = true;});
		while (!bDialogFinished)
		{
			yield return null;
		}
		
		bool bCanUseLine = SysDevice.CanOpenURL("line://msg/text/");
		if (!bCanUseLine)
		{
			Line.SendText(text);
			UICamera.allowInput = true;
			bBackBlocked = false;
			webViewObject.SetVisibility(true);
			webViewObject.SetVisibilityButton(false);
			yield break;
		}
		
		bBackBlocked = true;
		
		TalroraNetCommand r = TalroraNetCommand.REQ_LINE_TIME_BONUS;
		r.ToRequest().Connect(
		new System.Action<bool, TalroraNetResponse>(
			  delegate(bool IsError, TalroraNetResponse res)
			  {
			  	// Only a successful bonus request marks LINE as used and sends the text. The web
			  	// view is restored in both cases.
			  	if (!IsError)
			  	{
			  		GameDataManager.PlayerInfo.is_line_today = 1;
					Line.SendText(text);
					spriteLine.spriteName = "Icon_Line_Dis";
					bBackBlocked = false;
					UICamera.allowInput = true;
			  	}
			  	else
			  	{
			  		bBackBlocked = false;
			  		UICamera.allowInput = true;
			  	}
				webViewObject.SetVisibility(true);
				webViewObject.SetVisibilityButton(false);
			 }),1000);
	}
	
	void MakePostSendDialog(System.Action callback)
	{
		// The dialog is parented under this object. Its Wnd_Send/Btn_Yes button is wired to call
		// OnClickSendOk here. Only one callback is held, so a second call replaces the first.
		GameObject go = Instantiate(snsPostSendPrefab) as GameObject;
		go.transform.parent = transform;
		UIButtonMessage btn = go.transform.Find("Wnd_Send/Btn_Yes").GetComponent<UIButtonMessage>();
		btn.target = gameObject;
		btn.functionName = "OnClickSendOk";
		snsPostSendGo = go;
		snsPostSendFinishedCallback = callback;
	}
	
	void OnClickSendOk()
	{
		// Runs the stored completion, if any, and then destroys the dialog.
		if (snsPostSendFinishedCallback != null)
		{
			snsPostSendFinishedCallback();		
		}
		Destroy(snsPostSendGo);
	}
}
