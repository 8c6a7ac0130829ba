/// <summary>
/// キャラクター動作クラス
/// 
/// CharacterObjectKitty
/// CharacterObjectNaviCat
/// キャラクター毎にスクリプトを分けている
/// キャラクターはこのスクリプトを継承して作る
/// </summary>
using UnityEngine;
using MeldavelMC.Unity;
using Talrora;
using Talrora.Net;

/// <summary>
/// Base for map characters. Create builds the GameObject and attaches the subclass, and Start loads
/// the animation and sets IsInit once loading finishes. Subclasses drive behaviour by overriding
/// OnChangeState and OnClick and by calling the movement, route and animation helpers below.
/// </summary>
public class CharacterObject : MonoBehaviour {

    /// <summary>
    /// These are component type names passed to AddComponent in Create and indexed by the
    /// template's Kind, so their order must follow the Kind values: 0 is Kitty, 1 is NaviCat and 2
    /// is Guest.
    /// </summary>
    static string[] scriptNames = new string[]{
        "CharacterObjectKitty",
        "CharacterObjectNaviCat",
        "CharacterObjectGuest"
    };

    public static readonly float CharaR = 40.0f;  // キャラクターのおおよその大きさ

    protected enum AnimationType {
        IDLE,
        WALK,
        ACT,
        WATERING,
        SEED,
    }

    // ルートサーチ用の情報
    protected RouteSearch.Context routeContext = null;

    // ルートサーチした経路配列中の現在のインデックス
    protected int currentRouteIndex = 0;

    // キャラアニメーションスクリプトへの参照
    protected CharaAnimeManager charaAnim = null;

    // キャラクターの情報
    protected CharaData charaData = null;

    // パラメータ
    protected CharaData.State _state = CharaData.State.Idle;
    /// <summary>
    /// A different value is stored first and then OnChangeState gets the old and the new value.
    /// Assigning the current value does nothing, so a state's handler is never restarted by
    /// assigning the same state again.
    /// </summary>
    public CharaData.State State {
        get { return _state; }
        set {
            if (_state != value)
            {
                CharaData.State saveState = _state;
                _state = value;
                OnChangeState(saveState, value);
            }
        }
    }
    private int currentAnimation;

    private bool bVisible;
    /// <summary>
    /// Only a real change is passed on to the animation manager. Start's load callback writes
    /// bVisible directly, so that first true never reaches SetVisible.
    /// </summary>
    public bool Visible
    {
        get { return bVisible; }
        set
        {
            if (bVisible != value)
            {
                bVisible = value;
                if (charaAnim != null)
                    charaAnim.SetVisible(bVisible);
            }
        }
    }

    // 方向ベクトル
    public Vector2 Direction { get; protected set; }

    // 座標
    public Vector2 Pos
    {
        get { return charaData.position; }
        // The position lives in charaData, not in the transform. A new value is copied to
        // localPosition with a depth taken from Map.GetZ of its y; an unchanged value skips the
        // transform write.
        set
        {
            if (charaData.position != value)
            {
                charaData.position = value;
                this.gameObject.transform.localPosition = new Vector3(value.x, value.y, Map.GetZ(value.y));
            }
        }
    }

    // マップグリッド
    public Map.Grid MapGrid
    {
        get
        {
            Map.Grid localResult;
            Map.WorldToGridClamp(Pos, out localResult);
            return localResult;
        }
    }

    // 移動スピード
    public float MoveSpeed { get; protected set; }

    // キャラクターテンプレート
    public tm_character_list_list Item { get; private set; }

    /// <summary>
    /// OnDestroy sets this so the load callback started in Start can tell the object is already
    /// gone.
    /// </summary>
    public bool IsDestroy { get; private set; }

    // Loadが終わっているか
    public bool IsInit { get; private set; }

    /// <summary>
    /// create character game object
    /// </summary>
    public static CharacterObject Create(uint id, Vector2 pos)
    {
        tm_character_list charaTemplate = TalroraApp.SharedInstance.ItemTemplateManager.Get<tm_character_list>();

        // キャラクターのアイテム
        var item = charaTemplate.GetFromID((int)id);

        GameObject go = new GameObject();
        // The object is named with character_id as eight lowercase hex digits; for example, 255
        // becomes "000000ff".
        go.name = item.character_id.ToString("x8");
        go.transform.position = Vector3.zero;

        // キャラクター用が保存している、キャラクター固有の情報
        CharaData data = CharaDataCacheManager.Get(id, pos);

        // キャラクターのスクリプトをアタッチ
        CharacterObject charaObj = go.AddComponent(scriptNames[(int)item.Kind]) as CharacterObject;

        // キャラクターの情報
        charaObj.charaData = data;

        // キャラクターのアイテム
        charaObj.Item = item;

        // 座標
        charaObj.Pos = data.position;

        return charaObj;
    }

    /// <summary>
    /// Sets defaults before anything else runs: facing right, not loaded yet, and a
    /// CharaAnimeManager on the same object, reusing one that is already attached.
    /// </summary>
    void Awake()
    {
        this.IsInit = false;
        this.IsDestroy = false;

        this.Direction = Vector2.right;

        this.charaAnim = gameObject.GetComponent<CharaAnimeManager>();
        if (this.charaAnim == null)
        {
            charaAnim = gameObject.AddComponent<CharaAnimeManager>();
        }
    }

    protected virtual void Start()
    {
        // This write is needed because the Pos assignment in Create passes the value charaData
        // already holds, so the setter sees no change and leaves the transform at zero.
        this.gameObject.transform.localPosition = new Vector3(Pos.x, Pos.y, Map.GetZ(Pos.y)); 

        // The lambda runs when animation setup completes, which can be after this method returns.
        // The object may have been destroyed by then, which is why it checks IsDestroy first.
        charaAnim.Init(this.Item, 9, () =>
                {
                    if (IsDestroy) return;

                    // コライダの初期化
                    this.InitCollider();
                    this.InitClickDelegate();

                    // 初期化が終わったらフラグをたてる
                    IsInit = true;
                    // This writes the field rather than going through Visible, so SetVisible is
                    // not called here.
                    bVisible = true;

                    // A balloon flag kept in the cached CharaData is restored by creating the
                    // balloon again.
                    if (charaData.bBalloon)
                        BalloonCreate();

                    // レイヤーを設定
                    GameObjectUtil.SetLayerRecursively(gameObject.transform, (int)ClientDefine.Layer.CameraGame);
                }
        );

        transform.localScale = Vector3.one;

        // The context is created here, not in Awake. Until then AbortRouteSearch, which can run
        // from OnEnable or OnDisable before Start, returns early because it is still null.
        routeContext = new RouteSearch.Context();
    }

    /// <summary>
    /// Passing Max as the old state makes subclasses start the current state's coroutine again on
    /// each enable. Unity calls OnEnable before Start, so the first call already starts the initial
    /// Idle coroutine while IsInit is still false.
    /// </summary>
    protected virtual void OnEnable()
    {
        if (State != CharaData.State.Max)
            OnChangeState(CharaData.State.Max, State);
    }

    protected virtual void OnDisable()
    {
        // ルートサーチ中ならキャンセルする
        AbortRouteSearch();
    }

    protected virtual void LateUpdate()
    {
    }

    protected virtual void OnDestroy()
    {
        IsDestroy = true;
    }
    /// <summary>
    /// ステートが変化した時に呼ばれる
    /// </summary>
    protected virtual void OnChangeState(CharaData.State oldState, CharaData.State newState)
    {

    }

    /// <summary>
    /// クリックされた時に呼ばれる
    /// </summary>
    protected virtual void OnClick()
    {
    }

    // ルートサーチをキャンセルをする
    protected void AbortRouteSearch()
    {
        // Null until Start has run.
        if (routeContext == null)
            return;

        // This acts only when this context is the one RouteSearch is processing right now. It is
        // then taken off the queue and the shared search is aborted.
        if (RouteSearch.IsCurrentSearching(routeContext))
        {
            RouteSearch.RemoveQueue(routeContext);
            RouteSearch.Abort();
        }
    }

    // 移動共通処理
    protected bool MoveCommon(ref Vector2 target)
    {
        // Advances Pos along moveVec at 32 units per second and reports arrival once the step
        // reaches or passes target, which is when the vectors to the target before and after the
        // step stop pointing the same way. Example: Pos (9,0), target (10,0), moveVec (1,0) and
        // deltaTime 0.05 give d 1.6 and Pos (10.6,0); before is (1,0), after is (-0.6,0), the dot
        // is -0.6, so it returns true. Pos is not snapped back onto the target.
        Vector2 befVec = target - Pos;

        // Callers set moveVec to a normalized direction, so d is the distance moved this frame.
        float d = Time.deltaTime * 32.0f;
        Pos += charaData.moveVec * d;

        Vector2 afrVec = target - Pos;
        if (Vector2.Dot(befVec, afrVec) <= 0.0f)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Rotates v counterclockwise by rad radians using the 2D rotation matrix; for example, (1,0)
    /// with π/2 gives (0,1).
    /// </summary>
    private void RotateVec(out Vector2 ret, Vector2 v, float rad)
    {
        float sin = Mathf.Sin(rad);
        float cos = Mathf.Cos(rad);
        Vector2 tV = Vector2.zero;
        tV.x = v.x * cos + v.y * -sin;
        tV.y = v.x * sin + v.y * cos;

        ret = tV;
    }

    // アルファアニメーションスタート
    protected void BeginAlphaAnimation(float st, float end, float duration)
    {
        // Only alpha changes; the colour stays white for every SpriteSheet under this object.
        Color st_col = new Color(1.0f, 1.0f, 1.0f, st);
        Color end_col = new Color(1.0f, 1.0f, 1.0f, end);

        foreach (SpriteSheet sp in this.gameObject.GetComponentsInChildren<SpriteSheet>())
        {
            sp.BeginTweenColor(st_col, end_col, duration);
        }
    }

    // マップの中で通行可能かの判定
    protected bool IsMovable(Map.Grid grid)
    {
        // Returns false while no map exists or for an invalid grid. Otherwise it reads the cell
        // array row by row; with mapGridX 50, grid (3,2) is cell 103.
        if (Map.sharedInstance == null)
            return false;

        if (!grid.isValid)
            return false;

        return Map.cell[grid.y * Map.mapGridX + grid.x].IsMove();
    }

    protected bool IsMovable(Vector3 pos)
    {
        if (Map.sharedInstance == null)
            return false;

        Map.Grid grid;
        Map.WorldToGridClamp(pos, out grid);
        return IsMovable(grid);
    }

    // アニメーションの設定
    protected void SetAnimation(AnimationType type)
    {
        // 方向によってアニメーションを再生
        switch(type)
        {
            // An x above zero picks the right-facing clip, and any other x, including zero, picks
            // the left one. For IDLE and WALK, a y of zero or below picks the front clip and a
            // positive y picks the back clip. The other types only distinguish left from right.
            case AnimationType.IDLE:
                if (Direction.x > 0.0f)
                {
                    charaAnim.CurrentAnimeNo = Direction.y <= 0.0f ? CharaAnimeManager.AnimeNo.IDLE_FRONT_R : CharaAnimeManager.AnimeNo.IDLE_BACK_R;
                }
                else
                {
                    charaAnim.CurrentAnimeNo = Direction.y <= 0.0f ? CharaAnimeManager.AnimeNo.IDLE_FRONT_L : CharaAnimeManager.AnimeNo.IDLE_BACK_L;
                }
            break;
            case AnimationType.WALK:
                if (Direction.x > 0.0f)
                {
                    charaAnim.CurrentAnimeNo = Direction.y <= 0.0f ? CharaAnimeManager.AnimeNo.WALK_FRONT_R : CharaAnimeManager.AnimeNo.WALK_BACK_R;
                }
                else
                {
                    charaAnim.CurrentAnimeNo = Direction.y <= 0.0f ? CharaAnimeManager.AnimeNo.WALK_FRONT_L : CharaAnimeManager.AnimeNo.WALK_BACK_L;
                }
            break;
            case AnimationType.ACT:
                if (Direction.x > 0.0f)
                {
                    charaAnim.CurrentAnimeNo = CharaAnimeManager.AnimeNo.ACT_R;
                }
                else
                {
                    charaAnim.CurrentAnimeNo = CharaAnimeManager.AnimeNo.ACT_L;
                }
            break;
            case AnimationType.WATERING:
                if (Direction.x > 0.0f)
                {
                    charaAnim.CurrentAnimeNo = CharaAnimeManager.AnimeNo.WATERING_R;
                }
                else
                {
                    charaAnim.CurrentAnimeNo = CharaAnimeManager.AnimeNo.WATERING_L;
                }
            break;
            case AnimationType.SEED:
                if (Direction.x > 0.0f)
                {
                    charaAnim.CurrentAnimeNo = CharaAnimeManager.AnimeNo.SEED_R;
                }
                else
                {
                    charaAnim.CurrentAnimeNo = CharaAnimeManager.AnimeNo.SEED_L;
                }
            break;
        }
    }

    private BoxCollider charaCollider;
    private void InitCollider()
    {
        // モデルならコライダいらない
        if (charaAnim.IsModel)
            return;

        // Builds a trigger BoxCollider on the animation object, reusing an existing one.
        charaCollider = charaAnim.AnmObj.GetComponent<BoxCollider>();
        if (charaCollider == null)
        {
            charaCollider = charaAnim.AnmObj.AddComponent<BoxCollider>();
        }

        Rect rc = charaAnim.GetRect();

        // The collider takes the animation rect's centre and size, and its depth is fixed at 1.
        charaCollider.center = new Vector3(rc.center.x, rc.center.y, 0.0f);
        charaCollider.size = new Vector3(rc.width, rc.height, 1.0f);
        charaCollider.enabled = true;
        charaCollider.isTrigger = true;
    }

    /// <summary>
    /// Sends clicks on the animation object to the virtual OnClick so subclass overrides receive
    /// them. An existing CharaClickDelegate is reused and its delegate replaced.
    /// </summary>
    private void InitClickDelegate()
    {
        var del = charaAnim.AnmObj.GetComponent<CharaClickDelegate>();
        if (del == null)
        {
            del = charaAnim.AnmObj.AddComponent<CharaClickDelegate>();
        }
        del.OnClickDelegate = OnClick;
    }

    private GameObject balloonObject;
    protected void BalloonCreate()
    {
        // Only one balloon exists at a time.
        if (balloonObject != null)
            return;

        // The balloon is offset by (0, 80, -80) from the character. The string is the name of the
        // private TouchBalloon method below, which is not called directly anywhere here.
        balloonObject = BallonManager.CreateCharacter(transform, new Vector3(0.0f, 80.0f, -80.0f), this.gameObject, "TouchBalloon");
        // The flag in charaData lets Start create the balloon again if this object is rebuilt from
        // the cached data.
        charaData.bBalloon = true;
    }

    /// <summary>
    /// Handles a tap on the balloon. It removes the balloon and clears the flag, plays the select
    /// sound, opens the character sub window and counts the tap. If a normal tap bonus exists, it
    /// sends the bonus request and adds the bonus money and XP with a coin effect.
    /// </summary>
    private void TouchBalloon()
    {
        if (balloonObject != null)
        {
            GameObject.Destroy(balloonObject);
            balloonObject = null;
        }

        charaData.bBalloon = false;

        // SE
        SoundPlayer.PlaySE(SoundPlayer.SE.SYS_SELECT);

        // メインメニューを起動
        MainMenuController.GoSubWindowCharacter(this);

        // トラッキング
        SaveDataManager.SaveData.charaList.AddTapCount(Item.Id);

        // タップボーナスを取得
        var tapBonusTemplate = TalroraApp.SharedInstance.ItemTemplateManager.Get<tm_character_tap_bonus_info>();
        var bonus = tapBonusTemplate.GetBonusNormal();
        // With no bonus, only the steps above happen.
        if (bonus != null)
        {
            var req = (ReqCharacterTapBonus)TalroraNetCommand.REQ_CHARACTER_TAP_BONUS.ToRequest();
            req.bonus_id = (uint)bonus.bonus_id;
            // The time sent is the server Unix time cast to uint.
            req.time = (uint)MCSystem.GetUnixTimeServerTime();
            req.Connect();

            // マネー
            GameDataManager.AddMoney(bonus.get_money);

            // XP
            GameDataManager.AddTownExp((uint)bonus.get_exp);

            // エフェクト生成
            Map.sharedInstance.GetCoinXP(new Vector3(0.0f, 64.0f, 0.0f) + transform.localPosition, bonus.get_money, bonus.get_exp);
        }
    }
}
