// Stand-in for the Utage novel engine (Utage.AdvEngine, UguiNovelText): every scenario label exists
// (the story texts are not here) and a scenario played ends on the next frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Utage
{
    public class AdvEngine : MonoBehaviour
    {
        private bool playing;
        private float jumpTime;

        public bool IsEndScenario
        {
            get { return !playing; }
        }

        public void JumpScenario(string label)
        {
            Engine.Print("[story] " + label);
            playing = true;
            jumpTime = Time.time;
        }

        public bool ExistsScenario(string label)
        {
            return !string.IsNullOrEmpty(label);
        }

        // No story reads the parameters here.
        public void SetParameterInt(string name, int value)
        {
        }

        // The scenario ends in the first Update of a later frame than the jump.
        private void Update()
        {
            if (playing && Time.time > jumpTime)
            {
                playing = false;
            }
        }
    }

    public class UguiNovelText : UnityEngine.UI.Text
    {
    }
}
