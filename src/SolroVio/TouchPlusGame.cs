/*
 * Ten-second talk battle against the boss's talk HP. Initialize subscribes ClickEvent to
 * BossIntClickPoint and asks for a first random point. Update then asks for a new point every 0.4
 * seconds and steps the idle frame every 0.35 seconds of game time. Hits arrive only through that
 * event, each one subtracting TrainingSystem's eloquence damage. When time or HP runs out it
 * clears the points and sets isEnd; Release must run to set isWin and drop the subscription.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SolroVio
{
    public class TouchPlusGame : IMiniGame
    {
        const float RANDOM_POINT_TIME = 0.4f;
        float gameTime = 10.0f; // 단타전이니까 10초
        float nowRandomTime = RANDOM_POINT_TIME;

        int halfWidth;
        int halfHeight;

        // 아이들 동작 프레임 구현용
        const float updateIdleImageSec = 0.35f;
        /// <summary>
        /// Starts at 99 so the first Update always passes the 0.35-second gap and draws an idle
        /// frame at once.
        /// </summary>
        float nowUpdateIdleSec = 99f;

        // 진행당 탭 연타 판정 확인용
        int bossID;
        int bossMaxHP;

        int bossNowHp;

        bool redChange = false;

        public TouchPlusGame(int setBossID)
        {
            bossID = setBossID;
            // talkHp, not outHp, since this is the talk battle.
            bossMaxHP = Preset<BossCustomersPreset>.Find(setBossID).talkHp;
            bossNowHp = bossMaxHP;

            Initialize();
        }

        public float GameTime => gameTime;

        public override void Initialize()
        {
            type = MiniGameType.TouchPlus;
            halfWidth = Screen.width / 2;
            halfHeight = Screen.height / 2;
            nowRandomTime = RANDOM_POINT_TIME;

            MonoInstance<MainManager>.GetInstance().observerEvent.BossIntClickPoint.Register(ClickEvent);
            // Notified right away so a point is on screen from the start, not after the first 0.4
            // seconds.
            MonoInstance<MainManager>.GetInstance().observerEvent.BossIntRandomPoint.Notify();
        }

        public override void Update()
        {
            if (gameTime > 0.0f && bossNowHp > 0)
            {
                // 출현 포지션 놓기
                // 포지션 놓고 Update()에서 바꾼 타이밍 날려주기
                if (nowRandomTime > 0.0f)
                {
                    // Point countdown; when it runs out, a new point is requested and the 0.4
                    // seconds start again.
                    nowRandomTime -= Time.deltaTime;
                }
                else
                {
                    MonoInstance<MainManager>.GetInstance().observerEvent.BossIntRandomPoint.Notify();
                    nowRandomTime = RANDOM_POINT_TIME;
                }

                // 카운트 계산, 텍스트 적용
                UpdateGameTimeText();

                gameTime -= Time.deltaTime;

                if (gameTime < 3.0f && !redChange)
                {
                    redChange = true;
                    Core.GetUI<CustomerPKUI>().SetTimeTextColor(1);
                }

                // 마지막 갱신 후 updateIdleImageSec가 지나면 아이들 프레임 갱신
                if (nowUpdateIdleSec - gameTime > updateIdleImageSec)
                {
                    // Measured in remaining game time: last mark 10.0 and gameTime 9.6 gives 0.4 >
                    // 0.35, so the frame advances and 9.6 becomes the new mark.
                    nowUpdateIdleSec = gameTime;
                    Core.GetUI<CustomerPKUI>().BossAnimUpdate(bossID);
                }
            }
            else
            {
                // Runs on every Update after the end, clearing the points as isEnd is set.
                Core.GetUI<CustomerPKUI>().RandomPointInit();
                isEnd = true;
            }
        }

        public void ClickEvent()
        {
            // Called by the event, not by Update, so a hit counts only when the UI reports a
            // clicked point.
            Singleton<AudioController>.Instance.PlayOneShot("SE01");

            // 클릭한 효과가 성공한것이니까 효과 터트리고
            // 캐릭터 연출
            Core.GetUI<CustomerPKUI>().UpdateTalkEffect();
            Core.GetUI<CustomerPKUI>().BossShakeAnim(bossID, type);

            // 보스 HP 닳게 하기
            bossNowHp -= Core.GetSystem<TrainingSystem>().GetEloquenceDamage();
            float hp = (float)bossNowHp / bossMaxHP;
            Core.GetUI<CustomerPKUI>().SetHpAmount(hp);
        }

        // 무슨 미니게임을 하건 남은 시간은 표시하자
        public void UpdateGameTimeText()
        {
            Core.GetUI<CustomerPKUI>().SetTimeText(gameTime);
        }

        public override void Release()
        {
            // 시간이 0 아래로 내려갔다면 시간표시는 그냥 0으로 바꾸고 보자
            if (gameTime < 0)
            {
                Core.GetUI<CustomerPKUI>().SetTimeText(0);
            }

            if (bossNowHp <= 0)
            {
                isWin = true;
            }
            // Until this removal, the handler stays on the event and keeps receiving clicks.
            MonoInstance<MainManager>.GetInstance().observerEvent.BossIntClickPoint.Remove(ClickEvent);
        }
    }
}
