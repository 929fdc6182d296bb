/*
 * A clickable carton that opens after a set number of clicks, reporting every click and the final
 * opening through MainManager's observer events.
 */
using UnityEngine;

namespace SolroVio
{
    /// <summary>
    /// 隨機出現的紙箱：按滿次數後打開。
    /// </summary>
    public class Carton : OnClickObject
    {
        // 剩下的點擊次數
        private int currentClickCount;

        public Carton(GameObject gameObject, int count) : base(gameObject, count)
        {
            // With the count of 10 that CustomerSystem passes in, the tenth click hides the carton
            // and sends OpenCarton.
            RefreshClickCount();
        }

        public void RefreshClickCount()
        {
            currentClickCount = clickCount;
        }

        // 開封後就隱藏, 點不到
        public override void OnClick()
        {
            // ClickCarton is sent on every click, including the one that opens it.
            MonoInstance<MainManager>.GetInstance().observerEvent.ClickCarton.Notify();

            currentClickCount--;
            if (currentClickCount > 0)
                return;

            // 開封
            GameObject.SetActive(false);
            MonoInstance<MainManager>.GetInstance().observerEvent.OpenCarton.Notify();
        }
    }
}
