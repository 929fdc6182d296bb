/*
 * Holds one static slot per type T. An object stores itself with SetMonoInstance, and GetInstance
 * returns whatever is stored. OnDestroy clears the slot only when the object being destroyed is
 * the one stored, so a newer instance that registered earlier is kept.
 */
using UnityEngine;

namespace SolroVio
{
    /// <summary>
    /// 場景中的單一實體 : 由實體自己呼叫 SetMonoInstance 註冊, 物件銷毀時忘掉
    /// </summary>
    public class MonoInstance<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T instance;

        public static T GetInstance()
        {
            return instance;
        }

        protected void SetMonoInstance(T setInstance)
        {
            instance = setInstance;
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
