/*
 * Drives the dog that now and then enters the shop. While valid, it moves through CustomerAI, and
 * after 20 seconds it is told to leave. Setting IsValid starts a fresh stay. A click or a
 * departure hides its object and stops updates, and a click also asks MainManager to play the dog
 * animation.
 */
using UnityEngine;

namespace SolroVio
{
    /// <summary>
    /// 偶爾出現的柴犬：點一下播放動畫後提供看廣告拿貓幣，沒點就會自己離開。
    /// </summary>
    public class ShibaInu : OnClickObject
    {
        private const float STAY_TIME = 20f;    // 停留秒數

        private bool isValid;
        private float stayTime;

        public CustomerAI Movement { get; private set; }

        public bool IsValid
        {
            set
            {
                isValid = value;
                // Resets the stay timer so each appearance gets the full STAY_TIME.
                stayTime = 0f;
            }
        }

        public ShibaInu(GameObject gameObject, int count) : base(gameObject, count)
        {
            Movement = new CustomerAI(RectTransform, OnLeft);
        }

        public override void Update()
        {
            if (!isValid)
                return;

            Movement.Update();

            // 停留時間到了就離開
            stayTime += Time.deltaTime;
            if (stayTime >= STAY_TIME)
            {
                // Set on every frame once time is up, until CustomerAI invokes OnLeft, the
                // callback given to it in the constructor.
                Movement.action = ENUM_CAIState.Leave;
            }
        }

        // 離開或被點後就隱藏, 點不到
        public override void OnClick()
        {
            isValid = false;
            GameObject.SetActive(false);
            MonoInstance<MainManager>.GetInstance().SetAnimationUIType(AnimationTypeUI.Dog);
        }

        private void OnLeft()
        {
            isValid = false;
            GameObject.SetActive(false);
        }
    }
}
