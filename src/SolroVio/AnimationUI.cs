/*
 * Plays a clerk (cat) or dog animation chosen by SetAnimationType, and each visible frame waits
 * for the active animator to reach its "End" state. When the cat animation ends, it tops up
 * customers, unlocks the bottom menu, opens the character panel and re-enables the click-object
 * canvas. When the dog animation ends, it notifies the ClickShibaInu event and opens the character
 * panel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;

namespace SolroVio
{
    public class AnimationUI : IUserInterface
    {
        private Animator catAnim;
        private Animator dogAnim;

        private AnimationTypeUI type;

        public override void Initialize(GameObject canvas)
        {
            rootUI = canvas.transform.Find("AnimationUI").gameObject;
            catAnim = rootUI.transform.Find("Clerk").GetComponent<Animator>();
            dogAnim = rootUI.transform.Find("Dog").GetComponent<Animator>();
            Hide(false);
        }

        public void SetAnimationType(AnimationTypeUI setType)
        {
            // Only the chosen animator's object stays active; the type also decides which update
            // runs.
            type = setType;

            switch(type)
            {
                case AnimationTypeUI.Cat:
                    catAnim.gameObject.SetActive(true);
                    dogAnim.gameObject.SetActive(false);
                    break;
                case AnimationTypeUI.Dog:
                    catAnim.gameObject.SetActive(false);
                    dogAnim.gameObject.SetActive(true);
                    break;
            }
        }

        public override void Update()
        {
            if (!IsVisible())
                return;

            switch (type)
            {
                case AnimationTypeUI.Cat:
                    CatAnimUpdate();
                    break;
                case AnimationTypeUI.Dog:
                    DogAnimUpdate();
                    break;
            }
        }

        private void CatAnimUpdate()
        {
            // Runs on every frame that the animator stays in "End", not just once.
            if (catAnim.GetCurrentAnimatorStateInfo(0).IsName("End"))
            {
                CustomerSystem customerSystem = Core.GetSystem<CustomerSystem>();

                // Fills up to the offline maximum, at most 5 at a time. For example, a max of 8
                // with 2 present gives 6, clamped to 5; a count already over the max gives a
                // negative number, clamped to 0.
                int customersToAdd = Core.GetUI<ClickObjectUI>().MaxCustomerCount_OffLine - customerSystem.GetCurrentCustomerCount();
                customersToAdd = Mathf.Clamp(customersToAdd, 0, 5);
                for (int i = 0; i < customersToAdd; i++)
                    customerSystem.AddRandomIDCustomer();

                Core.GetUI<BottomUI>().EnableMenuButton(true);
                MonoInstance<MainManager>.GetInstance().OpenUI(UIState.eCharacterUI);
                Core.GetUI<ClickObjectUI>().SetActiveCanvasRoot(true);
            }
        }

        private void DogAnimUpdate()
        {
            if (dogAnim.GetCurrentAnimatorStateInfo(0).IsName("End"))
            {
                // The dog animation raises the ClickShibaInu event once, then play returns to the
                // character panel.
                MonoInstance<MainManager>.GetInstance().observerEvent.ClickShibaInu.Notify();
                MonoInstance<MainManager>.GetInstance().OpenUI(UIState.eCharacterUI);
            }
        }
    }

}
