/*
 * Plays sound effects and background music through two AudioSources added to one persistent
 * singleton object, loading clips by name from the Resources Sound folder. Awake reads the saved
 * mute flags from GameManager's SaveSystem, so GameManager must already exist by then. Each mute
 * method keeps the source and the saved flag in step.
 */
using UnityEngine;

namespace SolroVio
{
    /// <summary>
    /// 音效與背景音樂 : 音效用名稱從 Resources/Sound 讀取
    /// </summary>
    public class AudioController : Singleton<AudioController>
    {
        private const string SOUND_PATH = "Sound/";

        private AudioSource bgmSource;
        private AudioSource seSource;

        protected override void Awake()
        {
            base.Awake();
            DontDestroyOnLoad(gameObject);

            // 套用存檔的靜音設定
            SaveSystem saveSystem = GetSaveSystem();
            // The first source loops and carries only background music, while the second plays
            // overlapping one-shot effects, so muting one never silences the other.
            bgmSource = gameObject.AddComponent<AudioSource>();
            bgmSource.loop = true;
            bgmSource.mute = saveSystem.BgmMute;
            seSource = gameObject.AddComponent<AudioSource>();
            seSource.mute = saveSystem.SoundMute;
        }

        public void PlayOneShot(string clipName)
        {
            // The name is appended to "Sound/", so "Click" loads Resources/Sound/Click.
            PlayOneShot(Resources.Load<AudioClip>(SOUND_PATH + clipName));
        }

        public void PlayOneShot(AudioClip clip)
        {
            seSource.PlayOneShot(clip);
        }

        /// <summary>
        /// 切換背景音樂
        /// </summary>
        public void OnPlayClip(string clipName)
        {
            // Assigning a new clip and calling Play restarts the loop from the start of the new
            // track.
            bgmSource.clip = Resources.Load<AudioClip>(SOUND_PATH + clipName);
            bgmSource.Play();
        }

        public void MuteBGM(bool mute)
        {
            bgmSource.mute = mute;
            GetSaveSystem().BgmMute = mute;
        }

        public void MuteSound(bool mute)
        {
            seSource.mute = mute;
            GetSaveSystem().SoundMute = mute;
        }

        private SaveSystem GetSaveSystem()
        {
            return MonoInstance<GameManager>.GetInstance().SaveSystem;
        }
    }
}
