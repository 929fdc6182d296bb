/*
 * Shows the current clerk sprite and lets the player tap a voice button for a random line. The
 * line combines a time-of-day talk with the current cloth's talks, and it shows the text, a
 * matching sprite and a voice clip in a speech frame. The frame closes after a fixed time and the
 * sprite reverts. Show loads the saved clerk and cloth, plays the first-hire talk once, runs at
 * most one queued dialogue action and refreshes the achievement mark. Dialogue actions queued from
 * elsewhere run immediately if the character panel is the current UI, or else wait for the next
 * Show or call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SolroVio
{
    public class CharacterUI : IUserInterface
    {
        public Clerk CurrentClerk { get; private set; }

        private Image clerkImage;
        private Button voiceButton;
        private GameObject frame;
        private Text frameText;

        /// <summary>
        /// Seconds left before the speech frame closes and the base sprite returns.
        /// </summary>
        private float frameDisplayTime;

        /// <summary>
        /// The cloth's base sprite, restored when a talk ends.
        /// </summary>
        private Sprite currentSprite;

        private Queue<Action> dialogueBuffer = new Queue<Action>();

        public override void Initialize(GameObject canvas)
        {
            rootUI = canvas.transform.Find("CharacterUI").gameObject;
            clerkImage = rootUI.transform.Find("ClerkImage").GetComponent<Image>();
            voiceButton = clerkImage.transform.Find("VoiceBtn").GetComponent<Button>();
            frame = rootUI.transform.Find("Frame").gameObject;
            frameText = frame.transform.Find("Text").GetComponent<Text>();

            voiceButton.onClick.AddListener(() =>
            {
                int clothIndex = MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.NowClerkClothIndex;
                AudioClip clip;
                Sprite sprite;
                frameText.text = GetRandomTalk(clothIndex, CurrentClerk, out sprite, out clip);
                clerkImage.sprite = sprite;

                Singleton<AudioController>.Instance.PlayOneShot(clip);

                frameDisplayTime = ConstData.CHARACTER_FRAME_DISPLAY_TIME;
                frame.SetActive(true);
            });

            Hide(false);
        }

        public override void Release()
        {
        }

        public override void Update()
        {
            if (!IsVisible())
                return;

            if (frame.activeSelf)
            {
                frameDisplayTime -= Time.deltaTime;
                // When time runs out, the talk sprite is swapped back and the frame hides.
                if (frameDisplayTime < 0)
                {
                    clerkImage.sprite = currentSprite;
                    frame.SetActive(false);
                }
            }
        }

        public override void Show(bool FadeIn = false, bool moveUp = false)
        {
            base.Show(FadeIn, moveUp);
            LoadPlayerData();
            DequeueDialogue();
            Core.GetUI<AchievementUI>().CheckAchievementItemAllReceived();
        }

        private void LoadPlayerData()
        {
            int clerkID = MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.NowClerkID;
            Clerk clerk = MonoInstance<MainManager>.GetInstance().Factory.GetClerk(clerkID);

            int clothIndex = MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.NowClerkClothIndex;
            int maxClothIndex = clerk.Data.Sprites.Length - 1;
            // Only an index that is too large is corrected: it falls back to 0 and is saved.
            if(clothIndex>maxClothIndex)
            {
                clothIndex = 0;
                MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.NowClerkClothIndex = 0;
                MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.SaveClerkClothIndex();
            }
            ChangeClerk(clerk, clothIndex);

            // Cleared before the voice plays, so the start talk happens once.
            if (MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.FirstHiredTalk)
            {
                MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.FirstHiredTalk = false;
                Core.GetUI<CharacterUI>().PlayStartTalk();
            }
        }

        public string GetRandomTalk(int clothIndex, Clerk clerk, out Sprite sprite, out AudioClip clip)
        {
            List<string> texts = new List<string>();
            List<AudioClip> clips = new List<AudioClip>();
            List<Sprite> sprites = new List<Sprite>();

            //Time
            int timeIndex = GetTimeIndex();
            // Entry 0 is always the time-of-day talk. With no matching interval, it uses a fixed
            // fallback line, no clip and the cloth's base sprite.
            string timeTalk = timeIndex != -1 ? clerk.TimeTalks[clothIndex][timeIndex] : "阿~~~現在到底是幾點啊~~~~~";
            texts.Add(timeTalk);
            clips.Add(timeIndex != -1 ? clerk.TimeTalkVoices[clothIndex][timeIndex] : null);
            sprites.Add(timeIndex != -1 ? clerk.TimeTalkSprites[clothIndex][timeIndex] : clerk.Data.Sprites[clothIndex]);

            //Random
            for(int i = 0; i < clerk.Talks[clothIndex].Length; i++)
            {
                texts.Add(clerk.Talks[clothIndex][i]);
                clips.Add(clerk.TalkVoices[clothIndex][i]) ;
                sprites.Add(clerk.TalkSprites[clothIndex][i]) ;
            }

            //Random Output
            int index = Tools.GetRandom(0, texts.Count);
            sprite = sprites[index];
            clip = clips[index];
            return texts[index];
        }

        private int GetTimeIndex()
        {
            for (int i = 0; i < ConstData.TIME_INTERVAL.Length; i++)
            {
                // Each interval is a "start~end" string. The first interval containing the current
                // time of day wins, and -1 means none matched.
                string[] str = ConstData.TIME_INTERVAL[i].Split('~');
                if (Tools.IsInTime(DateTime.Now.TimeOfDay, str[0], str[1]))
                    return i;
            }

            return -1;
        }

        private int GetLoveCount()
        {
            // Saved clerk data is zero-based while clerk IDs start at 1.
            int id = MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.NowClerkID - 1;
            int clothIndex = MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.NowClerkClothIndex;
            return MonoInstance<GameManager>.GetInstance().SaveSystem.clerksData[id].LoveLevels[clothIndex];
        }

        public void ChangeClerk(Clerk clerk, int clothIndex)
        {
            // A null clerk leaves the current clerk, sprite and saved cloth index unchanged.
            if (clerk == null)
                return;

            CurrentClerk = clerk;

            MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.NowClerkClothIndex = clothIndex;
            MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.SaveClerkClothIndex();
            clerkImage.sprite = CurrentClerk.Data.Sprites[clothIndex];
            currentSprite = clerkImage.sprite;
            // Resizes the image to the new sprite's pixel size.
            clerkImage.SetNativeSize();
        }

        public void PlayStartTalk()
        {
            int clothIndex = MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.NowClerkClothIndex;
            Singleton<AudioController>.Instance.PlayOneShot(CurrentClerk.StartTalkVoice[clothIndex]);
        }

        public void EnqueueDialogue(Action action)
        {
            // A null action is not queued, but the call can still run an older pending action.
            if (action != null)
                dialogueBuffer.Enqueue(action);

            if (MonoInstance<MainManager>.GetInstance().GetCurrentUIState().Equals(UIState.eCharacterUI))
                DequeueDialogue();
        }

        public void DequeueDialogue()
        {
            // Runs only the oldest action per call; an empty queue is a no-op.
            if (dialogueBuffer.Count != 0)
                dialogueBuffer.Dequeue()();
        }
    }
}
