/*
 * Start screen: Initialize binds the AnyStart button under the StartUI root to a handler that
 * plays a sound and asks GameManager to load MainScene.
 */
using MEC;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;


namespace SolroVio
{
    public class StartUI : IUserInterface
    {
        public Button anyBtn;
        public StartUI()
        {

        }

        public override void Initialize(GameObject canvas)
        {
            rootUI = canvas.transform.Find("StartUI").gameObject;
            anyBtn = rootUI.transform.Find("AnyStart").GetComponent<Button>();
            anyBtn.onClick.AddListener(AnyKeyToStart);
        }
        private void AnyKeyToStart()
        {
            // Disabled first so that further clicks during the scene load can't start it again.
            anyBtn.interactable = false;


            Singleton<AudioController>.Instance.PlayOneShot("SE08");

            MonoInstance<GameManager>.GetInstance().LoadScene("MainScene");
        }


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
