using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SolroVio
{
    /// <summary>
    /// 成就列表中的一列 (Prefab/AchElement)：顯示條件、領取獎勵並記錄已領取
    /// </summary>
    public class AchievementItem
    {
        public Transform Transform { get; private set; }
        public AchievementPreset Preset { get; private set; }
        public bool IsReceived { get; private set; }

        private Button receiveButton;
        private Text receiveText;
        private GameObject received;

        private TaskCheck taskCheck;
        private RewardType reward;

        private string SaveKey
        {
            get { return $"Achievement_{Preset.ID}IsReceived"; }
        }

        public AchievementItem(Transform transform, AchievementPreset preset)
        {
            Transform = transform;
            Preset = preset;

            transform.Find("Title").GetComponent<Text>().text = preset.title;
            transform.Find("Description").GetComponent<Text>().text = preset.description;
            receiveButton = transform.Find("ReceiveBtn").GetComponent<Button>();
            receiveText = receiveButton.transform.Find("Text").GetComponent<Text>();
            received = transform.Find("Received").gameObject;

            // 無法解析的任務名稱交給 GetTaskCheck 的 default (永遠不會達成)
            AchievementTask task = preset.task.ToEnum((AchievementTask)(-1));
            taskCheck = MonoInstance<MainManager>.GetInstance().Factory.GetTaskCheck(task, preset.target);
            reward = preset.reward.ToEnum(RewardType.Null);

            IsReceived = ES3.Load<bool>(SaveKey, false);

            receiveButton.onClick.AddListener(OnClickReceive);

            Update();
        }

        /// <summary>
        /// 依存檔刷新文字與按鈕
        /// </summary>
        public void Update()
        {
            bool complete = CheckComplete();
            receiveButton.gameObject.SetActive(!IsReceived);
            receiveButton.interactable = complete;
            receiveText.text = complete ? "領取" : "未達成";
            received.SetActive(IsReceived);
        }

        public bool CheckComplete()
        {
            return taskCheck.Check();
        }

        private void OnClickReceive()
        {
            MonoInstance<MainManager>.GetInstance().GetReward(reward, Preset.count);

            IsReceived = true;
            ES3.Save<bool>(SaveKey, IsReceived);

            Singleton<AudioController>.Instance.PlayOneShot("SE06");

            Update();
            Core.GetUI<AchievementUI>().CheckAchievementItemAllReceived();
        }
    }
}
