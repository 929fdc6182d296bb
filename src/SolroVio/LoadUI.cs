using System;
using System.Collections.Generic;
using MEC;

namespace SolroVio
{
    /// <summary>
    /// 讀取畫面 : 顯示, 在後面執行動作, time 秒後關閉
    /// </summary>
    public class LoadUI
    {
        private int runningCount;

        public bool IsLoading
        {
            get { return runningCount > 0; }
        }

        public void LoadingAction(Action action, float time)
        {
            runningCount++;
            MonoInstance<GameManager>.GetInstance().GetObserverEvent()?.LoadUIShow.Notify();
            action();
            Timing.RunCoroutine(_HideLoading(time));
        }

        private IEnumerator<float> _HideLoading(float time)
        {
            yield return Timing.WaitForSeconds(time);
            runningCount--;
            MonoInstance<GameManager>.GetInstance().GetObserverEvent()?.LoadUIHide.Notify();
        }
    }
}
