/*
 * Drives a paged options screen. Page 0 holds settings: the audio toggles, a review prompt, a
 * privacy link, and a restore-purchases button shown only on iPhone. Pages 1 to N each show one
 * CooperationPreset. The left and right buttons, and swipes routed through PageTurning, move
 * currentIndex with wraparound, and TurnPage shows the matching group. On a cooperation page,
 * confirming the link can grant one cake per entry, tracked in SaveSystem.CooperationData. Show
 * resets to page 0 and relies on the fields Initialize fills, so Initialize must run first.
 */
namespace SolroVio {
using DG.Tweening;

using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OptionUI : IUserInterface
{
    #region Member Variable

    // 설정
    private GameObject setupGroup;
    /// <summary>
    /// Shown for every page except index 0, which shows setupGroup instead.
    /// </summary>
    private GameObject cooperationGroup;


    private Button leftPage;
    private Button rightPage;

    private Button resetShopBtn;
    private Toggle bgmMute;
    private Toggle soundMute;

    // 쿠폰 그룹
    private Image cooperationImage;
    private Text cooperationName;
    private Text cooperationIntroduction;
    private Button cooperationUrl;
    private GameObject cakeGet;

    private int currentIndex;   // 인덱스: 0번째 -> 옵션 페이지  | 1 ~ 쿠폰 개수: 나머지 쿠폰 페이지
    private int totalLength;    // 페이지 개수

    private List<CooperationPreset> presets;        // 쿠폰 정보들
    private Sprite[] sprites;                       // 아이콘

    private Text pageCount;

    private Button comment;     // 리뷰 요청

    #endregion Member Variable

    #region Initialize
    /// <summary>
    /// Lookup order matters: setupGroup must be found before SetResetShopButton, and the toggles
    /// must exist before LoadAuidoOptionData, because both read those fields.
    /// </summary>
    public override void Initialize(GameObject canvas)
    {
        rootUI = canvas.transform.Find("OptionUI").gameObject;

        leftPage = rootUI.transform.Find("UIGroup/LeftBtn").GetComponent<Button>();
        rightPage = rootUI.transform.Find("UIGroup/RightBtn").GetComponent<Button>();
        pageCount = rootUI.transform.Find("UIGroup/PageCount").GetComponent<Text>();

        #region Setup
        setupGroup = rootUI.transform.Find("UIGroup/Setup").gameObject;

        // The toggles get their saved state before their listeners are attached below, so that
        // first isOn assignment does not fire the sound-and-mute handlers.
        bgmMute = setupGroup.transform.Find("BGM/Toggle").GetComponent<Toggle>();
        soundMute = setupGroup.transform.Find("Sound/Toggle").GetComponent<Toggle>();
        comment = setupGroup.transform.Find("Comment").GetComponent<Button>();

        SetResetShopButton();

        // 초기화
        // BGM
        LoadAuidoOptionData();

        #endregion Setup

        // 쿠폰
        #region Cooperation
        totalLength = Preset<CooperationPreset>.Length + 1;

        // totalLength counts the settings page plus one page per preset; e.g. three presets give
        // four pages, indexed 0 to 3.
        presets = Preset<CooperationPreset>.GetAll();

        // The sprites are loaded in preset order, so one index in TurnPage addresses both sprites
        // and presets.
        sprites = new Sprite[Preset<CooperationPreset>.Length];
        for (int i = 0; i < sprites.Length; i++)
        {
            string path = string.Format("{0}/{1}", "Art/UI/BaseUI/007_Option", presets[i].image);
            sprites[i] = Resources.Load<Sprite>(path);
        }
        // 쿠폰 그룹
        cooperationGroup = rootUI.transform.Find("UIGroup/Cooperation").gameObject;

        cooperationImage = cooperationGroup.transform.Find("Image").GetComponent<Image>();
        cooperationName = cooperationGroup.transform.Find("Name").GetComponent<Text>();
        cooperationIntroduction = cooperationGroup.transform.Find("Introduction").GetComponent<Text>();
        cooperationUrl = cooperationGroup.transform.Find("HomePage").GetComponent<Button>();
        cakeGet = cooperationGroup.transform.Find("CakeGet").gameObject;

        #endregion Cooperation

        #region Event

        // Setup
        bgmMute.onValueChanged.AddListener((value) =>
        {
            bool mute = !value; // Toggle을 On로 하고 Off하는 옵션에 맞추기 위함
            Singleton<AudioController>.Instance.PlayOneShot("SE12");
            Singleton<AudioController>.Instance.MuteBGM(mute);
        });
        soundMute.onValueChanged.AddListener((value) =>
        {
            bool mute = !value; // Toggle을 On로 하고 Off하는 옵션에 맞추기 위함
            Singleton<AudioController>.Instance.PlayOneShot("SE12");
            Singleton<AudioController>.Instance.MuteSound(mute);
        });

        // Asks for confirmation before opening the review page; the cancel callback only plays the
        // sound.
        comment.onClick.AddListener(() =>
        {
            Singleton<AudioController>.Instance.PlayOneShot("SE12");
            GameManager.GetInstance().OpenDialog2Button(Preset<TutorialPreset>.Find(29).text, () =>
            {
                Singleton<AudioController>.Instance.PlayOneShot("SE12");
                GameManager.GetInstance().OpenCommentURL();
            }, () =>
            {
                Singleton<AudioController>.Instance.PlayOneShot("SE12");
            });
        });
        
        // 좌우 버튼
        leftPage.onClick.AddListener(() =>
        {
            Singleton<AudioController>.Instance.PlayOneShot("SE12");

            // Adding totalLength before subtracting keeps the left operand non-negative, since C#
            // % keeps the dividend's sign; with four pages, index 0 becomes (0 + 4 - 1) % 4 = 3,
            // the last page.
            currentIndex = (currentIndex + totalLength - 1) % totalLength;
            TurnPage();

            // Any page turn marks IsCaredForUs, persists it and re-checks achievements, so
            // browsing the pages alone sets the flag.
            GameManager.GetInstance().SaveSystem.playerData.IsCaredForUs = true;
            GameManager.GetInstance().SaveSystem.playerData.SaveIsCaredForUs();
            Core.GetUI<AchievementUI>().CheckAchievementItemAllReceived();
        });
        rightPage.onClick.AddListener(() =>
        {
            Singleton<AudioController>.Instance.PlayOneShot("SE12");

            // With four pages, index 3 wraps to (3 + 1) % 4 = 0, the settings page.
            currentIndex = (currentIndex + 1) % totalLength;
            TurnPage();

            GameManager.GetInstance().SaveSystem.playerData.IsCaredForUs = true;
            GameManager.GetInstance().SaveSystem.playerData.SaveIsCaredForUs();
            Core.GetUI<AchievementUI>().CheckAchievementItemAllReceived();
        });

        // 개인정보 열람
        Button privacy = setupGroup.transform.Find("Privacy").GetComponent<Button>();
        privacy.onClick.AddListener(() => 
        {
            Application.OpenURL("https://catcafe-site.example/privacy");
        });

            // 페이지 넘기기 추가
            var pageTurning = rootUI.transform.Find("UIGroup").GetComponent<PageTurning>();
            // Swipes invoke the buttons' own onClick, so they also play the sound, set the flag
            // and re-check achievements.
            pageTurning.AddListenerTurnLeft(leftPage.onClick.Invoke);
            pageTurning.AddListenerTurnRight(rightPage.onClick.Invoke);
            #endregion Event

            SetBGCloseButton();
        Hide(false);
    }
    /// <summary>
    /// The button is relabelled and wired only on iPhone, where it asks for confirmation and then
    /// calls RestorePurchases; on every other platform it is hidden.
    /// </summary>
    private void SetResetShopButton()
    {
        resetShopBtn = setupGroup.transform.Find("ResetShop").GetComponent<Button>();

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Text text = setupGroup.transform.Find("ResetShop/Text").GetComponent<Text>();
            text.text = Preset<SystemPreset>.Find((int)SystemPreset.etext.RESET_SHOP).text;

            resetShopBtn.onClick.AddListener(() =>
            {
                MainManager.GetInstance().OpenDialog2Msg(Preset<SystemPreset>.Find((int)SystemPreset.etext.RESET_SHOP_MSG).text, () =>
                {
                    IAPManager.Instance.RestorePurchases();
                });
            });
            resetShopBtn.gameObject.SetActive(true);
            return;
        }

        resetShopBtn.gameObject.SetActive(false);
    }


    public override void Release()
    {

    }

    #endregion Initialize

    #region Update
    /// <summary>
    /// No per-frame work is done beyond the visibility check.
    /// </summary>
    public override void Update()
    {
        if (!IsVisible()) return;
    }

    /// <summary>
    /// Each opening starts again on the settings page.
    /// </summary>
    public override void Show(bool FadeIn = false, bool moveUp = false)
    {
        base.Show(FadeIn, moveUp);

        currentIndex = 0;
        TurnPage();
    }

    #endregion Update


    #region Other



    /// <summary>
    /// The saved mute flags are applied to the audio controller directly, and the toggles show
    /// their inverse because a toggle that is on means the sound is enabled.
    /// </summary>
    public void LoadAuidoOptionData()
    {
        Singleton<AudioController>.Instance.MuteBGM(GameManager.GetInstance().SaveSystem.BgmMute);
        Singleton<AudioController>.Instance.MuteSound(GameManager.GetInstance().SaveSystem.SoundMute);

        bgmMute.isOn = !GameManager.GetInstance().SaveSystem.BgmMute;
        soundMute.isOn = !GameManager.GetInstance().SaveSystem.SoundMute;
    }

    /// <summary>
    /// Index 0 shows the settings group. Any other index is offset by one into presets, sprites and
    /// CooperationData; e.g. currentIndex 2 reads entry 1 of each.
    /// </summary>
    private void TurnPage()
    {
        if (currentIndex != 0)
        {
            cooperationGroup.SetActive(true);
            setupGroup.SetActive(false);

            // Set Data
            CooperationData data = GameManager.GetInstance().SaveSystem.CooperationData[currentIndex - 1];
            int idx = currentIndex - 1;

            cooperationImage.sprite = sprites[idx];
            cooperationName.text = presets[idx].name;
            cooperationIntroduction.text = presets[idx].introduction;

            // Every page display adds a new closure for its own entry, so the old ones must be
            // cleared; otherwise one click would run the handlers of every page visited before.
            cooperationUrl.onClick.RemoveAllListeners();
            cooperationUrl.onClick.AddListener(() =>
            {
                Singleton<AudioController>.Instance.PlayOneShot("SE12");

                string info = Preset<SystemPreset>.Find((int)SystemPreset.etext.GO_COOPERATION_PAGE).text;
                GameManager.GetInstance().OpenDialog2Button(info, () =>
                {
                    Singleton<AudioController>.Instance.PlayOneShot("SE12");
                    // 페이지 이동
                    Application.OpenURL(presets[idx].url);
                    CatCafeAnalytics.ClickLinkEvent(presets[idx].name);

                    // The cake is offered only while HomePageCakeGot is false. The flag is set and
                    // saved only inside the reward dialog's callback, together with GetReward.
                    if (!data.HomePageCakeGot)
                    {
                        // 보상 획득
                        Singleton<AudioController>.Instance.PlayOneShot("SE06");
                        int rewardCount = 1;

                        string okText = Preset<SystemPreset>.Find((int)SystemPreset.etext.CONTRACT_YES).text;

                        string rewardName = MainManager.GetInstance().Factory.GetRewardName(RewardType.Cake);
                        rewardName = rewardCount > 1 ? string.Format("{0} x {1}", rewardName, rewardCount.ToString()) : rewardName;
                        string text = string.Format(Preset<SystemPreset>.Find((int)SystemPreset.etext.LOTTERY_RESULT).text, rewardName);

                        GameManager.GetInstance().OpenDialog3Button(text, () =>
                        {
                            Singleton<AudioController>.Instance.PlayOneShot("SE12");
                            MainManager.GetInstance().GetReward(RewardType.Cake, rewardCount);

                            data.HomePageCakeGot = true;
                            data.Save();
                            // Hides the CakeGet marker right after collection, matching the state
                            // that TurnPage sets on display.
                            cakeGet.SetActive(!data.HomePageCakeGot);
                        }, okText);
                    }
                }, () =>
                {
                    Singleton<AudioController>.Instance.PlayOneShot("SE12");
                });
            });

            // The marker is visible while that entry's cake is still uncollected.
            cakeGet.SetActive(!data.HomePageCakeGot);
        }
        else
        {
            cooperationGroup.SetActive(false);
            setupGroup.SetActive(true);
        }

        // The label is one-based; e.g. index 0 of four pages reads "1 / 4".
        pageCount.text = string.Format("{0} / {1}", (currentIndex + 1).ToString(), (totalLength).ToString());
    }

    #endregion Other
}
}
