/*
 * Plays a scripted quest scene from a text asset. The asset whose name equals the scene option
 * "Path" has any UTF-8 byte order mark removed, and then the QuestPlay coroutine runs it line by
 * line, sending each command to a Function coroutine or method. Commands share state through the
 * static charaObject slots, the single messageWindow and the static bFade flag, which each fade
 * sets and its Fade callback clears. When the script ends, or no asset matches, Destroy removes
 * this object and loads the scene option "NextScene".
 */
using System.IO;
using System.Text;
using UnityEngine;
using System.Collections;

public class MainQuest : MonoBehaviour
{
	/// <summary>
	/// Script character indices index charaObject, so they must be 0 to 7.
	/// </summary>
	public const int CharaObjectMAX = 8;	// キャラ最大数

	public TextAsset[] questText;			// テキストアセット

	public GameObject[] effectList;			// エフェクトプレハブ
	public GameObject[] messagePrefab;		// 吹き出しプレハブ

	public AnimationClip animeOpenDoor;		// ドアを閉める
	public AnimationClip animeOpenCamera;	// キャラが去った後にズームアップ

	/// <summary>
	/// CharaOpen fills these slots, and CharaMove, CharaAnime and CharaAnimeSync read them;
	/// QuestStart empties them each run.
	/// </summary>
	static public GameObject[] charaObject;	// キャラクターオブジェクト

	private GameObject cameraMenu = null;	// メインメニューのカメラ
	private string questPath = null;		// クエストファイル
	private string nextScene = null;		// 終了後の遷移先

	/// <summary>
	/// Both options must be set before Start calls QuestStart, because the script lookup and the
	/// final scene change read them.
	/// </summary>
	void OnLevelWasLoaded(int level)
	{
		questPath = (string)TalroraApp.SharedInstance.SceneManager.sceneOptions["Path"];
		nextScene = (string)TalroraApp.SharedInstance.SceneManager.sceneOptions["NextScene"];
	}

	void Awake()
	{
	}

	void Start()
	{
		TutorialCompletion.topScene = TutorialCompletion.SceneID.MainQuest;

		// Kept for the Exit command, which animates this camera and then sets its orthographic
		// size.
		cameraMenu = GameObject.Find("Camera (Default)");
		QuestStart();

		Fade.SharedInstance.In(0.1f);
		
		UICamera.allowInput = true;
	}

	public void QuestStart()
	{
		// Fresh slots each run, so characters from an earlier script are not reused.
		charaObject = new GameObject[CharaObjectMAX];
		// クエスト
		int i = 0;
		// The loop leaves i below questText.Length only when it breaks on a match, and the check
		// after the loop relies on that.
		for (; i < questText.Length; ++i)
		{
			if (questText[i].name != questPath) continue;
			// Only the first asset with a matching name is played.
			StartCoroutine(QuestPlay(QuestEncoding (questText[i].text)));
			break;
		}
		// クエストが見つからなかったら強制終了
		if (i >= questText.Length) { Destroy(); }
	}

	// 文字コードチェック
	public string QuestEncoding(string str)
	{
		// With false the encoder writes no preamble, so GetBytes returns only the characters of
		// the text.
		UTF8Encoding u8 = new UTF8Encoding(false);
		byte[] bytes = u8.GetBytes(str);
		int start = 0;
		if ((bytes.Length >= 3) && (bytes[0] == 0xefu) && (bytes[1] == 0xbbu) && (bytes[2] == 0xbfu))
		{
			start = 3;
		}
		// Text with no mark is copied whole because start stays 0.
		byte[] bytes2 = new byte[bytes.Length - start];
		for (int i = start; i < bytes.Length; i++)
		{
			bytes2[i - start] = bytes[i];
		}
		return u8.GetString(bytes2);
	}

	// 終了
	public void Destroy()
	{
		Object.Destroy(gameObject);
		// nextScene was read in OnLevelWasLoaded; the scene change is requested right after this
		// object is scheduled for removal.
		TalroraApp.SharedInstance.SceneManager.GoToScene(nextScene);
	}

	// クエスト再生
	private IEnumerator QuestPlay(string quest)
    {
		// Each line holds one command: a name followed by its arguments.
		string[] questList = quest.Split('\n');
        foreach (string info in questList)
        {
            // Spaces, commas and tabs all separate arguments, and dropping '\r' makes files with
            // CRLF endings parse the same; blank lines give no entries and are skipped.
            string[] command = info.Split(new char[] { ' ', ',', '\t', '\n', '\r'}, System.StringSplitOptions.RemoveEmptyEntries);
			if (command.Length == 0) continue;
			// Most commands are awaited before the next line runs. CharaMove is started without
			// waiting, so it runs alongside later lines, and CharaAnime finishes at once. Each
			// command reads a fixed number of arguments by position, and unlisted names are
			// ignored.
			if (command[0] == "CharaOpen") yield return StartCoroutine(FunctionCharaOpen(command[1], command[2])); else
            if (command[0] == "CharaMove") StartCoroutine(FunctionCharaMove(command[1], command[2], command[3], command[4])); else
            if (command[0] == "CharaAnime") FunctionCharaAnime(command[1], command[2]); else
            if (command[0] == "CharaAnimeSync") yield return StartCoroutine(FunctionCharaAnimeSync(command[1], command[2])); else
            if (command[0] == "WindowOpen") yield return StartCoroutine(FunctionWindowOpen(command[1])); else
            if (command[0] == "WindowClose") yield return StartCoroutine(FunctionWindowClose()); else
            if (command[0] == "Message") yield return StartCoroutine(FunctionMessage(command[1])); else
			if (command[0] == "EffectPlay") yield return StartCoroutine(FunctionEffectPlay(command[1], command[2], command[3], command[4])); else 
            if (command[0] == "Wait") yield return StartCoroutine(FunctionWait(command[1])); else
            if (command[0] == "FadeIN") yield return StartCoroutine(FunctionFadeIN(command[1])); else
            if (command[0] == "FadeOUT") yield return StartCoroutine(FunctionFadeOUT(command[1])); else
            if (command[0] == "Exit") yield return StartCoroutine(FunctionSceneEnd());
        }
        // Reached after the last line, including after Exit, which does not stop the loop itself.
        Destroy();
        yield break;
    }


    ////////////////////////////////////////////////////////////
    // 制御関数


    // シーン終了処理
    private IEnumerator FunctionSceneEnd()
    {
		// ドアアニメ
		Animation dorAnime = gameObject.transform.Find("QuestEv").GetComponent<Animation> ();
		// Clips are registered under their asset names, while Blend and Play look them up by
		// literal names, so the assets must be named QuestEv_Open_Door and QuestEv_Open_Cam.
		dorAnime.AddClip (animeOpenDoor, animeOpenDoor.name);
		// Weight 1 with a fade length of 0 brings the door clip to full weight at once.
		dorAnime.Blend("QuestEv_Open_Door", 1f, 0f);
		// カメラアニメ
		Animation camAnime = cameraMenu.AddComponent<Animation>();
		camAnime.AddClip (animeOpenCamera, animeOpenCamera.name);
		camAnime.Play ("QuestEv_Open_Cam");
		// bFade is shared with FadeIN and FadeOUT; the callback clears it when the one-second
		// fade-out completes.
		bFade = true;
		Fade.SharedInstance.Out(1f, delegate()
		                        {
			bFade = false;
		});
		while (bFade) yield return null;
		Camera cam = cameraMenu.GetComponent<Camera>();
		// The camera keeps this size after its animation component is removed.
		cam.orthographicSize = 320f;
		Object.Destroy(camAnime);
		yield break;
    }

    // 待機関数
    private IEnumerator FunctionWait(string val)
    {
        // The argument is seconds, e.g. "Wait 1.5" pauses the script for 1.5 s.
        yield return new WaitForSeconds(float.Parse(val));
    }
    
    // フェードイン
    static private bool bFade = false;
    private IEnumerator FunctionFadeIN(string val)
    {
		bFade = true;
		// The argument is the fade duration in seconds.
		Fade.SharedInstance.In(float.Parse(val), delegate()
		{
			bFade = false;
		});
		while (bFade) yield return null;
    }
    
    // フェードアウト
    private IEnumerator FunctionFadeOUT(string val)
    {
		bFade = true;
		Fade.SharedInstance.Out(float.Parse(val), delegate()
		{
			bFade = false;
		});
		while (bFade) yield return null;
    }
    
    
    ////////////////////////////////////////////////////////////
    // メッセージウィンドウ


    // ウィンドウ生成
    GameObject messageWindow = null;
    private IEnumerator FunctionWindowOpen(string reg0)
    {
    	// 生成チェック
    	if (messageWindow != null) yield return null;
		// 吹き出しオブジェクト生成
        messageWindow = Instantiate (messagePrefab[int.Parse(reg0)]) as GameObject;
        messageWindow.transform.parent = transform;
        messageWindow.transform.localPosition = Vector3.zero;
        // クリックコリジョンの追加
        BoxCollider collider =  messageWindow.AddComponent<BoxCollider>();
        // A 960 by 640 collider in front of the window takes clicks over that area and sends
        // OnMessageWindow to this object.
        collider.center = new Vector3 (0f, 0f, -200f);
        collider.size = new Vector3 (960f, 640f, 0f);
        UIButtonMessage msg = messageWindow.AddComponent<UIButtonMessage> ();
        msg.target = gameObject;
        msg.functionName = "OnMessageWindow";
        // メッセージレベル
        UISysFontLabel sysLabel = messageWindow.transform.Find("anm/Moko4/Label_QuestEv").GetComponent<UISysFontLabel>();
        // Cleared so no earlier text shows while the balloon animates in.
        sysLabel.Text = string.Empty;
        // アニメーション
		Animation anm = messageWindow.transform.Find ("anm").GetComponent<Animation> ();
		anm.Play ("QuestEv_Balloon_In");
		// Polls each frame until the intro clip stops, then switches to the idle loop clip.
		while (anm.IsPlaying ("QuestEv_Balloon_In")) { yield return null; }
		anm.Play ("QuestEv_Ballone_Loop");
		yield break;
    }
    
    // ウィンドウ削除
    private IEnumerator FunctionWindowClose()
    {
    	// 生成チェック
    	if (messageWindow == null) yield break;

    	// 削除
    	Animation anm = messageWindow.transform.Find ("anm").GetComponent<Animation> ();
    	anm.Play ("QuestEv_Balloon_Out");
		// The window is destroyed only after the exit clip finishes.
		while (anm.IsPlaying ("QuestEv_Balloon_Out")) { yield return null; }
	    Destroy (messageWindow);
    }

    // テキスト
    TypewriterEffectSys sysLabel;
    /// <summary>
    /// Holds FunctionMessage until a click arrives after typing is done.
    /// </summary>
    private bool bMessage;
    private IEnumerator FunctionMessage(string key)
    {
    	// The window must already exist, since the label is looked up inside it.
    	sysLabel = messageWindow.transform.Find ("anm/Moko4/Label_QuestEv").GetComponent<TypewriterEffectSys> ();
    	// メッセージ設定
        sysLabel.SetText(Localization.instance.Get(key));
        // タイプ待ち
        bMessage = true;
        while (bMessage) yield return null;
    	// メッセージ表示
        sysLabel.EndText();
    }

    // クリックされた
    private void OnMessageWindow()
    {
    	// A click while the text is still typing shows it in full; a later click, once nothing is
    	// playing, clears bMessage so the script moves on.
    	if (sysLabel.isPlaying == true)
    	{
    		sysLabel.EndText();
    	}
    	else
    	{
		    bMessage = false;
		}
    }

    ////////////////////////////////////////////////////////////
    // キャラクター


    // キャラクター生成
    private IEnumerator FunctionCharaOpen(string cmd0, string cmd1)
    {
        // Slot in charaObject, 0 to 7.
        int index = int.Parse(cmd0);

	    bool bWaiting = true;
		// On a load error the callback clears bWaiting without creating a character, so playback
		// goes on and the later steps for this character are skipped.
		TalroraApp.SharedInstance.CharaAssetManager.Load(cmd1 + Talrora.ClientDefine.AssetBundleExtension, delegate(Object bundle, bool IsError) {
            if(IsError || bundle == null)
            {
                bWaiting = false;
                return;
            }

			GameObject obj = Instantiate(bundle) as GameObject;
			obj.transform.parent = transform;
			obj.transform.localPosition = Vector3.zero;
			// Characters are drawn at three times size in x and y.
			obj.transform.localScale = new Vector3(3f, 3f, 1f);
			obj.layer = 0;
			// 子供のアニメを停止
			foreach(Transform child in obj.transform)
            {
                // Every child starts inactive, so nothing shows until CharaAnime or CharaAnimeSync
                // enables one.
                child.gameObject.SetActiveRecursively(false);
			}
            // Filled only on success; a failed load leaves the slot empty, and later commands for
            // it return early.
            charaObject[index] = obj;
			bWaiting = false;
		});
		while (bWaiting) yield return null;
    }

    // キャラクター移動
    private IEnumerator FunctionCharaMove(string cmd0, string cmd1, string cmd2, string cmd3)
    {
        int index = int.Parse(cmd0);
        // An empty slot, such as after a failed load, makes the move do nothing.
        if (charaObject[index] == null) yield break;

        float sx = charaObject[index].transform.localPosition.x;
        float sy = charaObject[index].transform.localPosition.y;
        // Target coordinates are whole numbers in local space.
        int	  ex = int.Parse(cmd1);
        int   ey = int.Parse(cmd2);
        float end = float.Parse(cmd3);
        
        float starttime = Time.time;
        float endtime = Time.time + end;
        while (Time.time < endtime)
        {
        	float now = Time.time - starttime;
        	// Linear progress: moving from x 0 to ex 100 over end 2 s, at 1 s the rate is 0.5 and
        	// x is 50.
        	float rate = now / end;
            float x = sx + (ex - sx) * rate;
            float y = sy + (ey - sy) * rate;
            // z stays at -100 during and after the move.
            charaObject[index].transform.localPosition = new Vector3(x, y, -100f);
            yield return null;
        }
        // Snaps to the exact target after the last frame; with a duration of 0 the loop never runs
        // and only this snap happens.
        charaObject[index].transform.localPosition = new Vector3(ex, ey, -100f);
    }

    // キャラクターアニメ
    private void FunctionCharaAnime(string cmd0, string cmd1)
    {
        int index = int.Parse(cmd0);
        if (charaObject[index] == null) return;

    	// 再生停止
		foreach(Transform child in charaObject[index].transform)
        {
            // Only the child whose name matches is enabled and set to loop, and every other child
            // is disabled, so if none match the character shows nothing.
            if(child.gameObject.name == cmd1)
            {
                child.gameObject.SetActiveRecursively(true);
                Animation anm = child.gameObject.GetComponent<Animation>();
                if(anm != null)
                {
                    anm.wrapMode = WrapMode.Loop;
                }
            }
            else
            {
                child.gameObject.SetActiveRecursively(false);
            }
		}
    }

    // キャラクターアニメを終了するまで待機
    private IEnumerator FunctionCharaAnimeSync(string cmd0, string cmd1)
    {
        int index = int.Parse(cmd0);
        if (charaObject[index] == null) yield break;

    	// 再生停止
    	Animation anm = null;
		foreach(Transform child in charaObject[index].transform)
        {
            if(child.gameObject.name == cmd1)
            {
                child.gameObject.SetActiveRecursively(true);
                anm = child.gameObject.GetComponent<Animation>();
                if(anm != null)
                {
                    // With Once, isPlaying turns false when the clip ends, so the wait below can
                    // finish.
                    anm.wrapMode = WrapMode.Once;
                }
            }
            else
            {
                child.gameObject.SetActiveRecursively(false);
            }
		}
		// If no child matched, or the match has no Animation, the command returns without waiting.
		if (anm != null)
		{
			while (anm.isPlaying) yield return null;
		}
    }


    ////////////////////////////////////////////////////////////
    // エフェクト


    // エフェクト再生
    private IEnumerator FunctionEffectPlay(string reg0, string reg1, string reg2, string reg3)
    {
		// エフェクト生成
        GameObject body = new GameObject();
        // body is a parent placed at the given position; the effect goes under it with a neutral
        // transform, so it takes body's position and scale.
        body.transform.parent = transform;
        body.transform.localPosition = new Vector3 (int.Parse(reg1), int.Parse(reg2), -500f);
        // reg3 sets only the x scale, e.g. -1 mirrors the effect horizontally.
        body.transform.localScale = new Vector3(int.Parse(reg3), 1f, 1f);
        // reg0 indexes effectList.
        GameObject effect = Instantiate (effectList[int.Parse(reg0)]) as GameObject;
        effect.transform.parent = body.transform;
        effect.transform.localPosition = Vector3.zero;
        effect.transform.localScale = Vector3.one;
        // アニメーション終了待ち
        Animation anm = effect.GetComponent<Animation>();
        while (anm.isPlaying) yield return null;
        // Destroying body also removes the effect under it once its animation stops.
        Destroy(body);
        yield break;
    }
}
