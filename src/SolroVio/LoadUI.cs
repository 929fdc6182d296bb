/*
 * Sets a loading flag and fires the current scene's show event, then runs the action at once. An
 * MEC coroutine waits the given number of seconds, clears the flag and fires the hide event.
 * GameManager.IsLoading reports the flag.
 */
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
        public bool IsLoading { get; private set; }

        public void LoadingAction(Action action, float time)
        {
            IsLoading = true;
            MonoInstance<GameManager>.GetInstance().GetObserverEvent()?.LoadUIShow.Notify();
            action();
            Timing.RunCoroutine(_HideLoading(time));
        }

        private IEnumerator<float> _HideLoading(float time)
        {
            yield return Timing.WaitForSeconds(time);
            IsLoading = false;
            MonoInstance<GameManager>.GetInstance().GetObserverEvent()?.LoadUIHide.Notify();
        }
    }
}
