/*
 * Moves a RectTransform through a small state machine stepped once per frame by Update. It walks
 * in to a random point, idles for one to three seconds, picks another random point, and repeats
 * until its owner sets the state to Leave. Leaving walks straight down off screen at twice the
 * walking speed. It then switches to Exit, which Update ignores, so the leave callback fires once.
 */
using System;
using UnityEngine;

namespace SolroVio
{
    /// <summary>
    /// 客人與柴犬的走動AI：進場、發呆、走動，離開後回呼一次。
    /// </summary>
    public class CustomerAI
    {
        private const float MOVE_SPEED = 150f;     // 走動速度 (單位/秒)
        private const float LEAVE_SPEED = 300f;    // 離開速度
        private const float LEAVE_Y = -800f;       // 走出畫面下方的位置
        private const float IDLE_TIME_MIN = 1f;
        private const float IDLE_TIME_MAX = 3f;

        /// <summary>
        /// This is public so owners can switch it to Leave. InitAIState puts it back to Enter.
        /// </summary>
        public ENUM_CAIState action;

        private RectTransform rectTransform;
        private Action onLeft;
        /// <summary>
        /// The current destination in local coordinates, drawn from ConstData's customer move
        /// ranges.
        /// </summary>
        private Vector3 target;
        /// <summary>
        /// Seconds of idling left, counted down by frame time.
        /// </summary>
        private float idleTime;

        public CustomerAI(RectTransform rectTransform, Action onLeft)
        {
            this.rectTransform = rectTransform;
            this.onLeft = onLeft;
            InitAIState();
        }

        /// 回到進場狀態，走向隨機位置。
        public void InitAIState()
        {
            action = ENUM_CAIState.Enter;
            target = GetRandomTarget();
        }

        public void Update()
        {
            switch (action)
            {
                case ENUM_CAIState.Enter:
                case ENUM_CAIState.Move:
                    if (MoveTo(target, MOVE_SPEED))
                    {
                        action = ENUM_CAIState.Idle;
                        idleTime = Tools.GetRandom(IDLE_TIME_MIN, IDLE_TIME_MAX);
                    }
                    break;

                case ENUM_CAIState.Idle:
                    idleTime -= Time.deltaTime;
                    if (idleTime <= 0f)
                    {
                        target = GetRandomTarget();
                        action = ENUM_CAIState.Move;
                    }
                    break;

                case ENUM_CAIState.Leave:
                    // 往下走出畫面，到了就通知一次。
                    if (MoveTo(new Vector3(rectTransform.localPosition.x, LEAVE_Y), LEAVE_SPEED))
                    {
                        // The state changes to Exit before the callback, so later Update calls
                        // match no case and the callback is not repeated.
                        action = ENUM_CAIState.Exit;
                        onLeft();
                    }
                    break;
            }
        }

        private Vector3 GetRandomTarget()
        {
            float randomX = Tools.GetRandom(ConstData.CUSTOMER_MOVE_RANGE_X.x, ConstData.CUSTOMER_MOVE_RANGE_X.y);
            float randomY = Tools.GetRandom(ConstData.CUSTOMER_MOVE_RANGE_Y.x, ConstData.CUSTOMER_MOVE_RANGE_Y.y);
            return new Vector3(randomX, randomY);
        }

        /// 往目標移動一步，到達時回傳true。
        private bool MoveTo(Vector3 goal, float speed)
        {
            Vector3 pos = rectTransform.localPosition;
            float dx = goal.x - pos.x;
            float dy = goal.y - pos.y;
            float distance = (float)Math.Sqrt(dx * dx + dy * dy);
            float step = speed * Time.deltaTime;

            // At speed 150 and 0.02 s per frame the step is 3. A point 2 units away snaps into
            // place this frame, while a point 30 units away moves 3 units along the unit
            // direction. Snapping prevents overshooting and also avoids dividing by a zero
            // distance.
            if (distance <= step)
            {
                rectTransform.localPosition = goal;
                return true;
            }

            rectTransform.localPosition = new Vector3(pos.x + dx / distance * step, pos.y + dy / distance * step);
            return false;
        }
    }
}
