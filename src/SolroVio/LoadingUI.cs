/*
 * Shows and hides the LoadingUI panel, without fade-in, in response to MainManager's LoadUIShow
 * and LoadUIHide observer events.
 */
using UnityEngine;

namespace SolroVio
{
    public class LoadingUI : IUserInterface
    {
        public override void Initialize(GameObject canvas)
        {
            rootUI = canvas.transform.Find("LoadingUI").gameObject;
            MonoInstance<MainManager>.GetInstance().observerEvent.LoadUIShow.Register(ShowUI);
            MonoInstance<MainManager>.GetInstance().observerEvent.LoadUIHide.Register(HideUI);
            // Starts hidden until the first LoadUIShow event.
            Hide(false);
        }

        /// <summary>
        /// Unregisters the two handlers Initialize registered, so those events stop driving this
        /// panel once it is released.
        /// </summary>
        public override void Release()
        {
            MonoInstance<MainManager>.GetInstance().observerEvent.LoadUIShow.Remove(ShowUI);
            MonoInstance<MainManager>.GetInstance().observerEvent.LoadUIHide.Remove(HideUI);
        }

        private void ShowUI()
        {
            Show(false);
        }

        private void HideUI()
        {
            Hide(false);
        }
    }
}
