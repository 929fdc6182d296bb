/*
 * A base for clickable shop objects that wraps a GameObject and its RectTransform together with a
 * required click count; Update and OnClick do nothing unless a subclass overrides them.
 */
using UnityEngine;

namespace SolroVio
{
    /// <summary>
    /// 店內可點擊物件的基底 (客人、紙箱、柴犬)。
    /// </summary>
    public abstract class OnClickObject
    {
        public GameObject GameObject { get; private set; }
        public RectTransform RectTransform { get; private set; }

        // 需要點擊的次數
        protected int clickCount;

        protected OnClickObject(GameObject gameObject, int count)
        {
            GameObject = gameObject;
            // The as cast gives null when the object has a plain Transform rather than a
            // RectTransform.
            RectTransform = gameObject.transform as RectTransform;
            clickCount = count;
        }

        public virtual void Update()
        {
        }

        public virtual void OnClick()
        {
        }
    }
}
