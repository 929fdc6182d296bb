/*
 * Gives one global MonoBehaviour per type T. Reading Instance creates a GameObject with the
 * component when none exists, Awake registers the first instance, and OnDestroy clears the
 * reference only for that registered object.
 */
using UnityEngine;

namespace SolroVio
{
    /// <summary>
    /// 全域單例 : 第一次使用時自動建立物件
    /// </summary>
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                // Unity's bool check treats a destroyed object as false, so a destroyed instance
                // is recreated.
                if (!instance)
                {
                    instance = new GameObject(typeof(T).Name).AddComponent<T>();
                }
                return instance;
            }
        }

        protected virtual void Awake()
        {
            if (!instance)
            {
                // Later copies never replace the first registered one.
                instance = this as T;
            }
        }

        protected virtual void OnDestroy()
        {
            if (ReferenceEquals(instance, this))
            {
                instance = null;
            }
        }
    }
}
