/*
 * A confirmation dialog for posting a message, optionally with an image, to Twitter or Facebook.
 * Init must run before Start to set the post type, callbacks, text and image path; Start then
 * fills the input field and the preview label. OnSubmit copies edited input back into text and
 * rebuilds the preview. OnClickOk dispatches by type to one of four request methods. Each request
 * blocks input, guards against repeats with bRequesting and sends the preview label's text; the
 * SNS callback ends in Finished, which restores input, reports the error flag and destroys the
 * dialog.
 */
using UnityEngine;
using System;

using Talrora;

public class SnsContributionDialog : MonoBehaviour {
  public UISysFontLabel labelText;
  public UnityEngine.Animation wndSendAnimation;
  public UISysFontInput inputConfilm;
  public enum SnsType {
    None,
    Twitter,
    Facebook,
    TwitterWithImage,
    FacebookWithImage,
  }
  /// <summary>
  /// If Init is never called, type stays None and OK only turns input back on.
  /// </summary>
  SnsType type;
  Action<bool> contributionFinishedCallback;
  Action canceledCallback;

  /// <summary>
  /// Set once a request starts. It ignores further OK presses and blocks Cancel until Finished
  /// destroys the dialog.
  /// </summary>
  bool bRequesting = false;
  string text;
  string imagePath;
  public void Init(SnsType _type, Action<bool> _finishedCallback, Action _canceledCallback,
      string _text, string _imagePath = "") {
    type = _type;
    contributionFinishedCallback = _finishedCallback;
    canceledCallback = _canceledCallback;
    text = _text;
    imagePath = _imagePath;
    bRequesting = false;
  }

  void Start()
  {
      // FacebookWithImage starts with an empty input and a dimmed SNS_009 placeholder at 0.78
      // alpha; every other type previews the full composed text at full alpha.
      if (type == SnsType.FacebookWithImage) {
          inputConfilm.text = String.Empty;
          labelText.Text = Localization.instance.Get("SNS_009");
          Color c = labelText.color;
          c.a = 0.78f;
          labelText.color = c;
      } else {
          inputConfilm.text = text;
          labelText.Text = GetText();
          Color c = labelText.color;
          c.a = 1.0f;
          labelText.color = c;
      }
  }

  //OK押下時
  void OnClickOk()
  {
    UICamera.allowInput = false;
    switch (type) {
      case SnsType.Twitter: ReqTwitter(); break;
      case SnsType.TwitterWithImage: ReqTwitterWithImage(); break;
      case SnsType.Facebook: ReqFacebook(); break;
      case SnsType.FacebookWithImage: ReqFacebookWithImage(); break;
      // With None there is nothing to send, so input is re-enabled at once.
      default: UICamera.allowInput = true; break;
    }
  }

  void ReqTwitter()
  {
    // Empty text sends nothing and hands input back; each request method makes this check before
    // the bRequesting guard.
    if (string.IsNullOrEmpty(text)) {
      UICamera.allowInput = true;
      return;
    }
    if (bRequesting) return;
    bRequesting = true;
    inputConfilm.enabled = false;
    // The body is the preview label, so it includes the suffixes GetText appended and not just the
    // raw input.
    string contents = labelText.Text;
    //通信開始
    TALRORATwitter.Create(TALRORATwitter.RequestType.Invitation, contents, string.Empty,
      delegate(TALRORATwitter twitter) {
        UICamera.allowInput = false;
        // レスポンス
        Finished(twitter.isError());
      });
  }

  void ReqTwitterWithImage()
  {
    if (string.IsNullOrEmpty(text)) {
      UICamera.allowInput = true;
      return;
    }
    if (bRequesting) return;
    bRequesting = true;
    inputConfilm.enabled = false;
    //ローディング開始
    SystematicLoading.Create();
    string contents = labelText != null ? labelText.Text : string.Empty;
    //通信開始
    TALRORATwitter.Create( TALRORATwitter.RequestType.InvitationWithImage, contents, imagePath,
      delegate(TALRORATwitter twitter) {
        //ローディング終了
        SystematicLoading.Destroy();
        UICamera.allowInput = false;
        // レスポンス
        Finished(twitter.isError());
      });
  }

  void ReqFacebook()
  {
    if (string.IsNullOrEmpty(text)) {
      UICamera.allowInput = true;
      return;
    }
    if (bRequesting) return;
    bRequesting = true;
    inputConfilm.enabled = false;
    string contents = labelText != null ? labelText.Text : string.Empty;
    //通信開始
    TALRORAFacebook.Create( TALRORAFacebook.RequestType.Invitation, contents, string.Empty,
      delegate(TALRORAFacebook facebook) {
        UICamera.allowInput = false;
        // レスポンス
        Finished(facebook.isError());
      });
  }

  void ReqFacebookWithImage()
  {
    if (string.IsNullOrEmpty(text)) {
      UICamera.allowInput = true;
      return;
    }
    if (bRequesting) return;
    bRequesting = true;
    inputConfilm.enabled = false;
    //ローディング開始
    SystematicLoading.Create();
    string contents = labelText != null ? labelText.Text : string.Empty;
    //通信開始
    TALRORAFacebook.Create( TALRORAFacebook.RequestType.InvitationWithImage, contents, imagePath,
      delegate(TALRORAFacebook facebook) {
        //ローディング終了
        SystematicLoading.Destroy();
        UICamera.allowInput= false;
        // レスポンス
        Finished(facebook.isError());
      });
  }

  /// <summary>
  /// Finished turns input back on before the callback runs and destroys the dialog afterwards.
  /// </summary>
  void Finished(bool bError) {
    UICamera.allowInput = true;
    if (contributionFinishedCallback != null) {
      contributionFinishedCallback(bError);
    }
    GameObject.Destroy(this.gameObject);
  }

  void OnClickCancel()
  {
    // While a request is in flight, Cancel is ignored so the dialog stays alive for the SNS
    // callback.
    if (bRequesting) return;
    if (canceledCallback != null) {
      canceledCallback();
    }
    GameObject.Destroy(this.gameObject);
  }

  void OnSubmit()
  {
      text = inputConfilm.text;
      // If the FacebookWithImage input is cleared, the preview goes back to the placeholder; any
      // other case rebuilds the preview from the new text.
      if (type == SnsType.FacebookWithImage && text.Length == 0) {
          labelText.Text = Localization.instance.Get("SNS_009");
          Color c = labelText.color;
          c.a = 0.78f;
          labelText.color = c;
      } else {
          labelText.Text = GetText();
          Color c = labelText.color;
          c.a = 1.0f;
          labelText.color = c;
      }
  }

  string GetText()
  {
    // For example, text "Hi" on Twitter becomes "Hi " + SNS_URL_AND + " " + SNS_006. Facebook gets
    // only the SNS_URL_AND suffix, and FacebookWithImage keeps the bare text.
    string str = text;
    if (type == SnsType.FacebookWithImage) {
        return str;
    }

    str += " " + Localization.instance.Get("SNS_URL_AND");

    if (type == SnsType.Twitter || type == SnsType.TwitterWithImage) {
      str += " " + Localization.instance.Get("SNS_006");
    }
    return str;
  }
}
