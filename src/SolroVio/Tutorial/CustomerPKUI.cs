/*
 * Runs the boss-customer confrontation screen. Initialize finds every child object by name, pools
 * eight attack effects, wires the three option buttons and the ten tap points, and registers
 * handlers on the TutorialManager observer events. Show resets the screen to the option menu. Each
 * option button hides the menu, opens its own panel and notifies a matching event; BossTalkAfter,
 * BossReward and RandomPoint are the callbacks that come back through those events. The public
 * setters such as SetHpAmount, UpdateEffect and ShowAttack are left to outside callers. The boss
 * artwork swaps between an idle and a shaken sprite, and isShake ties BossShakeAnim to
 * BossAnimUpdate.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

/// 客人額PK介面。
namespace SolroVio.Tutorial {
	public class CustomerPKUI : IUserInterface
	{
		/// <summary>
		/// Size of the attack-effect pool. ShowAttack reuses the instances round-robin, so a ninth
		/// hit restarts the instance used eight hits earlier.
		/// </summary>
		private const int ATTACK_EFFECT_COUNT 	=	8;

		/// <summary>
		/// Pool slot used last. It starts at 0 and is advanced before each use.
		/// </summary>
		private int attackIndex;
		private GameObject[] attackArray 		=	new GameObject[ATTACK_EFFECT_COUNT];

		/// <summary>
		/// Opaque-white RGB at zero alpha, used as the transparent end of the fades.
		/// </summary>
		private	Color ALPHA_COLOR 				= 	new Color(1f, 1f, 1f, 0);

		/// <summary>
		/// How many tap points RandomPoint reveals per call. Once more than five are showing, it is
		/// also how many of the oldest get hidden again.
		/// </summary>
		private const int RANDOM_POINT_COUNT 	=	1;

		/// <summary>
		/// Set by BossShakeAnim and cleared by BossAnimUpdate once the animator is back in Idle.
		/// While set, it blocks a new shake.
		/// </summary>
		private bool isShake	=	false;

		private 	GameObject 	effectLine;

		private 	GameObject 	customerGroup;
		private 	GameObject 	selectGroup;
		private 	GameObject 	hPFrame;
		private 	GameObject 	endFrame;
		private		GameObject	hpGroup;
		private		GameObject 	talkGroup;

		private		Animator	talkEffectAnimator;

		private		Text 		timeText;
		private		Text 		rewardMoneyText;
		private		Text 		rewardExpText;
		private		Text 		rewardLoveText;

		private 	Image 		hpImage;
		private 	Image 		effectImage;

		private		Image		bossImage;
		// The sprite made by the last SetSprite, destroyed when the next one replaces it.
		private		Sprite		bossSprite;
		private		Animator	bossAnimator;

		private		GameObject 		pointGroup;
		/// <summary>
		/// Tap points that are hidden and free for RandomPoint to pick. Together with
		/// pointRandomList it always holds all ten points.
		/// </summary>
		private		List<GameObject> pointList 			=	new List<GameObject>();
		/// <summary>
		/// Points revealed by RandomPoint in reveal order, oldest first, so index 0 is retired
		/// first. A clicked point is hidden but stays here until it is retired or returned by
		/// RandomPointInit.
		/// </summary>
		private		List<GameObject> pointRandomList 	=	new List<GameObject>();

		/// <summary>
		/// Must run before Show, because every field is resolved here by child name. A missing
		/// child makes Find return null, and the next member access throws.
		/// </summary>
		public override void Initialize(GameObject canvas)
		{
			// CanvasRoot。
			rootUI 				= canvas.transform.Find("CustomerPKUI").gameObject;

			// 客人群組
			customerGroup 		= rootUI.transform.Find("CustomerGroup").gameObject; 
			bossImage			= customerGroup.transform.Find("Boss").GetComponent<Image>();
			bossAnimator		= customerGroup.transform.Find("Boss").GetComponent<Animator>();

			// Hp群組
			hpGroup 			= rootUI.transform.Find("HpGroup").gameObject;

			// 談判群組
			talkGroup 			= rootUI.transform.Find("TalkGroup").gameObject;

			// 效果光線
			effectLine 			= hpGroup.transform.Find("Effect").gameObject;
			effectImage 		= effectLine.GetComponent<Image>();

			// 選項群組。
			selectGroup 		= rootUI.transform.Find("SelectOption").gameObject;

			// Hp框
			hPFrame 			= rootUI.transform.Find("HPFrame").gameObject;
			timeText 			= hPFrame.transform.Find("TimeText").GetComponent<Text>();
			hpImage 			= hPFrame.transform.Find("Hp").GetComponent<Image>();

			// 終了框
			endFrame 			= rootUI.transform.Find("EndFrame").gameObject;
			rewardMoneyText 	= endFrame.transform.Find("LayoutGroup/Money/Text").GetComponent<Text>();
			rewardExpText 		= endFrame.transform.Find("LayoutGroup/Exp/Text").GetComponent<Text>();
			rewardLoveText 		= endFrame.transform.Find("LayoutGroup/Love/Text").GetComponent<Text>();

			talkEffectAnimator 	= talkGroup.transform.Find("TalkEffect").GetComponent<Animator>();

			Transform attackParent	=	hpGroup.transform.Find("AttackObject");
			GameObject attackEffectObject	=	Resources.Load("Prefab/Attack") as GameObject;
			
			// Builds eight inactive copies of the Attack prefab, parked at the AttackObject
			// origin, as the pool ShowAttack draws from.
			for (int i = 0; i < ATTACK_EFFECT_COUNT; i++) {
				attackArray[i]	=	GameObject.Instantiate(attackEffectObject, attackParent);
				attackArray[i].transform.localPosition	=	Vector3.zero;
				attackArray[i].SetActive(false);		
			}
			
			// [設定] Click事件。
			Button tempBtn;
			tempBtn = selectGroup.transform.Find("HpButton").GetComponent<Button>();
			tempBtn.onClick.AddListener(BossHpPKEvent);

			tempBtn = selectGroup.transform.Find("TalkButton").GetComponent<Button>();
			tempBtn.onClick.AddListener(BossIntPKEvent);

			tempBtn = selectGroup.transform.Find("ApologizeButton").GetComponent<Button>();
			tempBtn.onClick.AddListener(BossApologizeEvent);

			pointGroup 		= talkGroup.transform.Find("PointGroup").gameObject;
			// Tap points are the children named "0" to "9". Each starts hidden, and clicking one
			// hides it and notifies BossIntClickPoint through ClickPoint.
			for (int i = 0; i < 10; i++)
			{
				GameObject point	=	pointGroup.transform.Find(i.ToString()).gameObject;
				point.SetActive(false);
				
				tempBtn = point.GetComponent<Button>();
				// The lambda captures the point variable declared inside the loop body, so each
				// button hides its own point.
				tempBtn.onClick.AddListener(delegate {
					point.SetActive(false);
					ClickPoint();
				});

				pointList.Add(point);
			}

			// [註冊] Boss PK事件
			MonoInstance<TutorialManager>.GetInstance().observerEvent.BossTalkAfter.Register(BossTalkAfter);
			MonoInstance<TutorialManager>.GetInstance().observerEvent.BossPkReward.Register(BossReward);

			MonoInstance<TutorialManager>.GetInstance().observerEvent.BossIntRandomPoint.Register(RandomPoint);


			// Default關閉
			Hide(false);
		}

		// BtID 1
		public void BossHpPKEvent()
		{
			// Clears attack effects left active from an earlier round before the HP panel appears.
			for (int i = 0; i < ATTACK_EFFECT_COUNT; i++) {
				attackArray[i].SetActive(false);
			}
			
			SelectGroupVisible(false);
			HPFrameVisible(true);
			SetEffectLineVisible(true);

			hpGroup.SetActive(true);

			MonoInstance<TutorialManager>.GetInstance().observerEvent.BossHpPK.Notify();
		}

		public void ShowAttack(Vector2 screenPos)
		{
			// Advance, then wrap: from 7 the index reaches 8 and resets to 0. Slots are therefore
			// used 1, 2, …, 7, 0, 1, …, and the first hit after Initialize uses slot 1.
			attackIndex++;

			if (attackIndex >= ATTACK_EFFECT_COUNT) {
				attackIndex	=	0;
			}
			
			// The given position is applied as a local position under AttackObject.
			attackArray[attackIndex].transform.localPosition	=	screenPos;

			attackArray[attackIndex].SetActive(true);
			// Playing from normalized time 0 restarts the clip even if this instance is still
			// mid-animation.
			attackArray[attackIndex].GetComponent<Animator>().Play("Attack", 0, 0);
		}

		// BtID 2
		public void BossIntPKEvent()
		{
			SelectGroupVisible(false);
			HPFrameVisible(true);

			talkGroup.SetActive(true);

			// Returns points left over from a previous talk round to the hidden pool before this
			// round starts.
			RandomPointInit();

			MonoInstance<TutorialManager>.GetInstance().observerEvent.BossIntPK.Notify();
		}

		public void RandomPointInit()
		{
			if (pointRandomList.Count == 0)
			{
				return;
			}

			// The increment clause `i--, i++` leaves i at 0. Each pass therefore takes the first
			// element, hides it and moves it back to pointList until pointRandomList is empty.
			for (int i = 0; i < pointRandomList.Count; i--, i++)
			{
				GameObject point	=	pointRandomList[i];
				point.SetActive(false);

				pointRandomList.RemoveAt(i);
				pointList.Add(point);
			}
		}

		protected void RandomPoint()
		{
			for (int i = 0; i < RANDOM_POINT_COUNT; i++)
			{
				// Picks only from hidden points, so pointList must be non-empty. With ten points
				// this holds, because at most six are ever outside it: five kept plus one new
				// before the trim.
				int random			=	Random.Range(0, pointList.Count);
				GameObject point	=	pointList[random];
				
				pointList.RemoveAt(random);
				pointRandomList.Add(point);
				
				point.SetActive(true);
			}

			// Keeps at most five points revealed. For example, the sixth call raises the count to
			// 6, so the oldest point at index 0 is hidden and returned, leaving 5.
			if (pointRandomList.Count <= 5)
			{
				return;
			}

			for (int i = RANDOM_POINT_COUNT; i > 0; i--)
			{
				GameObject oldPoint	=	pointRandomList[0];

				pointRandomList.RemoveAt(0);
				pointList.Add(oldPoint);

				oldPoint.SetActive(false);
			}
		}

		protected void ClickPoint()
		{
			MonoInstance<TutorialManager>.GetInstance().observerEvent.BossIntClickPoint.Notify();
		}

		// BtID 3
		public void BossApologizeEvent()
		{
			// Apologizing only hides the menu and opens no panel; the rest is left to the
			// BossApologizePK listeners.
			SelectGroupVisible(false);

			MonoInstance<TutorialManager>.GetInstance().observerEvent.BossApologizePK.Notify();
		}

		public void BossTalkAfter()
		{
			// Hides both play panels and the boss. BossReward later shows the boss again together
			// with the end frame.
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

		public override void Show(bool FadeIn = false, bool moveUp = false)
		{
			// InitValue runs before base.Show so the screen is already in its starting layout when
			// it becomes visible.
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

			// Starts with a full HP bar (fill 1) and the timer at 10.00.
			SetHpAmount(1);
			SetTimeText(10);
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

		public void EndFrameVisible(bool visible)
		{
			endFrame.SetActive(visible);

			// 動畫
			if (visible)
			{
				Image endImage			=	endFrame.GetComponent<Image>();
				// Pop-in effect: the frame fades from transparent to opaque white over 0.2 s.
				// Meanwhile it scales from 0.1 up to 1.1 in 0.15 s, then settles to 1 in 0.05 s,
				// 0.2 s in total.
				endImage.color			=	ALPHA_COLOR;
				endImage.DOColor(Color.white, 0.2f);

				endFrame.transform.localScale		=	Vector3.one * 0.1f;

				endFrame.transform.DOScale(Vector3.one * 1.1f, 0.15f).OnComplete(() => {
					endFrame.transform.DOScale(Vector3.one * 1, 0.05f);
				});
			}
		}

		public void SetEffectLineVisible(bool visible)
		{
			effectLine.SetActive(visible);

			if (visible)
			{
				// Zero alpha arms UpdateEffect, which only starts a flash when alpha is 0.
				effectImage.color = ALPHA_COLOR;
			}
		}

		public void SetTimeText(float time)
		{
			// "F2" gives two decimals: 10 becomes "10.00" and 9.5 becomes "9.50".
			timeText.text = time.ToString("F2");
		}

		// time顏色
		public void SetTimeTextColor(int colorInt)
		{
			// 1 selects red; 0 and any other value fall back to white.
			switch (colorInt)
			{
				case 0:	timeText.color = Color.white;
					break;

				case 1:	timeText.color = Color.red;
					break;

				default:	
					timeText.color = Color.white;
					break;
			}
		}

		public void SetHpAmount(float amount)
		{
			hpImage.fillAmount = amount;
		}

		// Term text
		public void SetRewardText(Reward reward)
		{
			// A row with a zero amount is hidden and gets empty text. A nonzero amount picks one
			// preset format for a gain and another for a loss, and the signed value is passed in.
			string rewardMoneyStr 	=	string.Empty;
			string rewardExpStr		=	string.Empty;
			string rewardLoveStr	=	string.Empty;

			// Money
			if (reward.money != 0)
			{
				rewardMoneyText.transform.parent.gameObject.SetActive(true);

				if (reward.money > 0)
				{
					rewardMoneyStr 		= 	string.Format(Preset<SystemPreset>.Find(30).text, reward.money);
				}
				else
				{
					rewardMoneyStr 		= 	string.Format(Preset<SystemPreset>.Find(31).text, reward.money);
				}

				// Money and exp lines get a trailing newline; the love line does not.
				rewardMoneyStr			=	string.Format("{0}{1}", rewardMoneyStr, "\n");
			}
			else
			{
				rewardMoneyText.transform.parent.gameObject.SetActive(false);
			}

			// Exp
			if (reward.exp != 0)
			{
				rewardExpText.transform.parent.gameObject.SetActive(true);

				if (reward.exp > 0)
				{
					rewardExpStr 		= 	string.Format(Preset<SystemPreset>.Find(32).text, reward.exp);
				}
				else
				{
					rewardExpStr 		= 	string.Format(Preset<SystemPreset>.Find(33).text, reward.exp);
				}

				rewardExpStr			=	string.Format("{0}{1}", rewardExpStr, "\n");
			}
			else
			{
				rewardExpText.transform.parent.gameObject.SetActive(false);
			}

			// Love
			if (reward.love != 0)
			{
				rewardLoveText.transform.parent.gameObject.SetActive(true);

				if (reward.love > 0)
				{
					rewardLoveStr 		= 	string.Format(Preset<SystemPreset>.Find(34).text, reward.love);
				}
				else
				{
					rewardLoveStr 		= 	string.Format(Preset<SystemPreset>.Find(35).text, reward.love);
				}
			}
			else
			{
				rewardLoveText.transform.parent.gameObject.SetActive(false);
			}

			rewardMoneyText.text	=	rewardMoneyStr;
			rewardExpText.text		=	rewardExpStr;
			rewardLoveText.text		=	rewardLoveStr;
		}

		public void UpdateEffect(Vector2 pos, float alphaSec = 0.2f)
		{
			effectLine.transform.localPosition	=	pos;

			Image img	=	effectLine.GetComponent<Image>();
			
			// A flash starts only when alpha is 0, meaning the previous fade has finished or
			// SetEffectLineVisible has reset it. Calls made during a fade only move the line.
			if (img.color.a == 0)
			{				
				img.color	=	Color.white;
				img.DOColor(ALPHA_COLOR, alphaSec);
			}
		}

		public void UpdateTalkEffect()
		{
			// Restarts the Light state from its beginning on every call.
			talkEffectAnimator.Play("Light", -1, 0);
		}

		// ----------Boss圖片 begin-----------

		// Boss圖片動畫
		public void BossShakeAnim(int bossID, MiniGameType type)
		{
			if (isShake)
				return;
			
			isShake				=	true;

			// Plays the shake clip and swaps in the hurt or convinced sprite at the same time.
			bossAnimator.Play("Shake");

			BossShakeImage(bossID, type);
		}

		public void BossShakeImage(int bossID, MiniGameType type)
		{
			string bossPath		=	string.Empty;

			// TouchPlus uses convincePath. Touch and any other type use injuredPath. Both are
			// resolved under TalkScenario/Texture/Character/Boss/.
			switch (type)
			{
				case MiniGameType.Touch:
					bossPath	=	string.Format("{0}{1}", "TalkScenario/Texture/Character/Boss/",
						 Preset<BossCustomersPreset>.Find(bossID).injuredPath);
					break;

				case MiniGameType.TouchPlus:
					bossPath	=	string.Format("{0}{1}", "TalkScenario/Texture/Character/Boss/",
						 Preset<BossCustomersPreset>.Find(bossID).convincePath);
					break;

				default:
					bossPath	=	string.Format("{0}{1}", "TalkScenario/Texture/Character/Boss/",
						 Preset<BossCustomersPreset>.Find(bossID).injuredPath);
					break;
			}

			SetSprite(bossPath);
		}

		/// <summary>
		/// Polled with the same boss ID after a shake. Once the base layer reports the Idle state,
		/// it restores the idle sprite and clears isShake so the next shake can start.
		/// </summary>
		public void BossAnimUpdate(int bossID)
		{
			if (! isShake)
				return;

			var state = bossAnimator.GetCurrentAnimatorStateInfo(0);

			if (state.IsName("Idle") && isShake)
			{
				BossIdleImage(bossID);
				isShake		=	false;
			}
		}

		public void BossIdleImage(int bossID)
		{
			string bossPath		=	string.Format("{0}{1}", 
				"TalkScenario/Texture/Character/Boss/",
				Preset<BossCustomersPreset>.Find(bossID).imagePath);

			SetSprite(bossPath);
		}

		protected void SetSprite(string cgPath)
		{
			var cgTexture	=	Resources.Load<Texture2D>(cgPath);
			
			// A missing texture leaves the current sprite unchanged. SetNativeSize resizes the
			// Image to the texture's pixel size. The sprite made by the call before is destroyed.
			if (cgTexture)
			{
				// The sprite covers the whole texture with a centered pivot.
				var sprite		=	Sprite.Create(cgTexture, 
					new Rect(0, 0, cgTexture.width, cgTexture.height),
					Vector2.one * 0.5f);

				if (sprite)
				{
					Object.Destroy(bossSprite);
					bossSprite		=	sprite;
					bossImage.sprite =	sprite;
					bossImage.SetNativeSize();
				}
			}
		}

		// ----------Boss圖片 end-----------

		public override void Release()
		{
		}

		public override void Update()
		{
			if (!IsVisible())
			{
				return;
			}
		}
	}
}
