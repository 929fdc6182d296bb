/*
 * Turns a press and release of mouse button 0 into page turns. Update records the position on
 * press, and on release it compares the horizontal travel with 100 pixels. Travel past that calls
 * the turnLeft or turnRight listener. IsBlocked is checked on both the press and the release, so
 * nothing happens if a system dialog is open or an ancestor CanvasGroup blocks input.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace SolroVio
{
    /// <summary>
    /// 左右滑動翻頁：往右滑 = 上一頁 (TurnLeft)，往左滑 = 下一頁 (TurnRight)
    /// </summary>
    public class PageTurning : MonoBehaviour
    {
        // 判定為滑動的水平距離 (px)
        private const float SWIPE_DISTANCE = 100f;

        private UnityAction turnLeft;
        private UnityAction turnRight;

        private bool isPressed;
        private Vector3 pressPosition;

        public void AddListenerTurnLeft(UnityAction call)
        {
            // Delegates combine with +=, so several listeners can be added and all of them run in
            // the order they were added.
            turnLeft += call;
        }

        public void AddListenerTurnRight(UnityAction call)
        {
            turnRight += call;
        }

        private void OnDisable()
        {
            // 面板關閉時放棄進行中的滑動
            isPressed = false;
        }

        private void Update()
        {
            if (Input.GetMouseButtonDown(0))
            {
                // 對話框開著或面板不接受輸入時不翻頁 (對話框的確認會用到目前這一頁)
                if (IsBlocked())
                    return;

                isPressed = true;
                pressPosition = Input.mousePosition;
                return;
            }

            if (!isPressed || !Input.GetMouseButtonUp(0))
                return;

            isPressed = false;
            if (IsBlocked())
                return;

            float moveX = Input.mousePosition.x - pressPosition.x;

            // A press at x = 300 released at x = 450 gives 150 > 100, a rightward swipe that calls
            // turnLeft (the previous page); a release at 220 gives -80, inside the dead zone, so
            // nothing happens.
            if (moveX > SWIPE_DISTANCE)
            {
                turnLeft();
            }
            else if (moveX < -SWIPE_DISTANCE)
            {
                turnRight();
            }
        }

        private bool IsBlocked()
        {
            if (MonoInstance<GameManager>.GetInstance().IsSystemUIOpen())
                return true;

            // The loop walks from this object up to the root, and any CanvasGroup on the way that
            // is not interactable or does not block raycasts stops the swipe.
            for (Transform t = transform; t != null; t = t.parent)
            {
                CanvasGroup group;
                if (t.gameObject.TryGetComponent(out group) && (!group.interactable || !group.blocksRaycasts))
                    return true;
            }
            return false;
        }
    }
}
