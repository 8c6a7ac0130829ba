/*
 * Plays all sound through a single static instance: sound effects are played one-shot from seList,
 * while each BGM runs on its own child GameObject that carries a SoundObject. The children of this
 * object serve as the BGM registry, used to skip duplicates, stop playback and apply muting. The
 * BGM mute flag is read from PlayerPrefs on Awake and saved back whenever it changes.
 */
using UnityEngine;

// サウンド再生オブジェクト
public class SoundPlayer : MonoBehaviour {

    // BGM一覧
    public enum BGM
    {
        Kitty_Town = 0,     // 子猫の街
    }
    // SE一覧
    public enum SE
    {
        SYS_KETTEI = 0,         // 決定
        SYS_CANCEL,             // キャンセル
        SYS_SELECT,             // カーソル移動

        GET_ITEM,               // ギフトルームでアイテムゲット
        GET_MONEY,              // コインゲット

        DECORATION,             // 開花
        PRESENT_OPEN,           // プレゼントをあける

        CONSTRUCTION,           // 建築中
        COMPLETION,             // 建築完了
        SE_WEED_PUT,            // 種を植える
        SE_clear,               // 枯れた花の処分
        SYS_015,                // 魔法のじょうろ


    };

    // 再生候補リスト指定variable
    public AudioClip[] seList;              // SE
    /// <summary>
    /// Both arrays are indexed by enum value, so clip order must match the SE and BGM declarations.
    /// </summary>
    public AudioClip[] bgmList;             // BGM

    private bool _bgmMute = false;
    public bool bgmMute
    {
        get { return _bgmMute; }
        set {
            // The inequality check stops re-entry: ChangeMuteBGM and ChangeMuteBGMPlayingObject
            // set this property again with the same value, and that second set then does nothing.
            if (_bgmMute != value) {
                _bgmMute = value;
                ChangeMuteBGM(value);
            }
        }
    }

    public static SoundPlayer SharedInstance { get; private set; }


    private static readonly string bgmMuteKey = "BgmDisable";

	// Use this for initialization
	void Awake ()
    {
        // Writes the field directly, so loading the saved flag neither saves it again nor touches
        // children.
        _bgmMute = (PlayerPrefs.GetInt(bgmMuteKey, 0) != 0);

        SharedInstance = this;
	}

    void OnDestroy()
    {
        SharedInstance = null;
    }

    // SE再生
    //
    //   SE.SYS_・・・      システムSE
    public static void PlaySE(SE se)
    {
        // Needs a live instance, because SharedInstance is null before Awake and after OnDestroy.
        NGUITools.PlaySound(SharedInstance.seList[(int)se], 1f, 1f);
    }

    // BGM再生(ループ再生）
    public void PlayBGM(BGM id)
    {
        // A BGM already playing on an active child is left running rather than restarted.
        if (IsPlaying(id)) {
            return;
        }

        GameObject bgm = new GameObject(id.ToString());
        bgm.transform.parent = this.gameObject.transform;
        SoundObject soundObj = bgm.AddComponent<SoundObject>();
        soundObj.Play(bgmList[(int)id], id, 1.0f, true, bgmMute);
    }

    // BGM再生停止
    public void StopBGM()
    {
        // Destroys every child, but only at the end of the frame, so each is deactivated first
        // and IsPlaying skips it until then.
        foreach (Transform obj in this.gameObject.transform) {
            obj.gameObject.active = false;
            Object.Destroy(obj.gameObject);
        }
    }

    private void ChangeMuteBGM(bool bMute)
    {
        bgmMute = bMute;
        PlayerPrefs.SetInt(bgmMuteKey, (bgmMute ? 1 : 0));
        PlayerPrefs.Save();
        ChangeMuteBGMPlayingObject(bMute);
    }

    // BGM WAVミュート変更
    public static void ChangeMuteBGMPlayingObject(bool bMute)
    {
        // If the value changed, this runs ChangeMuteBGM, which saves the flag and re-enters here;
        // children without a SoundObject are skipped.
        SharedInstance.bgmMute = bMute;
        foreach(Transform trans in SharedInstance.gameObject.transform) {
            var soundObj = trans.gameObject.GetComponent<SoundObject>();
            if (soundObj == null) {
                continue;
            }
            soundObj.AudioSource.mute = bMute;
        }
    }

    // BGM 再生中？
    private bool IsPlaying(BGM id)
    {
        foreach (Transform trans in this.gameObject.transform)
        {
            var soundObj = trans.gameObject.GetComponent<SoundObject>();
            if (soundObj == null || !trans.gameObject.active) {
                continue;
            }

            if (soundObj.BgmID != id) {
                continue;
            }

            return true;
        }

        return false;
    }
}
