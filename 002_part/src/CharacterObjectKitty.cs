/// <summary>
/// NPC(kitty)専用のキャラクタースクリプト
/// </summary>
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MeldavelMC.Unity;
using Talrora;
using Random = UnityEngine.Random;

/// <summary>
/// Gardener behaviour. Idle picks a growing planter not yet watered, or a random walkable point,
/// and Watering walks there through nested Search and Move and plays the watering clip.
/// wateredFields remembers watered planters until all of them are done.
/// </summary>
public class CharacterObjectKitty : CharacterObject
{
    Vector3 targetPos;      // 目的座標

    /// <summary>
    /// While true, Idle, Search and Move leave State alone so they can run nested inside Watering.
    /// Any State change would stop Watering together with every other coroutine.
    /// </summary>
    bool bDontChangeState;  // ステートを変更しない

    // ライフサイクル
    static string[] lifecycles = new string[] {
        "Idle",
        "Search",
        "Move",
        "InShop",
        "Touch",
        "Watering"
    };

    // Use this for initialization
    protected override void Start()
    {
        base.Start();

        bDontChangeState = false;

        // 水やり管理テーブル初期化
        wateredFields = new List<MapObject>();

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
    
    // 水やりする
    public void StartWatering(MapObject obj)
    {
        // まだロードが終わってないならクリックしない
        if (!IsInit) return;

        // 既に水やり中ならスルー
        if (State == CharaData.State.Watering) return;

        // Idleアニメーションをセット
        SetAnimation(CharacterObject.AnimationType.IDLE);

        // 対象のフィールドオブジェクト
        targetField = obj;

        // 目的座標をセット
        targetPos = obj.GetEntrancePosition();

        // Wateringステートをセット
        State = CharaData.State.Watering;

        return;
    }

    IEnumerator Idle()
    {
        // Idleアニメーションをセット
        SetAnimation(CharacterObject.AnimationType.IDLE);

        // Waits for loading, then for the map.
        while (!IsInit)
        {
            yield return null;
        }

        while (Map.sharedInstance == null)
        {
            yield return null;
        }

        // Only planters in GrowFlower are candidates.
        fieldObjects = Map.GetMapObjectFromTypeAndState(MapObjectInfo.Type.Planter, MapObjectPutList.State.GrowFlower);
        if (fieldObjects.Length > 0)
        {
            // 水やり管理テーブルから管理外になったデータを削除
            List<MapObject> removes = new List<MapObject>();
            // Drops remembered planters that were destroyed, stopped growing or lost their model.
            foreach (MapObject wfo in wateredFields)
            {
                if (!wfo || wfo.state != MapObjectPutList.State.GrowFlower || wfo.modelGo == null)
                {
                    removes.Add(wfo);
                }
            }
            foreach (MapObject obj in removes)
            {
                wateredFields.Remove(obj);
            }
            removes = null;

            // 水やり済み以外のフィールドオブジェクトリスト作成
            List<MapObject> fields = new List<MapObject>();
            foreach (MapObject fo in fieldObjects)
            {
                // Candidates are growing planters that are not yet watered and have a model.
                if (!wateredFields.Contains(fo) && fo.modelGo != null)
                {
                    fields.Add(fo);
                }
            }

            // 全部水やりしてたら全消し
            if (fields.Count <= 0)
            {
                // When every candidate has been watered, the memory is cleared and this cycle
                // walks to a random point instead.
                wateredFields.Clear();
                yield return StartCoroutine("SetRandomPos");
            }
            else
            {
                // Float Range includes its max, so 0 to Count - 0.1 truncates to an index from 0
                // to Count - 1. With Count 3 the value lies between 0 and 2.9, giving 0, 1 or 2.
                targetField = (MapObject)fields[(int)Random.Range(0, fields.Count - 0.1f)];
                targetPos = targetField.GetEntrancePosition();
                State = CharaData.State.Watering;
                yield break;
            }
            fields = null;
        }
        else // 管理されているフィールドオブジェクトがない場合、ランダム移動開始
        {
            yield return StartCoroutine("SetRandomPos");
        }

        // The random-point path goes on to Search unless a watering run holds the state.
        if (!bDontChangeState)
            State = CharaData.State.Search;
    }

    IEnumerator SetRandomPos()
    {
        // Makes up to ten random tries, one per frame, each snapped to its grid cell. After ten
        // failures targetPos keeps the last, unwalkable cell.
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
                yield break;
            }

            yield return null;
        }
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
        if (routeContext.route.Count < 1 || Vector2.Distance(routeContext.route[routeContext.route.Count - 1], targetPos) > 1.0f)
        {
            // Unlike the other characters, targetPos is appended to an empty route too, and
            // whenever the last point is more than 1 unit away. So when no route is found, the
            // kitty walks straight to the target.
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

        while (currentRouteIndex < len)
        {
            // Stops if the route holds fewer points than the count read at the start.
            if (currentRouteIndex >= routeContext.route.Count)
                break;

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

        // 水やり要求されている場合は、まだIdle状態を維持して次の呼び出しを待つ
        if (!bDontChangeState)
        {
            // Inside Watering nothing changes here, and Watering continues after the move.
            // Otherwise the kitty returns to Idle, with a 1 in 10 chance of a balloon.
            State = CharaData.State.Idle;

            if (Random.Range(0, 10) == 0)
                BalloonCreate();
        }
    }

    private MapObject[] fieldObjects;
    private MapObject targetField;  // 目的フィールドオブジェクト
    private List<MapObject> wateredFields;  // 水やり済みフィールドリスト

    IEnumerator InShop()
    {
        // 数秒間お店の中に入る（されがち）
        yield break;
    }

    /// <summary>
    /// Plays ACT until it stops, then restores saveState, which restarts that state's coroutine; a
    /// touch during Watering reruns the whole watering trip.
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

        State = saveState;

        yield break;
    }

    IEnumerator Watering()
    {
        // ステート復帰不許可
        bDontChangeState = true;

        // Idleアニメーションをセット
        SetAnimation(CharacterObject.AnimationType.IDLE);

        // フィールド探索
        yield return StartCoroutine("Search");
        // フィールドへ移動
        yield return StartCoroutine("Move");

        // Waters only if the target still exists, its entrance is still targetPos and it is still
        // growing. Direction turns horizontally toward the planter and keeps its vertical part.
        if (targetField != null && targetField.GetEntrancePosition() == targetPos && targetField.state == MapObjectPutList.State.GrowFlower)
        {
            Direction = new Vector2(targetField.transform.localPosition.x - Pos.x, Direction.y);

            // 水やりアニメーションセット
            SetAnimation(CharacterObject.AnimationType.WATERING);

            // アニメを再生
	        while (charaAnim.CurrentAnimation && charaAnim.CurrentAnimation.isPlaying)
            {
                yield return null;
            }

            // 水やり済みフィールドリストに登録
            wateredFields.Add(targetField);
        }

        // Cleared before the State change so the next Idle cycle can set states again.
        bDontChangeState = false;

        targetField = null;

        State = CharaData.State.Idle;
    }
}
