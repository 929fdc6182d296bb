/*
 * Boss appearance panel. Each Show starts a three-second countdown, and when it runs out, the
 * UIGroup animator plays "OverFade" once.
 */
using UnityEngine;

namespace SolroVio
{
    public class BossAppearUI : IUserInterface
    {
        private enum BossAppearState
        {
            Null,
            FadeInOut,
            OverFade
        }
        private const float APPEAR_SEC = 3f;

        private BossAppearState state;
        private Animator animator;

        private float appearSec = APPEAR_SEC;

        public override void Initialize(GameObject canvas)
        {
            rootUI = canvas.transform.Find("BossAppearUI").gameObject;
            animator = rootUI.transform.Find("UIGroup").GetComponent<Animator>();
            Hide(false);
        }

        public override void Release()
        {
        }

        public override void Show(bool FadeIn = false, bool moveUp = false)
        {
            // Reset before showing, so that showing the panel again replays the full three
            // seconds.
            state = BossAppearState.FadeInOut;
            appearSec = APPEAR_SEC;
            base.Show(FadeIn, moveUp);
        }

        public override void Update()
        {
            if (!IsVisible())
                return;

            if(state == BossAppearState.FadeInOut)
            {
                if (appearSec > 0)
                    appearSec -= Time.deltaTime;
                else
                {
                    animator.Play("OverFade");
                    // Leaving FadeInOut stops the countdown, so Play is called only once per Show.
                    state = BossAppearState.OverFade;
                }
            }
        }
    }
}
