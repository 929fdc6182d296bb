/*
 * Lets the player browse clerk presets, hire clerks, buy and cycle outfits, and open love-event
 * scenarios. currentSelectionIndex is a zero-based position, and the preset ID is that index plus
 * one. The arrow buttons and page turning wrap the index around Preset<ClerkPreset>.Length, and
 * ChangeCurrentState then redraws the panel from the preset and the save, rebinding the apply and
 * love-event buttons each time. The apply and outfit buttons only notify TutorialManager's
 * ChangeClerk, PurchaseClerk and ChangeCloth events; the handlers registered in Initialize then
 * update the save, CharacterUI and the view. clerkClothState keeps the outfit chosen for each
 * clerk during this session.
 */
using System;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SolroVio.Tutorial
{
    public class ClerkUI : IUserInterface
    {
        /// <summary>
        /// A zero-based index into both the presets and SaveSystem.clerksData; the preset ID is
        /// this value plus one.
        /// </summary>
        private int currentSelectionIndex;
        /// <summary>
        /// Stays null until ChangeCurrentState first runs, which Show does before the panel
        /// appears. The event handlers below read it.
        /// </summary>
        private ClerkPreset currentPreset;

        private CanvasGroup group;
        private Animator anim;

        private Image clerkImage;
        private Text title;
        private Text name;
        private Text introduction;
        private Text cv;

        private GameObject loveBarGroup;
        private Image loveImage;
        private Text loveText;

        private GameObject loveEventsGroup;
        private Button[] buttonLoveEvents;

        private GameObject skillGroup;
        private Image skillImage;
        private Text skillText;

        private Button buttonApply;
        private Text applyButtonText;

        private Button buttonLeft;
        private Button buttonRight;
        private Button buttonChangeClothes;

        private PageTurning pageTurning;

        /// <summary>
        /// Holds the outfit index for each clerk, indexed like currentSelectionIndex.
        /// </summary>
        private int[] clerkClothState;
        public override void Initialize(GameObject canvas)
        {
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
            buttonLoveEvents = loveEventsGroup.GetComponentsInChildren<Button>();

            TutorialManager tutorialManager = MonoInstance<TutorialManager>.GetInstance();

            // NowClerkID is one-based, so clerk ID 1 selects index 0.
            currentSelectionIndex = MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.NowClerkID - 1;
            // The clerk at index 0 is marked owned on every Initialize, so it is always offered
            // with the owned button text rather than a price.
            MonoInstance<GameManager>.GetInstance().SaveSystem.clerksData[0].HasClerk = true;


            buttonLeft.onClick.AddListener(() =>
            {
                // Playing Move from time 0 restarts the animation on every press.
                anim.Play("Move", 0, 0);
                Singleton<AudioController>.Instance.PlayOneShot("SE12");

                // Adding Length - 1 instead of subtracting 1 keeps the result non-negative. With 5
                // presets, index 0 becomes (0 + 4) % 5 = 4.
                currentSelectionIndex = (currentSelectionIndex + Preset<ClerkPreset>.Length - 1) % Preset<ClerkPreset>.Length;
                ChangeCurrentState();
            });

            buttonRight.onClick.AddListener(() =>
            {
                anim.Play("Move", 0, 0);
                Singleton<AudioController>.Instance.PlayOneShot("SE12");


                currentSelectionIndex = (currentSelectionIndex + 1) % Preset<ClerkPreset>.Length;
                ChangeCurrentState();
            });

            // Applies an owned clerk. It saves the ID and sends the clerk, with its outfit for
            // this session, to CharacterUI. The redraw then hides the apply button, since the
            // selected clerk and outfit now match, and the last step switches to the character
            // view.
            tutorialManager.observerEvent.ChangeClerk.Register(() =>
            {
                Clerk clerk = tutorialManager.Factory.GetClerk(currentPreset.ID);
                MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.NowClerkID = currentPreset.ID;
                MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.Save();
                Core.GetUI<CharacterUI>().ChangeClerk(clerk, clerkClothState[currentPreset.ID - 1]);
                ChangeCurrentState();
                tutorialManager.OpenUI(UIState.eCharacterUI);
            });

            tutorialManager.observerEvent.PurchaseClerk.Register(() =>
            {
                // If there is not enough money, a one-button message is shown and nothing changes.
                if (MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.Money < currentPreset.money)
                {
                    MonoInstance<GameManager>.GetInstance().OpenDialog1Button(
                        Preset<SystemPreset>.Find(5).text,
                        () => { Singleton<AudioController>.Instance.PlayOneShot("SE12"); });
                    return;
                }
                // The money is deducted and saved, and MoneyUpdate is notified so its listeners
                // see the new amount. The clerk is then marked owned and the clerk data saved
                // before the hire scenario loads.
                MonoInstance<GameManager>.GetInstance().SaveSystem.AddMoney(-currentPreset.money);
                MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.SaveMoney();

                MonoInstance<TutorialManager>.GetInstance().observerEvent.MoneyUpdate.Notify();

                MonoInstance<GameManager>.GetInstance().SaveSystem.clerksData[currentSelectionIndex].HasClerk = true;

                ChangeCurrentState();
                MonoInstance<GameManager>.GetInstance().SaveSystem.SaveClerkData();

                // A purchase moves the tutorial to Level_4 and then plays the first-hired
                // scenario, whose completion callback reloads TutorialScene.
                MonoInstance<GameManager>.GetInstance().SaveSystem.TutorialData.SetTutorialState(TutorialState.Level_4);
                LoadFirstHiredPlot();
            });

            // An unowned clerk gets a message. If the extra outfit has not been bought, a confirm
            // dialog offers it for clothCatMoney; otherwise the handler just cycles to the next
            // outfit.
            tutorialManager.observerEvent.ChangeCloth.Register(() =>
            {
                if (MonoInstance<GameManager>.GetInstance().SaveSystem.clerksData[currentSelectionIndex].HasClerk == false)
                {
                    MonoInstance<GameManager>.GetInstance().OpenDialog1Button(
                        Preset<SystemPreset>.Find(14).text,
                        () => { Singleton<AudioController>.Instance.PlayOneShot("SE12"); });
                    return;
                }

                if (MonoInstance<GameManager>.GetInstance().SaveSystem.clerksData[currentSelectionIndex].HasNewCloth == false)
                {

                    // The preset text is a format string that receives the cat-money price as {0}.
                    string str = string.Format(Preset<SystemPreset>.Find(68).text, currentPreset.clothCatMoney);

                    MonoInstance<GameManager>.GetInstance().OpenDialog2Button(str,
                                                                              () =>
                                                                              {
                                                                                  Singleton<AudioController>.Instance.PlayOneShot("SE12");
                                                                                  // The balance is checked only after the player
                                                                                  // confirms, so it is read at that moment.
                                                                                  if (MonoInstance<GameManager>.GetInstance().SaveSystem.itemData.CatMoney < currentPreset.clothCatMoney)
                                                                                  {
                                                                                      MonoInstance<GameManager>.GetInstance().OpenDialog1Button(
                                                                                          Preset<SystemPreset>.Find(63).text,
                                                                                          () => { Singleton<AudioController>.Instance.PlayOneShot("SE12"); });
                                                                                  }
                                                                                  else
                                                                                  {
                                                                                      MonoInstance<GameManager>.GetInstance().SaveSystem.AddCatMoney(-currentPreset.clothCatMoney);
                                                                                      MonoInstance<GameManager>.GetInstance().SaveSystem.clerksData[currentSelectionIndex].HasNewCloth = true;
                                                                                      MonoInstance<GameManager>.GetInstance().SaveSystem.clerksData[currentSelectionIndex].Save();
                                                                                      // ChangeClothSprite advances clerkClothState before
                                                                                      // LoadFirstHiredPlot reads it, so the scenario
                                                                                      // played is the one for the newly bought outfit.
                                                                                      ChangeClothSprite();
                                                                                      ChangeCurrentState();
                                                                                      LoadFirstHiredPlot();
                                                                                  }

                                                                              },
                                                                              () => { Singleton<AudioController>.Instance.PlayOneShot("SE12"); });
                    return;
                }

                ChangeClothSprite();
                ChangeCurrentState();
            });

            buttonChangeClothes.onClick.AddListener(() =>
            {
                Singleton<AudioController>.Instance.PlayOneShot("SE12");

                // ChangeCurrentState also hides this button when the flag is false, so this check
                // is a second guard.
                if (currentPreset.clothesChange.ToBool() == false)//不能換裝
                {
                    return;
                }

                tutorialManager.observerEvent.ChangeCloth.Notify();
            });

            // Page-turn gestures invoke the arrow buttons' onClick, so a swipe plays the same
            // animation and sound and changes the index in the same way.
            pageTurning.AddListenerTurnLeft(buttonLeft.onClick.Invoke);
            pageTurning.AddListenerTurnRight(buttonRight.onClick.Invoke);

            clerkClothState = new int[Preset<ClerkPreset>.Length];

            for (int i = 0; i < clerkClothState.Length; i++)
            {
                clerkClothState[i] = 0;
            }

            int nowSkinIndex = MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.NowClerkClothIndex;

            // Only the saved current clerk starts on its saved outfit; every other clerk starts on
            // outfit 0.
            clerkClothState[MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.NowClerkID - 1] = nowSkinIndex;

            SetBGCloseButton();

            Hide(false);
        }
        public override void Release()
        {
            // Empties both arrays in place: button references become null and outfit indices
            // become 0.
            Array.Clear(buttonLoveEvents, 0, buttonLoveEvents.Length);
            Array.Clear(clerkClothState, 0, clerkClothState.Length);
        }

        public override void Update()
        {
            if (IsVisible() == false)
            {
                return;
            }
        }

        public override void Show(bool FadeIn = false, bool moveUp = false)
        {
            // Redraws before showing, so the panel appears with the current selection's data.
            ChangeCurrentState();
            base.Show(FadeIn, moveUp);
        }

        public void SetCurrentSelectionIndex(int index)
        {
            // The index is not range-checked. It must be within 0 to Length - 1, because it
            // indexes both clerkClothState and clerksData.
            currentSelectionIndex = index;
            ChangeCurrentState();
        }

        private void ChangeCurrentState()
        {
            // The preset ID is the index plus one, so index 2 reads preset 3.
            int ClerkID = currentSelectionIndex + 1;
            currentPreset = Preset<ClerkPreset>.Find(ClerkID);

            int clothIndex = clerkClothState[currentSelectionIndex];
            // Loads the sprite from Resources under the clerk texture folder;
            // imagePathes[clothIndex] picks the outfit.
            string spritePath = string.Format("TalkScenario/Texture/Character/Clerk/{0}", currentPreset.imagePathes[clothIndex]);

            clerkImage.sprite = Resources.Load<Sprite>(spritePath);
            clerkImage.SetNativeSize();
            title.text = currentPreset.title;

            name.text = currentPreset.name;

            introduction.text = currentPreset.introduction;

            cv.text = string.Format("CV.{0}", currentPreset.cv);

            // Listeners are cleared before one is added, so after each redraw the apply button has
            // exactly one handler.
            buttonApply.onClick.RemoveAllListeners();

            bool hasClerk = MonoInstance<GameManager>.GetInstance().SaveSystem.clerksData[currentSelectionIndex].HasClerk;

            int nowSkinIndex = MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.NowClerkClothIndex;
            // The apply button is shown only when the selected clerk differs from CharacterUI's
            // clerk, or the session outfit differs from the saved cloth index. The same ID with
            // the same outfit hides it.
            buttonApply.gameObject.SetActive(Core.GetUI<CharacterUI>().CurrentClerk.Data.ID != ClerkID || clothIndex != nowSkinIndex);
            if (hasClerk)
            {
                applyButtonText.text = Preset<SystemPreset>.Find(15).text;
                buttonApply.onClick.AddListener(() =>
                {
                    Singleton<AudioController>.Instance.PlayOneShot("SE12");
                    MonoInstance<TutorialManager>.GetInstance().observerEvent.ChangeClerk.Notify();
                });
            }
            else
            {
                // An unowned clerk's button shows the price with a leading dollar sign, for
                // example $300, and raises PurchaseClerk.
                applyButtonText.text = $"${currentPreset.money}";
                buttonApply.onClick.AddListener(() =>
                {
                    Singleton<AudioController>.Instance.PlayOneShot("SE12");
                    MonoInstance<TutorialManager>.GetInstance().observerEvent.PurchaseClerk.Notify();
                });

                // For an unowned clerk, the clerk with ID 2 always has its purchase button hidden,
                // which overrides the visibility set above.
                buttonApply.gameObject.SetActive(ClerkID != 2);
            }

            ClerksData clerksData = MonoInstance<GameManager>.GetInstance().SaveSystem.clerksData[currentSelectionIndex];

            // Love level and experience are stored per outfit. GetClerkLoveRate takes the previous
            // fill and both values by ref and returns the new fill. The possibly adjusted values
            // are then written back to the in-memory save data.
            int loveLv = clerksData.LoveLevels[clothIndex];
            int loveExp = clerksData.LoveExps[clothIndex];

            loveImage.fillAmount = Tools.GetClerkLoveRate(loveImage.fillAmount, ref loveExp, ref loveLv);

            clerksData.LoveLevels[clothIndex] = loveLv;
            clerksData.LoveExps[clothIndex] = loveExp;

            // The displayed percentage is the fill rounded, so 0.456 shows as 46.
            string strLoveText = string.Format(Preset<SystemPreset>.Find(48).text, Mathf.RoundToInt(loveImage.fillAmount * 100f).ToString());

            loveText.text = strLoveText;

            // Button i stands for event level i + 1. It is shown only if a scenario labelled
            // Clerk{ID}_{cloth}_{level} exists, and it is clickable only when i is below the love
            // level. For example, love level 2 enables events 1 and 2.
            for (int i = 0; i < buttonLoveEvents.Length; i++)
            {
                buttonLoveEvents[i].onClick.RemoveAllListeners();
                // These values are declared inside the loop, so each listener captures its own
                // level and label.
                int eventLevel = i + 1;

                string scenarioLabel = $"Clerk{currentPreset.ID}_{clothIndex}_{eventLevel}";

                bool hasScenario = MonoInstance<GameManager>.GetInstance().CheckTalkScenarioLabel(scenarioLabel);
                buttonLoveEvents[i].gameObject.SetActive(hasScenario);

                if (hasScenario == false)
                {
                    continue;
                }

                if (i < clerksData.LoveLevels[clothIndex])
                {
                    buttonLoveEvents[i].interactable = true;
                    buttonLoveEvents[i].onClick.AddListener(() =>
                    {
                        string str = string.Format(Preset<SystemPreset>.Find(3).text, currentPreset.name, eventLevel.ToString());

                        MonoInstance<GameManager>.GetInstance().OpenDialog2Button(
                            str,
                            () =>
                            {
                                Singleton<AudioController>.Instance.PlayOneShot("SE12");
                                MonoInstance<GameManager>.GetInstance().LoadAvgScene(scenarioLabel);
                            },
                            () =>
                            {
                                Singleton<AudioController>.Instance.PlayOneShot("SE12");
                            }
                            );
                    }
                    );
                }
                else
                {
                    buttonLoveEvents[i].interactable = false;
                }
            }




            // The outfit button needs ownership, the preset's change flag and at least two image
            // paths; with one path, cycling would stay on the same sprite.
            bool canChangeClothes = MonoInstance<GameManager>.GetInstance().SaveSystem.clerksData[currentSelectionIndex].HasClerk &&
                 currentPreset.clothesChange.ToBool() &&
                 currentPreset.imagePathes.Length > 1;

            buttonChangeClothes.gameObject.SetActive(canChangeClothes);

            skillText.text = currentPreset.skillDescription;
        }

        public int GetCurrentIndex()
        {
            return currentSelectionIndex;
        }

        public void LoadFirstHiredPlot()
        {
            // The first-hired scenario uses event level 0 with the current outfit, for example
            // Clerk3_0_0.
            string plot = $"Clerk{currentPreset.ID}_{clerkClothState[currentSelectionIndex]}_0";
            MonoInstance<GameManager>.GetInstance().LoadAvgScene(plot, () =>
                                                                    {
                                                                        MonoInstance<GameManager>.GetInstance().LoadScene("TutorialScene");
                                                                    });
        }

        /// <summary>
        /// There is no range check; clerkIndex is zero-based, like currentSelectionIndex.
        /// </summary>
        public void ChangeClerkClothState(int clerkIndex, int clothIndex)
        {
            clerkClothState[clerkIndex] = clothIndex;
        }
        private void ChangeClothSprite()
        {
            // Cycles to the next outfit, so with two image paths the index goes 0, 1, 0. Only the
            // picture changes here, and the callers then redraw the rest with ChangeCurrentState.
            clerkClothState[currentSelectionIndex] = (clerkClothState[currentSelectionIndex] + 1) % currentPreset.imagePathes.Length;
            int clothIndex = clerkClothState[currentSelectionIndex];

            string spritePath = string.Format("TalkScenario/Texture/Character/Clerk/{0}", currentPreset.imagePathes[clothIndex]);
            clerkImage.sprite = Resources.Load<Sprite>(spritePath);
        }

    }
}
