/*
 * Logs in again with the last login data once any pending request finishes. With server errors
 * ignored, it then loads and sends queued asynchronous requests and fetches all game data while a
 * load bar tracks progress. When the data and the fade-in are both done, it rebuilds the map
 * object list and fades to the news or main scene. A maintenance error leads back to the title
 * scene.
 */
using UnityEngine;
using System.Collections;
using Talrora.Net;
using Talrora.Net.Cache;
using Talrora;

public class ReLogin : MonoBehaviour
{
    public Transform loadBar;

    /// <summary>
    /// Set by the fade-in callback; the final fade-out waits for it.
    /// </summary>
    private bool bFadeFinish;
    RequestHelper reqHelper;

    void Start()
    {
        reqHelper = gameObject.AddComponent<RequestHelper>();
        StartCoroutine(Req());
        bFadeFinish = false;
        Fade.SharedInstance.In(0.5f, () => bFadeFinish = true);
    }

    IEnumerator Req()
    {
		// Waits so the login does not start while another request is still running.
		while (TalroraRequestManager.SharedInstance.IsRequest)
			yield return null;

        ReqApiBase req = ReqLoginHelper.LoginByLastLogin();
        // Stops if no login request was made.
        if (req == null)
        {
            yield break;
        }
        while(req.IsConnecting)
        {
            yield return null;
        }
        if (req.IsError)
        {
            // Without a result there is no code to check, so it stops.
            if (TalroraNetCache.SharedInstance.ResultBase == null)
            {
                yield break;
            }
            uint resCode = TalroraNetCache.SharedInstance.ResultBase.ResultCode;
            ServerResultCode sendResult = ((int)resCode).ToResult();
            if (sendResult == ServerResultCode.ERROR_MAINTENANCE)
            {
                Maintenance.Create(() =>
                {
                    Fade.SharedInstance.Out(0.5f, () => TalroraApp.SharedInstance.SceneManager.GoToScene("Scene_Title"));
                });
            }
            yield break;
        }

        // The player id must be set before CheckPlayerIdAsyncReq filters the queued requests by
        // it.
        ReqApiBase.CurrentPlayerID = TalroraNetCache.SharedInstance.ResultBase.PlayerID;
        GameDataManager.SetLoginPlayer(req.Response.Result[ServerClassCode.roc_login_player] as roc_login_player);
        
        //次の通信まで通信を溜める
        TalroraRequestManager.SharedInstance.IsAsyncQueueSavable = true;

        //エラーを無視(通信を固定する)
        TalroraRequestManager.SharedInstance.IsForceIgnoreServerError = true;

        //非同期予約を読み込む
        TalroraRequestManager.SharedInstance.LoadAsyncQueue();
        
        //予約された他のユーザーの予約の予約を削除
        TalroraRequestManager.SharedInstance.CheckPlayerIdAsyncReq( ReqApiBase.CurrentPlayerID );

        //予約したものを強制送信
        TalroraRequestManager.SharedInstance.ForceRequestAsync();
        reqHelper.RequestGameDataAll();

        // Started by name so that StopCoroutine with the same name can end it.
        StartCoroutine("BarScale");
        while (reqHelper.IsBlocking)
        {
            yield return null;
        }
        // On failure the bar stops, errors are no longer ignored, and the coroutine ends.
        if (reqHelper.FailedReq != null)
        {
            StopCoroutine("BarScale");
            TalroraRequestManager.SharedInstance.IsForceIgnoreServerError = false;
            yield break;
        }

        // The scene change waits for both the data and the fade-in, whichever finishes last.
        while (bFadeFinish == false)
        {
            yield return null;
        }

        StopCoroutine("BarScale");
        // Shows the bar full before leaving.
        loadBar.localScale = Vector3.one;

        TalroraRequestManager.SharedInstance.IsForceIgnoreServerError = false;

        MapObjectPutList.Init();
        MapObjectPutList.Load();

        Fade.SharedInstance.Out(0.5f, () =>
        {
            if (Scene_News.IsShowNews())
            {
                //お知らせ画面に推移
                TalroraApp.SharedInstance.SceneManager.GoToScene("Scene_News");
            }
            else
            {
                //街画面に遷移
                TalroraApp.SharedInstance.SceneManager.GoToScene("Scene_GameMain");
            }
        });
    }


    IEnumerator BarScale()
    {
        loadBar.localScale = new Vector3(0f, 1f, 1f);
        while (true)
        {
            if (reqHelper.ReqMaxCount > 0)
            {
                // e.g. 3 finished of 12 gives an x scale of 0.25; with a max of 0 the bar stays at
                // 0.
                loadBar.localScale = new Vector3((float)reqHelper.ReqFinishCount / (float)reqHelper.ReqMaxCount, 1f, 1f);
            }
            yield return null;
        }
    }
}
