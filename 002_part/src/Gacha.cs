/*
 * Runs the gacha draw screen. On Start it fills a scrolling grid with one list box per displayed
 * gacha, and clicking a box shows its detail view, prices and a per-gacha asset bundle holding the
 * box and background art. Enter checks that the gacha is open and that the matching balance is
 * enough, then asks for confirmation before the BuyGacha coroutine sends the request. BuyGacha
 * applies rewards to the shared game data, plays the open animation and starts a chain of reward
 * popups. UICamera.allowInput is turned off while popups, fades and draws run, and the static
 * lastSelectedItemId lets a reopened screen reselect the same gacha.
 */
using Talrora.Net;
public class Gacha : UnityEngine.MonoBehaviour
{
	/* Fields ================================================================ */
	public UnityEngine.GameObject gachaListBoxPrefab;
	
	public UnityEngine.GameObject gridGo;
	
	public UnityEngine.GameObject listPanelGo;
	
	public UnityEngine.GameObject getPopPrefab;
	
	public UnityEngine.GameObject getPopPrefabRare;
	
	public UnityEngine.GameObject tableListPrefab;
	
	public UISysFontLabel labelButtonEnterNum;
	
	public UISysFontLabel labelTicketNum;
	
	public UISysFontLabel labelTitle;
	
	public UISysFontLabel labelMessageInfo;
	
	public UnityEngine.GameObject arrowL;
	
	public UnityEngine.GameObject arrowR;
	
	public UnityEngine.GameObject[] detailViewGameObjects;
	
	public UnityEngine.GameObject[] normalViewGameObjects;
	
	public UISprite ticketWindowIconTicket;
	
	public UISprite buttonOpenIconTicket;
	
	public UnityEngine.GameObject magPotEffeGo;
	
	public UnityEngine.Animation gachaMenuAnimation;
	
	public UnityEngine.Animation gachaBoxAnimation;
	
	public UnityEngine.Animation magPotAnimation;
	
	public UISprite spriteMagPotGo;
	
	public UISprite spriteBox;
	
	public UISprite spriteBoxClose;
	
	public UISprite spriteBoxOpen;
	
	public UISprite spriteGetItem;
	
	public UISprite spriteBoxLock;
	
	public UISprite spriteComplete;
	
	public UISprite spriteBg;
	
	public UnityEngine.AudioClip seGachaRare;
	
	public UnityEngine.ParticleSystem[] openEffes;
	
	public UnityEngine.ParticleSystem[] openEffes_Rare;
	
	/// <summary>
	/// The box shown in the detail view. It is null until a box is clicked or restored, and several
	/// handlers return early while it is null.
	/// </summary>
	private GachaListBox currentSelectedGachaItem;
	
	private UIPanel panelList;
	
	private UIDraggablePanel draggablePanel;
	
	/// <summary>
	/// Reward response of the last draw request. BuyGacha clears it before each request, so a
	/// failed request leaves it null and the draw stops there.
	/// </summary>
	private Talrora.Net.roc_get_gacha_info getGachaInfo;
	
	/// <summary>
	/// Server ticket total returned by paid draws. BuyGacha uses it to bring the local ticket count
	/// into line.
	/// </summary>
	private Talrora.Net.roc_ticket_info ticketInfo;
	
	/// <summary>
	/// Instance made from the selected gacha's asset bundle. When a newer bundle finishes loading,
	/// this one is destroyed and replaced.
	/// </summary>
	private UnityEngine.GameObject currentSelectBundle;
	
	/// <summary>
	/// Set while a per-gacha bundle load is in flight. LoadAssetBundle waits on it so loads run one
	/// at a time, and WaitAssetBundleLoading holds the scene pop until it clears.
	/// </summary>
	private bool bAssetBundleLoading;
	
	/// <summary>
	/// Content bounds captured by SetBounds shortly after Start. Update compares them with the clip
	/// range to decide which arrows to show.
	/// </summary>
	private UnityEngine.Bounds draggablePanelBounds;
	
	/// <summary>
	/// Set in OnDestroy so asset callbacks that finish later skip working on this component.
	/// </summary>
	private bool bDestroy;
	
	/// <summary>
	/// Records that the thumbnail atlas callback has run, so DestroyThumbnail only acts after that.
	/// </summary>
	private bool bLoadedThumbnail;
	
	/// <summary>
	/// Set by the levelup event during a draw. The final popup callback reads it and goes to the
	/// levelup scene instead of resetting the screen.
	/// </summary>
	private bool bLevelup;
	
	/// <summary>
	/// The reward sprite's starting atlas. It is restored for non-building rewards after a building
	/// thumbnail has replaced it.
	/// </summary>
	private UIAtlas getItemBaseAtlas;
	
	/// <summary>
	/// Static, so it outlives this screen. It is set before pushing the levelup scene and read in
	/// Start to reselect that gacha; 0 means none, and the back and market exits reset it to 0.
	/// </summary>
	private static uint lastSelectedItemId;
	
	/* Properties ============================================================ */
	public UIAtlas BuildingThumbAtlas { get; private set; }
	
	public UIAtlas GachaThumbAtlas { get; private set; }
	
	/* Methods =============================================================== */
	private void Awake()
	{
		// Blocks touches while the screen sets up.
		UICamera.allowInput = false;
		bLevelup = false;
		bDestroy = false;
		// The GameDataManager events are reached through the type, so these handlers must be
		// removed in OnDestroy or they would keep calling this destroyed component.
		Talrora.GameDataManager.ChangeMoneyDelegate += OnChangeMoney;
		Talrora.GameDataManager.ChangeTicketDelegate += OnChangeTicket;
		Talrora.GameDataManager.LevelupDelegate += OnLevelup;
		// Loads the building thumbnail atlas used for building rewards. GetItem_WaitBuildingAtlas
		// polls BuildingThumbAtlas until this callback sets it.
		TalroraApp.SharedInstance.MapAssetManager.Load("Thm_Building_Atlas" + Talrora.ClientDefine.AssetBundleExtension, delegate(UnityEngine.Object bundle, bool isError)
			{
				if (bDestroy)
				{
					return;
				}
				if (true == isError || null == bundle)
				{
					return;
				}
				UnityEngine.GameObject Go = UnityEngine.Object.Instantiate(bundle) as UnityEngine.GameObject;
				BuildingThumbAtlas = Go.GetComponent<UIAtlas>();
			}
		);
		// This callback checks bDestroy only after instantiating. So if the screen was destroyed
		// mid-load, the new thumbnail atlas is still released through DestroyThumbnail.
		TalroraApp.SharedInstance.GachaAssetManager.Load("GachaThumbnail" + Talrora.ClientDefine.AssetBundleExtension, delegate(UnityEngine.Object bundle, bool isError)
			{
				if (true == isError || null == bundle)
				{
					return;
				}
				// Set before instantiating so that DestroyThumbnail will act on the atlas.
				bLoadedThumbnail = true;
				UnityEngine.GameObject Go = UnityEngine.Object.Instantiate(bundle) as UnityEngine.GameObject;
				GachaThumbAtlas = Go.GetComponent<UIAtlas>();
				if (bDestroy)
				{
					DestroyThumbnail();
				}
			}
		);
	}
	
	private void OnDestroy()
	{
		bDestroy = true;
		DestroyAssetBundle(currentSelectBundle);
		DestroyThumbnail();
		BuildingThumbAtlas = null;
		Talrora.GameDataManager.ChangeMoneyDelegate -= OnChangeMoney;
		Talrora.GameDataManager.ChangeTicketDelegate -= OnChangeTicket;
		Talrora.GameDataManager.LevelupDelegate -= OnLevelup;
	}
	
	private void Start()
	{
		// Captured before any draw can swap the reward sprite's atlas.
		getItemBaseAtlas = spriteGetItem.atlas;
		currentSelectedGachaItem = null;
		if (null != listPanelGo)
		{
			panelList = listPanelGo.GetComponent<UIPanel>();
			draggablePanel = listPanelGo.GetComponent<UIDraggablePanel>();
		}
		GachaListBox SelectedItemDefault = null;
		Talrora.Net.tm_gacha_list Template = TalroraApp.SharedInstance.ItemTemplateManager.Get<Talrora.Net.tm_gacha_list>();
		if (null != Template)
		{
			UIGrid grid = gridGo.GetComponent<UIGrid>();
			if (null != grid)
			{
				// Builds one list box per displayed gacha and records their ids in save data in
				// display order.
				Talrora.Net.tm_gacha_list_list[] DisplayItems = Template.GetDisplayItems();
				uint[] ItemIds = new uint[DisplayItems.Length];
				for (int i = 0; i < DisplayItems.Length; i++)
				{
					UnityEngine.GameObject go = UnityEngine.Object.Instantiate(gachaListBoxPrefab) as UnityEngine.GameObject;
					// The index is zero-padded to three digits, e.g. index 7 gives
					// GachaListBox_007.
					go.name = "GachaListBox_" + i.ToString("000");
					go.transform.parent = gridGo.transform;
					// Forces z to 0 so the parented box lies in the grid's plane.
					go.transform.localPosition = new UnityEngine.Vector3(go.transform.localPosition.x, go.transform.localPosition.y, 0F);
					if (null != go.GetComponent<UIPanel>())
					{
						// Removes any UIPanel on the prefab so the box draws under the list's
						// clipping panel rather than its own.
						UnityEngine.Object.Destroy(go.GetComponent<UIPanel>());
					}
					GachaListBox gachaItem = go.GetComponent<GachaListBox>();
					if (null != gachaItem)
					{
						gachaItem.Init(DisplayItems[i], OnClickItem, this);
					}
					ItemIds[i] = DisplayItems[i].Id;
					// Picks the box to reopen by matching the saved id; 0 means there is no saved
					// selection.
					if (0 != lastSelectedItemId && lastSelectedItemId == DisplayItems[i].Id)
					{
						SelectedItemDefault = gachaItem; // ソートされた後に存在しているかはわからない
					}
				}
				SaveDataManager.SaveData.gachaList.SetIds(ItemIds);
				grid.repositionNow = true;
				// With fewer than 5 boxes the horizontal drag scale is set to 0, so the list
				// cannot scroll and Update hides both arrows.
				if (5 > DisplayItems.Length)
				{
					draggablePanel.scale.x = 0F;
				}
				ItemIds = null;
				DisplayItems = null;
			}
		}
		// Fills the balance label. With nothing selected only OnChangeTicket writes it, so the
		// ticket total shows by default.
		OnChangeTicket();
		OnChangeMoney();
		// 矢印を隠す
		SetActiveIfNeeds(arrowL, false);
		SetActiveIfNeeds(arrowR, false);
		// 詳細表示
		if (null != SelectedItemDefault)
		{
			// Reopening the saved gacha goes through the normal click path, so its detail, icons
			// and bundle all load.
			OnClickItem(SelectedItemDefault);
		}
		else
		{
			spriteComplete.enabled = false;
			SetActiveDetailView(false);
		}
		Fade.SharedInstance.In(0.5F, null);
		StartCoroutine(SetBounds());
	}
	
	private System.Collections.IEnumerator SetBounds()
	{
		// Waits 0.4 s so the grid reposition can lay out the boxes first. Until then Update
		// compares against default, zero-sized bounds.
		yield return new UnityEngine.WaitForSeconds(0.4F);
		draggablePanelBounds = draggablePanel.bounds;
	}
	
	private void Update()
	{
		if (null != panelList && null != draggablePanel && 0F < draggablePanel.scale.x)
		{
			// 矢印の表示/非表示
			UnityEngine.Vector4 clip = panelList.clipRange;
			// clipRange x is the clip centre and z its width, so the edges sit at x ∓ z/2. For
			// example, centre 0 and width 800 give edges at -400 and 400, and content reaching
			// past an edge shows that side's arrow.
			SetActiveIfNeeds(arrowL, (draggablePanelBounds.min.x < clip.x - (clip.z / 2)));
			SetActiveIfNeeds(arrowR, (draggablePanelBounds.max.x > clip.x + (clip.z / 2)));
		}
		else
		{
			SetActiveIfNeeds(arrowL, false);
			SetActiveIfNeeds(arrowR, false);
		}
	}
	
	private void OnClickBack()
	{
		lastSelectedItemId = 0; // リセット
		UICamera.allowInput = false;
		Fade.SharedInstance.Out(0.5F, delegate()
			{
				// The scene pop waits until any bundle load in flight has finished.
				StartCoroutine(WaitAssetBundleLoading());
			}
		);
	}
	
	private System.Collections.IEnumerator WaitAssetBundleLoading()
	{
		while (true == bAssetBundleLoading)
		{
			yield return null;
		}
		TalroraApp.SharedInstance.SceneManager.PopScene();
	}
	
	private void OnClickLook()
	{
		if (null == tableListPrefab)
		{
			return;
		}
		if (null == currentSelectedGachaItem)
		{
			return;
		}
		// Hides the pot effect and sprite while the appearance list is open; the list's callback
		// shows them again.
		magPotEffeGo.active = false;
		spriteMagPotGo.enabled = false;
		UnityEngine.GameObject go = UnityEngine.Object.Instantiate(tableListPrefab) as UnityEngine.GameObject;
		go.transform.parent = transform;
		if (null != go.GetComponent<GachaAppearList>())
		{
			go.GetComponent<GachaAppearList>().Init(currentSelectedGachaItem.TemplateData.Id, this, delegate()
				{
					magPotEffeGo.active = true;
					spriteMagPotGo.enabled = true;
				}
			);
		}
	}
	
	private void OnClickEnter()
	{
		if (null == currentSelectedGachaItem)
		{
			return;
		}
		// A gacha that is not open shows a notice, and input is re-enabled on OK.
		if (false == currentSelectedGachaItem.TemplateData.IsOpen())
		{
			UICamera.allowInput = false;
			Talrora.PopUpWindowFactory.CreateOkLocalize("GACHA_010", delegate()
				{
					UICamera.allowInput = true;
				}
			);
			return;
		}
		// A payment above 0 means the gacha is priced in tickets; otherwise it costs coins. In
		// both cases GetPayPrice(true) is compared with the matching balance.
		if (0 < currentSelectedGachaItem.TemplateData.payment)
		{
			if (Talrora.GameDataManager.PlayerInfo.total_ticket < currentSelectedGachaItem.GetPayPrice(true))
			{
				UICamera.allowInput = false;
				SoundPlayer.PlaySE(SoundPlayer.SE.SYS_CANCEL);
				// Accepting fades out and pops the scene with a GoMarketTicket flag in the hash;
				// declining restores input.
				Talrora.PopUpWindowFactory.CreateYesNoLocalize("MARKET_005", delegate()
					{
						lastSelectedItemId = 0; // リセット
						Fade.SharedInstance.Out(0.5F, delegate()
							{
								System.Collections.Hashtable hash = new System.Collections.Hashtable();
								hash["GoMarketTicket"] = true;
								TalroraApp.SharedInstance.SceneManager.PopScene(hash);
							}
						);
					},
					delegate()
					{
						UICamera.allowInput = true;
					}
				);
				return;
			}
		}
		else if (Talrora.GameDataManager.PlayerInfo.money < currentSelectedGachaItem.GetPayPrice(true))
		{
			UICamera.allowInput = false;
			SoundPlayer.PlaySE(SoundPlayer.SE.SYS_CANCEL);
			Talrora.PopUpWindowFactory.CreateYesNoLocalize("MARKET_016", delegate()
				{
					lastSelectedItemId = 0; // リセット
					Fade.SharedInstance.Out(0.5F, delegate()
						{
							System.Collections.Hashtable hash = new System.Collections.Hashtable();
							hash["GoMarketCoin"] = true;
							TalroraApp.SharedInstance.SceneManager.PopScene(hash);
						}
					);
				},
				delegate()
				{
					UICamera.allowInput = true;
				}
			);
			return;
		}
		UICamera.allowInput = false;
		// The draw starts only after this confirmation, and input stays blocked while it runs.
		Talrora.PopUpWindowFactory.CreateYesNoLocalize("GACHA_003",
			delegate()
			{
				StartCoroutine(BuyGacha(currentSelectedGachaItem));
			},
			delegate()
			{
				UICamera.allowInput = true;
			}
		);
	}
	
	private System.Collections.IEnumerator BuyGacha(GachaListBox item)
	{
		// Clearing these first means an errored Req leaves them null, and the draw stops before
		// any reward is applied.
		getGachaInfo = null;
		ticketInfo = null;
		bLevelup = false;
		yield return StartCoroutine(Req(item));
		if (null == getGachaInfo) { yield break; }
		// Rewards are added to local game data before the cost is taken.
		AddParameters(getGachaInfo);
		if (0 < item.TemplateData.payment)
		{
			if (null == ticketInfo) { yield break; }
			// Paid draws move the local ticket count to the server total by adding the difference.
			// For example, local 12 and server 9 adds -3; this also absorbs tickets the reward
			// just added.
			Talrora.GameDataManager.AddTicket((int)(ticketInfo.total_ticket - Talrora.GameDataManager.PlayerInfo.total_ticket));
		}
		else
		{
			// Coin draws subtract the template price locally.
			Talrora.GameDataManager.AddMoney(-item.TemplateData.price);
		}
		// 管理情報の更新
		Talrora.GameDataManager.GachaPlayList.AddItem(getGachaInfo.gacha_id, getGachaInfo.get_index);
		Talrora.GameDataManager.GachaList.Play(getGachaInfo.gacha_id);
		if (null != gachaBoxAnimation)
		{
			gachaBoxAnimation.Stop();
		}
		if (null != magPotAnimation)
		{
			magPotAnimation.Stop();
		}
		if (null != SoundPlayer.SharedInstance)
		{
			SoundPlayer.SharedInstance.StopBGM();
		}
		// 獲得したアイテムの画像を生成
		SetSpriteGetItem(getGachaInfo);
		// 獲得したアイテムの演出
		foreach (UnityEngine.AnimationState animState in gachaMenuAnimation)
		{
			animState.time = 0F;
			animState.speed = 1F;
		}
		bool bRare = isRare(getGachaInfo.gacha_id, getGachaInfo.get_index);
		if (true == bRare)
		{
			gachaMenuAnimation.Play("UI_Gacha_OpenRare");
			foreach (UnityEngine.ParticleSystem effect in openEffes_Rare)
			{
				effect.Play();
			}
		}
		else
		{
			gachaMenuAnimation.Play("UI_Gacha_Open");
			foreach (UnityEngine.ParticleSystem effect in openEffes)
			{
				effect.Play();
			}
		}
		// Reward popups start only after the open animation stops playing.
		while (true == gachaMenuAnimation.isPlaying)
		{
			yield return null;
		}
		// ちょっと待ってからポップを表示
		DisplayGetPop(getGachaInfo);
	}
	
	private System.Collections.IEnumerator Req(GachaListBox item)
	{
		// No record for this gacha means it has never been played, which sets first_payment_flag
		// to 1 on a paid request.
		Talrora.Net.gacha_info gachaInfo = Talrora.GameDataManager.GachaList.Get(item.TemplateData.Id);
		Talrora.Net.ReqApiBase req = null;
		if (0 < item.TemplateData.payment)
		{
			Talrora.Net.ReqPaymentGacha tmp = Talrora.Net.TalroraNetCommand.REQ_PAYMENT_GACHA.ToRequest() as Talrora.Net.ReqPaymentGacha;
			tmp.gacha_id = item.TemplateData.Id;
			tmp.first_payment_flag = (null == gachaInfo) ? (uint)1 : (uint)0;
			req = tmp;
		}
		else
		{
			Talrora.Net.ReqBuyGacha tmp = Talrora.Net.TalroraNetCommand.REQ_BUY_GACHA.ToRequest() as Talrora.Net.ReqBuyGacha;
			tmp.gacha_id = item.TemplateData.Id;
			req = tmp;
		}
		req.Connect();
		// Polls each frame until the request finishes. On error input is re-enabled and both
		// result fields stay null.
		while (true == req.IsConnecting)
		{
			yield return null;
		}
		if (true == req.IsError)
		{
			UICamera.allowInput = true;
			yield break;
		}
		getGachaInfo = req.Response.Result[Talrora.Net.ServerClassCode.roc_get_gacha_info] as Talrora.Net.roc_get_gacha_info;
		if (0 < item.TemplateData.payment)
		{
			ticketInfo = req.Response.Result[Talrora.Net.ServerClassCode.roc_ticket_info] as Talrora.Net.roc_ticket_info;
		}
	}
	
	private void AddParameters(Talrora.Net.roc_get_gacha_info info)
	{
		if (0 < info.get_item)
		{
			MapObjectInfo.Item ItemData = MapObjectInfo.GetItemFromID(info.get_item);
			if (null != ItemData)
			{
				// A building reward grants its BuildXP once per copy, e.g. BuildXP 30 with count 2
				// adds 60 town exp. Each copy is also added to the warehouse separately.
				Talrora.GameDataManager.AddTownExp((uint)(ItemData.BuildXP * info.get_item_count));
			}
			for (int i = 0; i < info.get_item_count; i++)
			{
				MapObjectWarehouseList.AddWarehouse(info.get_item);
			}
		}
		if (0 < info.get_exp)
		{
			Talrora.GameDataManager.AddTownExp((uint)info.get_exp);
		}
		if (0 < info.get_money)
		{
			Talrora.GameDataManager.AddMoney(info.get_money);
		}
		if (0 < info.get_ticket)
		{
			Talrora.GameDataManager.AddTicket(info.get_ticket);
		}
		if (0 < info.get_ticket_piece)
		{
			Talrora.GameDataManager.AddTicketPiece(info.get_ticket_piece);
		}
	}
	
	private void SetSpriteGetItem(Talrora.Net.roc_get_gacha_info info)
	{
		// Only one sprite is shown, picked by the first non-zero reward in the order item, exp,
		// money, ticket, ticket piece.
		if (0 < info.get_item)
		{
			// 建物画像が非同期で読み込まれるため、事前にこの関数に入る前に読み込んでおく
			StartCoroutine(GetItem_WaitBuildingAtlas(info));
		}
		else if (0 < info.get_exp)
		{
			// Restores the base atlas in case an earlier building reward swapped it out.
			spriteGetItem.atlas = getItemBaseAtlas;
			spriteGetItem.spriteName = "icon002_Big";
			spriteGetItem.MakePixelPerfect();
		}
		else if (0 < info.get_money)
		{
			spriteGetItem.atlas = getItemBaseAtlas;
			spriteGetItem.spriteName = "icon000_Big";
			spriteGetItem.MakePixelPerfect();
		}
		else if (0 < info.get_ticket)
		{
			spriteGetItem.atlas = getItemBaseAtlas;
			spriteGetItem.spriteName = "icon001_Big";
			spriteGetItem.MakePixelPerfect();
		}
		else if (0 < info.get_ticket_piece)
		{
			spriteGetItem.atlas = getItemBaseAtlas;
			spriteGetItem.spriteName = "icon005_Big";
			spriteGetItem.MakePixelPerfect();
		}
	}
	
	private System.Collections.IEnumerator GetItem_WaitBuildingAtlas(Talrora.Net.roc_get_gacha_info info)
	{
		// Waits for Awake's atlas load. The sprite name is the item id as 8 uppercase hex digits
		// plus _th, e.g. 0x1A2B gives 00001A2B_th.
		while (null == BuildingThumbAtlas)
		{
			yield return null;
		}
		spriteGetItem.atlas = BuildingThumbAtlas;
		spriteGetItem.spriteName = info.get_item.ToString("X8") + "_th";
		spriteGetItem.MakePixelPerfect();
	}
	
	private void DisplayGetPop(Talrora.Net.roc_get_gacha_info info)
	{
		// SE
		UnityEngine.AudioSource source = NGUITools.PlaySound(seGachaRare, 1F, 1F);
		// プレハブ
		UnityEngine.GameObject prefab = getPopPrefab;
		if (true == isRare(info.gacha_id, info.get_index))
		{
			prefab = getPopPrefabRare;
		}
		// 一連の処理
		System.Action AllFinished = delegate()
			{
				if (true == bLevelup)
				{
					lastSelectedItemId = currentSelectedGachaItem.TemplateData.Id;
					TalroraApp.SharedInstance.SceneManager.PushScene("Scene_Levelup");
				}
				else
				{
					UICamera.allowInput = true;
					foreach (UnityEngine.AnimationState animState in gachaMenuAnimation)
					{
						animState.time = 0F;
						animState.speed = -1F;
					}
					gachaMenuAnimation.Play("UI_Gacha_Open");
					StartCoroutine(MagPotAppear());
					StartCoroutine(WaitSeFinished(source));
					currentSelectedGachaItem.SetPriceLabel();
					currentSelectedGachaItem.SetComplete();
					spriteComplete.enabled = IsComplete(currentSelectedGachaItem.TemplateData.Id);
					labelButtonEnterNum.Text = currentSelectedGachaItem.GetPayPrice(true).ToString();
				}
			}
		;
		// The chain is built back to front. Each CreatePopupChain receives the previous action as
		// the popup's callback, so the last reward type added (ticket piece, if any) is
		// instantiated first, and the item popup holds AllFinished.
		System.Action addGetGlyph = AllFinished;
		if (0 < info.get_item)
		{
			addGetGlyph = CreatePopupChain(prefab, GachaGetPop.DisplayType.Item, addGetGlyph, info);
		}
		if (0 < info.get_exp)
		{
			addGetGlyph = CreatePopupChain(prefab, GachaGetPop.DisplayType.Exp, addGetGlyph, info);
		}
		if (0 < info.get_money)
		{
			addGetGlyph = CreatePopupChain(prefab, GachaGetPop.DisplayType.Money, addGetGlyph, info);
		}
		if (0 < info.get_ticket)
		{
			addGetGlyph = CreatePopupChain(prefab, GachaGetPop.DisplayType.Ticket, addGetGlyph, info);
		}
		if (0 < info.get_ticket_piece)
		{
			addGetGlyph = CreatePopupChain(prefab, GachaGetPop.DisplayType.TicketPiece, addGetGlyph, info);
		}
		// If no reward field is above 0, this calls AllFinished directly.
		addGetGlyph();
	}
	
	private System.Action CreatePopupChain(UnityEngine.GameObject prefab, GachaGetPop.DisplayType type, System.Action func, Talrora.Net.roc_get_gacha_info info)
	{
		// Nothing is instantiated until the returned action runs; type, info and func are captured
		// for that call.
		return delegate()
			{
				UnityEngine.GameObject go = UnityEngine.Object.Instantiate(prefab) as UnityEngine.GameObject;
				go.GetComponent<GachaGetPop>().Init(type, info, func, this);
				go.transform.parent = transform;
			}
		;
	}
	
	private System.Collections.IEnumerator MagPotAppear()
	{
		// Waits out the reversed open clip before showing the pot and restarting the idle
		// animations.
		while (true == gachaMenuAnimation.isPlaying)
		{
			yield return null;
		}
		spriteMagPotGo.enabled = true;
		if (null != magPotAnimation)
		{
			magPotAnimation.Play();
		}
		if (null != gachaBoxAnimation)
		{
			gachaBoxAnimation.Play();
		}
	}
	
	private System.Collections.IEnumerator WaitSeFinished(UnityEngine.AudioSource source)
	{
		// A null source skips the wait; the music restarts 1 s after the sound ends.
		while (null != source && true == source.isPlaying)
		{
			yield return null;
		}
		yield return new UnityEngine.WaitForSeconds(1F);
		SoundPlayer.SharedInstance.PlayBGM(SoundPlayer.BGM.Kitty_Town);
	}
	
	private void OnClickItem(GachaListBox item)
	{
		// Clicking the gacha that is already selected does nothing, so its bundle is not reloaded.
		if (null != currentSelectedGachaItem && currentSelectedGachaItem.TemplateData.Id == item.TemplateData.Id)
		{
			return;
		}
		currentSelectedGachaItem = item;
		SetDetail(item);
		SetTicketIcon(item);
		spriteComplete.enabled = IsComplete(item.TemplateData.Id);
		OnChangeTicket();
		OnChangeMoney();
		SetActiveDetailView(true);
		SetActiveNormalView(false);
		// Bundle loads queue behind bAssetBundleLoading, and a load whose id no longer matches the
		// selection is skipped.
		StartCoroutine("LoadAssetBundle", item.TemplateData.Id);
		// ボックスアニメ
		if (null != gachaBoxAnimation && false == gachaBoxAnimation.isPlaying)
		{
			// Started only if idle, so switching gachas does not restart the box animation.
			gachaBoxAnimation.Play();
		}
	}
	
	private void OnClickBuyTicket()
	{
		string messageKey = string.Empty;
		System.Collections.Hashtable hash = new System.Collections.Hashtable();
		// With nothing selected the prompt defaults to the ticket shop.
		if (null == currentSelectedGachaItem || 0 < currentSelectedGachaItem.TemplateData.payment)
		{
			messageKey = "GACHA_017";
			hash["GoMarketTicket"] = true;
		}
		else
		{
			messageKey = "GACHA_018";
			hash["GoMarketCoin"] = true;
		}
		Talrora.PopUpWindowFactory.CreateYesNoLocalize(messageKey,
			delegate()
			{
				lastSelectedItemId = 0; // リセット
				Fade.SharedInstance.Out(0.5F, delegate()
					{
						TalroraApp.SharedInstance.SceneManager.PopScene(hash);
					}
				);
			},
			delegate()
			{
				UICamera.allowInput = true;
			}
		);
	}
	
	private void OnChangeMoney()
	{
		// コイン
		if (null == currentSelectedGachaItem)
		{
			return;
		}
		if (0 < currentSelectedGachaItem.TemplateData.payment)
		{
			return;
		}
		// The shared balance label shows coins only while a coin gacha is selected.
		labelTicketNum.Text = Talrora.GameDataManager.PlayerInfo.money.ToString();
	}
	
	private void OnChangeTicket()
	{
		// チケット
		if (null != currentSelectedGachaItem && 0 >= currentSelectedGachaItem.TemplateData.payment)
		{
			return;
		}
		labelTicketNum.Text = Talrora.GameDataManager.PlayerInfo.total_ticket.ToString();
	}
	
	private void OnLevelup()
	{
		// Only flags the levelup and reports it to the server with the server-clock time; the
		// scene change waits until the popups close.
		bLevelup = true;
		Talrora.Net.ReqLvupTown req = Talrora.Net.TalroraNetCommand.REQ_LVUP_TOWN.ToRequest() as Talrora.Net.ReqLvupTown;
		req.time = (uint)MeldavelMC.Unity.MCSystem.GetUnixTimeServerTime();
		req.Connect();
	}
	
	private void SetDetail(GachaListBox item)
	{
		Talrora.Net.gacha_info gachaInfo = Talrora.GameDataManager.GachaList.Get(item.TemplateData.Id);
		// A ticket gacha that has never been played shows a first-draw label. It is fixed text
		// when first_payment is 0, otherwise a format filled with GetPayPrice(true); every other
		// case shows the plain price.
		if (0 < item.TemplateData.payment && null == gachaInfo)
		{
			if (0 == item.TemplateData.first_payment)
			{
				labelButtonEnterNum.Text = Localization.instance.Get("GACHA_019");
			}
			else
			{
				labelButtonEnterNum.Text = string.Format(Localization.instance.Get("GACHA_015"), item.GetPayPrice(true).ToString());
			}
		}
		else
		{
			labelButtonEnterNum.Text = item.GetPayPrice(true).ToString();
		}
		// Title and detail text keys end in the gacha id as 8 hex digits, and the detail format
		// takes the days left as its {0}.
		labelTitle.Text = Localization.instance.Get("GACHA_TITLE_" + item.TemplateData.Id.ToString("X8"));
		labelMessageInfo.Text = string.Format(Localization.instance.Get("GACHA_DETAIL_" + item.TemplateData.Id.ToString("X8")), item.TemplateData.LeftDay());
	}
	
	private void SetTicketIcon(GachaListBox item)
	{
		if (0 < item.TemplateData.payment)
		{
			ticketWindowIconTicket.spriteName = "icon001";
			buttonOpenIconTicket.spriteName = "icon001";
		}
		else
		{
			ticketWindowIconTicket.spriteName = "icon000";
			buttonOpenIconTicket.spriteName = "icon000";
		}
		ticketWindowIconTicket.MakePixelPerfect();
		buttonOpenIconTicket.MakePixelPerfect();
	}
	
	private void SetActiveDetailView(bool flag)
	{
		foreach (UnityEngine.GameObject go in detailViewGameObjects)
		{
			SetActiveIfNeeds(go, flag);
		}
	}
	
	private void SetActiveNormalView(bool flag)
	{
		foreach (UnityEngine.GameObject go in normalViewGameObjects)
		{
			SetActiveIfNeeds(go, flag);
		}
	}
	
	private void SetActiveIfNeeds(UnityEngine.GameObject go, bool flag)
	{
		if (null == go)
		{
			return;
		}
		// Skips objects already in the wanted state, so Update's per-frame calls do not walk the
		// hierarchy each time.
		if (go.active == flag)
		{
			return;
		}
		go.SetActiveRecursively(flag);
	}
	
	private System.Collections.IEnumerator LoadAssetBundle(uint gacha_id)
	{
		while (true == bAssetBundleLoading)
		{
			yield return null;
		}
		// 非同期中に変更（緊急時への対応）
		if (currentSelectedGachaItem.TemplateData.Id != gacha_id)
		{
			yield break;
		}
		bAssetBundleLoading = true;
		string strId = gacha_id.ToString("X8");
		TalroraApp.SharedInstance.GachaAssetManager.Load(strId + Talrora.ClientDefine.AssetBundleExtension, delegate(UnityEngine.Object bundle, bool isError)
			{
				// Cleared before the bDestroy and error checks, so a waiting load or scene pop is
				// released even when the load fails.
				bAssetBundleLoading = false;
				if (bDestroy)
				{
					return;
				}
				if (true == isError || null == bundle)
				{
					return;
				}
				UnityEngine.GameObject go = UnityEngine.Object.Instantiate(bundle) as UnityEngine.GameObject;
				go.name = strId;
				SetBoxSprite(go.transform.Find("Box"), strId);
				SetBgSprite(go.transform.Find("Bg"), strId);
				// The old instance is destroyed only after the sprites have been pointed at the
				// new bundle's atlases.
				DestroyAssetBundle(currentSelectBundle);
				currentSelectBundle = go;
			}
		);
	}
	
	private void SetBoxSprite(UnityEngine.Transform trans, string strId)
	{
		if (null == trans)
		{
			return;
		}
		// Takes the atlas from the bundle's Box child and shares it across all four box sprites. A
		// missing child or atlas leaves the previous art.
		UIAtlas atlas = trans.gameObject.GetComponent<UIAtlas>();
		if (null == atlas)
		{
			return;
		}
		spriteBox.atlas = atlas;
		spriteBoxClose.atlas = atlas;
		spriteBoxOpen.atlas = atlas;
		spriteBoxLock.atlas = atlas;
	}
	
	private void SetBgSprite(UnityEngine.Transform trans, string strId)
	{
		if (null == trans)
		{
			return;
		}
		UIAtlas atlas = trans.gameObject.GetComponent<UIAtlas>();
		if (null == atlas)
		{
			return;
		}
		spriteBg.atlas = atlas;
	}
	
	private void DestroyAssetBundle(UnityEngine.GameObject obj)
	{
		if (null != obj)
		{
			UnityEngine.Object.Destroy(obj);
			obj = null;
		}
	}
	
	private void DestroyThumbnail()
	{
		// Called from OnDestroy, or from the load callback when the screen was destroyed first. It
		// does nothing before the atlas has loaded.
		if (true == bLoadedThumbnail)
		{
			if (null != GachaThumbAtlas)
			{
				UnityEngine.Object.Destroy(GachaThumbAtlas);
			}
			GachaThumbAtlas = null;
			bLoadedThumbnail = false;
		}
	}
	
	private bool isRare(uint gacha_id, short get_index)
	{
		Talrora.Net.tm_gacha_item_list_list item_list = TalroraApp.SharedInstance.ItemTemplateManager.Get<Talrora.Net.tm_gacha_item_list>().Get(gacha_id, get_index);
		if (null == item_list)
		{
			return false;
		}
		// Rarity 5 and above counts as rare; an index missing from the template is treated as
		// common.
		if (5 > item_list.rarity)
		{
			return false;
		}
		return true;
	}
	
	/* Static Methods ======================================================== */
	public static bool IsComplete(uint gacha_id)
	{
		// Without the item template the gacha is never complete.
		Talrora.Net.tm_gacha_item_list Template = TalroraApp.SharedInstance.ItemTemplateManager.Get<Talrora.Net.tm_gacha_item_list>();
		if (null == Template)
		{
			return false;
		}
		int maxCount = 0;
		int gotCount = 0;
		Talrora.Net.tm_gacha_item_list_list[] item_list = Template.Gets(gacha_id);
		// Each entry adds 1 to maxCount per non-zero reward field, and the same to gotCount once
		// its index has been drawn. For example, an entry with money and exp adds 2 to each count;
		// with no entries, 0 equals 0 and the gacha counts as complete.
		for (int i = 0; i < item_list.Length; i++)
		{
			bool bGot = (null != Talrora.GameDataManager.GachaPlayList.GetItem(gacha_id, item_list[i].Index));
			Talrora.Net.tm_gacha_item_list_list info = item_list[i];
			// An item reward counts only when both the item id and its count are above 0.
			if (0 < info.get_item && 0 < info.get_item_count)
			{
				maxCount++;
				if (true == bGot)
				{
					gotCount++;
				}
			}
			if (0 < info.get_ticket)
			{
				maxCount++;
				if (true == bGot)
				{
					gotCount++;
				}
			}
			if (0 < info.get_money)
			{
				maxCount++;
				if (true == bGot)
				{
					gotCount++;
				}
			}
			if (0 < info.get_exp)
			{
				maxCount++;
				if (true == bGot)
				{
					gotCount++;
				}
			}
			if (0 < info.get_ticket_piece)
			{
				maxCount++;
				if (true == bGot)
				{
					gotCount++;
				}
			}
		}
		if (gotCount == maxCount)
		{
			return true;
		}
		return false;
	}
}
