/*
 * Creates and tracks the character objects on the current map. Start resets RouteSearch and starts
 * three coroutines. Two of them spawn the Kitty and the NaviCat, each only when exactly one
 * template of that kind exists, after the map and a target map object's model are ready. The third
 * recreates every other cached character, one per frame, and then sets bInit. Once bInit is set,
 * Update tries every appearWaitSec seconds to spawn one random Guest at the gate. OnDestroy shuts
 * RouteSearch down.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class CharaManager : MonoBehaviour
{
	public const float appearWaitSec = 5f;
	float appearWait = 0f;
	bool bInit = false;

	public static CharaManager SharedInstance { get; private set; }

	List<CharacterObject> charas = new List<CharacterObject>();

	void Awake()
	{
		bInit = false;
		SharedInstance = this;
	}

	void OnDestroy()
	{
		SharedInstance = null;
		RouteSearch.Dispose();
		RouteSearch.ClearQueue();
		RouteSearch.enabled = false;
	}

	// Use this for initialization
	void Start ()
	{
		RouteSearch.enabled = true;
		RouteSearch.ClearQueue();
		RouteSearch.Dispose();
		RouteSearch.Init();

		appearWait = 0f;

		var templateManager = TalroraApp.SharedInstance.ItemTemplateManager;
		var charaTm = templateManager.Get<Talrora.Net.tm_character_list>();

		List<Talrora.Net.tm_character_list_list> list;
		List<uint> loadNoAppeareds = new List<uint>();

		// ここで味方のオブジェクトを作っておく
		list = charaTm.GetItems(Talrora.Net.CharacterKind.Kitty);
		if (1 == list.Count)
		{
			// The second argument is the map object ID this character spawns at when Map.world is
			// 0.
			StartCoroutine(StartChara(list[0], 1310720));
			loadNoAppeareds.Add((uint)list[0].Id);
		}

		// 敵も作っておく
		list = charaTm.GetItems(Talrora.Net.CharacterKind.NaviCat);
		if (1 == list.Count)
		{
			StartCoroutine(StartChara(list[0], 1310721));
			loadNoAppeareds.Add((uint)list[0].Id);
		}

		// その他のキャラクターの読み込み
		StartCoroutine(LoadOtherCharas(loadNoAppeareds));
	}

	IEnumerator StartChara(Talrora.Net.tm_character_list_list item, int houseID)
	{
		while (Map.sharedInstance == null)
		{
			yield return null;
		}
		int targetID;
		string entrance;
		// In world 0 each character starts at its own object; elsewhere both share one object, the
		// Kitty at LP00 and the other at LP01.
		if (Map.world == 0)
		{
			targetID = houseID;
			entrance = "LP00";
		} else
		{
			targetID = 1081344;
			if ((Talrora.Net.CharacterKind.Kitty) == item.Kind)
			{
				entrance = "LP00";
			} else
			{
				entrance = "LP01";
			}
		}
		MapObject[] obj;
		// Polls once per frame until the object exists and its model is loaded.
		while (true)
		{
			obj = Map.GetMapObjectFromID(targetID);
			if (0 == obj.Length)
			{
				;
			} else
			{
				if (obj[0].modelGo != null)
					break;
			}
			yield return null;
		}
		Vector2 pos = obj[0].GetWorldPosition(entrance);
		Map.Grid grid;
		// Snaps the entrance point onto the grid before spawning.
		Map.WorldToGridClamp(pos, out grid);
		pos = Map.GridToWorld(grid, true);
		CreateObject((uint)item.Id, pos);
	}

	IEnumerator LoadOtherCharas(List<uint> ignoreIds)
	{
		// データキャッシュからキャラ情報取得
		foreach (CharaData data in CharaDataCacheManager.GetCache())
		{
			// These two were already spawned by StartChara.
			if (ignoreIds.Contains(data.Id))
			{
				continue;
			}
			CreateObject(data.Id, Vector2.zero);
			yield return null;
		}
		bInit = true;
	}

	void Update()
	{
		if (Map.sharedInstance == null)
			return;

		if (!bInit)
			return;

		appearWait += Time.deltaTime;
		// The timer resets whether or not anyone appeared, so a spawn is attempted every 5
		// seconds.
		if (appearWait >= appearWaitSec)
		{

			// 誰か出す
			uint appearId = GetAppearCharacter();
			if (0 < appearId)
			{
				// Drops any cached data for this ID before creating it at the gate.
				CharaDataCacheManager.ClearFromId(appearId);
				CreateObject(appearId, Map.GetGate());
			}

			// 一定時間待つ
			appearWait = 0f;
		}
	}

	public CharacterObject CreateObject(uint id, Vector2 pos)
	{
		CharacterObject character = CharacterObject.Create(id, pos);
		character.transform.parent = this.transform;
		charas.Add(character);
		return character;
	}

	public void RemoveObject(CharacterObject obj)
	{
		Destroy(obj.gameObject);
		charas.Remove(obj);
	}

	public void WateringKitty(MapObject obj)
	{
		// Each Kitty in the list must be a CharacterObjectKitty, or the foreach cast throws.
		CharacterObject[] wateringCharas = charas.Where(p =>p.Item.Kind==Talrora.Net.CharacterKind.Kitty).ToArray();
		foreach (CharacterObjectKitty chara in wateringCharas)
		{
			chara.StartWatering (obj);
		}
	}

	/// <summary>
	/// Linear scan that skips the target and uninitialized characters; it returns null when no
	/// other character qualifies.
	/// </summary>
	public CharacterObject GetNearChara(CharacterObject target)
	{
		float dist = -1f;
		CharacterObject near = null;
		foreach (var chara in charas)
		{
			if (chara == target)
				continue;
			if (!chara.IsInit)
				continue;
			if ( near == null ){
				near = chara;
				dist = Vector2.Distance(target.Pos, chara.Pos);
			} else
			{
				float tmp = Vector2.Distance(target.Pos, chara.Pos);
				if (tmp < dist){
					dist = tmp;
					near = chara;
				}
			}
		}
		return near;
	}

	public int CharaCount()
	{
		return charas.Count;
	}

	public int IndexOf(CharacterObject o)
	{
		return charas.IndexOf(o);
	}

	/// <summary>
	/// Returns 0 when nothing should appear, including at 50 or more characters. Candidates are
	/// Guest templates not already present whose pretty requirement is met; pretty_value 30 needs
	/// GetPrettyValue of that type to be at least 30.
	/// </summary>
	uint GetAppearCharacter()
	{
		if (Map.sharedInstance == null)
			return 0;

		if (charas.Count >= 50)
			return 0;

		var templateManager = TalroraApp.SharedInstance.ItemTemplateManager;
		var charaTm = templateManager.Get<Talrora.Net.tm_character_list>();
		List<Talrora.Net.tm_character_list_list> list;

		// モンスター回収（ここ通る予定なのはモンスターのみ）
		list = charaTm.GetItems(Talrora.Net.CharacterKind.Guest);
		List<Talrora.Net.tm_character_list_list> targetList = new List<Talrora.Net.tm_character_list_list>();
		foreach (var it in list)
		{
			int j;
			for (j = 0; j < charas.Count; j++)
			{
				if (it.Id == charas[j].Item.Id)
					break;
			}
			// j reaching charas.Count means this template is not yet on the map.
			if (j != charas.Count)
				continue;

			if (Map.GetPrettyValue(it.pretty_type) < it.pretty_value)
				continue;

			targetList.Add(it);
		}

		if (0 >= targetList.Count)
			return 0;

		return (uint)targetList[Random.Range(0, targetList.Count)].Id;
	}
}
