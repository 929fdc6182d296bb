/*
 * Keeps one manager alive across scene loads. It owns the save data and the loading screen, and it
 * sends the main scene to the tutorial scene until the tutorial is done. It plays stories in a
 * separate scene and then comes back, runs three reusable system dialogs, grants rewarded-ad
 * bonuses, and saves the offline time on pause or quit. Story return works by state: LoadAvgScene
 * stores the scene to return to and a callback, and Update polls the engine each frame. When the
 * scenario ends, onAvgEnd's listener loads the stored scene and runs the callback. Each dialog
 * keeps its button callbacks in fields, which are set when it opens and read when a button is
 * pressed.
 */
using System;
using System.Collections.Generic;
using MEC;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Utage;

namespace SolroVio
{
    /// <summary>
    /// 跨場景的管理者 : 存檔, 場景讀取, 系統對話框, 劇情, 廣告
    /// </summary>
    public class GameManager : MonoInstance<GameManager>
    {
        private const string AVG_SCENE = "AvgScene";
        private const string MAIN_SCENE = "MainScene";
        private const string TUTORIAL_SCENE = "TutorialScene";
        private const string COMMENT_URL = "https://catcafe-site.example/review";

        /// <summary>
        /// 看廣告得到的貓幣
        /// </summary>
        private const int AD_CAT_MONEY = 5;

        /// <summary>
        /// 看廣告後客人加成的秒數
        /// </summary>
        private const int ADS_CUSTOMER_BONUS_SEC = 30;

        /// <summary>
        /// The engine is added as a component on this persistent object, so it lives on through the
        /// switch into and out of the story scene.
        /// </summary>
        private AdvEngine advEngine;

        // 劇情場景播放中: 結束後回去的場景, 之後執行的動作
        private string avgBackScene;
        private Action avgOnEnd;

        /// <summary>
        /// 劇情場景的劇情結束時呼叫
        /// </summary>
        private AdvEvent onAvgEnd = new AdvEvent();

        #region ===== 系統對話框 =====
        private GameObject dialog1;
        private Text dialog1Text;
        private Action dialog1OnOk;

        private GameObject dialog2;
        private Text dialog2Text;
        private Action dialog2OnYes;
        private Action dialog2OnNo;

        private GameObject dialog3;
        private Text dialog3Text;
        private Text dialog3ButtonText;
        private Action dialog3OnOk;
        #endregion

        public SaveSystem SaveSystem { get; private set; }

        public LoadUI LoadUI { get; private set; }

        /// <summary>
        /// 這次執行已加過離線客人
        /// </summary>
        public bool IsAddedOffLineCustomers { get; set; }

        protected void Awake()
        {
            SetMonoInstance(this);
            // Story playback changes scenes, so the manager and its dialogs must survive the load.
            DontDestroyOnLoad(gameObject);

            SaveSystem = new SaveSystem();
            // Save data is loaded first because the tutorial check in LoadScene and the player
            // data used by the other members depend on it.
            SaveSystem.LoadAll();
            LoadUI = new LoadUI();
            advEngine = gameObject.AddComponent<AdvEngine>();
            onAvgEnd.AddListener(BackFromAvgScene);

            // The dialogs are found by path under this object, so the SystemDialog/Dialog1 to
            // Dialog3 children, with their Text and button children, must exist or Awake throws.
            InitializeDialogs();
        }

        protected void Update()
        {
            // A non-null avgBackScene means a story is pending; the listener sets it back to null,
            // so the end event fires once instead of on every frame after the story ends.
            if (avgBackScene != null && advEngine.IsEndScenario)
            {
                onAvgEnd.Invoke(advEngine);
            }
        }

        private void BackFromAvgScene(AdvEngine engine)
        {
            // The scene is loaded before the field is cleared and the callback runs; Unity
            // completes LoadScene on a later frame, so onEnd runs before the returned scene has
            // finished loading.
            SceneManager.LoadScene(avgBackScene);
            avgBackScene = null;
            avgOnEnd?.Invoke();
        }

        /// <summary>
        /// 目前場景的事件 (MainManager, 否則 TutorialManager)
        /// </summary>
        public ObserverEvent GetObserverEvent()
        {
            // The main scene's manager is checked first, then the tutorial's. In a scene with
            // neither, such as the story scene, null comes back, which is why callers use ?.
            MainManager mainManager = MonoInstance<MainManager>.GetInstance();
            if (mainManager)
            {
                return mainManager.observerEvent;
            }

            Tutorial.TutorialManager tutorialManager = MonoInstance<Tutorial.TutorialManager>.GetInstance();
            if (tutorialManager)
            {
                return tutorialManager.observerEvent;
            }

            return null;
        }

        #region ===== 場景 =====

        /// <summary>
        /// 讀取場景 : 教學未完成時, 主場景改讀教學場景
        /// </summary>
        public void LoadScene(string sceneName)
        {
            // TutorialState counts from Level_1 = 0 to Done = 5, so with a saved state of 3 a
            // request for MainScene loads TutorialScene; only state 5 reaches the main scene.
            if (sceneName == MAIN_SCENE && SaveSystem.TutorialData.State != (int)TutorialState.Done)
            {
                sceneName = TUTORIAL_SCENE;
            }
            SceneManager.LoadScene(sceneName);
        }

        public bool IsLoading()
        {
            return LoadUI.IsLoading;
        }

        #endregion

        #region ===== 劇情 =====

        /// <summary>
        /// 到劇情場景播放 label, 結束後回到原場景再執行 onEnd
        /// </summary>
        public void LoadAvgScene(string scenarioLabel, Action onEnd = null)
        {
            // The name is read before the switch so that the current scene is remembered, not the
            // story scene.
            avgBackScene = SceneManager.GetActiveScene().name;
            avgOnEnd = onEnd;

            SceneManager.LoadScene(AVG_SCENE);
            advEngine.JumpScenario(scenarioLabel);
        }

        public void MainTalkEvent_Gallery(string talkname)
        {
            LoadAvgScene(talkname);
        }

        public void CustomersEvent(int bossID)
        {
            // Boss 3 plays the label Boss3_Event; CheckTalkScenarioLabel can test a label like
            // this beforehand.
            LoadAvgScene($"Boss{bossID}_Event");
        }

        public bool CheckTalkScenarioLabel(string scenarioLabel)
        {
            return advEngine.ExistsScenario(scenarioLabel);
        }

        /// <summary>
        /// 在目前場景播放劇情 (BOSS 開場對話)
        /// </summary>
        public void PlayScenario(string label)
        {
            // avgBackScene is not set here, so Update never fires the return event for this story;
            // callers poll IsScenarioEnd to find out when it ends.
            advEngine.JumpScenario(label);
        }

        public bool IsScenarioEnd()
        {
            return advEngine.IsEndScenario;
        }

        /// <summary>
        /// 把訓練等級傳給劇情參數
        /// </summary>
        public void SetUtageTrainingLevel()
        {
            advEngine.SetParameterInt("HPLevel", SaveSystem.playerData.HPLevel);
            advEngine.SetParameterInt("EloquenceLevel", SaveSystem.playerData.EloquenceLevel);
            advEngine.SetParameterInt("ApologizeLevel", SaveSystem.playerData.ApologizeLevel);
        }

        public bool GetCGUnlock(int id)
        {
            // A CG is unlocked once the player level reaches the preset level, so a preset level
            // of 10 with a player level of 10 counts as unlocked.
            return Preset<AppreciationPreset>.Find(id).level <= SaveSystem.playerData.Level;
        }

        #endregion

        #region ===== 系統對話框 =====

        private void InitializeDialogs()
        {
            dialog1 = transform.Find("SystemDialog/Dialog1").gameObject;
            dialog1Text = dialog1.transform.Find("Text").GetComponent<Text>();
            // Each button reads its callback field at click time, so opening a dialog again
            // replaces the earlier callback.
            dialog1.transform.Find("OkBtn").GetComponent<Button>().onClick.AddListener(() => CloseDialog(dialog1, dialog1OnOk));
            dialog1.SetActive(false);

            dialog2 = transform.Find("SystemDialog/Dialog2").gameObject;
            dialog2Text = dialog2.transform.Find("Text").GetComponent<Text>();
            dialog2.transform.Find("YesBtn").GetComponent<Button>().onClick.AddListener(() => CloseDialog(dialog2, dialog2OnYes));
            dialog2.transform.Find("NoBtn").GetComponent<Button>().onClick.AddListener(() => CloseDialog(dialog2, dialog2OnNo));
            dialog2.SetActive(false);

            dialog3 = transform.Find("SystemDialog/Dialog3").gameObject;
            dialog3Text = dialog3.transform.Find("Text").GetComponent<Text>();
            dialog3ButtonText = dialog3.transform.Find("OkBtn/Text").GetComponent<Text>();
            dialog3.transform.Find("OkBtn").GetComponent<Button>().onClick.AddListener(() => CloseDialog(dialog3, dialog3OnOk));
            dialog3.SetActive(false);
        }

        /// <summary>
        /// 先關閉對話框, 再執行按鈕的動作
        /// </summary>
        private void CloseDialog(GameObject dialog, Action callback)
        {
            // The dialog is hidden before the callback runs, so a callback that opens the same
            // dialog again leaves it showing.
            dialog.SetActive(false);
            callback?.Invoke();
        }

        public void OpenDialog1Button(string text, Action onOk)
        {
            dialog1Text.text = text;
            dialog1OnOk = onOk;
            dialog1.SetActive(true);
        }

        public void OpenDialog2Button(string text, Action onYes, Action onNo)
        {
            dialog2Text.text = text;
            dialog2OnYes = onYes;
            dialog2OnNo = onNo;
            dialog2.SetActive(true);
        }

        public void OpenDialog3Button(string text, Action onOk, string buttonText)
        {
            dialog3Text.text = text;
            // Null or empty button text falls back to the default confirm label.
            dialog3ButtonText.text = string.IsNullOrEmpty(buttonText) ? "確定" : buttonText;
            dialog3OnOk = onOk;
            dialog3.SetActive(true);
        }

        public bool IsSystemUIOpen()
        {
            // PageTurning calls this to ignore swipes while any system dialog is showing.
            return dialog1.activeSelf || dialog2.activeSelf || dialog3.activeSelf;
        }

        public void OpenCommentURL()
        {
            Application.OpenURL(COMMENT_URL);
        }

        #endregion

        #region ===== 廣告 =====

        /// <summary>
        /// 播放獎勵廣告, 看完給獎勵
        /// </summary>
        public void OpenRewardAds(AdmobManager.RewardType rewardType)
        {
            // The flag tells whether the ad was watched to the end. An unwatched training ad
            // resets the personal panel's asking state so it can offer the ad again; unwatched ads
            // of the other types simply return.
            AdmobManager.Show(watched =>
            {
                if (!watched)
                {
                    if (rewardType == AdmobManager.RewardType.Training)
                    {
                        Core.GetUI<PersonalUI>().ResetAskingForAdState();
                    }
                    return;
                }

                switch (rewardType)
                {
                    case AdmobManager.RewardType.CatMoney:
                        SaveSystem.AddCatMoney(AD_CAT_MONEY);
                        break;

                    case AdmobManager.RewardType.ClickCusAdd:
                        // Observers hear of the start before the countdown begins, and ?. skips
                        // the notification in scenes without a scene manager.
                        GetObserverEvent()?.AdsCusAddStart.Notify();
                        Timing.RunCoroutine(_AdsCustomerBonus());
                        break;

                    case AdmobManager.RewardType.Training:
                        GetObserverEvent()?.AdsTraining.Notify();
                        break;
                }
            });
        }

        /// <summary>
        /// 客人加成倒數
        /// </summary>
        private IEnumerator<float> _AdsCustomerBonus()
        {
            // This starts the bonus itself in the time system; the loop below only drives the
            // countdown text on screen.
            Core.GetSystem<TimeSystem>()?.StartCustomerBonus(ADS_CUSTOMER_BONUS_SEC);

            // Each yield of 0 waits one frame, and frame time is subtracted after it, so at 60 fps
            // the loop runs about 1800 times. The final 0 update and the end event come after the
            // loop, so the text never shows a negative time.
            float remaining = ADS_CUSTOMER_BONUS_SEC;
            while (remaining > 0)
            {
                UpdateAdsTimeText(remaining);
                yield return 0f;
                remaining -= Time.deltaTime;
            }

            UpdateAdsTimeText(0);
            GetObserverEvent()?.AdsCusAddEnd.Notify();
        }

        private void UpdateAdsTimeText(float sec)
        {
            // Both the main and the tutorial TopUI are tried; whichever one GetUI returns as null
            // in the current scene is skipped.
            Core.GetUI<TopUI>()?.UpdateAdsTimeText(sec);
            Core.GetUI<Tutorial.TopUI>()?.UpdateAdsTimeText(sec);
        }

        #endregion

        #region ===== 離線時間 =====

        protected void OnApplicationPause(bool pause)
        {
            // Only the move into pause saves; resuming does nothing here.
            if (pause)
            {
                SaveOffLineTime();
            }
        }

        protected void OnApplicationQuit()
        {
            SaveOffLineTime();
        }

        private void SaveOffLineTime()
        {
            // DateTime.Now is local time, so the stored offline moment follows the device clock.
            SaveSystem.playerData.OffLineDateTime = DateTime.Now;
            SaveSystem.playerData.Save();
            // 店裡的客人 (集客按鈕、紙箱、加成叫來的還沒存)
            SaveSystem.NowCustomerIDsData.Save();
        }

        #endregion
    }
}
