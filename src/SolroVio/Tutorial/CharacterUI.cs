/*
 * Shows the current clerk and a talk frame for the tutorial. Initialize finds the image and the
 * frame, reads NowClerkID and NowClerkClothIndex from the player save, gets that clerk from
 * TutorialManager's Factory and shows it through ChangeClerk. ChangeClerk is also how other code,
 * such as ClerkUI, swaps the clerk, and it writes the cloth index back to the save. DisplayTalk,
 * SetActiveTalk and SetExpression change only what is drawn, not CurrentClerk or the save.
 */
using SolroVio;

using SimpleEventSystem;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

namespace SolroVio.Tutorial
{
    public class CharacterUI : IUserInterface
    {
        private Image clerkImage;
        private Button voiceButton;

        private GameObject frame;
        private Text frameText;
        private float frameDisplayTime;

        /// <summary>
        /// Holds the sprite set by ChangeClerk; SetExpression does not update it.
        /// </summary>
        private Sprite currentSprite;

        private Queue<System.Action> dialogueBuffer = new Queue<System.Action>();

        /// <summary>
        /// Set only through ChangeClerk. ClerkUI compares its Data.ID with the selected clerk to
        /// decide whether to show its apply button.
        /// </summary>
        public Clerk CurrentClerk { get; private set; }

        public override void Initialize(GameObject canvas)
        {
            rootUI = canvas.transform.Find("CharacterUI").gameObject;

            clerkImage = rootUI.transform.Find("ClerkImage").GetComponent<Image>();
            voiceButton = clerkImage.transform.Find("VoiceBtn").GetComponent<Button>();
            frame = rootUI.transform.Find("Frame").gameObject;
            frameText = frame.transform.Find("Text").GetComponent<Text>();
            LoadPlayerData();
            Hide(false);
        }

        public override void Release() 
        {
        }

        public override void Update()
        {
            if (IsVisible() == false)
            {
                return;
            }
        }

        private void LoadPlayerData()
        {
            int nowID = MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.NowClerkID;
            Clerk clerk = MonoInstance<TutorialManager>.GetInstance().Factory.GetClerk(nowID);

            int nowClothIndex = MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.NowClerkClothIndex;

            ChangeClerk(clerk, nowClothIndex);
        }


        public void ChangeClerk(Clerk clerk, int clothIndex)
        {
            // A null clerk leaves the previous clerk, its sprite and the saved cloth index
            // untouched.
            if (clerk == null)
            {
                return;
            }
            CurrentClerk = clerk;

            // The cloth index is saved before it is used to pick a sprite, so it must be a valid
            // index into Data.Sprites.
            MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.NowClerkClothIndex = clothIndex;
            MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.SaveClerkClothIndex();

            clerkImage.sprite = CurrentClerk.Data.Sprites[clothIndex];
            currentSprite = clerkImage.sprite;
            // Resizes the image to the new sprite's own pixel size.
            clerkImage.SetNativeSize();
        }

        public void DisplayTalk(string text)
        {
            frameText.text = text;
        }

        public void SetActiveTalk(bool active)
        {
            frame.SetActive(active);
        }

        public void SetExpression(Sprite sprite)
        {
            // Only swaps the sprite shown; the image size and currentSprite keep their ChangeClerk
            // values.
            clerkImage.sprite = sprite;
        }
    }
}
