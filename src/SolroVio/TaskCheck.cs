/*
 * Wraps an achievement condition as a delegate that is evaluated afresh on every Check call.
 */
using System;

namespace SolroVio
{
    /// <summary>
    /// 成就達成條件：每次檢查時才讀取存檔
    /// </summary>
    public class TaskCheck
    {
        private Func<bool> check;

        public TaskCheck(Func<bool> check)
        {
            this.check = check;
        }

        public bool Check()
        {
            return check();
        }
    }
}
