using System;
using System.Collections.Generic;
using UnityEngine;

namespace SolroVio
{
    /// <summary>
    /// 資料表基底: 第一次使用時讀入 Resources/Preset/{類別名}.json, 依 ID 查詢
    /// </summary>
    public class Preset<T> where T : Preset<T>
    {
        public int ID;

        #region Table

        /// <summary>
        /// JSON 外層: {"items":[ {...}, ... ]}
        /// </summary>
        [Serializable]
        public class PresetTable
        {
            public T[] items;
        }

        static List<T> rows;
        static Dictionary<int, T> rowsByID;

        static void Load()
        {
            if (rows != null)
                return;

            rows = new List<T>();
            rowsByID = new Dictionary<int, T>();

            TextAsset asset = Resources.Load<TextAsset>("Preset/" + typeof(T).Name);
            if (asset == null)
            {
                Debug.Log("Preset not found: " + typeof(T).Name);
                return;
            }

            PresetTable table = JsonUtility.FromJson<PresetTable>(asset.text);
            if (table == null || table.items == null)
                return;

            rows.AddRange(table.items);
            // 依 ID 排序
            rows.Sort((a, b) => a.ID.CompareTo(b.ID));
            foreach (T row in rows)
            {
                rowsByID[row.ID] = row;
            }
        }

        #endregion

        #region Query

        /// <summary>
        /// 以 ID 取得一列, 沒有時回傳 null
        /// </summary>
        public static T Find(int id)
        {
            Load();
            T row;
            return rowsByID.TryGetValue(id, out row) ? row : null;
        }

        /// <summary>
        /// 列數
        /// </summary>
        public static int Length
        {
            get
            {
                Load();
                return rows.Count;
            }
        }

        /// <summary>
        /// 依 ID 順序的所有列 (新的 List)
        /// </summary>
        public static List<T> GetAll()
        {
            Load();
            return new List<T>(rows);
        }

        #endregion
    }
}
