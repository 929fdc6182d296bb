/*
 * Wraps a clerk skill as two delegates: Launch runs the effect and Release runs the action that
 * undoes it, with no state kept between calls.
 */
using System;

namespace SolroVio
{
    /// <summary>
    /// 店員技能：發動時執行效果，解除時還原數值
    /// </summary>
    public class Skill
    {
        private Action skillCondition;
        private Action resetSkillCondition;

        public Skill(Action skillCondition, Action resetSkillCondition)
        {
            this.skillCondition = skillCondition;
            this.resetSkillCondition = resetSkillCondition;
        }

        // 發動技能 (連續呼叫會疊加)
        public void Launch()
        {
            // Nothing blocks repeated calls, so the effect applies once per call.
            skillCondition();
        }

        // 解除技能
        public void Release()
        {
            resetSkillCondition();
        }
    }
}
