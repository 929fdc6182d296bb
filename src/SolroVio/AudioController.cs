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

            bgmSource = gameObject.AddComponent<AudioSource>();
            bgmSource.loop = true;
            seSource = gameObject.AddComponent<AudioSource>();

            ApplySavedMute();
        }

        protected void Start()
        {
            ApplySavedMute();
        }

        public void PlayOneShot(string clipName)
        {
            PlayOneShot(Resources.Load<AudioClip>(SOUND_PATH + clipName));
        }

        public void PlayOneShot(AudioClip clip)
        {
            if (!clip) return;
            seSource.PlayOneShot(clip);
        }

        /// <summary>
        /// 切換背景音樂
        /// </summary>
        public void OnPlayClip(string clipName)
        {
            if (string.IsNullOrEmpty(clipName)) return;
            bgmSource.clip = Resources.Load<AudioClip>(SOUND_PATH + clipName);
            bgmSource.Play();
        }

        public void MuteBGM(bool mute)
        {
            bgmSource.mute = mute;
            SaveSystem saveSystem = GetSaveSystem();
            if (saveSystem != null)
            {
                saveSystem.BgmMute = mute;
            }
        }

        public void MuteSound(bool mute)
        {
            seSource.mute = mute;
            SaveSystem saveSystem = GetSaveSystem();
            if (saveSystem != null)
            {
                saveSystem.SoundMute = mute;
            }
        }

        /// <summary>
        /// 套用存檔的靜音設定
        /// </summary>
        private void ApplySavedMute()
        {
            SaveSystem saveSystem = GetSaveSystem();
            if (saveSystem == null) return;
            bgmSource.mute = saveSystem.BgmMute;
            seSource.mute = saveSystem.SoundMute;
        }

        private SaveSystem GetSaveSystem()
        {
            GameManager gameManager = MonoInstance<GameManager>.GetInstance();
            return gameManager ? gameManager.SaveSystem : null;
        }
    }
}
