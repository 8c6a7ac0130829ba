/// <summary>
/// ナビキャット専用のキャラクタースクリプト
/// </summary>
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MeldavelMC.Unity;
using Talrora;
using Random = UnityEngine.Random;

/// <summary>
/// Wanders the map. Idle picks a random walkable point, Search routes to it and Move walks the
/// route and returns to Idle. A touch plays ACT before the previous state resumes.
/// </summary>
public class CharacterObjectNaviCat : CharacterObject
{
    Vector3 targetPos;      // 目的座標

    bool bDontChangeState;  // ステートを変更しない

    // ライフサイクル
    static string[] lifecycles = new string[] {
        "Idle",
        "Search",
        "Move",
        "InShop",
        "Touch",
    };

    // Use this for initialization
    protected override void Start()
    {
        base.Start();

        bDontChangeState = false;

        // OnEnable has already started Idle for the initial state, so when State is still Idle
        // this triggers nothing.
        State = CharaData.State.Idle;
    }

    // Update is called once per frame
    protected override void LateUpdate()
    {
        base.LateUpdate();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
    }

    // ステート変更時に呼ばれる
    protected override void OnChangeState(CharaData.State oldState, CharaData.State newState)
    {
        // The state's int value indexes lifecycles, and the named coroutine replaces all running
        // ones, including the coroutine that set State.
        if (string.IsNullOrEmpty(lifecycles[(int)newState]))
            return;

        // サーチ中ならキャンセル
        AbortRouteSearch();

        // コルーチン止める
        StopAllCoroutines();

        // 新しいState開始
        StartCoroutine(lifecycles[(int)newState]);
    }

    // Touch通知を受け取る
    private CharaData.State saveState;
    protected override void OnClick()
    {
        //　まだロードが終わってないならクリックしない
        if (!IsInit) return;

        if (!this.Visible) return;

        // 既にTouch中ならスルー
        if (State == CharaData.State.Touch) return;

        // 今の状態をバックアップ
        saveState = State;

        // Touchをセット
        State = CharaData.State.Touch;

        return;
    }

    IEnumerator Idle()
    {
        while (!IsInit)
        {
            yield return null;
        }

        // Makes up to ten tries, one per frame, each snapped to its grid cell. The first walkable
        // cell ends the loop, and after ten failures the last cell is used anyway.
        targetPos = Vector3.zero;

        int count = 0;
        while (true)
        {
            ++count;
            if (count > 10) break;

            while (Map.sharedInstance == null)
            {
                yield return null;
            }

            targetPos.x = UnityEngine.Random.Range(Map.ScrollXMin, Map.ScrollXMax);
            targetPos.y = UnityEngine.Random.Range(Map.ScrollYMin, Map.ScrollYMax);

            Map.Grid grid;
            Map.WorldToGridClamp(targetPos, out grid);

            // グリッドの座標をワールド座標に変換
            targetPos = Map.GridToWorld(grid, true);

            if (IsMovable(grid))
            {
                break;
            }

            yield return null;
        }

        if (!bDontChangeState)
            State = CharaData.State.Search;
    }

    IEnumerator Search()
    {
        // 目的地の座標をマップグリッドに変換
        Map.Grid dest;
        Map.WorldToGridClamp(targetPos, out dest);

        // ルートサーチのコンテキスト確保
        routeContext.Init(MapGrid, dest);

        // ルートサーチ
        yield return StartCoroutine(RouteSearch.Exec(routeContext));

        // 無理やり目的地をルートに突っ込む
        if (routeContext.route.Count > 0 && targetPos != routeContext.route[routeContext.route.Count - 1])
        {
            // Only a non-empty route gets targetPos appended. When no route is found, the route
            // stays empty and Move returns to Idle at once.
            routeContext.route.Add(targetPos);
        }
        currentRouteIndex = 0;

        if (!bDontChangeState)
            State = CharaData.State.Move;
    }

    IEnumerator Move()
    {
        Vector2 tV;

        int len = routeContext.route.Count;

        // Walks each waypoint with MoveCommon one frame at a time, plus one frame after each
        // arrival.
        while (currentRouteIndex < len)
        {
            tV = new Vector2(routeContext.route[currentRouteIndex].x, routeContext.route[currentRouteIndex].y);
            this.Direction = tV - this.Pos;
            charaData.moveVec = this.Direction.normalized;

            // 歩くアニメーションセット
            SetAnimation(CharacterObject.AnimationType.WALK);

            while (!MoveCommon(ref tV))
            {
                yield return null;
            }

            yield return null;

            ++currentRouteIndex;
        }

        SetAnimation(CharacterObject.AnimationType.IDLE);

        if (!bDontChangeState)
        { 
            State = CharaData.State.Idle;

            // Integer Range gives 0 to 9, so a balloon appears after about one walk in ten.
            if (Random.Range(0, 10) == 0)
                BalloonCreate();
        }
    }

    IEnumerator InShop()
    {
        // 数秒間お店の中に入る（されがち）
        yield break;
    }

    /// <summary>
    /// Restoring saveState restarts that state's coroutine; after a touch during Move, the walk
    /// resumes at the unchanged currentRouteIndex.
    /// </summary>
    IEnumerator Touch()
    {
        // 仮処理 クリックされたアニメを再生
        SetAnimation(AnimationType.ACT);

        // アニメを再生
        while (charaAnim.CurrentAnimation && charaAnim.CurrentAnimation.isPlaying)
        {
            yield return null;
        }

        // アイドルに戻す
        SetAnimation(AnimationType.IDLE);

        State = saveState;

        yield break;
    }
}
