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

        // 表格依 ID 排好, 從 1 開始連續
        static void Load()
        {
            if (rows != null)
                return;

            TextAsset asset = Resources.Load<TextAsset>("Preset/" + typeof(T).Name);
            rows = new List<T>(JsonUtility.FromJson<PresetTable>(asset.text).items);
        }

        #endregion

        #region Query

        /// <summary>
        /// 以 ID 取得一列, 沒有時回傳 null
        /// </summary>
        public static T Find(int id)
        {
            Load();
            return rows.Find(row => row.ID == id);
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
