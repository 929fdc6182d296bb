/*
 * Turns pointer input on the character screen into clicks on the carton, the ShibaInu object and
 * customers, and answers related observer events with sounds and UI changes. Initialize takes the
 * canvas root and its GraphicRaycaster, registers the handlers and sets the counters. Update calls
 * DetectMouseEvent only while the UI is visible and MainManager reports eCharacterUI. A press
 * tests the carton and ShibaInu, a held pointer tests customers, and a release after a customer
 * hit saves customer, exp and money data once. Each customer click lowers
 * CurrentBossAppearClickCount, which RefreshBossClickCount resets to BossAppearClickCount.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;


namespace SolroVio
{
    public class ClickObjectUI : IUserInterface
    {
        public Transform CanvasRoot { get; private set; }
        private GraphicRaycaster raycaster;
        private EventSystem eventSystem;

        /// <summary>
        /// Set when a held pointer hits a customer and cleared on release, so the saves run once
        /// per gesture, not once per hit.
        /// </summary>
        private bool isClickCustomer = false;

        /// <summary>
        /// Counts down by one per customer click, starting from BossAppearClickCount.
        /// </summary>
        public int CurrentBossAppearClickCount { get; set; }
        public int BossAppearClickCount { get; set; }
        public int MaxCustomerCount_OffLine { get; set; }
        public int MaxCustomerCount_OnLine { get; set; }

        public override void Initialize(GameObject canvas)
        {
            base.Initialize(canvas);

            CanvasRoot = rootUI.transform;
            // A Unity object tests false when null or destroyed; in that case raycaster stays
            // unset.
            if(CanvasRoot)
            {
                raycaster = CanvasRoot.GetComponent<GraphicRaycaster>();
            }

            eventSystem = EventSystem.current;

            // 客をタップしたらボスを出現しやすくする
            MonoInstance<MainManager>.GetInstance().observerEvent.ClickCustomer.Register(() =>
            {
                Singleton<AudioController>.Instance.PlayOneShot("SE03");

                CurrentBossAppearClickCount--;
            });

            // 段ボールが押された
            MonoInstance<MainManager>.GetInstance().observerEvent.ClickCarton.Register(() =>
            {
                Singleton<AudioController>.Instance.PlayOneShot("SE05");

            });

            // 開封モード
            MonoInstance<MainManager>.GetInstance().observerEvent.OpenCarton.Register(() =>
            {
                Singleton<AudioController>.Instance.PlayOneShot("SE08");

                // Hides the canvas root and the add-customer button, while only the menu button in
                // BottomUI is disabled.
                SetActiveCanvasRoot(false);

                // 開封モードでは練習しているケースがあるので、メニューだけ無効にする
                Core.GetUI<BottomUI>().EnableMenuButton(false);

                MonoInstance<MainManager>.GetInstance().SetAnimationUIType(AnimationTypeUI.Cat);

            });

            MonoInstance<MainManager>.GetInstance().observerEvent.ClickShibaInu.Register(() =>
            {
                MonoInstance<GameManager>.GetInstance().OpenRewardAds(AdmobManager.RewardType.CatMoney);

            });


            // BossAppearClickCount must be assigned before RefreshBossClickCount, which copies it;
            // the countdown starts at 15.
            MaxCustomerCount_OffLine = 10;
            MaxCustomerCount_OnLine = 10;
            BossAppearClickCount = 15;
            RefreshBossClickCount();
        }

        public override void Update()
        {
            if (!IsVisible())
            {
                return;
            }

            if (MonoInstance<MainManager>.GetInstance().GetCurrentUIState() == UIState.eCharacterUI) 
            {
                DetectMouseEvent();
            }
        }

        /// <summary>
        /// ボスの出現カウントをリセット
        /// </summary>
        public void RefreshBossClickCount()
        {
            CurrentBossAppearClickCount = BossAppearClickCount;
        }

        void DetectMouseEvent()
        {
            // ダイアログ表示中は客のクリック判定しない
            if(MonoInstance<GameManager>.GetInstance().IsSystemUIOpen())
            {
                return;
            }

            // The press frame takes this branch and skips the else-if, so customer slashing starts
            // on the next frame the button is held.
            if (Input.GetMouseButtonDown(0))
            {
                List<RaycastResult> clickObjects = GraphicRaycast();

                if (clickObjects.Count != 0)
                {
                    // Only the first raycast result is examined.
                    if (clickObjects[0].gameObject != null)
                    {
                        CartonOnClick(clickObjects);

                        // Both handlers get the same list; each checks the first object's tag or
                        // name before acting.
                        ShibaInuOnClick(clickObjects);
                    }
                }
            }
            else if (Input.GetMouseButton(0))
            {
                List<RaycastResult> slachObjects = GraphicRaycast();

                if (slachObjects.Count != 0)
                {
                    if (slachObjects[0].gameObject != null)
                    {
                        CustomerOnSlash(slachObjects);

                    }
                }
            }

            if (Input.GetMouseButtonUp(0))
            {
                PointerEventData pointerData = new PointerEventData(eventSystem)
                {
                    pressPosition = Input.mousePosition,
                    position = Input.mousePosition
                };

                List<RaycastResult> upObjects = new List<RaycastResult>();
                EventSystem.current.RaycastAll(pointerData, upObjects);

                // 客にタッチしてない場合は終了
                if (!isClickCustomer)
                    return;

                // Cleared before saving, so repeated hits during one hold lead to a single save.
                isClickCustomer = false;

                // 客のセーブ
                MonoInstance<GameManager>.GetInstance().SaveSystem.NowCustomerIDsData.Save();
                MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.SaveExp();
                MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.SaveMoney();

                // 実績報酬の確認
                Core.GetUI<AchievementUI>().CheckAchievementItemAllReceived();

            }

        }

        /// <summary>
        /// Raycasts only against this canvas's graphics at the current mouse position, not the
        /// whole EventSystem.
        /// </summary>
        List<RaycastResult>  GraphicRaycast()
        {
            var pointerData = new PointerEventData(eventSystem)
            {
                pressPosition = Input.mousePosition,
                position = Input.mousePosition
            };

            List<RaycastResult> clickObjects = new List<RaycastResult>();
            raycaster.Raycast(pointerData, clickObjects);

            return clickObjects;
        }

        void CustomerOnSlash(List<RaycastResult> objects)
        {
            CustomerSystem customerSystem = Core.GetSystem<CustomerSystem>();

            if (objects[0].gameObject.tag != "Customer")
                return;

            // キャラクター画像.Image→キャラクターパーツ.rectTransform→キャラクターガワ.gameObject→そのまま代入
            int id = objects[0].gameObject.transform.parent.parent.gameObject.GetInstanceID();
            // The customer is looked up by the instance ID of the hit image's grandparent object.
            customerSystem.GetCustomer(id).OnClick();

            isClickCustomer = true;
        }

        void CartonOnClick(List<RaycastResult> objects)
        {
            CustomerSystem customerSystem = Core.GetSystem<CustomerSystem>();

            if (objects[0].gameObject.tag != "Carton")
                return;

            customerSystem.Carton.OnClick();
        }

        void ShibaInuOnClick(List<RaycastResult> objects)
        {
            CustomerSystem customerSystem = Core.GetSystem<CustomerSystem>();

            if (objects[0].gameObject.name != "ShibaInu")
                return;

            customerSystem.ShibaInu.OnClick();
        }

        public void SetActiveCanvasRoot(bool active)
        {
            // The canvas root and the add-customer button are always toggled together.
            CanvasRoot.gameObject.SetActive(active);
            Core.GetUI<BottomUI>().SetActiveAddCustomerButton(active);
        }
    }
}
