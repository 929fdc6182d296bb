/*
 * Drives the boss confrontation panel, where the player picks one of three options and the panel
 * reveals the matching play area and later an end frame with rewards. Button clicks only change
 * what is visible and raise events on the MainManager observer hub. The outcome comes back through
 * the BossTalkAfter, BossPkReward and BossIntRandomPoint handlers, which are registered in
 * Initialize and removed in Release. The public setters such as SetHpAmount, SetTimeText,
 * ShowAttack, UpdateEffect and BossAnimUpdate are how HP, time, hit positions and boss state reach
 * the panel. Initialize must run first, because every field it fills is used without a null check.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SolroVio
{
    public class CustomerPKUI : IUserInterface
    {
        /// <summary>
        /// Slot of the attack effect shown last. ShowAttack advances it before use, so the first
        /// hit lands on slot 1 and the slots then run 1..7, 0, 1.
        /// </summary>
        private int attackIndex = 0;
        private const int ATTACK_EFFECT_COUNT = 8;
        private const int RANDOM_POINT_COUNT = 1;
        /// <summary>
        /// Pool created once in Initialize and reused in rotation, so at most eight hit animations
        /// play at once; a ninth hit restarts the oldest slot.
        /// </summary>
        private GameObject[] attackArray = new GameObject[ATTACK_EFFECT_COUNT];
        private GameObject effectLine;
        private GameObject customerGroup;
        private GameObject selectGroup;
        private GameObject hPFrame;
        private GameObject endFrame;
        private GameObject hpGroup;
        private GameObject talkGroup;
        private GameObject pointGroup;
        private Animator talkEffectAnimator;
        private Text timeText;
        private Text rewardMoneyText;
        private Text rewardExpText;
        private Text rewardLoveText;
        private Image hpImage;
        private Image effectImage;
        private Image bossImage;
        // The sprite made by the last SetSprite, destroyed when the next one replaces it.
        private Sprite bossSprite;
        /// <summary>
        /// White with zero alpha. The fades in this class start from or end at it, and UpdateEffect
        /// reads alpha 0 as meaning no flash is running.
        /// </summary>
        private Color ALPHA_COLOR = new Color(1, 1, 1, 0);
        /// <summary>
        /// Points not currently shown. RandomPoint and RandomPointInit move each point between this
        /// list and pointRandomList, so after Initialize the ten points are always split between
        /// the two lists.
        /// </summary>
        private List<GameObject> pointList = new List<GameObject>();
        /// <summary>
        /// Points shown by RandomPoint, oldest first; entry 0 is the one evicted when more than
        /// five are out. A clicked point is hidden but stays here until it is evicted or reset.
        /// </summary>
        private List<GameObject> pointRandomList = new List<GameObject>();

        private Animator bossAnimator;
        /// <summary>
        /// Set by BossShakeAnim and cleared only by BossAnimUpdate once the animator is back in
        /// Idle; while it is set, further shake requests are ignored.
        /// </summary>
        private bool isShake = false;

        public override void Initialize(GameObject canvas)
        {
            // Every lookup below uses a fixed child path, and Transform.Find returns null for a
            // missing child, so a renamed object makes the chained call throw during Initialize.
            rootUI = canvas.transform.Find("CustomerPKUI").gameObject;
            customerGroup = rootUI.transform.Find("CustomerGroup").gameObject;
            bossImage = customerGroup.transform.Find("Boss").GetComponent<Image>();
            bossAnimator = customerGroup.transform.Find("Boss").GetComponent<Animator>();

            hpGroup = rootUI.transform.Find("HpGroup").gameObject;
            talkGroup = rootUI.transform.Find("TalkGroup").gameObject;
            effectLine = hpGroup.transform.Find("Effect").gameObject;
            effectImage = effectLine.GetComponent<Image>();
            selectGroup = rootUI.transform.Find("SelectOption").gameObject;
            hPFrame = rootUI.transform.Find("HPFrame").gameObject;
            timeText = hPFrame.transform.Find("TimeText").GetComponent<Text>();
            hpImage = hPFrame.transform.Find("Hp").GetComponent<Image>();
            endFrame = rootUI.transform.Find("EndFrame").gameObject;
            rewardMoneyText = endFrame.transform.Find("LayoutGroup/Money/Text").GetComponent<Text>();
            rewardExpText = endFrame.transform.Find("LayoutGroup/Exp/Text").GetComponent<Text>();
            rewardLoveText = endFrame.transform.Find("LayoutGroup/Love/Text").GetComponent<Text>();
            talkEffectAnimator = talkGroup.transform.Find("TalkEffect").GetComponent<Animator>();

            // The pool instances are parented to AttackObject and start hidden at its origin;
            // ShowAttack later places them in that parent's local space.
            Transform parent = hpGroup.transform.Find("AttackObject");
            GameObject attackPrefab = Resources.Load("Prefab/Attack") as GameObject;
            for (int i = 0; i < ATTACK_EFFECT_COUNT; i++)
            {
                attackArray[i] = GameObject.Instantiate(attackPrefab, parent);
                attackArray[i].transform.localPosition = Vector3.zero;
                attackArray[i].SetActive(false);
            }

            //事件绑定
            Button btn = selectGroup.transform.Find("HpButton").GetComponent<Button>();
            btn.onClick.AddListener(BossHpPKEvent);
            btn = selectGroup.transform.Find("TalkButton").GetComponent<Button>();
            btn.onClick.AddListener(BossIntPKEvent);
            btn = selectGroup.transform.Find("ApologizeButton").GetComponent<Button>();
            btn.onClick.AddListener(BossApologizeEvent);

            pointGroup = talkGroup.transform.Find("PointGroup").gameObject;
            // The point buttons are children named "0" to "9". Because point is declared inside
            // the loop, each listener captures its own point, hides that one and then reports the
            // click.
            for (int i = 0; i < 10; i++)
            {
                GameObject point = pointGroup.transform.Find(i.ToString()).gameObject;
                point.SetActive(false);
                btn = point.GetComponent<Button>();
                btn.onClick.AddListener(() =>
                {
                    point.SetActive(false);
                    ClickPoint();
                });
                pointList.Add(point);
            }


            //交给事件触发
            MonoInstance<MainManager>.GetInstance().observerEvent.BossTalkAfter.Register(BossTalkAfter);
            MonoInstance<MainManager>.GetInstance().observerEvent.BossPkReward.Register(BossReward);
            MonoInstance<MainManager>.GetInstance().observerEvent.BossIntRandomPoint.Register(RandomPoint);

            // Starts hidden; Show later resets the groups through InitValue.
            Hide(false);
        }

        /// <summary>
        /// Opens the attack mode. It clears hit effects left from an earlier round, swaps the
        /// option buttons for the HP frame and hit line, and then raises BossHpPK.
        /// </summary>
        public void BossHpPKEvent()
        {
            for (int i = 0; i < ATTACK_EFFECT_COUNT; i++)
            {
                attackArray[i].SetActive(false);
            }
            SelectGroupVisible(false);
            HPFrameVisible(true);
            SetEffectLineVisible(true);
            hpGroup.SetActive(true);

            MonoInstance<MainManager>.GetInstance().observerEvent.BossHpPK.Notify();
        }

        /// <summary>
        /// screenPos is written to localPosition, so it is read in the AttackObject parent's space.
        /// Play with time 0 restarts the animation even on a slot that is still playing.
        /// </summary>
        public void ShowAttack(Vector2 screenPos)
        {
            attackIndex++;
            if (attackIndex >= ATTACK_EFFECT_COUNT)
            {
                attackIndex = 0;
            }
            attackArray[attackIndex].transform.localPosition = screenPos;
            attackArray[attackIndex].SetActive(true);
            attackArray[attackIndex].GetComponent<Animator>().Play("Attack", 0, 0);
        }

        /// <summary>
        /// Opens the talk mode. RandomPointInit runs before the event is raised, so points left
        /// from an earlier round are hidden and returned first.
        /// </summary>
        public void BossIntPKEvent()
        {
            SelectGroupVisible(false);
            HPFrameVisible(true);
            talkGroup.SetActive(true);
            RandomPointInit();

            MonoInstance<MainManager>.GetInstance().observerEvent.BossIntPK.Notify();
        }

        /// <summary>
        /// Hides every shown point and returns it to pointList. The increment "i--, i++" leaves i
        /// at 0, so each pass takes the first remaining entry until the list is empty; for example,
        /// three entries take three passes.
        /// </summary>
        public void RandomPointInit()
        {
            if (pointRandomList.Count == 0)
                return;
            
            for (int i = 0; i < pointRandomList.Count; i--, i++)
            {
                GameObject obj = pointRandomList[i];
                obj.SetActive(false);
                pointRandomList.RemoveAt(i);
                pointList.Add(obj);
            }
        }

        /// <summary>
        /// Handler for BossIntRandomPoint. It reveals RANDOM_POINT_COUNT random hidden points and
        /// then hides the oldest ones if more than five are out. Example: with five points out, a
        /// sixth is added, the count is 6 &gt; 5, so entry 0 goes back and five stay visible.
        /// </summary>
        protected void RandomPoint()
        {
            for (int i = 0; i < RANDOM_POINT_COUNT; i++)
            {
                int random = UnityEngine.Random.Range(0, pointList.Count);
                GameObject point = pointList[random];
                pointList.RemoveAt(random);
                pointRandomList.Add(point);
                point.SetActive(true);
            }

            if (pointRandomList.Count <= 5)
                return;

            // Evicts as many points as were just added, taking them from the front, so the oldest
            // shown point goes first.
            for (int i = RANDOM_POINT_COUNT; i > 0; i--)
            {
                GameObject point = pointRandomList[0];
                pointRandomList.RemoveAt(0);
                pointList.Add(point);
                point.SetActive(false);
            }
        }

        /// <summary>
        /// Only reports the click; what it counts for is left to the listeners of
        /// BossIntClickPoint.
        /// </summary>
        protected void ClickPoint()
        {
            MonoInstance<MainManager>.GetInstance().observerEvent.BossIntClickPoint.Notify();
        }

        /// <summary>
        /// The apology mode shows no play area; it only hides the options and raises
        /// BossApologizePK.
        /// </summary>
        public void BossApologizeEvent()
        {
            SelectGroupVisible(false);

            MonoInstance<MainManager>.GetInstance().observerEvent.BossApologizePK.Notify();
        }

        /// <summary>
        /// Handler for BossTalkAfter. It clears both play areas, the boss and the HP frame, and
        /// leaves the panel blank until BossReward brings the boss back with the end frame.
        /// </summary>
        public void BossTalkAfter()
        {
            hpGroup.SetActive(false);
            talkGroup.SetActive(false);
            CustomerGroupVisible(false);
            HPFrameVisible(false);
            SetEffectLineVisible(false);
        }

        public void BossReward()
        {

            CustomerGroupVisible(true);
            EndFrameVisible(true);
        }

        /// <summary>
        /// InitValue runs before base.Show, so the panel always opens in its selection state with
        /// HP full and the timer at 10.00, whatever an earlier round left.
        /// </summary>
        public override void Show(bool FadeIn = false, bool moveUp = false)
        {
            InitValue();
            base.Show(FadeIn, moveUp);
        }

        protected void InitValue()
        {
            SelectGroupVisible(true);
            
            CustomerGroupVisible(true);
            HPFrameVisible(false);
            EndFrameVisible(false);
            SetEffectLineVisible(false);

            SetHpAmount(1f);
            SetTimeText(10f);
        }

        public void CustomerGroupVisible(bool visible)
        {
            customerGroup.SetActive(visible);
        }

        public void SelectGroupVisible(bool visible)
        {
            selectGroup.SetActive(visible);
        }

        public void HPFrameVisible(bool visible)
        {
            hPFrame.SetActive(visible);
        }

        /// <summary>
        /// Showing plays a pop-in: a fade from transparent to white over 0.2 s while the frame
        /// scales from 0.1 to 1.1 in 0.15 s and then settles to 1 in 0.05 s, so both finish
        /// together at 0.2 s. Hiding has no animation.
        /// </summary>
        public void EndFrameVisible(bool visible)
        {
            endFrame.SetActive(visible);
            if (visible)
            {
                Image img = endFrame.GetComponent<Image>();
                img.color = ALPHA_COLOR;
                img.DOColor(Color.white, 0.2f);

                endFrame.transform.localScale = Vector3.one * 0.1f;
                endFrame.transform.DOScale(Vector3.one * 1.1f, 0.15f).OnComplete(() =>
                {
                    endFrame.transform.DOScale(Vector3.one, 0.05f);
                });
            }
        }

        /// <summary>
        /// The line is reset to transparent on show so that UpdateEffect's alpha check lets the
        /// first flash start.
        /// </summary>
        public void SetEffectLineVisible(bool visible)
        {
            effectLine.SetActive(visible);
            if (visible)
            {
                effectImage.color = ALPHA_COLOR;
            }
        }

        public void SetTimeText(float time)
        {
            // "F2" gives two decimals; for example, 9.5f shows as "9.50".
            timeText.text = time.ToString("F2");
        }

        /// <summary>
        /// Only 1 selects red; 0 and any other value give white.
        /// </summary>
        public void SetTimeTextColor(int colorInt)
        {
            switch (colorInt)
            {
                case 0:
                    timeText.color = Color.white;
                    break;
                case 1:
                    timeText.color = Color.red;
                    break;
                default:
                    timeText.color = Color.white;
                    break;
            }
        }

        /// <summary>
        /// The value is an Image fill fraction from 0 to 1, where 1 is a full bar.
        /// </summary>
        public void SetHpAmount(float amount)
        {
            hpImage.fillAmount = amount;
        }

        /// <summary>
        /// Money, exp and love each have their own row. A zero value hides its row, and the sign
        /// picks the SystemPreset text, one for gains and one for losses: money 50 is formatted
        /// with text 30, and money -20 with text 31. The money and exp strings get a trailing
        /// newline; love does not.
        /// </summary>
        public void SetRewardText(Reward reward)
        {
            string moneyStr = string.Empty;
            string expStr = string.Empty;
            string loveStr = string.Empty;
            if (reward.money != 0)
            {
                rewardMoneyText.transform.parent.gameObject.SetActive(true);
                if (reward.money > 0)
                {
                    moneyStr = string.Format(Preset<SystemPreset>.Find(30).text, reward.money);
                }
                else
                {
                    moneyStr = string.Format(Preset<SystemPreset>.Find(31).text, reward.money);
                }
                moneyStr = string.Format("{0}{1}", moneyStr, "\n");
            }
            else
            {
                rewardMoneyText.transform.parent.gameObject.SetActive(false);
            }

            if (reward.exp != 0)
            {
                rewardExpText.transform.parent.gameObject.SetActive(true);
                if (reward.exp > 0)
                {
                    expStr = string.Format(Preset<SystemPreset>.Find(32).text, reward.exp);
                }
                else
                {
                    expStr = string.Format(Preset<SystemPreset>.Find(33).text, reward.exp);
                }
                expStr = string.Format("{0}{1}", expStr, "\n");
            }
            else
            {
                rewardExpText.transform.parent.gameObject.SetActive(false);
            }

            if (reward.love != 0)
            {
                rewardLoveText.transform.parent.gameObject.SetActive(true);
                if (reward.love > 0)
                {
                    loveStr = string.Format(Preset<SystemPreset>.Find(34).text, reward.love);
                }
                else
                {
                    loveStr = string.Format(Preset<SystemPreset>.Find(35).text, reward.love);
                }
            }
            else
            {
                rewardLoveText.transform.parent.gameObject.SetActive(false);
            }
            // Texts are written even for hidden rows, so a zero value also clears any text left
            // from an earlier reward.
            rewardMoneyText.text = moneyStr;
            rewardExpText.text = expStr;
            rewardLoveText.text = loveStr;
        }

        /// <summary>
        /// Moves the hit line to pos and flashes it only when it is fully transparent. A call made
        /// while a fade is running moves the line but does not restart the fade, so rapid hits give
        /// at most one flash per alphaSec.
        /// </summary>
        public void UpdateEffect(Vector2 pos ,float alphaSec = 0.2f)
        {
            effectLine.transform.localPosition = pos;
            Image img = effectLine.GetComponent<Image>();
            if (img.color.a == 0)
            {
                img.color = Color.white;
                img.DOColor(ALPHA_COLOR, alphaSec);
            }
        }

        public void UpdateTalkEffect()
        {
            // Layer -1 with time 0 restarts the Light state from its beginning on each call.
            talkEffectAnimator.Play("Light", -1, 0);
        }

        /// <summary>
        /// The first request plays Shake and swaps in the injured or convince image; later requests
        /// are ignored until BossAnimUpdate sees Idle again.
        /// </summary>
        public void BossShakeAnim(int bossID, MiniGameType type)
        {
            if (isShake)
                return;

            isShake = true;

            bossAnimator.Play("Shake");

            BossShakeImage(bossID, type);
        }

        /// <summary>
        /// Touch and every type other than TouchPlus use injuredPath; only TouchPlus uses
        /// convincePath. All three paths are resolved under TalkScenario/Texture/Character/Boss/.
        /// </summary>
        public void BossShakeImage(int bossID, MiniGameType type)
        {
            string cgPath = string.Empty;
            switch (type)
            {
                case MiniGameType.Touch:
                    cgPath = string.Format("{0}{1}", "TalkScenario/Texture/Character/Boss/", Preset<BossCustomersPreset>.Find(bossID).injuredPath);
                    break;
                case MiniGameType.TouchPlus:
                    cgPath = string.Format("{0}{1}", "TalkScenario/Texture/Character/Boss/", Preset<BossCustomersPreset>.Find(bossID).convincePath);
                    break;
                default:
                    cgPath = string.Format("{0}{1}", "TalkScenario/Texture/Character/Boss/", Preset<BossCustomersPreset>.Find(bossID).injuredPath);
                    break;
            }
            SetSprite(cgPath);
        }

        /// <summary>
        /// Once the animator reaches Idle after a shake, restores the boss's idle image and lets
        /// BossShakeAnim run again. Does nothing when no shake is pending.
        /// </summary>
        public void BossAnimUpdate(int bossID)
        {
            if (!isShake)
                return;

            if (bossAnimator.GetCurrentAnimatorStateInfo(0).IsName("Idle") && isShake)
            {
                BossIdleImage(bossID);
                isShake = false;
            }
        }

        public void BossIdleImage(int bossID)
        {
            string cgPath = string.Format("{0}{1}", "TalkScenario/Texture/Character/Boss/", Preset<BossCustomersPreset>.Find(bossID).imagePath);
            SetSprite(cgPath);
        }

        protected void SetSprite(string cgPath)
        {
            // A missing texture leaves the current sprite in place. A new Sprite is created on
            // every call, and the one it replaces is destroyed.
            Texture2D tex2d = Resources.Load<Texture2D>(cgPath);
            if (tex2d)
            {
                // The rect covers the whole texture and the pivot is at its center; SetNativeSize
                // then sizes the image to the texture's pixel size.
                Sprite s = Sprite.Create(tex2d, new Rect(0, 0, tex2d.width, tex2d.height), new Vector2(0.5f, 0.5f));
                if (s)
                {
                    UnityEngine.Object.Destroy(bossSprite);
                    bossSprite = s;
                    bossImage.sprite = s;
                    bossImage.SetNativeSize();
                }
            }
        }

        /// <summary>
        /// Removes the three observer handlers registered in Initialize; the button listeners stay
        /// on their objects.
        /// </summary>
        public override void Release()
        {
            MonoInstance<MainManager>.GetInstance().observerEvent.BossTalkAfter.Remove(BossTalkAfter);
            MonoInstance<MainManager>.GetInstance().observerEvent.BossPkReward.Remove(BossReward);
            MonoInstance<MainManager>.GetInstance().observerEvent.BossIntRandomPoint.Remove(RandomPoint);
        }

        /// <summary>
        /// Does nothing beyond the visibility check.
        /// </summary>
        public override void Update()
        {
            if (!IsVisible())
            {
                return;
            }
        }
    }
}
