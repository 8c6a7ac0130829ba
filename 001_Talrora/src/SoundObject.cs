/*
 * Plays one AudioClip on its own GameObject and destroys that GameObject once a non-looping clip
 * has run its length; looping clips stay until something else destroys them.
 */
using UnityEngine;

// サウンド再生オブジェクト
public class SoundObject : MonoBehaviour
{
    public SoundPlayer.BGM BgmID { get; private set; }               // BGM番号（BGMの場合のみ使用）
    public AudioSource AudioSource { get; private set; }

    float playTime = 0.0f;

    // サウンド再生
    public void Play(AudioClip clip, SoundPlayer.BGM bgmId, float volume, bool isLoop, bool isMute)
    {
        // サウンドの設定
        AudioSource audio = this.gameObject.GetComponent<AudioSource>();
        if (audio == null)
        {
            audio = this.gameObject.AddComponent<AudioSource>();
        }
        audio.volume = volume;
        audio.mute = isMute;
        audio.playOnAwake = true;
        audio.loop = isLoop;
        audio.clip = clip;
        BgmID = bgmId;
        playTime = 0.0f;
        AudioSource = audio;
        AudioSource.Play();
    }

    void Update()
    {
        if (AudioSource == null || AudioSource.clip == null)
        {
            return;
        }
        // Uses scaled frame time, so a 2.5 second clip is destroyed on the first frame where the
        // summed deltas reach 2.5.
        playTime += Time.deltaTime;
        if (playTime >= AudioSource.clip.length && !AudioSource.loop)
        {
            Object.Destroy(this.gameObject);
        }
    }
}
