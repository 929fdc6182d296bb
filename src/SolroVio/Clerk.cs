/*
 * Builds a clerk's runtime data from a ClerkPreset. For each outfit it loads the portrait, the
 * voices for the timed and ordinary lines, and a greeting voice, and pairs every line with that
 * outfit's portrait. The preset's image paths set the outfit count, and every per-outfit array is
 * indexed by outfit, so the preset's talk arrays need an entry for each image. The skill is
 * created last through a new Factory.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SolroVio
{
    /// <summary>
    /// 店員：由 ClerkPreset 建立，包含每套服裝的立繪、台詞、語音與技能
    /// </summary>
    public class Clerk
    {
        private const string SPRITE_PATH = "TalkScenario/Texture/Character/Clerk/";
        private const string VOICE_PATH = "Sound/Voice/";

        public ClerkInfo Data { get; private set; }
        public Skill Skill { get; private set; }

        // [服裝][時段]
        public string[][] TimeTalks { get; private set; }
        public AudioClip[][] TimeTalkVoices { get; private set; }
        public Sprite[][] TimeTalkSprites { get; private set; }

        // [服裝][句]
        public string[][] Talks { get; private set; }
        public AudioClip[][] TalkVoices { get; private set; }
        public Sprite[][] TalkSprites { get; private set; }

        // [服裝]
        public AudioClip[] StartTalkVoice { get; private set; }

        public Clerk(ClerkPreset preset)
        {
            int clothCount = preset.imagePathes.Length;

            Data = new ClerkInfo();
            Data.ID = preset.ID;
            Data.Sprites = new Sprite[clothCount];

            // The text arrays are taken straight from the preset. The voice and sprite arrays are
            // new and are filled outfit by outfit below.
            TimeTalks = preset.timeTalks;
            TimeTalkVoices = new AudioClip[clothCount][];
            TimeTalkSprites = new Sprite[clothCount][];
            Talks = preset.talks;
            TalkVoices = new AudioClip[clothCount][];
            TalkSprites = new Sprite[clothCount][];
            StartTalkVoice = new AudioClip[clothCount];

            for (int cloth = 0; cloth < clothCount; cloth++)
            {
                Sprite sprite = Resources.Load<Sprite>(SPRITE_PATH + preset.imagePathes[cloth]);
                Data.Sprites[cloth] = sprite;

                string voicePrefix = $"Clerk{preset.ID}_{cloth}_";
                TimeTalkVoices[cloth] = LoadVoices(voicePrefix + "T", TimeTalks[cloth].Length);
                TalkVoices[cloth] = LoadVoices(voicePrefix, Talks[cloth].Length);
                StartTalkVoice[cloth] = Resources.Load<AudioClip>(VOICE_PATH + voicePrefix + "Start");

                // 台詞的立繪 = 該服裝的立繪
                TimeTalkSprites[cloth] = Repeat(sprite, TimeTalks[cloth].Length);
                TalkSprites[cloth] = Repeat(sprite, Talks[cloth].Length);
            }

            // 技能只在 Launch 時才作用，所以在教學場景建立也無妨
            Skill = new SolroVio.Factory().GetClerkSkill(preset.skillType.ToEnum(ClerkSkillType.Null), preset.skillArgs);
        }

        // 第 i 句的語音是 prefix + i
        private static AudioClip[] LoadVoices(string prefix, int count)
        {
            // The result always has exactly count entries, so voice i lines up with line i of the
            // matching text array.
            AudioClip[] voices = new AudioClip[count];
            for (int i = 0; i < count; i++)
            {
                voices[i] = Resources.Load<AudioClip>(VOICE_PATH + prefix + i);
            }
            return voices;
        }

        private static Sprite[] Repeat(Sprite sprite, int count)
        {
            Sprite[] sprites = new Sprite[count];
            // All lines of one outfit share one portrait, so the array just holds that same
            // reference count times.
            Array.Fill(sprites, sprite);
            return sprites;
        }
    }
}
