/*
 * Loads a character asset bundle by ID and places it under this object. Each direct child of the
 * loaded object is one animation clip object, and at most one child is active at a time. The
 * CurrentAnimeNo setter, SetVisible and OnEnable all call PlayAnimation. PlayAnimation looks up
 * the AnimeInfo for the animation number, picks a child name, activates that child and sets its
 * wrap mode. Until Init's load completes, animes is null and PlayAnimation only clears
 * CurrentAnimation. bDestroy stops the load callback from touching a destroyed object.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharaAnimeManager : MonoBehaviour
{
	public enum AnimeNo
	{
		Min,
		IDLE_BACK_R = Min,	// 上横
		IDLE_BACK_L,		// 上横反転
		IDLE_FRONT_R,		// 下横
		IDLE_FRONT_L,		// 下横反転
		WALK_BACK_R,		// 上歩き
		WALK_BACK_L,		// 上歩き反転
		WALK_FRONT_R,		// 下歩き
		WALK_FRONT_L,		// 下歩き反転
		ACT_R,				// 笑顔
		ACT_L,				// 笑顔反転
		WATERING_R,			// 撫でられ
		WATERING_L,			// 撫でられ反転
		SEED_R,				// 種蒔き
		SEED_L,				// 種蒔き反転
		/// <summary>
		/// Also serves as the "nothing chosen" value; PlayAnimation maps it to IDLE_FRONT_R.
		/// </summary>
		Max
	}

	public UnityEngine.GameObject AnmObj { get; private set; }

	public bool IsModel { get; private set; }

	public AnimeNo CurrentAnimeNo
	{
		get { return _currentAnimeNo; }
		set
		{
			if (_currentAnimeNo != value)
			{
				_currentAnimeNo = value;
				PlayAnimation(_currentAnimeNo);
			}
		}
	}
	/// <summary>
	/// Starts at Max so the first assignment of any valid number always triggers playback.
	/// </summary>
	AnimeNo _currentAnimeNo = AnimeNo.Max;

	public Animation CurrentAnimation { get; private set; }

	Transform[] animes;
	Talrora.Net.tm_character_list_list item;
	/// <summary>
	/// Candidate child names for one animation number, a fallback name, and a loop flag.
	/// </summary>
	private class AnimeInfo
	{
		public string[] AnimeNames { get; private set; }
		public bool IsLoop { get; private set; }
		string defaultAnime;

		public AnimeInfo(string[] _animeNames, string _defaultAnime, bool loop)
		{
			AnimeNames = _animeNames;
			defaultAnime = _defaultAnime;
			IsLoop = loop;
		}

		/// <summary>
		/// Gathers the candidate names that exist among the children and picks one at random; a
		/// name matched by several children is counted each time. If none match, the default is
		/// returned, so a sprite without b_idle00_r plays f_idle00_r for IDLE_BACK_R.
		/// </summary>
		public string GetAnimeName(Transform[] animes)
		{
			string animeName = defaultAnime;
			List<string> animeNames = new List<string>();
			foreach (Transform t in animes)
			{
				foreach (string n in AnimeNames)
				{
					if (n == t.name)
					{
						animeNames.Add(t.name);
					}
				}
			}
			if (animeNames.Count > 0)
			{
				animeName = animeNames[UnityEngine.Random.Range(0, animeNames.Count)];
			}
			return animeName;
		}
	}
	bool bVisible;
	bool bDestroy;

	void Awake()
	{
		bDestroy = false;
	}

	public void Init(Talrora.Net.tm_character_list_list _item, int layer, System.Action _didLoad)
	{
		item = _item;
		bVisible = true;
		_currentAnimeNo = AnimeNo.Max;
		CurrentAnimation = null;
		// The bundle name is the ID as 8 lowercase hex digits plus the extension, so ID 255
		// becomes "000000ff".
		TalroraApp.SharedInstance.CharaAssetManager.Load(item.Id.ToString("x8") + Talrora.ClientDefine.AssetBundleExtension, ((Object bundle, bool IsError) =>
		{
			// The load can finish after this component is destroyed; the result is then discarded.
			if (bDestroy)
				return;
			if (IsError || bundle == null)
			{
				return;
			}
			AnmObj = (UnityEngine.GameObject)Object.Instantiate(bundle);
			AnmObj.transform.parent = gameObject.transform;
			AnmObj.transform.localPosition = Vector3.zero;
			InitData(AnmObj, layer);
			// _currentAnimeNo was reset to Max in Init, so this assignment always starts playback.
			CurrentAnimeNo = AnimeNo.IDLE_FRONT_R;
			if (_didLoad != null)
			{
				_didLoad();
			}
		}));
	}

	public void InitData(UnityEngine.GameObject obj, int layer)
	{
		// Sprite children are turned 180° about Y. Each model child is expected to contain a
		// SkinnedMeshSorter, which receives the layer.
		IsModel = (obj.GetComponentInChildren<SpriteSheet>() == null);	// mqo or sprite
		int cnt = 0;
		foreach (Transform child in obj.transform)
		{
			if (!IsModel)
				child.localEulerAngles = new Vector3(0, 180, 0);
			else
			{
				SkinnedMeshSorter meshSorter = child.GetComponentInChildren<SkinnedMeshSorter>();
				meshSorter.layer = layer;
			}
			// Every child starts inactive; PlayAnimation activates the chosen one.
			child.gameObject.SetActiveRecursively(false);
			cnt++;
		}
		// A second pass fills the array, sized from the count taken in the first pass.
		animes = new Transform[cnt];
		cnt = 0;
		foreach (Transform child in obj.transform)
		{
			animes[cnt++] = child;
		}
	}

	/// <summary>
	/// Back-facing entries fall back to the matching front name. Action entries do not loop and
	/// fall back to idle.
	/// </summary>
	static readonly Dictionary<AnimeNo, AnimeInfo> animeInfos = new Dictionary<AnimeNo, AnimeInfo> {
		{ AnimeNo.IDLE_BACK_R, new AnimeInfo(new string[] {"b_idle00_r"}, "f_idle00_r", true) },
		{ AnimeNo.IDLE_BACK_L, new AnimeInfo(new string[] {"b_idle00_l"}, "f_idle00_l", true) },
		{ AnimeNo.IDLE_FRONT_R, new AnimeInfo(new string[] {"f_idle00_r"}, "f_idle00_r", true) },
		{ AnimeNo.IDLE_FRONT_L, new AnimeInfo(new string[] {"f_idle00_l"}, "f_idle00_l", true) },
		{ AnimeNo.WALK_BACK_R, new AnimeInfo(new string[] {"b_walk00_r"}, "f_walk00_r", true) },
		{ AnimeNo.WALK_BACK_L, new AnimeInfo(new string[] {"b_walk00_l"}, "f_walk00_l", true) },
		{ AnimeNo.WALK_FRONT_R, new AnimeInfo(new string[] {"f_walk00_r"}, "f_walk00_r", true) },
		{ AnimeNo.WALK_FRONT_L, new AnimeInfo(new string[] {"f_walk00_l"}, "f_walk00_l", true) },
		{ AnimeNo.ACT_R, new AnimeInfo(new string[] {"f_act00_r"}, "f_idle00_r", false) },
		{ AnimeNo.ACT_L, new AnimeInfo(new string[] {"f_act00_l"}, "f_idle00_l", false) },
		{ AnimeNo.WATERING_R, new AnimeInfo(new string[] {"f_water00_r"}, "f_idle00_r", false) },
		{ AnimeNo.WATERING_L, new AnimeInfo(new string[] {"f_water00_l"}, "f_idle00_l", false) },
		{ AnimeNo.SEED_R, new AnimeInfo(new string[] {"f_seed00_r"}, "f_idle00_r", false) },
		{ AnimeNo.SEED_L, new AnimeInfo(new string[] {"f_seed00_l"}, "f_idle00_l", false) },
	};

	public void SetVisible(bool isVisible)
	{
		bVisible = isVisible;
		// Hiding keeps CurrentAnimeNo, so showing again replays the same animation. With bVisible
		// false, every child is deactivated.
		PlayAnimation(isVisible ? CurrentAnimeNo : AnimeNo.Max);
	}

	/// <summary>
	/// Averages each SpriteSheet child's bounds relative to its center. For example, center 16 with
	/// width 32 and center 20 with width 40 give xMin -18 and xMax 18. The result is a zero rect
	/// when there are no sprite children.
	/// </summary>
	public Rect GetRect()
	{
		Rect rect = new Rect();
		int cnt = 0;
		rect.xMax = rect.yMin = rect.yMax = rect.xMin = 0;
		if (animes != null)
		{
			foreach (Transform anime in animes)
			{
				SpriteSheet ss = anime.gameObject.GetComponent<SpriteSheet>();
				if (ss == null)
				{
					continue;
				}
				rect.xMin += -ss.center.x;
				rect.yMin += -ss.center.y;
				rect.xMax += ss.size.x - ss.center.x;
				rect.yMax += ss.size.y - ss.center.y;
				cnt++;
			}
		}

		if (cnt > 0)
		{
			rect.xMin /= cnt;
			rect.yMin /= cnt;
			rect.xMax /= cnt;
			rect.yMax /= cnt;
		}
		return rect;
	}

	/// <summary>
	/// Applies to every state of every child, active or not.
	/// </summary>
	public void SetSpeed(float speed)
	{
		if (animes == null)
			return;
		foreach (Transform anime in animes)
		{
			Animation a = anime.animation;
			if (a == null)
				continue;
			foreach (AnimationState state in a)
			{
				state.speed = speed;
			}
		}
	}

	void OnEnable()
	{
		PlayAnimation(CurrentAnimeNo);
	}

	private void PlayAnimation(AnimeNo no)
	{
		CurrentAnimation = null;
		if (animes == null)
			return;
		if ((int)no < (int)AnimeNo.Min || no >= AnimeNo.Max)
			no = AnimeNo.IDLE_FRONT_R;

		AnimeInfo info = animeInfos[no];
		string playAnimeName = info.GetAnimeName(animes);
		foreach (Transform anime in animes)
		{
			GameObject go = anime.gameObject;
			if (bVisible && go.name == playAnimeName)
			{
				go.SetActiveRecursively(true);
				Animation ga = go.GetComponent<Animation>();
				if (ga != null)
				{
					// Looping is looked up by the chosen name, not taken from info. A fallback
					// name therefore uses the flag of the entry that lists it, so ACT_R falling
					// back to f_idle00_r loops.
					ga.wrapMode = IsLoopAnime(playAnimeName) ? WrapMode.Loop : WrapMode.Once;
					CurrentAnimation = ga;
				}
			}
			else
			{
				if (go.active)
					go.SetActiveRecursively(false);
			}
		}
	}

	void OnDestroy()
	{
		bDestroy = true;
	}

	/// <summary>
	/// Shared by all instances; names listed in no entry return false and are not cached.
	/// </summary>
	static readonly Dictionary<string, bool> animeLoopCache = new Dictionary<string, bool>();
	bool IsLoopAnime(string name)
	{
		if (animeLoopCache.ContainsKey(name))
		{
			return animeLoopCache[name];
		}
		foreach (var pair in animeInfos)
		{
			foreach (var animeName in pair.Value.AnimeNames)
			{
				if (name == animeName)
				{
					animeLoopCache[name] = pair.Value.IsLoop;
					return pair.Value.IsLoop;
				}
			}
		}
		return false;
	}
}
