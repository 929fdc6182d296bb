/*
 * A walking customer in the tutorial shop. Each frame, Update moves it through its CustomerAI and
 * rescales it by height. Only the first click counts: it pays money and exp, adds one to the visit
 * count, notifies the tutorial and sends the AI to leave. When the AI reports that it has left,
 * OnLeft removes the customer from CustomerSystem and from the saved list of present customers,
 * then returns its object to the pool.
 */
using UnityEngine;

namespace SolroVio.Tutorial
{
    /// <summary>
    /// 店內的客人：點一下給金錢和經驗，然後離開。
    /// </summary>
    public class Customer : OnClickObject
    {
        private CustomerPreset preset;

        // 已服務過 (按住時每個frame都會呼叫OnClick)
        private bool isServed;

        public CustomerAI Movement { get; private set; }

        public Customer(CustomerPreset preset, GameObject gameObject, int count) : base(gameObject, count)
        {
            this.preset = preset;
            Movement = new CustomerAI(RectTransform, OnLeft);
        }

        public override void Update()
        {
            Movement.Update();
            UpdateScale();
        }

        public override void OnClick()
        {
            if (isServed)
                return;

            isServed = true;

            SaveSystem saveSystem = MonoInstance<GameManager>.GetInstance().SaveSystem;
            saveSystem.AddMoney(preset.money);
            saveSystem.AddExp(preset.exp);

            // 圖鑑用的來店次數
            ClickCountData clickCountData = saveSystem.ClickCountData[preset.ID - 1];
            clickCountData.ClickCount++;
            clickCountData.Save();

            MonoInstance<TutorialManager>.GetInstance().observerEvent.ClickCustomer.Notify();

            Movement.action = ENUM_CAIState.Leave;
        }

        /// 走出店外後移除並回收。
        private void OnLeft()
        {
            Core.GetSystem<CustomerSystem>().RemoveCustomer(GameObject.GetInstanceID());

            NowCustomerIDsData nowCustomerIDsData = MonoInstance<GameManager>.GetInstance().SaveSystem.NowCustomerIDsData;
            nowCustomerIDsData.IDs.Remove(preset.ID);
            nowCustomerIDsData.Save();

            Singleton<ObjectPooler>.Instance.ReturnToPool(GameObject);
        }

        private void UpdateScale()
        {
            // 越下面越大，同Factory.InitScale。
            float scale = 1f + RectTransform.position.y * -0.1f;
            RectTransform.localScale = new Vector3(scale, scale);
        }
    }
}
