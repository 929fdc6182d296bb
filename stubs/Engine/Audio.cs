// Stand-in for the Unity engine's AudioSource (UnityEngine), for running the game's scripts without Unity.
// Playing prints the clip's name: "[bgm] NAME" for Play, "[se] NAME" for PlayOneShot.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool mute { get; set; }

        public void Play()
        {
            if (!mute)
                Engine.Print("[bgm] " + clip.name);
        }

        public void PlayOneShot(AudioClip clip)
        {
            if (!mute)
                Engine.Print("[se] " + clip.name);
        }
    }
}
