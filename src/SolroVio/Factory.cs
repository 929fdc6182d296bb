/*
 * Builds customers for the main scene and supplies the main scene's clerk skills, on top of the
 * tutorial factory. CreateCustomer looks up the customer preset and picks the prefab whose name is
 * the preset ID. It takes an instance from the scene's object pool, places it under the
 * click-object canvas and scales it by height. GetClerkSkill pairs an action that adds args[0] to
 * a counter with a reset action that restores a fixed default, and sends every other skill type to
 * the base factory. Both methods hide the base ones with new, so callers holding a
 * Tutorial.Factory reference still reach the base versions.
 */
using System;
using UnityEngine;

namespace SolroVio
{
    /// <summary>
    /// 主場景用的Factory：客人與幫手技能改指向主場景的類別，並加上技能圖示。
    /// </summary>
    public class Factory : SolroVio.Tutorial.Factory
    {
        public new Customer CreateCustomer(int id)
        {
            // Id 0 stands for no customer, so null comes back before any lookup is made.
            if (id == 0)
            {
                return null;
            }
            CustomerSystem customerSystem = Core.GetSystem<CustomerSystem>();
            CustomerPreset preset = Preset<CustomerPreset>.Find(id);
            if (preset == null) return null;
            // The prefab is matched by name, so preset 12 needs a prefab named exactly "12"; with
            // no match the method returns null.
            GameObject customerPrefab = customerSystem.CustomerPrefabs.Find(x => x.name.Equals(preset.ID.ToString()));
            if (!customerPrefab)
            {
                return null;
            }

            // Pooled objects keep their old transform and name, which is why the name, parent,
            // position and rotation are all set again below.
            GameObject customerObj = Singleton<ObjectPooler>.Instance.GetObjectFromPool(customerPrefab);
            customerObj.name = preset.ID.ToString();
            customerObj.transform.SetParent(Core.GetUI<ClickObjectUI>().CanvasRoot);
            customerObj.transform.localPosition = ConstData.CUSTOMER_SPAWN_POSITION;
            customerObj.transform.localRotation = Quaternion.identity;
            // The scale is set last because InitScale reads the world position, and that position
            // only becomes valid after the parent and local position are set.
            InitScale(customerObj);

            Customer customer = new Customer(preset, customerObj, 1);
            return customer;
        }

        private void InitScale(GameObject customerObj)
        {
            // Lower objects come out larger: a world y of -2 gives 1 + 0.2 = 1.2, and a y of 3
            // gives 1 - 0.3 = 0.7.
            float scale = 1f + customerObj.transform.position.y * -0.1f;
            Vector3 vector = new Vector3(scale, scale);
            customerObj.transform.localScale = vector;
        }

        public Sprite GetClerkSkillSprite(ClerkSkillType type)
        {
            // The path is built from the enum member name, so BossAppear loads Skill_BossAppear
            // from a Resources folder; if the asset is missing, Resources.Load returns null.
            string path = $"Art/UI/BaseUI/004_Clerk/Skill_{type}";
            Sprite sprite = Resources.Load<Sprite>(path);
            return sprite;
        }

        #region Clerk Skill - 幫手技能池

        /// <summary>
        /// The four types handled here read args[0] only when the skill's action runs, so a caller
        /// must pass at least one value for them.
        /// </summary>
        public new Skill GetClerkSkill(ClerkSkillType type, params int[] args)
        {
            Action skillCondition, resetSkillCondition;

            switch (type)
            {
                case ClerkSkillType.OffLineCustomer://小幫手

                    //離線累積顧客數提升
                    skillCondition = () =>
                    {
                        // The skill adds to the current value, so applying it twice stacks; the
                        // reset sets the default 10 again rather than subtracting.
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

                case ClerkSkillType.BossAppear:
                    //提升貓爪老闆出現的機率
                    skillCondition = () =>
                    {
                        Core.GetUI<ClickObjectUI>().BossAppearClickCount += args[0];
                        // The count is recomputed right away so the raised value affects the
                        // current tally.
                        Core.GetUI<ClickObjectUI>().RefreshBossClickCount();//因為這次進帳 需立即計算
                    };
                    resetSkillCondition = () =>
                    {
                        Core.GetUI<ClickObjectUI>().BossAppearClickCount = 15;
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
                    // 紙箱與口才只動到兩個場景共用的系統, 和教學的Factory相同
                    return base.GetClerkSkill(type, args);
            }
            return new Skill(skillCondition, resetSkillCondition);
        }

        #endregion -Clerk Skill
    }
}
