/*
 * Builds runtime objects and answers progress questions from save data. It spawns pooled customer
 * views from presets, loads decoration and reward sprites from Resources, and maps reward types to
 * display names. Achievement tasks and clerk skills come back as delegates that read or change
 * shared game state only when invoked later. Decoration conditions and task checks query the save
 * data on the GameManager instance when they are evaluated, so their answers follow the player's
 * current progress. Each clerk skill pairs an apply action with a reset action that writes fixed
 * default values back.
 */
using System;
using UnityEngine.Events;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace SolroVio.Tutorial
{
    public class Factory
    {
        /// <summary>
        /// Returns null when id is 0, when no CustomerPreset has that id, or when no prefab's name
        /// equals the preset ID as text. Otherwise it takes an instance from the pool, names it,
        /// parents it under the ClickObjectUI canvas root, places it at the spawn point, and wraps
        /// it in a Customer.
        /// </summary>
        public Customer CreateCustomer(int id)
        {
            if (id == 0)
            {
                return null;                
            }
            CustomerSystem customerSystem = Core.GetSystem<CustomerSystem>();
            CustomerPreset preset = Preset<CustomerPreset>.Find(id);
            if (preset == null) return null;
            // Prefabs are matched by exact name, so a preset with ID 7 needs a prefab named "7".
            GameObject customerPrefab = customerSystem.CustomerPrefabs.Find(x => x.name.Equals(preset.ID.ToString()));
            if (!customerPrefab)
            {
                return null;
            }
            
            GameObject customerObj = Singleton<ObjectPooler>.Instance.GetObjectFromPool(customerPrefab);
            // The instance is named with the same ID text that was used to match the prefab above.
            customerObj.name = preset.ID.ToString();
            customerObj.transform.SetParent(Core.GetUI<ClickObjectUI>().CanvasRoot);
            customerObj.transform.localPosition = ConstData.CUSTOMER_SPAWN_POSITION;
            customerObj.transform.localRotation = Quaternion.identity;
            // Must run after the position is set, because the scale is derived from the
            // transform's resulting world y.
            InitScale(customerObj);

            Customer customer = new Customer(preset, customerObj, 1);
            return customer;
        }
        public Sprite GetDecorationSprite(string fileName)
        {
            // The path is relative to a Resources folder; Resources.Load returns null when no
            // sprite exists there.
            string path = $"Art/Background/{fileName}";
            Sprite decorationSprite = Resources.Load<Sprite>(path);
            return decorationSprite;
        }
        public Clerk GetClerk(int id)
        {
            // The preset returned by Find goes straight into the Clerk constructor without being
            // checked.
            ClerkPreset preset = Preset<ClerkPreset>.Find(id);
            Clerk clerk = new Clerk(preset);
            return clerk;
        }
        private void InitScale(GameObject customerObj)
        {
            // Scale shrinks by 0.1 per world unit of height: y = 2 gives 0.8, y = -1 gives 1.1,
            // and y = 10 gives 0.
            float scale = 1f + customerObj.transform.position.y * -0.1f;
            // The two-argument Vector3 constructor sets z to 0.
            Vector3 vector = new Vector3(scale, scale);
            customerObj.transform.localScale = vector;
        }
        /// <summary>
        /// A level of 0 means no requirement and always passes; otherwise the player's level must
        /// reach it, so 3 passes at player level 3 or above.
        /// </summary>
        public bool GetDecorationCondition_PlayerLevel(int level)
        {
            if (level == 0) return true; 
            return MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.Level >= level;
        }
        /// <summary>
        /// Same rule as the player-level check, applied to HPLevel.
        /// </summary>
        public bool GetDecorationCondition_Physical(int level)
        {
            if (level == 0) return true;          
            return MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.HPLevel >= level;
        }
        /// <summary>
        /// Same rule as the player-level check, applied to EloquenceLevel.
        /// </summary>
        public bool GetDecorationCondition_Eloquence(int level)
        {
            if (level == 0) return true;          
            return MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.EloquenceLevel >= level;
        }
        /// <summary>
        /// Same rule as the player-level check, applied to ApologizeLevel.
        /// </summary>
        public bool GetDecorationCondition_Excuse(int level)
        {
            if (level == 0) return true;          
            return MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.ApologizeLevel >= level;
        }
        /// <summary>
        /// Expects "customerID-count". For example, "4-20" passes once customer 4 has at least 20
        /// clicks. Empty text, or either part failing to parse as an int, leaves the decoration
        /// unlocked.
        /// </summary>
        public bool GetDecorationCondition_ClickCount(string clickCountData)
        {
            if (string.IsNullOrEmpty(clickCountData))
            {
                return true;  //沒給條件的都不能被鎖
            }
            // The text must contain a '-'; with none, Split returns one element and reading
            // split[1] throws.
            string[] split = clickCountData.Split('-');
            int customerID = 0;
            string id = split[0].Trim();
            if (!int.TryParse(id, out customerID))
            {
                return true;
            }
            int count = 0;
            string countText = split[1].Trim();
            if (!int.TryParse(countText, out count))
            {
                return true;
            }

            // Customer IDs are 1-based while the save array is 0-based, so ID 1 reads index 0. An
            // ID of 0, or one past the array length, throws.
            int index = customerID - 1;
            ClickCountData clickCount = MonoInstance<GameManager>.GetInstance().SaveSystem.ClickCountData[index];
            return clickCount.ClickCount >= count;
        }
        /// <summary>
        /// Each case wraps a closure that captures comparison and rereads the save data every time
        /// the check runs. Counter-based tasks compare a total, or a number of nonzero entries,
        /// against that threshold.
        /// </summary>
        public TaskCheck GetTaskCheck(AchievementTask task, int comparison = 0)
        {
            switch (task)
            {
                case AchievementTask.Login:

                    return new TaskCheck(() => {
                        return MonoInstance<GameManager>.GetInstance().SaveSystem.CumulativeLoginDays >= comparison;
                    });
                case AchievementTask.Click:

                    return new TaskCheck(() => {
                        // Total clicks summed across every customer entry.
                        int countAll = 0;
                        ClickCountData[] clickCountData = MonoInstance<GameManager>.GetInstance().SaveSystem.ClickCountData;
                        for (int i = 0; i < clickCountData.Length ; i++)
                        {
                            countAll += clickCountData[i].ClickCount;
                        }

                       
                        return countAll >= comparison;
                    });
                case AchievementTask.Defeat:
                    return new TaskCheck(() => {
                        // Total defeats summed across every boss entry.
                        int countAll = 0;
                        DefeatCountData[] defeatCountData = MonoInstance<GameManager>.GetInstance().SaveSystem.DefeatCountData;
                        for (int i = 0; i < defeatCountData.Length ; i++)
                        {
                            countAll += defeatCountData[i].DefeatCount;
                        }
                        return countAll >= comparison;
                    });
                case AchievementTask.Power:
                    return new TaskCheck(() => {
                        int level = MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.HPLevel;
                        return level >= comparison;
                    });
                case AchievementTask.Eloquence:
                    return new TaskCheck(() => {
                        int level = MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.EloquenceLevel;
                        return level >= comparison;
                    });
                case AchievementTask.Apologize:
                    return new TaskCheck(() => {
                        int level = MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.ApologizeLevel;
                        return level >= comparison;
                    });
                // Counts customers clicked at least once: click counts of 5, 0 and 2 give 2.
                case AchievementTask.CustomerCollection:
                    return new TaskCheck(() => {
                        int total = 0;
                        ClickCountData[] clickCountData = MonoInstance<GameManager>.GetInstance().SaveSystem.ClickCountData;
                        for (int i = 0; i < clickCountData.Length ; i++)
                        {
                            total += clickCountData[i].ClickCount != 0 ? 1 : 0;
                        }
                        return total >= comparison;
                    });
                case AchievementTask.ClerkCollection:
                    return new TaskCheck(() => {
                        int total = 0;
                        ClerksData[] clerksData = MonoInstance<GameManager>.GetInstance().SaveSystem.clerksData;
                        for (int i = 0; i < clerksData.Length ; i++)
                        {
                            total += clerksData[i].HasClerk ? 1 : 0;
                        }
                        return total >= comparison;
                    });
                // Counts bosses defeated at least once, using the same nonzero test as customer
                // collection.
                case AchievementTask.BossCollection:
                    return new TaskCheck(() => {
                        int total = 0;
                        DefeatCountData[] defeatCountData = MonoInstance<GameManager>.GetInstance().SaveSystem.DefeatCountData;
                        for (int i = 0; i < defeatCountData.Length ; i++)
                        {
                            total += defeatCountData[i].DefeatCount != 0 ? 1 : 0;
                        }
                        return total >= comparison;
                    });
                case AchievementTask.DecorationCollection:
                    return new TaskCheck(() => {
                        int total = 0;
                        DecorationData[] decorationData = MonoInstance<GameManager>.GetInstance().SaveSystem.DecorationData;
                        for (int i = 0; i < decorationData.Length ; i++)
                        {
                            total += decorationData[i].IsHas ? 1 : 0;
                        }
                        return total >= comparison;
                    });
                // Flag-based tasks ignore comparison and return the saved flag directly.
                case AchievementTask.ExploreEasterEgg:
                    return new TaskCheck(() => {
                        return MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.IsExploredEasterEgg;
                    });
                case AchievementTask.CareForUs:
                    return new TaskCheck(() => {
                        return MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.IsCaredForUs;
                    });
                // Unlisted tasks get a check that never completes.
                default:
                    return new TaskCheck(() => { return false; });
            }
        }

        /// <summary>
        /// Maps a reward to a file in the shop art folder. CatCoin and Exp also resize the passed
        /// image's RectTransform, so image must be non-null for those two types. Other types leave
        /// the image untouched, and unlisted types return null before any load.
        /// </summary>
        public Sprite GetRewardSprite(RewardType reward, Image image)
        {
            string filename;
            switch (reward)
            {
                case RewardType.MiddleMoney:
                    filename = "Coin_Medium";
                    break;
                case RewardType.BigMoney:
                    filename = "Coin_Big";
                    break;
                case RewardType.Cake:
                    filename = "goods_03";
                    break;
                case RewardType.CatCoin:
                    image.rectTransform.sizeDelta = new Vector2(38, 38);
                    filename = "money";
                    break;
                case RewardType.CoffeeBean:
                    filename = "goods_02";
                    break;
                case RewardType.Exp:
                    
                    image.rectTransform.sizeDelta = new Vector2(78, 78);
                    filename = "EXP";
                    break;
                case RewardType.Kanban:
                    filename = "goods_01";
                    break;
                case RewardType.Exp_Large:
                    filename = "Exp_Large";
                    break;
                case RewardType.Exp_Small:
                    filename = "Exp_Small";
                    break;
                default:
                    return null;
            }
            string path = $"Art/UI/BaseUI/006_Shop/{filename}";
            Sprite sprite = Resources.Load<Sprite>(path);
            return sprite;
        }

        /// <summary>
        /// Currency and experience rewards use fixed labels. Kanban, CoffeeBean and Cake use the
        /// names of ItemPreset 1, 2 and 3. Any other value falls back to the enum member's name, so
        /// RewardType.Null gives "Null".
        /// </summary>
        public string GetRewardName(RewardType reward)
        {
            switch (reward)
            {
                case RewardType.MiddleMoney:
                    return "銀幣(中)";
                case RewardType.BigMoney:
                    return "銀幣(大)";
                case RewardType.Kanban:
                    //看板
                    return Preset<ItemPreset>.Find(1).name;
                case RewardType.Exp:
                    return "經驗值";
                case RewardType.CoffeeBean:
                    return Preset<ItemPreset>.Find(2).name;
                case RewardType.Cake:
                    return Preset<ItemPreset>.Find(3).name;
                case RewardType.CatCoin:
                    return "貓幣";
                case RewardType.Exp_Small:
                        return "Exp*3";
                    case RewardType.Exp_Large:
                        return "Exp*10";
                default:
                    return reward.ToString();
            }
        }

        #region Clerk Skill - 幫手技能池


        /// <summary>
        /// args is read only when the apply action runs, so args[0] must exist by then;
        /// CartonAppear also needs args[1]. Apply adds to the current value, so applying twice
        /// stacks. Reset writes a fixed default rather than the value from before apply:
        /// OffLineCustomer with args {5} takes 10 to 15, and reset returns it to 10.
        /// </summary>
        public Skill GetClerkSkill(ClerkSkillType type, params int[] args)
        {
            // Every branch, including the default, assigns both actions, which definite assignment
            // requires before the Skill is built.
            Action skillCondition, resetSkillCondition;


            switch (type)
            {
                case ClerkSkillType.OffLineCustomer://小幫手

                    //離線累積顧客數提升
                    skillCondition = () =>
                    {
                        Core.GetUI<ClickObjectUI>().MaxCustomerCount_OffLine += args[0];
                    };

                    resetSkillCondition = () =>
                    {
                        Core.GetUI<ClickObjectUI>().MaxCustomerCount_OffLine = 10;
                    };
                    break;


                case ClerkSkillType.ClickAddCustomer://小幫手


                    //點一次新增顧客數量提升
                    skillCondition = () =>
                    {
                        Core.GetUI<BottomUI>().ButtonClickCount += args[0];
                    };

                    resetSkillCondition = () =>
                    {
                        Core.GetUI<BottomUI>().ButtonClickCount = 20;
                    };
                    break;

                case ClerkSkillType.CartonAppear://小幫手

                    //放貓牌的時間頻率提升
                    skillCondition = () =>
                    {
                        // Passes two values, args[0] and args[1], while reset restores the x and y
                        // of the constant cycle-time pair.
                        Core.GetSystem<TimeSystem>().AddCartonRandomCycleTime(args[0], args[1]);
                    };
                    resetSkillCondition = () =>
                    {
                        Core.GetSystem<TimeSystem>().SetCartonRandomCycleTime(ConstData.AUTO_ADD_CARTON_RANDOM_CYCLE_TIME.x, ConstData.AUTO_ADD_CARTON_RANDOM_CYCLE_TIME.y);
                    };

                    break;
                case ClerkSkillType.BossAppear:
                    //提升貓爪老闆出現的機率
                    skillCondition = () =>
                    {
                        Core.GetUI<ClickObjectUI>().BossAppearClickCount += args[0];
                        Core.GetUI<ClickObjectUI>().RefreshBossClickCount();//因為這次進帳 需立即計算
                    };
                    resetSkillCondition = () =>
                    {
                        Core.GetUI<ClickObjectUI>().BossAppearClickCount = 15;
                    };

                    break;
                case ClerkSkillType.EloquenceAttack:
                    //提升能言的攻擊力
                    skillCondition = () =>
                    {
                        Core.GetSystem<TrainingSystem>().EloquenceAtkBuff += args[0];
                    };
                    resetSkillCondition = () =>
                    {
                        Core.GetSystem<TrainingSystem>().EloquenceAtkBuff = 0;
                    };

                    break;

                case ClerkSkillType.OnLineCustomer://小幫手

                    //線上累積顧客數提升
                    skillCondition = () =>
                    {
                        Core.GetUI<ClickObjectUI>().MaxCustomerCount_OnLine += args[0];
                    };

                    resetSkillCondition = () =>
                    {
                        Core.GetUI<ClickObjectUI>().MaxCustomerCount_OnLine = 10;
                    };

                    break;
                default:
                    // Unlisted skill types get no-op actions, so applying or resetting them
                    // changes nothing.
                    skillCondition = () =>
                    {
                    };
                    resetSkillCondition = () =>
                    {
                    };
                    break;
            }
            return new Skill(skillCondition, resetSkillCondition);
        }


        #endregion -Clerk Skill
    }
}
