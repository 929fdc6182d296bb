// Stand-in for the Unity engine's GameObject (UnityEngine), for running the game's scripts without Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        readonly RectTransform rectTransform;
        bool isActive = true;
        // Made by a lookup (Find) for a missing object: GetComponent adds what is asked for.
        internal bool made;
        // Out of the scene (a prefab or placeholder asset): no messages, not found.
        internal bool asset;
        internal string scene;

        public GameObject(string name) : this(name, null)
        {
        }

        // parent given: made straight under it (no stop as a root).
        internal GameObject(string name, Transform parent)
        {
            this.name = name;
            tag = "Untagged";
            rectTransform = new RectTransform();
            rectTransform.owner = this;
            components.Add(rectTransform);
            if ((object)parent == null)
            {
                scene = Engine.ActiveScene;
                Engine.AddRoot(this);
            }
            else
            {
                rectTransform.Attach(parent);
            }
        }

        public Transform transform
        {
            get { return rectTransform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public string tag { get; set; }

        public bool activeSelf
        {
            get { return isActive; }
        }

        // Active and all parents active (ignores the asset flag).
        internal bool ActiveTree
        {
            get
            {
                Transform p = rectTransform.parent;
                return isActive && ((object)p == null || p.gameObject.ActiveTree);
            }
        }

        public bool activeInHierarchy
        {
            get { return !asset && !destroyed && ActiveTree; }
        }

        #region Active
        public void SetActive(bool value)
        {
            if (isActive == value)
                return;
            List<GameObject> tree = new List<GameObject>();
            CollectTree(tree);
            bool[] was = ActiveStates(tree);
            isActive = value;
            SendActiveChanges(tree, was);
        }

        internal static bool[] ActiveStates(List<GameObject> tree)
        {
            bool[] states = new bool[tree.Count];
            for (int i = 0; i < tree.Count; i++)
                states[i] = tree[i].activeInHierarchy;
            return states;
        }

        // OnDisable, or Awake and OnEnable, on each object whose activeInHierarchy changed.
        internal static void SendActiveChanges(List<GameObject> tree, bool[] was)
        {
            for (int i = 0; i < tree.Count; i++)
            {
                if (was[i] != tree[i].activeInHierarchy)
                {
                    if (was[i])
                        tree[i].SendDisable();
                    else
                        tree[i].SendAwakeEnable();
                }
            }
        }

        // Awake (first time) and OnEnable on this object's behaviours, now active.
        internal void SendAwakeEnable()
        {
            foreach (Component c in components.ToArray())
            {
                Behaviour b = c as Behaviour;
                if ((object)b != null && !b.destroyed && activeInHierarchy)
                    AwakeEnable(b);
            }
        }

        // Awake the first time, then OnEnable unless Awake destroyed or hid it.
        void AwakeEnable(Behaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                Engine.Send(b, "Awake");
            }
            if (!b.destroyed && activeInHierarchy)
                Engine.Send(b, "OnEnable");
        }

        internal void SendDisable()
        {
            foreach (Component c in components.ToArray())
            {
                Behaviour b = c as Behaviour;
                if ((object)b != null && b.awoken && !b.destroyed)
                    Engine.Send(b, "OnDisable");
            }
        }

        // This object and every descendant, depth first.
        internal void CollectTree(List<GameObject> list)
        {
            list.Add(this);
            foreach (Transform child in rectTransform.children)
                child.gameObject.CollectTree(list);
        }

        internal void SetSceneTree(string sceneName)
        {
            List<GameObject> tree = new List<GameObject>();
            CollectTree(tree);
            foreach (GameObject go in tree)
                go.scene = sceneName;
        }
        #endregion

        #region Components
        public T GetComponent<T>()
        {
            T found;
            if (TryGetComponent(out found))
                return found;
            Type t = typeof(T);
            if (made && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface && !typeof(Transform).IsAssignableFrom(t))
                return (T)(object)AddComponent(t);
            return default(T);
        }

        // Unity's lookup that never adds, not even on a made object (for the host's and the
        // raycaster's own checks).
        public bool TryGetComponent<T>(out T component)
        {
            foreach (Component c in components)
            {
                if (c is T && !c.destroyed)
                {
                    component = (T)(object)c;
                    return true;
                }
            }
            component = default(T);
            return false;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        internal Component AddComponent(Type t)
        {
            Component c = (Component)Activator.CreateInstance(t, true);
            c.owner = this;
            components.Add(c);
            Behaviour b = c as Behaviour;
            if ((object)b != null)
            {
                Engine.AddBehaviour(b);
                if (activeInHierarchy)
                    AwakeEnable(b);
            }
            return c;
        }

        // Components on active objects only (Unity's default), this object included.
        public T[] GetComponentsInChildren<T>()
        {
            List<T> found = new List<T>();
            if (ActiveTree)
                CollectComponents(found);
            return found.ToArray();
        }

        void CollectComponents<T>(List<T> found)
        {
            if (!isActive)
                return;
            foreach (Component c in components)
            {
                if (c is T && !c.destroyed)
                    found.Add((T)(object)c);
            }
            foreach (Transform child in rectTransform.children)
                child.gameObject.CollectComponents(found);
        }
        #endregion

        // A path from a root ("A/B/C", the only kind the game asks for). What is missing is made
        // (see Transform.Find).
        public static GameObject Find(string name)
        {
            string[] parts = name.Split('/', 2);
            GameObject root = Engine.Roots.Find(r => r.name == parts[0]);
            if ((object)root == null)
            {
                root = new GameObject(parts[0]);
                root.made = true;
            }
            return parts.Length == 1 ? root : root.transform.Find(parts[1]).gameObject;
        }
    }
}
