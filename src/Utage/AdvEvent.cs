using UnityEngine;
using UnityEngine.Events;

namespace Utage
{
    /// <summary>
    /// パラメータを受け取るイベント
    /// </summary>
    [System.Serializable]
    public class AdvEvent : UnityEvent<AdvEngine>
    {

    }
}
