/*
 * Runs a tap-to-damage boss mini-game with a 10-second limit, using the boss's outHp preset as its
 * health. Each Update, while time and HP remain, it polls the left mouse button. A press plays a
 * sound, spawns an effect at the tap, shakes the boss, and subtracts TrainingSystem.GetHpDamage()
 * from HP. A frame without a press advances the boss animation instead. When time or HP runs out,
 * Update sets isEnd, and Release then sets isWin if HP reached zero.
 */
using UnityEngine;

namespace SolroVio.Tutorial
{
    public class TouchGame : IMiniGame
    {
        float gameTime = 10.0f; // 단타전이니까 10초
        int halfWidth;
        int halfHeight;

        // 진행당 탭 연타 판정 확인용
        int bossID;
        int bossMaxHP;

        int bossNowHp;

        bool redChange = false;

        public TouchGame(int setBossID)
        {
            bossID = setBossID;
            bossMaxHP = Preset<BossCustomersPreset>.Find(setBossID).outHp;
            bossNowHp = bossMaxHP;

            Initialize();
        }

        public float GameTime => gameTime;

        public override void Initialize()
        {
            type = MiniGameType.Touch;
            halfWidth = Screen.width / 2;
            halfHeight = Screen.height / 2;
        }

        public override void Update()
        {
            // The check runs before the decrement, so the last active frame can leave gameTime
            // below zero. Release later clamps the displayed time to 0.
            if (gameTime > 0.0f && bossNowHp > 0)
            {
                // 타격 시 이펙트 생성
                ClickEvent();

                // 카운트 계산, 텍스트 적용
                UpdateGameTimeText();
                gameTime -= Time.deltaTime;

                // The redChange flag makes the time text switch color only once, on the first
                // frame below three seconds.
                if (gameTime < 3.0f && !redChange)
                {
                    redChange = true;
                    Core.GetUI<CustomerPKUI>().SetTimeTextColor(1);
                }
            }
            else
            {
                isEnd = true;
            }
        }

        public void ClickEvent()
        {
            // 마우스 클릭
            if (Input.GetMouseButtonDown(0))
            {
                Singleton<AudioController>.Instance.PlayOneShot("SE07");

                // 캔버스의 중앙을 0,0으로 할때를 기준으로 효과 생성
                UpdateEffect(Input.mousePosition);

                // 연출
                Core.GetUI<CustomerPKUI>().BossShakeAnim(bossID, type);

                // 보스 HP 닳게 하기
                bossNowHp -= Core.GetSystem<TrainingSystem>().GetHpDamage();
                // For example, max HP 100 hit twice for 15 leaves 70 and gives a fraction of 0.7.
                float hp = (float)bossNowHp / bossMaxHP;
                Core.GetUI<CustomerPKUI>().SetHpAmount(hp);
            }
            else
            {
                Core.GetUI<CustomerPKUI>().BossAnimUpdate(bossID);
            }
        }

        // 무슨 미니게임을 하건 남은 시간은 표시하자
        public void UpdateGameTimeText()
        {
            Core.GetUI<CustomerPKUI>().SetTimeText(gameTime);
        }

        public void UpdateEffect(Vector2 pos)
        {
            // Screen pixels start at the bottom-left corner, so subtracting half the screen puts
            // the origin at the centre. On a 1080x1920 screen, a tap at (0, 0) becomes (-540,
            // -960).
            Vector2 centeredPos = pos;
            centeredPos.x -= halfWidth;
            centeredPos.y -= halfHeight;

            Core.GetUI<CustomerPKUI>().UpdateEffect(centeredPos, 0.2f);
            Core.GetUI<CustomerPKUI>().ShowAttack(centeredPos);
        }

        public override void Release()
        {
            // 시간이 0 아래로 내려갔다면 시간표시는 그냥 0으로 바꾸고 보자
            if(gameTime < 0)
            {
                Core.GetUI<CustomerPKUI>().SetTimeText(0);
            }

            if (bossNowHp <= 0)
            {
                isWin = true;
            }
        }
    }
}
