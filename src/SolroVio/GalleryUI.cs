/*
 * Drives a three-tab gallery book: a story tab with story entries unlocked by player level plus CG
 * thumbnails, a customer tab with each customer's avatar and visit count, and a boss tab with boss
 * details, defeat count, an event button and a blacklist toggle. Initialize looks up every widget,
 * preloads sprites and builds the CG buttons once. Show then refreshes CG unlock state and
 * rebuilds the current tab before the base class makes the panel visible. Each tab's left page is
 * a pool of prefab elements that is only grown, then rebound on every refresh, with listeners
 * cleared first so they don't stack. Save entries are read at preset ID minus 1, and Update only
 * watches for the click that dismisses the full-screen CG view.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SolroVio
{
    public class GalleryUI : IUserInterface
    {
        /// <summary>
        /// Which tab is open; it is redrawn on Show and changed through the tab buttons, which
        /// ignore a click on the tab already open.
        /// </summary>
        public GalleryLabel CurrentLabel { get; private set; }
        private GameObject storyElementPrefab = null;
        private GameObject customerElementPrefab = null;
        private GameObject bossElementPrefab = null;
        private Animator customerAnimator = null;
        //Label
        private Transform groupUI;
        private Button buttonStoryLabel;
        private Button buttonCustomerLabel;
        private Button buttonBossLabel;
        private Image bookImage;
        /// <summary>
        /// Book background for the story and customer tabs; bookSprite_2 is used for the boss tab.
        /// </summary>
        private Sprite bookSprite_1;
        private Sprite bookSprite_2;
        /// <summary>
        /// The first three children of UIGroup, one per tab; ChangeLabelMark activates only the one
        /// matching the current label.
        /// </summary>
        private GameObject[] labelGroup = null;

        //Customer
        private RectTransform customerLeftPageContent;
        private Transform customerRightPage;
        private Image customerIcon;
        private Animator customerIconAnimator;
        private ImageAnimation customerIconAnim;
        private RectTransform storyLeftPageContent;
        private Text customerName;
        private Text customerIntroduction;
        private Text customerComingCount;
        /// <summary>
        /// ID of the customer last clicked on the customer tab; 0 means none yet, otherwise that
        /// customer's right page is redrawn on each refresh of the tab.
        /// </summary>
        private int currentCustomerID = 0;

        //boss
        private RectTransform bossLeftPageContent;
        private Transform bossRightPage;
        private Image bossIcon;
        private Text bossName;
        private Toggle blacklistToggle;
        private Text bossIntroduction;
        private Text bossDefeatCount;
        /// <summary>
        /// Shown in place of a boss name until save data marks that boss as having appeared.
        /// </summary>
        private string hasntAppearedName = "???????";
        /// <summary>
        /// ID of the boss whose right page was last shown; 0 means none, and
        /// UpdateBlacklistToggleAction reads save data at this ID minus 1, so a boss page must be
        /// shown first.
        /// </summary>
        public int CurrentBossID { get; private set; } = 0;
        private Button buttonbossEvent;
        /// <summary>
        /// Icons indexed by boss ID minus 1, loaded once in Initialize.
        /// </summary>
        private Sprite[] bossIconSprites;

        //Appreciation
        private Button[] appreciationButtons;
        private Image appreciationUI;
        /// <summary>
        /// Set only after the full-screen CG has finished fading in; while it is set, Update closes
        /// the viewer on the next mouse click.
        /// </summary>
        private bool isAppreciation = false;
        private Sprite[] appreciationImages;
        /// <summary>
        /// Seconds each CG fade takes, both in and out.
        /// </summary>
        private float appreciationFadeSpeed = 0.5f;


        public override void Initialize(GameObject canvas)
        {
            rootUI = canvas.transform.Find("GalleryUI").gameObject;

            groupUI = rootUI.transform.Find("UIGroup");
            // The full-screen CG viewer is a sibling of GalleryUI under the same parent, not a
            // child of this panel.
            appreciationUI = rootUI.transform.parent.Find("AppreciationUI").GetComponent<Image>();

            //CG畫廊
            {
                storyElementPrefab = Resources.Load<GameObject>("Prefab/StoryElement");
                customerElementPrefab = Resources.Load<GameObject>("Prefab/CustomerElement");
                bossElementPrefab = Resources.Load<GameObject>("Prefab/BossElement");
            }

            //CG按鈕
            var apprecationPrefab = Resources.Load<Button>("Prefab/AppreciationElement");
            // CG thumbnail buttons go on the story tab's right page.
            RectTransform content = groupUI.transform.Find("StoryUI/RightPage/Content").GetComponent<RectTransform>();
            string thumbnailPath = "TalkScenario/Texture/Thumbnail";
            string eventImagePath = "TalkScenario/Texture/Event";
            List<AppreciationPreset> appreciationPreset = Preset<AppreciationPreset>.GetAll();
            // One button and one full image per AppreciationPreset, in list order;
            // UpdateAppreciation later ties slot i to CG unlock index i + 1.
            appreciationButtons = new Button[appreciationPreset.Count];
            appreciationImages = new Sprite[appreciationPreset.Count];
            for (int i = 0; i < appreciationPreset.Count; i++)
            {
                var thumbnailSprite = Resources.Load<Sprite>($"{thumbnailPath}/{appreciationPreset[i].thumbnail}");
                var eventSprite = Resources.Load<Sprite>($"{eventImagePath}/{appreciationPreset[i].image}");
                appreciationImages[i] = eventSprite;
                Button appreciationButton = GameObject.Instantiate(apprecationPrefab);
                appreciationButton.transform.SetParent(content);
                appreciationButton.transform.localPosition = Vector3.zero;
                appreciationButton.transform.localRotation = Quaternion.identity;
                appreciationButton.transform.localScale = Vector3.one;
                appreciationButton.image.sprite = thumbnailSprite;

                // Initial listener that opens the CG without checking unlock; UpdateAppreciation
                // clears it and binds the real behaviour on every Show.
                appreciationButton.onClick.AddListener(() =>
                {
                    Singleton<AudioController>.Instance.PlayOneShot("SE12");
                    OpenAppreciationUI(eventSprite);
                });
                appreciationButtons[i] = appreciationButton;
            }

            //右上Label
            {
                // Relies on UIGroup's first three children being the per-tab mark objects, in
                // label order.
                labelGroup = new GameObject[3];
                for (int i = 0; i < labelGroup.Length; i++)
                {
                    labelGroup[i] = groupUI.GetChild(i).gameObject;
                }
            }

            //左上Label
            {
                Transform groupBtn = rootUI.transform.Find("Book");
                bookImage = groupBtn.Find("BookImage").GetComponent<Image>();
                buttonStoryLabel = groupBtn.Find("StoryLabel").GetComponent<Button>();
                buttonCustomerLabel = groupBtn.Find("CustomerLabel").GetComponent<Button>();
                buttonBossLabel = groupBtn.Find("BossLabel").GetComponent<Button>();
                bookSprite_1 = Resources.Load<Sprite>("Art/UI/BaseUI/002_Gallery/002_GalleryBG1");
                bookSprite_2 = Resources.Load<Sprite>("Art/UI/BaseUI/002_Gallery/002_GalleryBG2");
            }

            //Story
            {
                storyLeftPageContent = groupUI.transform.Find("StoryUI/LeftPage/Content").GetComponent<RectTransform>();
            }

            //Customer
            {
                customerLeftPageContent = groupUI.transform.Find("CustomerUI/LeftPage/Content").GetComponent<RectTransform>();
                customerRightPage = groupUI.transform.Find("CustomerUI/RightPage");
                customerIcon = customerRightPage.Find("Icon").GetComponent<Image>();
                customerIconAnimator = customerIcon.GetComponent<Animator>();
                customerIconAnim = customerIcon.GetComponent<ImageAnimation>();
                customerName = customerRightPage.Find("Name").GetComponent<Text>();
                customerIntroduction = customerRightPage.Find("Introduction").GetComponent<Text>();
                customerComingCount = customerRightPage.Find("ComingCount").GetComponent<Text>();
            }

            //Boss
            {
                bossLeftPageContent = groupUI.transform.Find("BossUI/LeftPage/Content").GetComponent<RectTransform>();
                bossRightPage = groupUI.transform.Find("BossUI/RightPage");
                bossIcon = bossRightPage.Find("Icon").GetComponent<Image>();
                bossName = bossRightPage.Find("Name").GetComponent<Text>();
                blacklistToggle = bossRightPage.Find("BlacklistToggle").GetComponent<Toggle>();
                bossIntroduction = bossRightPage.Find("Introduction").GetComponent<Text>();
                bossDefeatCount = bossRightPage.Find("DefeatCount").GetComponent<Text>();
                buttonbossEvent = bossRightPage.Find("EventBtn").GetComponent<Button>();
                // One icon per boss preset, loaded from files named by 1-based position, so i = 0
                // loads .../Icon/1 for boss ID 1.
                bossIconSprites = new Sprite[Preset<BossCustomersPreset>.Length];
                for (int i = 0; i < bossIconSprites.Length; i++)
                {
                    var path = $"{"TalkScenario/Texture/Character/Icon"}/{(i + 1).ToString()}";
                    bossIconSprites[i] = Resources.Load<Sprite>(path);
                }
            }

            //右上Label Action
            buttonStoryLabel.onClick.AddListener(() =>
            {
                // Clicking the tab already open does nothing: no sound and no rebuild.
                if (CurrentLabel == GalleryLabel.Stroy)
                    return;

                Singleton<AudioController>.Instance.PlayOneShot("SE12");
                CurrentLabel = GalleryLabel.Stroy;
                UpdateLabel(CurrentLabel);
                // Sibling order sets draw order: the book image moves to index 3 and the chosen
                // tab to index 4 right after it, so the chosen tab draws over the book while the
                // other tabs stay beneath it.
                bookImage.rectTransform.SetSiblingIndex(3);
                buttonStoryLabel.image.rectTransform.SetSiblingIndex(4);
            });
            buttonCustomerLabel.onClick.AddListener(() =>
            {
                if (CurrentLabel == GalleryLabel.Customer)
                    return;

                Singleton<AudioController>.Instance.PlayOneShot("SE12");
                CurrentLabel = GalleryLabel.Customer;
                UpdateLabel(CurrentLabel);
                bookImage.rectTransform.SetSiblingIndex(3);
                buttonCustomerLabel.image.rectTransform.SetSiblingIndex(4);
            });
            buttonBossLabel.onClick.AddListener(() =>
            {
                if (CurrentLabel == GalleryLabel.Boss)
                    return;

                Singleton<AudioController>.Instance.PlayOneShot("SE12");
                CurrentLabel = GalleryLabel.Boss;
                UpdateLabel(CurrentLabel);
                bookImage.rectTransform.SetSiblingIndex(3);
                buttonBossLabel.image.rectTransform.SetSiblingIndex(4);
            });

            // Right pages stay hidden until a customer or boss is picked.
            customerRightPage.gameObject.SetActive(false);
            bossRightPage.gameObject.SetActive(false);

            SetBGCloseButton();
            // Left pages are not filled here; that first happens when Show calls UpdateLabel.
            Hide();
        }

        public override void Release()
        {
        }

        public override void Update()
        {
            if (!IsVisible())
                return;

            // Closing is gated on isAppreciation, which turns on only when the fade-in ends, so a
            // click during the fade-in doesn't close the viewer; any left click anywhere closes it
            // after that.
            if (isAppreciation)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    Singleton<AudioController>.Instance.PlayOneShot("SE12");
                    CloseAppreciationUI();
                }
            }
        }

        public override void Show(bool FadeIn = false, bool moveUp = false)
        {
            // CG rebinding and the tab rebuild run before the base Show so the panel appears with
            // current contents.
            UpdateAppreciation();
            UpdateLabel(CurrentLabel);
            base.Show(FadeIn, moveUp);
        }

        /// <summary>
        /// Rebuilds the given tab's left page, topping up its element pool to the preset count and
        /// rebinding every element from save data; it does not change CurrentLabel itself.
        /// </summary>
        public void UpdateLabel(GalleryLabel label)
        {
            int fillCount = 0;
            ChangeLabelMark(label);
            switch (label)
            {
                case GalleryLabel.Stroy:
                    bookImage.sprite = bookSprite_1;
                    // Grows the pool only: with 12 story presets and 10 existing children it adds
                    // 2; if there are already more children, none are removed.
                    fillCount = Preset<StoryPreset>.Length - storyLeftPageContent.childCount;
                    FillLackOfElements(fillCount, storyLeftPageContent, storyElementPrefab);
                    // Child i is bound to story ID i + 1 and hidden if the player's level is too
                    // low.
                    for (int i = 0; i < storyLeftPageContent.childCount; i++)
                    {
                        StoryElementsEvent(i);
                    }
                    break;

                case GalleryLabel.Customer:
                    // Redraws the last chosen customer's page first, so the visit count is current
                    // when the tab reopens.
                    if (currentCustomerID != 0)
                    {
                        // Save entries are read at customer ID minus 1.
                        int clickCountDataIndex = currentCustomerID - 1;
                        int clickCount = MonoInstance<GameManager>.GetInstance().SaveSystem.ClickCountData[clickCountDataIndex].ClickCount;
                        CustomerPreset customerPreset = Preset<CustomerPreset>.Find(currentCustomerID);
                        ShowCustomerRightPage(customerPreset, clickCount);
                    }

                    bookImage.sprite = bookSprite_1;
                    fillCount = Preset<CustomerPreset>.Length - customerLeftPageContent.childCount;
                    FillLackOfElements(fillCount, customerLeftPageContent, customerElementPrefab);
                    for (int i = 0; i < customerLeftPageContent.childCount; i++)
                    {
                        int index = i;
                        int customerPresetID = index + 1;
                        RectTransform element = customerLeftPageContent.GetChild(index).GetComponent<RectTransform>();
                        // Children beyond the preset count, left from a larger pool, are hidden
                        // rather than destroyed.
                        if (customerPresetID > Preset<CustomerPreset>.Length)
                        {
                            element.gameObject.SetActive(false);
                            continue;
                        }
                        // The avatar comes from the customer prefab whose GameObject name is the
                        // ID as text, e.g. "7" for ID 7, through its child named Image.
                        GameObject prefab = Core.GetSystem<CustomerSystem>().CustomerPrefabs.Find(x => x.name == customerPresetID.ToString());
                        Sprite avatarSprite = prefab.transform.Find("Image").GetComponent<Image>().sprite;
                        Image customerImage = element.GetComponent<Image>();
                        customerImage.sprite = avatarSprite;
                        int clickCount = MonoInstance<GameManager>.GetInstance().SaveSystem.ClickCountData[index].ClickCount;
                        // Customers never clicked (count 0) appear as black silhouettes.
                        customerImage.color = clickCount == 0 ? Color.black : Color.white;

                        element.gameObject.SetActive(true);
                        element.SetParent(customerLeftPageContent);
                        CustomerPreset customerPreset = Preset<CustomerPreset>.Find(customerPresetID);
                        Button button = element.GetComponent<Button>();
                        // Clearing first stops listeners piling up, since the same pooled element
                        // is rebound on every refresh.
                        button.onClick.RemoveAllListeners();
                        button.onClick.AddListener(() =>
                        {
                            Singleton<AudioController>.Instance.PlayOneShot("SE12");
                            // The colour is reread from save data at click time, while the count
                            // passed to the right page is the value captured when this list was
                            // built.
                            customerImage.color = MonoInstance<GameManager>.GetInstance().SaveSystem.ClickCountData[index].ClickCount == 0 ? Color.black : Color.white;
                            ShowCustomerRightPage(customerPreset, clickCount);
                            // Remembering the ID lets the next refresh of this tab redraw this
                            // customer's page.
                            currentCustomerID = customerPreset.ID;
                        });
                    }
                    break;

                case GalleryLabel.Boss:
                    bookImage.sprite = bookSprite_2;
                    fillCount = Preset<BossCustomersPreset>.Length - bossLeftPageContent.childCount;
                    FillLackOfElements(fillCount, bossLeftPageContent, bossElementPrefab);
                    for (int i = 0; i < bossLeftPageContent.childCount; i++)
                    {
                        int index = i;
                        int bossPresetID = index + 1;
                        RectTransform element = bossLeftPageContent.GetChild(index).GetComponent<RectTransform>();
                        // Boss IDs 34 and 35 get no visible entry on any refresh, and children
                        // past the preset count are hidden as well.
                        if (bossPresetID > Preset<BossCustomersPreset>.Length || bossPresetID == 34 || bossPresetID == 35)
                        {
                            element.gameObject.SetActive(false);
                            continue;
                        }
                        element.gameObject.SetActive(true);
                        BossCustomersPreset preset = Preset<BossCustomersPreset>.Find(bossPresetID);
                        element.SetParent(bossLeftPageContent);
                        Text elementText = element.Find("Text").GetComponent<Text>();
                        // Read from defeat data at boss ID minus 1; the real name shows only once
                        // the boss has appeared.
                        bool hasAppeared = MonoInstance<GameManager>.GetInstance().SaveSystem.DefeatCountData[index].HasAppeared;
                        elementText.text = hasAppeared ? Preset<BossCustomersPreset>.Find(bossPresetID).name : hasntAppearedName;
                        Button button = element.GetComponent<Button>();
                        button.onClick.RemoveAllListeners();
                        // hasAppeared is captured here, so a click shows the state as of when the
                        // list was built.
                        button.onClick.AddListener(() =>
                        {
                            Singleton<AudioController>.Instance.PlayOneShot("SE12");
                            ShowBossRightPage(preset, hasAppeared);
                        });
                    }

                    // Restores the page of the boss last shown, reading its appearance flag fresh
                    // from save data.
                    if (CurrentBossID > 0)
                    {
                        int index = CurrentBossID - 1;
                        BossCustomersPreset preset = Preset<BossCustomersPreset>.Find(CurrentBossID);
                        DefeatCountData data = MonoInstance<GameManager>.GetInstance().SaveSystem.DefeatCountData[index];
                        var bossName = data.HasAppeared ? preset.name : hasntAppearedName;
                        ShowBossRightPage(Preset<BossCustomersPreset>.Find(CurrentBossID), data.HasAppeared);
                    }

                    break;

                default:
                    break;
            }
        }

        private void ChangeLabelMark(GalleryLabel label)
        {
            for (int i = 0; i < labelGroup.Length; i++)
            {
                // Mark i is active only when i + 1 equals the label's integer value; a label worth
                // 2 shows mark 1 and hides marks 0 and 2.
                labelGroup[i].gameObject.SetActive((i + 1) == (int)label);
            }
        }

        private void ShowCustomerRightPage(CustomerPreset preset, int clickCount)
        {
            // A null preset leaves the page as it was.
            if (preset == null)
                return;

            customerRightPage.gameObject.SetActive(true);
            // Icon sprite and animation frames are copied from the customer's prefab, found by its
            // name.
            GameObject prefab = Core.GetSystem<CustomerSystem>().CustomerPrefabs.Find(x => x.name == preset.ID.ToString());
            Image targetImage = prefab.transform.Find("Image").GetComponent<Image>();
            customerIcon.sprite = targetImage.sprite;
            customerIcon.SetNativeSize();
            // Shrinks the icon to 70% of native size, so 400 by 600 becomes 280 by 420.
            customerIcon.rectTransform.sizeDelta = customerIcon.rectTransform.sizeDelta * 0.7f;
            customerIconAnim.sprites = targetImage.GetComponent<ImageAnimation>().sprites;
            // SystemPreset 50 text is the format string, filled with the visit count.
            string comingCountFormat = Preset<SystemPreset>.Find(50).text;
            customerComingCount.text = string.Format(comingCountFormat, clickCount.ToString());

            // An unvisited customer gets a black silhouette, a placeholder name and SystemPreset
            // 25 text; the early return skips the real name and introduction.
            if (clickCount == 0)
            {
                customerIcon.color = Color.black;
                customerName.text = "? ? ?";
                customerIntroduction.text = Preset<SystemPreset>.Find(25).text;
                return;
            }

            customerIcon.color = Color.white;
            customerName.text = preset.name;
            customerIntroduction.text = preset.introduction;
        }

        /// <summary>
        /// Sets CurrentBossID before anything else, which the UpdateBlacklistToggleAction call at
        /// the end relies on.
        /// </summary>
        public void ShowBossRightPage(BossCustomersPreset preset, bool hasAppeared)
        {
            if (preset == null)
                return;

            CurrentBossID = preset.ID;
            int index = preset.ID - 1;
            bossRightPage.gameObject.SetActive(true);

            // Icon and defeat data both use index ID minus 1.
            bossIcon.sprite = bossIconSprites[index];
            var brightness = 0.3f;
            // Unseen bosses get a dark grey tint at 30% brightness, fully opaque.
            bossIcon.color = hasAppeared ? Color.white : new Color(brightness, brightness, brightness, 1);
            bossName.text = hasAppeared ? preset.name : hasntAppearedName;

            string defeatCountFormat = Preset<SystemPreset>.Find(51).text;
            // Unseen bosses show SystemPreset 83 text in place of their introduction.
            bossIntroduction.text = hasAppeared ? preset.introduction : Preset<SystemPreset>.Find(83).text;
            DefeatCountData data = MonoInstance<GameManager>.GetInstance().SaveSystem.DefeatCountData[index];
            bossDefeatCount.text = string.Format(defeatCountFormat, data.DefeatCount.ToString());
            // The event button shows only when Event is not negative and defeats have reached it:
            // with Event 3, two defeats hide it and three show it; Event -1 hides it at any count.
            buttonbossEvent.gameObject.SetActive(preset.Event > -1 && (!(data.DefeatCount < preset.Event)));
            // Reset so each call binds only the current boss's event.
            buttonbossEvent.onClick.RemoveAllListeners();
            buttonbossEvent.onClick.AddListener(() =>
            {
                MonoInstance<GameManager>.GetInstance().CustomersEvent(preset.ID);
            });

            // Only bosses that have appeared get a blacklist toggle.
            blacklistToggle.gameObject.SetActive(hasAppeared);
            // Listeners are removed before isOn is set so the programmatic change triggers no save
            // or dialog.
            blacklistToggle.onValueChanged.RemoveAllListeners();
            // The toggle is inverted: on means the boss is not blacklisted.
            blacklistToggle.isOn = !data.IsBlacklist;
            UpdateBlacklistToggleAction();
        }

        /// <summary>
        /// Instantiates lackCount copies of the prefab under contentTrans with a reset local
        /// transform; zero or negative counts add nothing.
        /// </summary>
        private void FillLackOfElements(int lackCount, RectTransform contentTrans, GameObject elementPrefab)
        {
            if (lackCount > 0)
            {
                for (int i = 0; i < lackCount; i++)
                {
                    RectTransform element = GameObject.Instantiate(elementPrefab).GetComponent<RectTransform>();
                    element.SetParent(contentTrans);
                    element.localPosition = Vector3.zero;
                    element.localRotation = Quaternion.identity;
                    element.localScale = Vector2.one;
                }
            }
        }

        private void StoryElementsEvent(int elementsIndex)
        {
            int playerLevel = MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.Level;
            RectTransform element = storyLeftPageContent.GetChild(elementsIndex).GetComponent<RectTransform>();
            // Child 0 maps to story ID 1.
            int index = elementsIndex + 1;

            AddStoryEvent(element, playerLevel, index);
        }

        private void AddStoryEvent(RectTransform element, int playerLevel, int storyIndex)
        {
            bool isLevelGreater = CheckPlayerLevelGreaterEventeLevel(playerLevel, storyIndex);
            // Locked stories are hidden and returned from before their text and listener are
            // rebound.
            element.gameObject.SetActive(isLevelGreater);
            if (!isLevelGreater)
                return;

            Text elementText = element.Find("Text").GetComponent<Text>();
            elementText.text = Preset<StoryPreset>.Find(storyIndex).title;

            Button button = element.GetComponent<Button>();
            button.onClick.RemoveAllListeners();
            // The talk name is looked up at click time and passed to
            // GameManager.MainTalkEvent_Gallery.
            button.onClick.AddListener(() =>
            {
                string talkname = Preset<StoryPreset>.Find(storyIndex).talkname;
                MonoInstance<GameManager>.GetInstance().MainTalkEvent_Gallery(talkname);
            });
        }

        private bool CheckPlayerLevelGreaterEventeLevel(int playerLevel, int storyIndex)
        {
            int eventLevel = Preset<StoryPreset>.Find(storyIndex).level;
            // Inclusive: a level 5 player unlocks a story whose level is 5.
            return playerLevel >= eventLevel ? true : false;
        }

        /// <summary>
        /// Binds the toggle for CurrentBossID according to the player's IsHasNoBoss flag: with it
        /// set, toggling writes the blacklist; otherwise the toggle is snapped back and a dialog
        /// points to the shop.
        /// </summary>
        public void UpdateBlacklistToggleAction()
        {
            bool playerIsHasNoBoss = MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.IsHasNoBoss;
            int index = CurrentBossID - 1;
            DefeatCountData data = MonoInstance<GameManager>.GetInstance().SaveSystem.DefeatCountData[index];
            // Cleared first so repeated calls leave exactly one listener.
            blacklistToggle.onValueChanged.RemoveAllListeners();
            if (playerIsHasNoBoss)
            {
                blacklistToggle.onValueChanged.AddListener((bool value) =>
                {
                    Singleton<AudioController>.Instance.PlayOneShot("SE12");
                    // Toggle off means blacklisted, so the stored flag is the inverse of value;
                    // SaveBlacklist then persists it.
                    data.IsBlacklist = !value;
                    data.SaveBlacklist();
                });
            }
            else
            {
                blacklistToggle.onValueChanged.AddListener((bool value) =>
                {
                    Singleton<AudioController>.Instance.PlayOneShot("SE12");
                    // Listeners are dropped before isOn is restored to the saved state so the
                    // revert doesn't re-enter this handler, then the handler is bound again.
                    blacklistToggle.onValueChanged.RemoveAllListeners();
                    blacklistToggle.isOn = !data.IsBlacklist;
                    UpdateBlacklistToggleAction();

                    // SystemPreset 71 text is the dialog message; the first callback opens the
                    // shop UI at its item page, the second only plays the sound.
                    string message = Preset<SystemPreset>.Find(71).text;
                    MonoInstance<GameManager>.GetInstance().OpenDialog2Button(message,
                    () =>
                    {
                        Singleton<AudioController>.Instance.PlayOneShot("SE12");
                        MonoInstance<MainManager>.GetInstance().OpenUI(UIState.eShopUI);
                        Core.GetUI<ShopUI>().GotoPage(ShopUI.ShopUIState.ShopItem);
                    },
                    () =>
                    {
                        Singleton<AudioController>.Instance.PlayOneShot("SE12");
                    });
                });
            }
        }

        /// <summary>
        /// Goes through the tab button's onClick, so it gets the same sound, redraw and sibling
        /// order as a real click, and does nothing if that tab is already open.
        /// </summary>
        public void SetGalleryLabel(GalleryLabel label)
        {
            switch (label)
            {
                case GalleryLabel.Stroy:
                    buttonStoryLabel.onClick.Invoke();
                    break;

                case GalleryLabel.Customer:
                    buttonCustomerLabel.onClick.Invoke();
                    break;

                case GalleryLabel.Boss:
                    buttonBossLabel.onClick.Invoke();
                    break;

                default:
                    break;
            }
        }

        /*Appreciation Event*/
        private void OpenAppreciationUI(Sprite sprite)
        {
            appreciationUI.sprite = sprite;
            // Starts fully transparent and fades to opaque; isAppreciation turns on only once the
            // fade finishes.
            appreciationUI.color = new Color(1, 1, 1, 0);
            appreciationUI.gameObject.SetActive(true);
            appreciationUI.DOFade(1, appreciationFadeSpeed).OnComplete(() =>
            {
                isAppreciation = true;
            });
        }

        private void CloseAppreciationUI()
        {
            // Cleared at once so further clicks during the fade-out don't restart it.
            isAppreciation = false;
            appreciationUI.color = new Color(1, 1, 1, 1);
            appreciationUI.DOFade(0, appreciationFadeSpeed).OnComplete(() =>
            {
                // Deactivated only after the fade-out completes.
                appreciationUI.gameObject.SetActive(false);
            });
        }

        public void UpdateAppreciation()
        {
            for (int i = 0; i < appreciationButtons.Length; i++)
            {
                int index = i + 1;
                // Button i checks unlock for CG index i + 1.
                bool isUnlock = MonoInstance<GameManager>.GetInstance().GetCGUnlock(index);
                appreciationButtons[i].onClick.RemoveAllListeners();
                if (!isUnlock)
                {
                    // Locked CGs are dimmed to half brightness, and a click shows their unlock
                    // condition text in a one-button dialog.
                    appreciationButtons[i].image.color = new Color(0.5f, 0.5f, 0.5f, 1);
                    string condition = Preset<AppreciationPreset>.Find(index).condition;
                    appreciationButtons[i].onClick.AddListener(() =>
                    {
                        Singleton<AudioController>.Instance.PlayOneShot("SE12");
                        MonoInstance<GameManager>.GetInstance().OpenDialog1Button(condition, () =>
                        {
                            Singleton<AudioController>.Instance.PlayOneShot("SE12");
                        });
                    });
                }
                else
                {
                    // Per-iteration copy so each closure opens its own image, since a for loop's i
                    // is shared across iterations.
                    int temp = i;
                    appreciationButtons[i].image.color = Color.white;
                    appreciationButtons[i].onClick.AddListener(() =>
                    {
                        Singleton<AudioController>.Instance.PlayOneShot("SE12");
                        OpenAppreciationUI(appreciationImages[temp]);
                    });
                }
            }
        }
    }
}
