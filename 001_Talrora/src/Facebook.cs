/*
 * Drives a native Android login plugin through AndroidJavaObject static calls and sends Graph API
 * requests with the session's access token. init must run first, since every other member calls
 * through the shared static plugin object that init creates once. SendHttpRequest is a coroutine:
 * it fills in the request, builds either a query string or a multipart body, and hands the
 * transfer to an HttpRequestClient. It waits for that client, then leaves the outcome in
 * responseJsonData and in the flag read by isError.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;

using UnityEngine; 

/// <summary>
/// このクラスはFacebookプラグインを使用するクラスです
/// </summary>
public class Facebook {

  public enum LoginStatus{
    None,
    Start,
    Login,
    Error,
    Cancel,
    Logout,
  };

  public const int HTTP_REQUEST_TYPE_GET = 1;
  public const int HTTP_REQUEST_TYPE_POST = 2;

  private const string graphBaseUrl = "https://graph.facebook.com/";

  /// <summary>
  /// Shared by all instances and created only on the first init; later calls reuse it, even when
  /// they pass another appId.
  /// </summary>
  private static AndroidJavaObject facebookPlugin = null;

  private bool bError = false;
  public string responseJsonData = null;

  /// <summary>
  /// プラグインの初期化を行います
  /// </summary>
  /// <param name="appId">Facebookのアプリケーションid</param>
  public void init(string appId, string recvGameObjectName){
    if(facebookPlugin == null){
      facebookPlugin = new AndroidJavaObject("jp.co.meldavel.facebookplugin.FacebookPlugin");
      facebookPlugin.CallStatic("init",appId);
    }
  }

  /// <summary>
  /// ログイン処理
  /// </summary>
  public void login(){
    facebookPlugin.CallStatic("login");
  }

  /// <summary>
  /// ログアウト処理
  /// </summary>
  public void logout(){
    facebookPlugin.CallStatic("logout");
  }
 
  #region ログインが成功したかどうかを返すメソッド
  /// <summary>
  /// Maps the plugin's integer codes 1 to 5 onto Start through Logout; any other code, including 0,
  /// becomes Error, so None is never returned.
  /// </summary>
  public Facebook.LoginStatus getLoginWork() {
    int nLoginWork = facebookPlugin.CallStatic<int>("getLoginWork");
    switch (nLoginWork) {
    case 1:
      return LoginStatus.Start;
    case 2:
      return LoginStatus.Login;
    case 3:
      return LoginStatus.Error;
    case 4:
      return LoginStatus.Cancel;
    case 5:
      return LoginStatus.Logout;
    default:
      return LoginStatus.Error;
    }
  }
  public bool IsLogin() {
    return (bool)facebookPlugin.CallStatic<bool>("isLogin");
  }
  #endregion ログインが成功したかどうかを返すメソッド

  #region アクセストークンを返すメソッド
  private string getAccessToken() {
    return (string)facebookPlugin.CallStatic<string>("getAccessToken");
  }
  #endregion アクセストークンを返すメソッド

  #region HTTPリクエストを送信するメソッド
  public IEnumerator SendHttpRequest(
      string graphPath, Hashtable parameters, int httpRequestType,
      bool bMultiPartForm = false) {

    // Clearing these first keeps an earlier request's result from showing through on this
    // instance.
    bError = false;
    responseJsonData = null;

    // セッションの読み込みをします
    if(!facebookPlugin.CallStatic<bool>("restoreSessionInfo")){
      // If the plugin cannot restore a session, nothing is sent; isError stays false and
      // responseJsonData stays null.
      yield break;
    }

    // リクエストbodyを作成
    parameters["format"] = "json";
    // These keys are written into the caller's Hashtable, so after the call it also holds format,
    // access_token and, for POST, method.
    parameters["access_token"] = getAccessToken();
    string url = graphBaseUrl + graphPath;
    switch (httpRequestType) {
    case HTTP_REQUEST_TYPE_GET:
      url += "?" + encodeUrl(parameters);
      break;
    case HTTP_REQUEST_TYPE_POST:
      break;
    default:
      // Any request type other than the two constants ends the coroutine before a client is
      // created.
      yield break;
    }
    HttpRequestClient client = new HttpRequestClient();
    List<byte> bodyData = null;
    if (httpRequestType == HTTP_REQUEST_TYPE_GET) {
      // GETならMIMEはapplication/x-www-form-urlencoded固定
      client.addHeader("Content-Type","application/x-www-form-urlencoded");
    } else {
      // POSTならMIMEはmultipart/form-data
      string boundary = "3i2ndDfv2rTHiSisAbouNdArYfORhtTPEefj3q2f";
      client.addHeader("Content-Type",
          "multipart/form-data; boundary=" + boundary);

      // Byte array values are set aside to become file parts; only string values become plain
      // fields below, and values of any other type are left out of the body.
      Hashtable dataParameters = new Hashtable();
      foreach (DictionaryEntry param in parameters) {
        if (param.Value is byte[]) {
          dataParameters.Add(param.Key,param.Value);
        }
      }
      if (!parameters.ContainsKey("method")) {
        parameters.Add("method","POST");
      }
      if (parameters.ContainsKey("access_token")) {
        parameters["access_token"] = WWW.UnEscapeURL(
            System.Convert.ToString(parameters["access_token"]));
      }

      bodyData = new List<byte>();
      // With one field format=json and boundary B, the body so far reads
      // "--B\r\nContent-Disposition: form-data; name=\"format\"\r\n\r\njson\r\n--B\r\n"; each
      // later part starts right after the previous delimiter.
      bodyData.AddRange(Encoding.UTF8.GetBytes(
          string.Format("--{0}\r\n",boundary)));
      foreach(DictionaryEntry param in parameters) {
        if (param.Value is string) {
          bodyData.AddRange(Encoding.UTF8.GetBytes(
              string.Format(
              "Content-Disposition: form-data; name=\"{0}\"\r\n\r\n{1}",
              System.Convert.ToString(param.Key),
              System.Convert.ToString(param.Value))));
          bodyData.AddRange(Encoding.UTF8.GetBytes(
              string.Format("\r\n--{0}\r\n",boundary)));
        }
      }
      foreach(DictionaryEntry dataParam in dataParameters) {
        // Each byte array part uses its key as the filename, gets a generic content type and is
        // followed by the same delimiter.
        bodyData.AddRange(Encoding.UTF8.GetBytes(
            string.Format(
            "Content-Disposition: form-data; filename=\"{0}\"\r\n",
            System.Convert.ToString(dataParam.Key))));
        bodyData.AddRange(Encoding.UTF8.GetBytes(string.Format(
            "Content-Type: content/unknown\r\n\r\n")));
        bodyData.AddRange((byte[])dataParam.Value);
        bodyData.AddRange(Encoding.UTF8.GetBytes(
            string.Format("\r\n--{0}\r\n",boundary)));
      }
    }

    // リクエスト送信
    switch (httpRequestType) {
    case HTTP_REQUEST_TYPE_GET:
      MCCoroutineObject.ExecCoroutine(client.SendGet(url));
      break;
    case HTTP_REQUEST_TYPE_POST:
        MCCoroutineObject.ExecCoroutine(client.SendPost(url, bodyData.ToArray()));
      break;
    }
    // The wait relies on the client's coroutine having already set its connecting flag; a new
    // client reports not connecting, so otherwise the loop would end at once.
    while (client.isConnecting()) {
      yield return null;
    }

    bError = client.isError();
    // エラー情報が返ってきたらjsonデータを保持(後でResponseでエラーかを確認するため)
    if (client.responseData != null) {
      responseJsonData = Encoding.UTF8.GetString(client.responseData);
    }

    // jsonのエラーチェック
    if (isError()) {
      yield break;
    }
    if (client.responseData == null) {
      // エラー
      bError = true;
      yield break;
    }
    responseJsonData = Encoding.UTF8.GetString(client.responseData);
    if (responseJsonData == null) {
      // エラー
      bError = true;
      yield break;
    }
    // A transfer that succeeded still counts as failed when the decoded JSON is an object with an
    // error key.
    object decodedResponseJsonData = MiniJSON.JsonDecode(responseJsonData);
    if (decodedResponseJsonData is Hashtable) {
      Hashtable table = (Hashtable)decodedResponseJsonData;
      if(table.ContainsKey("error")) {
        // エラー
        bError = true;
        yield break;
      }
    }
  }
  #endregion HTTPリクエストを送信するメソッド

  #region エラー処理メソッド
  public bool isError() {
    return bError;
  }
  #endregion エラー処理メソッド

  #region URL生成メソッド
  /// <summary>
  /// URL生成メソッド
  /// Dictionaryで渡されたデータから、アドレスを生成する
  /// </summary>
  /// <returns>生成したアドレス</returns>
  /// <param name="parameters">引数データ</param>
  public static string encodeUrl(Hashtable parameters) {
    if(parameters == null) {
      return string.Empty;
    }

    StringBuilder sb = new StringBuilder();
    bool first = true;
    foreach (DictionaryEntry kv in parameters) {
      if (first) {
        first = false;
      } else {
        sb.Append("&");
      }
      sb.Append(UnityEngine.WWW.EscapeURL(kv.Key.ToString())
        + "=" +UnityEngine.WWW.EscapeURL(kv.Value.ToString()));
    }

    return sb.ToString();
  }
  #endregion URL生成メソッド

  public static void SetEnableLogging(bool flag) {
  }
}
