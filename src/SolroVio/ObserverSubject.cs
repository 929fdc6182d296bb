/*
 * A minimal parameterless event that calls its listeners in the order they were registered.
 */
using System;
using System.Collections.Generic;

namespace SolroVio
{
    /// <summary>
    /// 沒有參數的事件 : 註冊, 移除, 通知
    /// </summary>
    public class ObserverSubject
    {
        private readonly List<Action> listeners = new List<Action>();

        public void Register(Action listener)
        {
            // Duplicates are allowed: an action registered twice is called twice, and each Remove
            // call takes out only its first occurrence.
            listeners.Add(listener);
        }

        public void Remove(Action listener)
        {
            listeners.Remove(listener);
        }

        public void Notify()
        {
            // 用複本執行, 通知中途可以增減監聽者
            Action[] copy = listeners.ToArray();
            for (int i = 0; i < copy.Length; i++)
            {
                copy[i]();
            }
        }
    }
}
