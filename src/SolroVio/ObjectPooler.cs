/*
 * Keeps one list of instances per prefab, keyed by the prefab reference. Register fills a pool
 * ahead of time with inactive copies, and GetObjectFromPool hands out the first inactive copy or
 * makes a new one. ReturnToPool only deactivates the object, so whether an object is free depends
 * solely on its active flag.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SolroVio
{
    /// <summary>
    /// 物件池 (每個場景一個) : 每個 prefab 一個清單
    /// </summary>
    public class ObjectPooler : Singleton<ObjectPooler>
    {
        private readonly Dictionary<GameObject, List<GameObject>> pools = new Dictionary<GameObject, List<GameObject>>();

        /// <summary>
        /// 登記 prefab 並預先產生 count 個不啟用的複本
        /// </summary>
        public void Register(GameObject prefab, int count)
        {
            // Unity's bool test makes a null or destroyed prefab do nothing here.
            if (!prefab) return;

            List<GameObject> pool = GetPool(prefab);
            for (int i = 0; i < count; i++)
            {
                GameObject obj = Instantiate(prefab);
                obj.SetActive(false);
                pool.Add(obj);
            }
        }

        /// <summary>
        /// 取出一個不啟用的複本, 沒有就新建, 回傳前啟用
        /// </summary>
        public GameObject GetObjectFromPool(GameObject prefab)
        {
            List<GameObject> pool = GetPool(prefab);
            // The scan is linear, and any object deactivated by other code also counts as free and
            // can be handed out.
            for (int i = 0; i < pool.Count; i++)
            {
                if (!pool[i].activeSelf)
                {
                    pool[i].SetActive(true);
                    return pool[i];
                }
            }

            // The pool has no upper limit: when all five copies are active, a sixth is created and
            // kept.
            GameObject newObj = Instantiate(prefab);
            newObj.SetActive(true);
            pool.Add(newObj);
            return newObj;
        }

        /// <summary>
        /// 放回池中 (不啟用)
        /// </summary>
        public void ReturnToPool(GameObject obj)
        {
            // The pool dictionary is not consulted, so any object passed here is simply
            // deactivated.
            obj.SetActive(false);
        }

        private List<GameObject> GetPool(GameObject prefab)
        {
            List<GameObject> pool;
            if (!pools.TryGetValue(prefab, out pool))
            {
                pool = new List<GameObject>();
                pools.Add(prefab, pool);
            }
            return pool;
        }
    }
}
