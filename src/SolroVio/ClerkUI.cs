/*
 * Runs a clerk selection screen that pages through the clerk presets and shows the selected
 * clerk's portrait, texts, affection gauge, event buttons and skill, with hire, switch and
 * outfit-unlock actions. Initialize finds every widget by a fixed child path, wires the page
 * buttons and swipe gestures, and registers handlers on the MainManager observer events
 * ChangeClerk, PurchaseClerk and ChangeCloth. The buttons that ChangeCurrentState rebuilds only
 * notify those events, so the registered handlers do the actual work. currentSelectionIndex is
 * zero-based while preset IDs start at one, so index 0 is ID 1. Initialize must run before Show,
 * because ChangeCurrentState reads the arrays and widgets it sets up.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace SolroVio
{
    //*************************************************
    // 店員UI
    //
    // 売り子Preset.csを参照してリストを作る
    // リストからデータをUIに代入する
    //*************************************************
    public class ClerkUI : IUserInterface
    {
        /// <summary>
        /// Zero-based index of the clerk on screen; it indexes clerksData and clerkClothState
        /// directly, and the preset ID is this value plus one.
        /// </summary>
        [SerializeField]
        int currentSelectionIndex;

        /// <summary>
        /// Preset of the clerk on screen, reloaded by every ChangeCurrentState call; the event
        /// handlers read it when they fire, so they act on whichever clerk is displayed at that
        /// moment.
        /// </summary>
        [SerializeField]
        ClerkPreset currentPreset;

        CanvasGroup group;

        Animator anim;

        Image clerkImage;

        Text title;
        Text name;
        Text introduction;
        Text cv;

        GameObject loveBarGroup;

        Image loveImage;
        Text loveText;

        GameObject loveEventsGroup;
        /// <summary>
        /// Filled from EVBtnGroup's children in hierarchy order: element 0 is the hire event, and
        /// element i is the event for affection level i.
        /// </summary>
        Button[] buttonLoveEvents;

        GameObject skillGroup;

        Image skillImage;
        Text skillText;

        Button buttonApply;
        Text applyButtonText;

        Button buttonLeft;
        Button buttonRight;

        Button buttonChangeClothes;

        PageTurning pageTurning;

        /// <summary>
        /// Outfit index per clerk, indexed like currentSelectionIndex and sized to
        /// ClerkPreset.Length.
        /// </summary>
        int[] clerkClothState;

        public override void Initialize(GameObject canvas)
        {
            // Child paths are fixed; a renamed or missing child gives null here and fails when it
            // is first used.
            rootUI = canvas.transform.Find("ClerkUI").gameObject;

            pageTurning = rootUI.transform.Find("GroupUI").GetComponent<PageTurning>();

            group = rootUI.transform.Find("GroupUI").GetComponent<CanvasGroup>();

            anim = group.GetComponent<Animator>();

            clerkImage = group.transform.Find("ClerkImage").GetComponent<Image>();

            name = group.transform.Find("CharacterNameText").GetComponent<Text>();
            title = group.transform.Find("ClerkTitleText").GetComponent<Text>();
            introduction = group.transform.Find("IntroductionText").GetComponent<Text>();
            cv = group.transform.Find("CVText").GetComponent<Text>();

            buttonApply = group.transform.Find("ChangeClerkBtn").GetComponent<Button>();
            // The apply button's label is read from its first child.
            applyButtonText = buttonApply.transform.GetChild(0).GetComponent<Text>();

            buttonLeft = group.transform.Find("LeftBtn").GetComponent<Button>();
            buttonRight = group.transform.Find("RightBtn").GetComponent<Button>();

            loveBarGroup = group.transform.Find("LoveBar").gameObject;
            loveImage = loveBarGroup.transform.Find("Value").GetComponent<Image>();
            loveText = loveBarGroup.transform.Find("LoveText").GetComponent<Text>();

            skillGroup = group.transform.Find("SkillGroup").gameObject;
            skillImage = skillGroup.transform.Find("Image").GetComponent<Image>();
            skillText = skillGroup.transform.Find("Text").GetComponent<Text>();

            buttonChangeClothes = group.transform.Find("ChangeClothesBtn").GetComponent<Button>();

            loveEventsGroup = group.transform.Find("EVBtnGroup").gameObject;
            // Hierarchy order under EVBtnGroup decides which button maps to which event level.
            buttonLoveEvents = loveEventsGroup.GetComponentsInChildren<Button>();

            // MainManagerのインスタンスを取得
            MainManager mainManager = MonoInstance<MainManager>.GetInstance();

            // 現在のインデックスをセット
            currentSelectionIndex = MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.NowClerkID -1;

            // 最初の売り子は常に雇用済み
            MonoInstance<GameManager>.GetInstance().SaveSystem.clerksData[0].HasClerk = true;

            // ボタンにイベントを登録
            buttonLeft.onClick.AddListener(OnClickLeft);
            buttonRight.onClick.AddListener(OnClickRight);

            // Makes currentPreset the active clerk. It stores and saves the ID, swaps skills,
            // passes the clerk and its outfit index to CharacterUI, refreshes this screen and
            // returns to the character UI.
            mainManager.observerEvent.ChangeClerk.Register(() =>
            {
                Clerk clerk = mainManager.Factory.GetClerk(currentPreset.ID);

                MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.NowClerkID = currentPreset.ID;
                MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.Save();

                // The outgoing skill is released while CurrentClerk still refers to the old clerk,
                // so this must come before ChangeClerk below.
                Core.GetUI<CharacterUI>().CurrentClerk.Skill.Release();
                clerk.Skill.Launch();

                // Converts the ID back to an index; ID 3 reads clerkClothState[2].
                int current = currentPreset.ID - 1;
                Core.GetUI<CharacterUI>().ChangeClerk(clerk,clerkClothState[current]);
                Core.GetUI<CharacterUI>().PlayStartTalk();

                ChangeCurrentState();

                mainManager.OpenUI(UIState.eCharacterUI);
            });

            // A balance strictly below the price only shows a notice; an equal or larger balance
            // asks for confirmation, and the purchase happens only through OnClickPurchase if the
            // player confirms.
            mainManager.observerEvent.PurchaseClerk.Register(() =>
            {
                // 所有金額が足りない場合
                if (MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.Money < currentPreset.money)
                {
                    MonoInstance<GameManager>.GetInstance().OpenDialog1Button(Preset<SystemPreset>.Find(5).text, () =>
                    {
                        Singleton<AudioController>.Instance.PlayOneShot("SE12");

                    });
                }
                else
                {
                    // 購入確認アラートを出す
                    string message = string.Format(Preset<SystemPreset>.Find(6).text, currentPreset.name, currentPreset.money);

                    MonoInstance<GameManager>.GetInstance().OpenDialog2Button(message, OnClickPurchase, () =>
                    {
                        Singleton<AudioController>.Instance.PlayOneShot("SE12");
                    });

                }
            });

            // An unhired clerk gets a notice. A hired clerk whose new outfit is still locked is
            // offered an unlock for clothCatMoney through OnClickChangeClothes. Once the outfit is
            // unlocked, the clerk cycles to the next outfit.
            mainManager.observerEvent.ChangeCloth.Register(() =>
            {
                // 売り子を雇っていない場合
                if (!MonoInstance<GameManager>.GetInstance().SaveSystem.clerksData[currentSelectionIndex].HasClerk)
                {
                    MonoInstance<GameManager>.GetInstance().OpenDialog1Button(Preset<SystemPreset>.Find(14).text, () =>
                    {
                        Singleton<AudioController>.Instance.PlayOneShot("SE12");

                    });
                }
                else
                {
                    // 新しい衣装を解禁していない場合
                    if (!MonoInstance<GameManager>.GetInstance().SaveSystem.clerksData[currentSelectionIndex].HasNewCloth)
                    {
                        // 購入確認アラートを出す
                        string message = string.Format(Preset<SystemPreset>.Find(68).text, currentPreset.clothCatMoney);
                        MonoInstance<GameManager>.GetInstance().OpenDialog2Button(message, OnClickChangeClothes, () =>
                        {
                            Singleton<AudioController>.Instance.PlayOneShot("SE12");

                        } );
                    }
                    // 新しい衣装を解禁している場合
                    else
                    {
                        ChangeClothSprite();
                        // Refreshes after the outfit index changes so the gauge, event buttons and
                        // apply-button visibility follow the new outfit.
                        ChangeCurrentState();
                    }

                }


            });


            // The sound plays before the clothesChange check, so the button still clicks audibly
            // when outfit changes are disabled.
            buttonChangeClothes.onClick.AddListener(() =>
            {
                Singleton<AudioController>.Instance.PlayOneShot("SE12");

                // 着せ替えが不可にされている場合は処理終了
                if (!currentPreset.clothesChange.ToBool())
                {
                    return;
                }
                mainManager.observerEvent.ChangeCloth.Notify();

            });

            // Swipe gestures invoke the buttons' onClick, so they take the same path, including
            // the animation and sound.
            pageTurning.AddListenerTurnLeft(buttonLeft.onClick.Invoke);
            pageTurning.AddListenerTurnRight(buttonRight.onClick.Invoke);

            // 売り子の衣装状態の配列を初期化
            clerkClothState = new int[ClerkPreset.Length];

            // 0で初期化
            for (int i = 0; i < clerkClothState.Length; i++)
                clerkClothState[i] = 0;

            // 現在の売り子と衣装を取得してセット
            int clothIdx = MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.NowClerkClothIndex;
            // Only the current clerk's entry is restored from save data; the others start at
            // outfit 0. NowClerkID 1 writes index 0.
            clerkClothState[MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.NowClerkID -1] = clothIdx;

            SetBGCloseButton();

            Hide(false);
        }

        /// <summary>
        /// Array.Clear sets button slots to null and outfit states to 0 but keeps both arrays at
        /// their lengths.
        /// </summary>
        public override void Release()
        {
            //オブジェクトを全削除
            Array.Clear(buttonLoveEvents,0,buttonLoveEvents.Length);
            Array.Clear(clerkClothState, 0,clerkClothState.Length);
        }

        public override void Update()
        {
            if (!IsVisible())
            {
                return;
            }
        }

        /// <summary>
        /// Refreshes before showing, so the screen reflects save data changed while it was hidden.
        /// </summary>
        public override void Show(bool FadeIn = false, bool moveUp = false)
        {
            ChangeCurrentState();
            base.Show(FadeIn, moveUp);
        }
        void OnClickLeft()
        {
            anim.Play("Move", 0, 0.0f);

            Singleton<AudioController>.Instance.PlayOneShot("SE12");

            // Adding Length - 1 before the modulo keeps the result non-negative; with 4 clerks,
            // index 0 becomes (0 + 3) % 4 = 3, wrapping to the last clerk.
            currentSelectionIndex = (currentSelectionIndex + ClerkPreset.Length - 1) % ClerkPreset.Length;
            ChangeCurrentState();
        }

        void OnClickRight()
        {
            anim.Play("Move", 0, 0.0f);

            Singleton<AudioController>.Instance.PlayOneShot("SE12");

            // Wraps forward; with 4 clerks, index 3 becomes 0.
            currentSelectionIndex = (currentSelectionIndex + 1) % ClerkPreset.Length;
            ChangeCurrentState();
        }

        /// <summary>
        /// 現在表示している売り子の情報に更新
        /// </summary>
        void ChangeCurrentState()
        {
            // Rebuilds the whole screen for currentSelectionIndex. It runs on paging, on Show,
            // after a purchase and after a clerk or outfit change.
            int id = currentSelectionIndex + 1;
            currentPreset = Preset<ClerkPreset>.Find(id);


            // 現在の売り子の衣装を取得
            int clothIdx = clerkClothState[currentSelectionIndex];

            // 衣装索引が画像リストの長さを超えたら。
            int lastIdx = currentPreset.imagePathes.Length - 1;
            // Clamps a stale outfit index and stores the clamp: with two images, a stored index of
            // 2 resets to 0.
            if(clothIdx > lastIdx)
            {
                clothIdx = 0;
                clerkClothState[currentSelectionIndex] = 0;
            }

            string imgPath = string.Format("TalkScenario/Texture/Character/Clerk/{0}", currentPreset.imagePathes[clothIdx]);
            clerkImage.sprite = Resources.Load<Sprite>(imgPath);
            // Sizes the image rect to the sprite's pixel size, so portraits of different sizes
            // keep their proportions.
            clerkImage.SetNativeSize();

            title.text = currentPreset.title;
            name.text = currentPreset.name;
            introduction.text = currentPreset.introduction;
            cv.text = string.Format("CV.{0}", currentPreset.cv);

            // 雇用ボタンの処理を代入
            buttonApply.onClick.RemoveAllListeners();

            // 現在の売り子を雇用しているか
            bool hasClerk = MonoInstance<GameManager>.GetInstance().SaveSystem.clerksData[currentSelectionIndex].HasClerk;

            // 現在の売り子の衣装
            int NowClerkClothIndex = MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.NowClerkClothIndex;

            //// 現在の売り子と衣装が一緒の場合、雇用ボタンを非アクティブにする
            buttonApply.gameObject.SetActive(Core.GetUI<CharacterUI>().CurrentClerk.Data.ID != id || clothIdx != NowClerkClothIndex);

            // 雇用しているか
            if (hasClerk)
            {
                // The listeners removed above are replaced on every refresh, so the button holds
                // only the action for the clerk now shown; for a hired clerk that action notifies
                // ChangeClerk.
                applyButtonText.text = Preset<SystemPreset>.Find(15).text;
                buttonApply.onClick.AddListener(() =>
                {
                    Singleton<AudioController>.Instance.PlayOneShot("SE12");

                    MonoInstance<MainManager>.GetInstance().observerEvent.ChangeClerk.Notify();
                });

            }
            else
            {
                // For an unhired clerk, the label shows the price, so money 500 displays "$500".
                applyButtonText.text = string.Format("${0}", currentPreset.money);
                // The SetActive(id != 2) after this overrides the earlier visibility check, so the
                // clerk with ID 2 never shows a buy button.
                buttonApply.onClick.AddListener(() =>
                {
                    Singleton<AudioController>.Instance.PlayOneShot("SE12");

                    MonoInstance<MainManager>.GetInstance().observerEvent.PurchaseClerk.Notify();
                });

                // 売り子ミカの時は非アクティブにする
                buttonApply.gameObject.SetActive(id != 2);
            }


            // 好感度ゲージの状態をセット
            ClerksData clerksData = MonoInstance<GameManager>.GetInstance().SaveSystem.clerksData[currentSelectionIndex];
            // Level and experience are stored per outfit index.
            int level = clerksData.LoveLevels[clothIdx];
            int exp = clerksData.LoveExps[clothIdx];

            // GetClerkLoveRate receives the previous fill plus exp and level by ref; the values it
            // leaves are written back into the clerksData arrays, so the event buttons below use
            // the same level. Nothing here saves them to storage.
            loveImage.fillAmount = Tools.GetClerkLoveRate(loveImage.fillAmount,ref exp, ref level);

            clerksData.LoveLevels[clothIdx] = level;
            clerksData.LoveExps[clothIdx] = exp;


            // ゲージの割合(整数)をテキストに表示する
            string progressRate = string.Format(Preset<SystemPreset>.Find(48).text, Mathf.RoundToInt(loveImage.fillAmount * 100.0f).ToString());
            // A fill of 0.456 displays as 46.
            loveText.text = progressRate;

            // 関係EV(加入)ボタン
            Button EV0MainButton = buttonLoveEvents[0];
            // Event 0 is pressable only once the clerk is hired, and visible only if its label
            // exists; ID 1 with outfit 0 checks "Clerk1_0_0".
            EV0MainButton.interactable = hasClerk;
            EV0MainButton.onClick.RemoveAllListeners();

            // ボタンラベル
            string ev0ScenarioLabel = string.Format("Clerk{0}_{1}_0", currentPreset.ID, clothIdx);

            // ラベル存在確認
            bool isEvent01Tag = MonoInstance<GameManager>.GetInstance().CheckTalkScenarioLabel(ev0ScenarioLabel);
            EV0MainButton.gameObject.SetActive(isEvent01Tag);
            EV0MainButton.onClick.AddListener(() =>
            {
                Singleton<AudioController>.Instance.PlayOneShot("SE12");

                // A fixed string goes in the slot where the later buttons put their level number.
                string text = string.Format(Preset<SystemPreset>.Find(3).text, currentPreset.name, "購買");

                MonoInstance<GameManager>.GetInstance().OpenDialog2Button(text, () =>
                {
                    Singleton<AudioController>.Instance.PlayOneShot("SE12");

                    MonoInstance<GameManager>.GetInstance().LoadAvgScene(ev0ScenarioLabel);
                }, () =>
                {
                    Singleton<AudioController>.Instance.PlayOneShot("SE12");

                });
            });

            // Button i appears only if "Clerk{ID}_{outfit}_{i}" exists, and it is enabled when the
            // stored level is at least i. At level 2, buttons 1 and 2 work, and button 3 is
            // visible but disabled.
            for (int i = 1; i < buttonLoveEvents.Length; i++)
            {
                buttonLoveEvents[i].onClick.RemoveAllListeners();

                // 親密度ボタンのEVレベル
                int eventLevel = i;

                // ボタンラベル
                string scenarioLabel = string.Format("Clerk{0}_{1}_{2}", currentPreset.ID, clothIdx, eventLevel);

                // ラベル存在確認
                bool isEventTag = MonoInstance<GameManager>.GetInstance().CheckTalkScenarioLabel(scenarioLabel);

                // 処理を飛ばす
                buttonLoveEvents[i].gameObject.SetActive(isEventTag);
                if (!isEventTag)
                    continue;

                // 現在の好感度ゲージとボタンで参照している好感度レベルを比較
                if (eventLevel <= clerksData.LoveLevels[clothIdx])
                {
                    // ボタンラベルが存在している、かつ好感度に達している場合、ボタンを有効にしてシナリオを読み込む処理を代入
                    buttonLoveEvents[i].interactable = true;
                    // eventLevel and scenarioLabel are declared inside the loop body, so each
                    // listener captures its own values rather than the final loop value.
                    buttonLoveEvents[i].onClick.AddListener(() =>
                    {
                        Singleton<AudioController>.Instance.PlayOneShot("SE12");

                        string text = string.Format(Preset<SystemPreset>.Find(3).text, currentPreset.name, eventLevel.ToString());

                        MonoInstance<GameManager>.GetInstance().OpenDialog2Button(text, () =>
                        {
                            Singleton<AudioController>.Instance.PlayOneShot("SE12");

                            MonoInstance<GameManager>.GetInstance().LoadAvgScene(scenarioLabel);
                        }, () =>
                        {
                            Singleton<AudioController>.Instance.PlayOneShot("SE12");

                        });
                    });
                }
                else
                {
                    // ボタンを押しても何も起こらないように無効化
                    buttonLoveEvents[i].interactable = false;
                }
            }

            //着せ替えのテクスチャが無い場合ボタンを非アクティブにする
            bool isClerkHired = MonoInstance<GameManager>.GetInstance().SaveSystem.clerksData[currentSelectionIndex].HasClerk;
            bool ClothesChange = currentPreset.clothesChange.ToBool();
            bool hasMultipleClothes = currentPreset.imagePathes.Length > 1;

            // The outfit button shows only when the clerk is hired, the preset allows changes and
            // it lists at least two images.
            buttonChangeClothes.gameObject.SetActive(isClerkHired && ClothesChange && hasMultipleClothes);

            skillText.text = currentPreset.skillDescription;
            // skillType is converted with ClerkSkillType.Null passed as the default.
            skillImage.sprite = MonoInstance<MainManager>.GetInstance().Factory.GetClerkSkillSprite(currentPreset.skillType.ToEnum(ClerkSkillType.Null));
        }

        /// <summary>
        /// Returns the zero-based index, not the preset ID.
        /// </summary>
        public int GetCurrentIndex()
        {
            return currentSelectionIndex;
        }

        /// <summary>
        /// 雇用したときのイベントを再生する
        /// </summary>
        public void LoadFirstHiredPlot()
        {
            // Builds the same level-0 label as event button 0, using the outfit currently stored
            // for the displayed clerk.
            string scenarioLabel = string.Format("Clerk{0}_{1}_0", currentPreset.ID, clerkClothState[currentSelectionIndex]);
            MonoInstance<GameManager>.GetInstance().LoadAvgScene(scenarioLabel);
        }

        void ChangeClothSprite()
        {
            // Advances the outfit cyclically: with 3 images, index 2 goes to 0. Only the sprite
            // changes here; each caller follows with ChangeCurrentState, directly or through the
            // ChangeClerk handler.
            clerkClothState[currentSelectionIndex] = (clerkClothState[currentSelectionIndex] + 1) % currentPreset.imagePathes.Length;
            int clothIndex = clerkClothState[currentSelectionIndex];

            string imgPath = string.Format("TalkScenario/Texture/Character/Clerk/{0}", currentPreset.imagePathes[clothIndex]);
            clerkImage.sprite = Resources.Load<Sprite>(imgPath);
        }

        /// <summary>
        /// Deducts and saves the money and announces the new balance, then marks the clerk hired.
        /// Next it checks achievements, refreshes the screen so the buy button becomes a switch
        /// button, and saves the clerk data. Finally it asks whether to switch now; both answers
        /// play the hire scenario, and accepting first stores the clerk ID, outfit and
        /// FirstHiredTalk in player data.
        /// </summary>
        void OnClickPurchase()
        {
            Singleton<AudioController>.Instance.PlayOneShot("SE12");

            // 所有金額を減らす
            MonoInstance<GameManager>.GetInstance().SaveSystem.AddMoney(-currentPreset.money);
            MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.SaveMoney();
            MonoInstance<MainManager>.GetInstance().observerEvent.MoneyUpdate.Notify();

            MonoInstance<GameManager>.GetInstance().SaveSystem.clerksData[currentSelectionIndex].HasClerk = true;

            // 実績報酬の確認
            Core.GetUI<AchievementUI>().CheckAchievementItemAllReceived();

            ChangeCurrentState();

            MonoInstance<GameManager>.GetInstance().SaveSystem.SaveClerkData();

            // ファーストカフェアナリティクス 売り子雇用
            CatCafeAnalytics.BuyClerkEvent(currentPreset.name);

            // 「今すぐ売り子を」変更しますかのアラートコールバック
            MonoInstance<GameManager>.GetInstance().OpenDialog2Button(Preset<SystemPreset>.Find(49).text, () =>
            {
                Singleton<AudioController>.Instance.PlayOneShot("SE12");

                // Clerk.csを取得
                Clerk clerk = MonoInstance<MainManager>.GetInstance().Factory.GetClerk(currentPreset.ID);

                MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.NowClerkID = currentPreset.ID;
                MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.NowClerkClothIndex = clerkClothState[currentSelectionIndex];
                MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.FirstHiredTalk = true;
                LoadFirstHiredPlot();
            }, () =>
            {
                Singleton<AudioController>.Instance.PlayOneShot("SE12");

                LoadFirstHiredPlot();
            });
        }

        /// <summary>
        /// A CatMoney balance strictly below the price shows a notice. Otherwise it deducts the
        /// price, saves the unlock and advances the outfit, then notifies ChangeClerk so this clerk
        /// becomes active in the new outfit. Last, it plays that outfit's level-0 scenario.
        /// </summary>
        void OnClickChangeClothes()
        {
            Singleton<AudioController>.Instance.PlayOneShot("SE12");

            // 所有CAT$が足りない場合
            if (MonoInstance<GameManager>.GetInstance().SaveSystem.itemData.CatMoney < currentPreset.clothCatMoney)
            {
                MonoInstance<GameManager>.GetInstance().OpenDialog1Button(Preset<SystemPreset>.Find(63).text, () =>
                {
                    Singleton<AudioController>.Instance.PlayOneShot("SE12");

                });
            }
            else
            {
                // CatMoneyを減らして解禁状態を真にする
                MonoInstance<GameManager>.GetInstance().SaveSystem.AddCatMoney(-currentPreset.clothCatMoney);
                MonoInstance<GameManager>.GetInstance().SaveSystem.clerksData[currentSelectionIndex].HasNewCloth = true;
                MonoInstance<GameManager>.GetInstance().SaveSystem.clerksData[currentSelectionIndex].Save();

                // ファーストカフェアナリティクス 売り子着替え解禁
                CatCafeAnalytics.BuyClerkClothesEvent(currentPreset.name);


                ChangeClothSprite();

                // MainManagerのインスタンスを取得
                MainManager mainManager = MonoInstance<MainManager>.GetInstance();

                mainManager.observerEvent.ChangeClerk.Notify();

                LoadFirstHiredPlot();
            }
        }
    }
}
