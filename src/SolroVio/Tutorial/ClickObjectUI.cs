/*
 * Turns mouse presses on the character view into customer clicks and holds the counters for boss
 * appearance and customer limits. Update calls DetectMouseEvent only while the UI is visible and
 * TutorialManager's state is eCharacterUI. While the mouse button is held, a raycast on this
 * canvas takes the topmost graphic, and if it is tagged Customer, the customer keyed by its
 * grandparent's instance ID is clicked. Each ClickCustomer event lowers
 * CurrentBossAppearClickCount, and RefreshBossClickCount resets it to BossAppearClickCount. On
 * release, unless a Button is under the pointer, the saved customer IDs are written.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SolroVio.Tutorial
{
    public class ClickObjectUI : IUserInterface
    {
        public Transform CanvasRoot { get; private set; }
        private GraphicRaycaster raycaster;
        private EventSystem eventSystem;

        /// <summary>
        /// Drops by one on every ClickCustomer event with no lower bound, so it can go negative.
        /// This class only lowers it and resets it.
        /// </summary>
        public int CurrentBossAppearClickCount { get; set; }
        public int BossAppearClickCount { get; set; }
        public int MaxCustomerCount_OffLine { get; set; }
        /// <summary>
        /// Initialize sets both limits to 10. BottomUI compares the online limit with the current
        /// customer count before adding.
        /// </summary>
        public int MaxCustomerCount_OnLine { get; set; }
        public override void Initialize(GameObject canvas)
        {
            base.Initialize(canvas);

            CanvasRoot = rootUI.transform;
            // Uses Unity's implicit bool on the Transform. The raycaster is fetched only if the
            // root exists, and GraphicRaycast needs it.
            if (CanvasRoot)
            {
                raycaster = CanvasRoot.GetComponent<GraphicRaycaster>();
            }

            // Captured once here; GraphicRaycast builds its pointer data with it.
            eventSystem = EventSystem.current;

            MonoInstance<TutorialManager>.GetInstance().observerEvent.ClickCustomer.Register(() =>
            {
                Singleton<AudioController>.Instance.PlayOneShot("SE03");
                CurrentBossAppearClickCount--;
            });
            MaxCustomerCount_OffLine = 10;
            MaxCustomerCount_OnLine = 10;
            BossAppearClickCount = 15;
            // The countdown starts full, at 15.
            RefreshBossClickCount();
        }

        public override void Update()
        {
            if (IsVisible() == false)
            {
                return;
            }
            if (MonoInstance<TutorialManager>.GetInstance().GetCurrentUIState() == UIState.eCharacterUI)
            {
                DetectMouseEvent();
            }
        }
        public void RefreshBossClickCount()
        {
            CurrentBossAppearClickCount = BossAppearClickCount;
        }
        void DetectMouseEvent()
        {
            if (MonoInstance<GameManager>.GetInstance().IsSystemUIOpen())
            {
                return;
            }
            // GetMouseButton is true on every frame the button is held. Holding over a customer
            // therefore calls its OnClick once per frame, and dragging clicks each customer passed
            // over.
            if (Input.GetMouseButton(0))
            {
                List<RaycastResult> results = GraphicRaycast();
                if (results.Count != 0)
                {
                    if (results[0].gameObject)
                    {
                        CustomerOnSlash(results);
                    }
                }
            }

            // GetMouseButtonUp fires only on the frame the button is released.
            if (Input.GetMouseButtonUp(0))
            {
                var pointer = new PointerEventData(eventSystem)
                {
                    pressPosition = Input.mousePosition,
                    position = Input.mousePosition
                };
                var rayResults = new List<RaycastResult>();

                // RaycastAll checks every raycaster, not just this canvas, so a Button on another
                // canvas also skips the save.
                EventSystem.current.RaycastAll(pointer, rayResults);
                if (rayResults != null && rayResults.Count != 0)
                {
                    // Only the first result, the topmost one, is checked for a Button.
                    if (rayResults[0].gameObject.GetComponent<Button>())
                    {
                        return;
                    }
                }

                MonoInstance<GameManager>.GetInstance().SaveSystem.NowCustomerIDsData.Save();
            }
        }

        private List<RaycastResult> GraphicRaycast()
        {
            PointerEventData ped = new PointerEventData(eventSystem)
            {
                pressPosition = Input.mousePosition,
                position = Input.mousePosition
            };
            List<RaycastResult> results = new List<RaycastResult>();
            raycaster.Raycast(ped, results);
            return results;
        }

        private void CustomerOnSlash(List<RaycastResult> objects)
        {
            CustomerSystem customerSystem = Core.GetSystem<CustomerSystem>();
            // Only the topmost hit counts, and any other tag is ignored.
            if (objects[0].gameObject.tag != "Customer")
            {
                return;
            }

            // Customers are keyed by the instance ID of the tagged object's grandparent, so the
            // hit graphic must sit two levels below the customer's root object.
            int id = objects[0].gameObject.transform.parent.parent.gameObject.GetInstanceID();
            customerSystem.GetCustomer(id).OnClick();
        }

        public void SetActiveCanvasRoot(bool active)
        {
            // Hiding this canvas also hides BottomUI's add-customer button, so the two toggle
            // together.
            CanvasRoot.gameObject.SetActive(active);
            Core.GetUI<BottomUI>().SetActiveAddCustomerButton(active);
        }
    }
}
