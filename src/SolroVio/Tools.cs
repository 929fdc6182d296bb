/*
 * Shared helpers: random numbers, clerk affection levels, time-window checks on "HH:mm" strings,
 * and whether a clerk outfit's affection is full.
 */
using System;

namespace SolroVio
{
    /// <summary>
    /// 共用工具
    /// </summary>
    public static class Tools
    {
        /// <summary>
        /// 每一級好感度需要的經驗
        /// </summary>
        private const int LOVE_EXP_PER_LEVEL = 100;

        private const int LOVE_MAX_LEVEL = 5;

        /// <summary>
        /// [min, max) 的亂數
        /// </summary>
        public static int GetRandom(int min, int max)
        {
            // Unity's integer Range excludes max; the float overload includes both ends.
            return UnityEngine.Random.Range(min, max);
        }

        public static float GetRandom(float min, float max)
        {
            return UnityEngine.Random.Range(min, max);
        }

        /// <summary>
        /// 整理好感度等級與經驗 (溢出的經驗進位), 回傳好感度條的比例
        /// </summary>
        public static float GetClerkLoveRate(float currentFill, ref int exp, ref int level)
        {
            // Turns surplus exp into levels: level 1 with 250 exp becomes level 3 with 50 and
            // returns 0.5.
            while (level < LOVE_MAX_LEVEL && exp >= LOVE_EXP_PER_LEVEL)
            {
                exp -= LOVE_EXP_PER_LEVEL;
                level++;
            }

            // 滿級 : 經驗固定為滿
            if (level >= LOVE_MAX_LEVEL)
            {
                // At the cap, exp is pinned to 100 so the bar reads full; level 4 with 130 becomes
                // level 5 and returns 1.
                level = LOVE_MAX_LEVEL;
                exp = LOVE_EXP_PER_LEVEL;
                return 1f;
            }

            return (float)exp / LOVE_EXP_PER_LEVEL;
        }

        /// <summary>
        /// now 是否在 "HH:mm" 的 start 與 end 之間 ("24:00" 為一天的結束)
        /// </summary>
        public static bool IsInTime(TimeSpan now, string start, string end)
        {
            TimeSpan startTime = ParseTime(start);
            TimeSpan endTime = ParseTime(end);

            // Equal start and end give an empty window. A start after the end wraps past midnight:
            // 22:00 to 02:00 includes 23:00 and 01:00 but not 12:00.
            if (startTime <= endTime)
            {
                return now >= startTime && now < endTime;
            }
            // 跨過午夜的時段
            return now >= startTime || now < endTime;
        }

        /// <summary>
        /// 店員這套衣服的好感度是否已滿
        /// </summary>
        public static bool IsClerkLoveExpFull(int clerkID, int clothIndex)
        {
            ClerksData data = MonoInstance<GameManager>.GetInstance().SaveSystem.clerksData[clerkID - 1];
            int exp = data.LoveExps[clothIndex];
            int level = data.LoveLevels[clothIndex];
            // Works on local copies, so the saved values are not changed.
            GetClerkLoveRate(0f, ref exp, ref level);
            return level >= LOVE_MAX_LEVEL;
        }

        private static TimeSpan ParseTime(string time)
        {
            string[] parts = time.Trim().Split(':');
            // "24:00" parses to one full day, which every time of day is below. Non-numeric parts
            // or a missing colon make it throw.
            return new TimeSpan(int.Parse(parts[0]), int.Parse(parts[1]), 0);
        }
    }
}
