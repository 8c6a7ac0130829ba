/*
 * Runs an HTTP request as a coroutine and exposes the outcome through shared fields. SendGet uses
 * System.Net.WebClient and waits frame by frame for its completion event, which
 * DefaultDownloadDataCompletedDelegate turns into responseData and a work state. SendPost uses
 * Unity's WWW and reads the result directly. Headers set with addHeader are used on both paths.
 * Callers start a send, poll isConnecting until it is false, then read isError and responseData.
 */
using System.Collections;
using System.Net;

using UnityEngine;

/// <summary>
/// このクラスはHTTPリクエストクライアントクラスです。
/// </summary>
public class HttpRequestClient {

	#region メンバ変数
	// nRequestWork作業内容
	private const int WORK_NONE = 0;
	private const int WORK_READ = 1;
	private const int WORK_SUCCESS = 2;
	private const int WORK_ERROR = 3;

	/// <summary>
	/// Optional extra handler; it is subscribed after the default one, so it runs once responseData
	/// and the work state are already set.
	/// </summary>
	public System.Net.DownloadDataCompletedEventHandler downloadDataCompletedDelegate;

	// エラーフラグ
	private bool bError = false;
	/// <summary>
	/// Moves from WORK_READ to WORK_SUCCESS or WORK_ERROR when the download event fires; SendGet
	/// polls it to know when to stop waiting.
	/// </summary>
	private int nRequestWork = WORK_NONE;
	// 通信中はtrue
	private bool bConnecting = false;
	
	private WWWForm wwwForm = null;	// Client情報
	private Hashtable httpHeaders = null;
	public byte[] responseData = null;	// 受信データ
  // 共通処理になる部分にあたる関数ポインタ
	private System.Net.DownloadDataCompletedEventHandler defaultDownloadDataCompletedDelegate;
	#endregion メンバ変数

	#region 初期化パートメソッド
	/// <summary>
	/// コンストラクタ
	/// </summary>
	public HttpRequestClient() {
		wwwForm = new WWWForm();
		// Headers are kept in this table, copied into the WebClient in SendGet and passed to WWW
		// in SendPost.
		httpHeaders = wwwForm.headers;
	}
	#endregion 初期化パートメソッド

	#region ヘッダ情報追加メソッド
	public void addHeader(string fieldName, string value) {
		httpHeaders[fieldName] = value;
	}
	#endregion ヘッダ情報追加メソッド

  #region POSTフィールド追加メソッド
  public void addPostField(string fieldName, string value) {
    wwwForm.AddField(fieldName, value);
  }
  #endregion POSTフィールド追加メソッド

	#region GETメソッド
	/// <summary>
	/// GETメソッド
	/// </summary>
	/// <param name="url">送信URL</param>
	public IEnumerator SendGet(string url) {

		bError = false;
		bConnecting = true;
		responseData = null;

		WebClient web = new WebClient();

    // ヘッダー
    foreach(DictionaryEntry de in httpHeaders) {
      web.Headers.Add(de.Key.ToString(), de.Value.ToString());
    }
    web.DownloadDataCompleted += 
      new System.Net.DownloadDataCompletedEventHandler(
          DefaultDownloadDataCompletedDelegate);
    if (downloadDataCompletedDelegate != null) {
      web.DownloadDataCompleted += downloadDataCompletedDelegate;
    }
    // Set before the download starts, so the wait loop below cannot see a finished state left over
    // from a previous request.
    nRequestWork = WORK_READ;
    web.DownloadDataAsync(new System.Uri(url));
    // 読み込み完了(成功・エラー)を待つ
    do {
      yield return null;
    } while (nRequestWork != WORK_SUCCESS && nRequestWork != WORK_ERROR);
     
    // 受信結果を判定
    if (!isError() && responseData == null) {
      bError = true;
    }

		bConnecting = false;
	}
	#endregion GETメソッド

	#region POSTメソッド
	/// <summary>
	/// POSTメソッド
	/// </summary>
	/// <param name="url">送信URL</param>
	/// <param name="bodyData">送信するボディデータ</param>
	public IEnumerator SendPost(string url, byte[] bodyData) {

		bError = false;
		bConnecting = true;
		responseData = null;

		WWW www = new WWW(url, bodyData, httpHeaders);
    yield return www;
    if (www.error == null) {
      responseData = www.bytes;
    } else {
      bError = true;
    }
     
    // 受信結果を判定
    if (!isError() && responseData == null) {
      bError = true;
    }

		bConnecting = false;
	}
	#endregion POSTメソッド

	#region （内部処理）受信処理デリゲートメソッド
	/// <summary>
	/// 受信処理デリゲートメソッド
	/// サーバーからのレスポンスを処理する
	/// </summary>
	private void DefaultDownloadDataCompletedDelegate(object sender, System.Net.DownloadDataCompletedEventArgs e) {
		// Both a failure and a cancellation end the wait as an error; otherwise the downloaded
		// bytes become responseData.
		if ((e.Error != null) || e.Cancelled) {
			bError = true;
			nRequestWork = WORK_ERROR;
		} else {
			responseData = e.Result;
			nRequestWork = WORK_SUCCESS;
		}
	}
	#endregion （内部処理）受信処理デリゲートメソッド

	#region エラーチェックメソッド
	/// <summary>
	/// エラーチェックメソッド
	/// 通信に正常終了していない場合、エラー扱いのフラグを返却する。
	/// </summary>
	/// <returns>エラーの場合はtrueを返す</returns>
	public bool isError() {
		return bError;
	}
	#endregion エラーチェックメソッド

	#region 通信中かどうかチェックメソッド
	/// <summary>
	/// 通信中かどうかチェックメソッド
	/// </summary>
	/// <returns>ダウンロード中ならtrue</returns>
	public bool isConnecting() { return bConnecting; }
	#endregion 通信中かどうかチェックメソッド

	#region デバッグ用のログ出力機能ON/OFF切り替えメソッド
	/// <summary>
	/// デバッグ用のログ出力機能ON/OFF切り替えメソッド
	/// </summary>
	/// <param name="flag">trueのとき、ログ出力機能を有効とする</param>
	public static void setEnableLogging(bool flag) {
	}
	#endregion デバッグ用のログ出力機能ON/OFF切り替えメソッド

  public static void RemoveAllCachedResponses() {
  }
}
