// Stand-in for the Unity engine's Animator (UnityEngine), for running the game's scripts without Unity.
// The clips are missing: a state lasts one frame and then follows the transition the host gave it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal string state;

        public bool IsName(string name)
        {
            return state == name;
        }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, string> transitions = new Dictionary<string, string>();
        string state;
        int age;

        string startState;

        // Entered in OnEnable (at once if it runs and has no state yet).
        public string defaultState
        {
            get { return startState; }
            set
            {
                startState = value;
                if (state == null && gameObject.activeInHierarchy)
                    Play(value);
            }
        }

        public void AddTransition(string from, string to)
        {
            transitions[from] = to;
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            state = stateName;
            age = 0;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            AnimatorStateInfo info = new AnimatorStateInfo();
            info.state = state;
            return info;
        }

        void OnEnable()
        {
            if (startState != null)
                Play(startState);
        }

        // Once per frame (after the tweens).
        internal void Step()
        {
            string next;
            if (state != null && age > 0 && transitions.TryGetValue(state, out next))
            {
                state = next;
                age = 0;
                return;
            }
            age++;
        }
    }
}
