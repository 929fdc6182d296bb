/*
 * Builds one list element per achievement preset under the scroll content, wraps each in an
 * AchievementItem, and keeps them refreshed and ordered. Initialize runs an offline login check
 * first. The list is still empty then, so that check only updates the saved login data and clears
 * the top bar's receive mark. Each Show refreshes every item, then re-sorts them and reorders the
 * hierarchy to match. A login check that finds a new calendar day adds to the cumulative login
 * days, saves them, and refreshes the mark and the items.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

namespace SolroVio
{
    public class AchievementUI : IUserInterface
    {
        private GameObject elementPrefab;
        private Transform content;

        /// <summary>
        /// Kept in the same order as the content's children after each Sort.
        /// </summary>
        private List<AchievementItem> items = new List<AchievementItem>();

        public override void Initialize(GameObject canvas)
        {
            rootUI = canvas.transform.Find("AchievementUI").gameObject;
            content = rootUI.transform.Find("UIGroup/ScrollRect/Content");
            elementPrefab = Resources.Load<GameObject>("Prefab/AchElement");

            CheckLoginTime(CheckLoginMode.Offline);

            LoadData();
            SetBGCloseButton();
            Hide(false);
        }

        public override void Show(bool FadeIn = false, bool moveUp =false)
        {
            base.Show(FadeIn, moveUp);

            UpdateData();
            Sort();
        }

        private void LoadData()
        {
            // Preset IDs are assumed to run from 1 to Length; each element's GameObject is named
            // after its ID.
            for (int i=0; i<Preset<AchievementPreset>.Length; i++)
            {
                int id = i+1;
                Transform tf = UnityEngine.Object.Instantiate(elementPrefab).transform;
                tf.SetParent(content);
                // SetParent keeps world scale by default, so the local scale is reset to one under
                // the content.
                tf.localScale = Vector3.one;
                tf.gameObject.name = id.ToString();

                items.Add(new AchievementItem(tf, Preset<AchievementPreset>.Find(id)));
            }
        }

        public void UpdateData()
        {
            for(int i=0; i<items.Count; i++)
            {
                items[i].Update();
            }
        }

        public void Sort()
        {
            items.Sort((AchievementItem x, AchievementItem y) =>
            {
                // Received items come first, then items in ascending ID order. Each CompareTo
                // returns -1, 0 or 1, so the factor 3 lets the received flag outweigh the ID. For
                // example, received x against unreceived y gives -3 plus at most 1, so x stays
                // first.
                return (y.IsReceived.CompareTo(x.IsReceived)) * 3 + (x.Preset.ID.CompareTo(y.Preset.ID));
            });

            for(int i=0; i<items.Count; i++)
            {
                // Copies the sorted list order into the sibling order, so the scroll view shows
                // the sorted order.
                items[i].Transform.SetSiblingIndex(i);
            }
        }

        public void CheckAchievementItemAllReceived()
        {
            // The top bar mark is shown when at least one item is complete but not yet received.
            List<AchievementItem> achievementItems = items.FindAll(x =>
            {
                return x.CheckComplete() && !x.IsReceived;
            });

            Core.GetUI<TopUI>().SetAchievementCanReceiveMark(achievementItems.Count != 0);
        }

        public void CheckLoginTime(CheckLoginMode mode)
        {
            GameManager gameManager = MonoInstance<GameManager>.GetInstance();
            DateTime previousDateTime = gameManager.SaveSystem.PreviousLoginTime;
            DateTime nowDateTime = DateTime.Now;

            TimeSpan timeSpan = nowDateTime - previousDateTime;
            // A current time before the saved login time counts nothing and leaves the saved time
            // unchanged.
            if (timeSpan.Ticks < 0)
                return;

            int yearDiff = nowDateTime.Year - previousDateTime.Year;
            int monthDiff = nowDateTime.Month - previousDateTime.Month;
            int dayDiff = nowDateTime.Day - previousDateTime.Day;

            // Because now is not earlier than the previous time, this is true exactly when the
            // calendar date has moved forward. For example, Dec 31 to Jan 1 passes through
            // yearDiff.
            if (yearDiff > 0 || monthDiff > 0 || dayDiff > 0)
            {
                gameManager.SaveSystem.SavePreviousLoginTime();

                int addDay = 1;
                switch(mode)
                {
                    case CheckLoginMode.Online:
                        // Online mode rounds elapsed whole days up. For example, 36 hours gives
                        // 1.5, which becomes 2. An 8-hour gap that crosses midnight gives 1.
                        addDay = Mathf.CeilToInt(timeSpan.Ticks / (1f * TimeSpan.TicksPerDay));
                        break;
                    case CheckLoginMode.Offline:
                        addDay = 1;
                        break;
                }

                gameManager.SaveSystem.CumulativeLoginDays += addDay;
                gameManager.SaveSystem.SaveCumulativeLoginDays();

                CheckAchievementItemAllReceived();
                UpdateData();
            }
        }

        public void CheckLoginTime_OffLine()
        {
            GameManager gameManager = MonoInstance<GameManager>.GetInstance();
            DateTime previousDateTime = gameManager.SaveSystem.PreviousLoginTime;
            DateTime nowDateTime = DateTime.Now;

            // Counts a new day whenever the date has moved forward; a clock set back counts nothing.
            if (nowDateTime.Date > previousDateTime.Date)
            {
                gameManager.SaveSystem.SavePreviousLoginTime();
                gameManager.SaveSystem.CumulativeLoginDays += 1;
                gameManager.SaveSystem.SaveCumulativeLoginDays();

                CheckAchievementItemAllReceived();
                UpdateData();
            }
        }
    }
}
