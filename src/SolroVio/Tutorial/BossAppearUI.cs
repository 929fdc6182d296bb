/*
 * Wraps the BossAppearUI panel so that other code can play named states on its UIGroup animator;
 * Initialize finds both and hides the panel, and Play depends on that having run.
 */
using MEC;
using UnityEngine;

namespace SolroVio.Tutorial
{
    /// <summary>
    /// 爆走表示
    /// </summary>
    public class BossAppearUI : IUserInterface
    {
        private Animator animator;

        public BossAppearUI()
        {

        }

        public override void Initialize(GameObject canvas)
        {
            rootUI = canvas.transform.Find("BossAppearUI").gameObject;
            animator = rootUI.transform.Find("UIGroup").GetComponent<Animator>();
            Hide();
        }

        public override void Release()
        {
        }

        public override void Show(bool FadeIn = false, bool moveUp = false)
        {
            base.Show(FadeIn, moveUp);
        }

        public override void Update()
        {
            if (!IsVisible())
            {
                return;
            }
        }


        public void Play(string stateName, float normalizedTime = 0f)
        {
            // Plays on layer 0, starting at normalizedTime, where 0 is the beginning of the state.
            animator.Play(stateName, 0, normalizedTime);
        }
    }
}
