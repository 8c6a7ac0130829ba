/// <summary>
/// ゲスト専用のキャラクタースクリプト
/// </summary>

using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MeldavelMC.Unity;
using Talrora;
using Random = UnityEngine.Random;

/// <summary>
/// Shopper behaviour. Idle picks an open shop or a random walkable cell, Search finds a route, and
/// Move walks it. InShop pauses at the shop, and after inShopMax visits the guest heads for the
/// gate and is removed once it ends outside the map.
/// </summary>
public class CharacterObjectGuest : CharacterObject {
    Vector3 targetPos;      // 目的座標
    int inShopMax;          // 次に移動を再開するまでの最大回数
    int currentInShopCount; // 次に移動を再開するまでのカウント
    MapObject targetShop;  // 目的ショップ

    // ライフサイクル
    static string[] lifecycles = new string[] {
        "Idle",
        "Search",
        "Move",
        "InShop",
        "Touch",
    };

    // Use this for initialization
    protected override void Start () {
        base.Start();

        // Integer Range excludes its upper bound, so this allows 3 to 7 visits before leaving.
        this.inShopMax = UnityEngine.Random.Range(3, 8);
        this.currentInShopCount = 0;

        // OnEnable has already started Idle for the initial state, so when State is still Idle
        // this assignment triggers nothing.
        State = CharaData.State.Idle;
    }

    // Update is called once per frame
    protected override void LateUpdate () {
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
        // The state's int value indexes lifecycles, and the string is the name of the coroutine to
        // start. Setting State inside a coroutine therefore also stops that coroutine, which is
        // why every handler sets State last or breaks right after.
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
        // There is no IsInit check here, but Visible stays false until loading finishes.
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
        // Waits for the map and for loading, then pauses 3 seconds before choosing a target.
        while (Map.sharedInstance == null)
        {
            yield return null;
        }

        while (!IsInit)
        {
            yield return null;
        }

        yield return new WaitForSeconds(3.0f);

        int count = 0;

        // ショップを探しに行く場合
        MapObject[] objs = Map.GetMapObjectFromType(MapObjectInfo.Type.Shop);
        // Shops are considered only while the visit count is below the number of shops on the map.
        if (currentInShopCount < objs.Length)
        {
            int shopIndex = UnityEngine.Random.Range(0, objs.Length);

            // ループ回してへんなのじゃないかチェック
            for (int i = 0; i < objs.Length; i++)
            {
                // Checks each shop once, starting at a random index; with 4 shops and start 2 it
                // checks 2, 3, 0, 1. It skips the shop just visited, shops not in ShopSale and
                // shops without a model.
                MapObject obj = objs[(shopIndex + i) % objs.Length];
                if (obj == targetShop)
                    continue;

                // ステートが長くないか
                if (obj.state != MapObjectPutList.State.ShopSale)
                    continue;

                if (obj.modelGo == null)
                    continue;

                targetShop = obj;
                // Aiming at the entrance lets IsShopHere match targetPos exactly later.
                targetPos = targetShop.GetEntrancePosition();

                State = CharaData.State.Search;
                yield break;
            }
        }

        targetShop = null;

        while (true)
        {
            // Makes up to ten random tries, one per frame, each snapped to its grid cell. After
            // ten failures the last, unwalkable cell is searched anyway.
            ++count;
            if(count >10) break;

            targetPos.x = UnityEngine.Random.Range(Map.ScrollXMin, Map.ScrollXMax);
            targetPos.y = UnityEngine.Random.Range(Map.ScrollYMin, Map.ScrollYMax);

            Map.Grid grid;
            Map.WorldToGridClamp(targetPos, out grid);

            // グリッドの座標をワールド座標に変換
            targetPos = Map.GridToWorld(grid, true);

            if (IsMovable(grid))
            {
                State = CharaData.State.Search;
                yield break;
            }

            yield return null;
        }

        // 通れるとこ探したけどだめだった場合はそのまま移動入る
        State = CharaData.State.Search;
    }

    IEnumerator Search()
    {
        // 目的地の座標をマップグリッドに変換
        Map.Grid dest;
        // Routes from the current cell to the target's cell. A non-empty route that ends elsewhere
        // gets targetPos appended so the walk ends on the exact point. An empty route stays empty
        // and Move finishes at once.
        Map.WorldToGridClamp(targetPos, out dest);

        // ルートサーチのコンテキスト確保
        routeContext.Init(MapGrid, dest);

        // ルートサーチ
        yield return StartCoroutine(RouteSearch.Exec(routeContext));

        // 無理やり目的地をルートに突っ込む
        if (routeContext.route.Count > 0 && targetPos != routeContext.route[routeContext.route.Count - 1])
        {
            routeContext.route.Add(targetPos);
        }
        currentRouteIndex = 0;

        State = CharaData.State.Move;
    }

    IEnumerator Move()
    {
        Vector2 tV;
        
        // The length is read once. Each waypoint is walked with MoveCommon one frame at a time,
        // with one extra frame after arriving.
        int len = routeContext.route.Count;

        while (currentRouteIndex < len)
        {
            tV = new Vector2(routeContext.route[currentRouteIndex].x, routeContext.route[currentRouteIndex].y);
            this.Direction = tV - this.Pos;
            charaData.moveVec = this.Direction.normalized;

            // 歩くアニメーションセット
            SetAnimation(AnimationType.WALK);

            while (!MoveCommon(ref tV))
            {
                yield return null;
            }
            
            yield return null;
            
            ++currentRouteIndex;
        }

        SetAnimation(AnimationType.IDLE);
        
        // An open target shop leads to InShop. A position outside the map means the guest has
        // left, so it is removed. Anything else returns to Idle.
        if (IsShopHere())
        {
            State = CharaData.State.InShop;
        }
        else if (IsEntranceHere())
        {
            // 入り口についた時点で削除
            CharaManager.SharedInstance.RemoveObject(this);
        }
        else
        {
            // 移動終了
            State = CharaData.State.Idle;
        }
    }

    private bool IsShopHere()
    {
        if (targetShop == null)
            return false;

        // True only while the shop is still selling (ShopSale or ShopSales) and targetPos is still
        // its entrance. Once InShop points targetPos at the gate, this is false.
        if (targetShop.state != MapObjectPutList.State.ShopSale && targetShop.state != MapObjectPutList.State.ShopSales)
            return false;
        
        return (targetShop.GetEntrancePosition() == targetPos);
    }

    private bool IsEntranceHere()
    {
        return Map.IsMapOut(Pos);
    }

    IEnumerator InShop()
    {
        // 数秒間お店の中に入る（されがち）
        if (targetShop)
        {
            // Faces right when the shop's rotate is 0 and left otherwise.
            if (targetShop.rotate == 0)
                charaAnim.CurrentAnimeNo = CharaAnimeManager.AnimeNo.IDLE_FRONT_R;
            else
                charaAnim.CurrentAnimeNo = CharaAnimeManager.AnimeNo.IDLE_FRONT_L;

            targetShop.ShopAnimePlay();
        }
        
        // After half a second, a balloon appears with a 1 in 10 chance, since integer
        // Random.Range(0, 10) gives 0 to 9.
        yield return new WaitForSeconds(0.5f);

        // ショップに入ったリアクションバルーン
        if (Random.Range(0, 10) == 0)
            BalloonCreate();

        ++currentInShopCount;
        // Below inShopMax the guest goes back to Idle to choose again. At the limit it routes to
        // Map.GetGate.
        if (currentInShopCount < inShopMax)
        {
            // もどるアニメーション
            State = CharaData.State.Idle;
        }
        else
        {
            // マップから退場するように目的地を設定し直す
            if (Map.sharedInstance == null)
                yield break;

            targetPos = Map.GetGate();
            State = CharaData.State.Search;
        }
    }

    /// <summary>
    /// A model plays ACT until the clip stops, and a sprite shows IDLE for 3 seconds. Restoring
    /// saveState then restarts that state's coroutine from the top; after a touch during Move, the
    /// walk resumes at the unchanged currentRouteIndex.
    /// </summary>
    IEnumerator Touch()
    {
        // キャラクタはヘッド立ってから座標がずれるのでスキップ
        if (charaAnim.IsModel)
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
        }
        else
        {
            // 仮処理 クリックされたアニメを再生
            SetAnimation(AnimationType.IDLE);
            yield return new WaitForSeconds(3.0f);
        }

        State = saveState;

        yield break;
    }
}
