// Stand-in for the Unity engine's player loop (UnityEngine), for running the game's scripts without Unity.
// The host registers scene builders and runs frames; messages reach behaviours by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal const string DontDestroyScene = "DontDestroyOnLoad";

        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<Behaviour> behaviours = new List<Behaviour>();
        static readonly List<GameObject> pendingDestroy = new List<GameObject>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static string pendingScene;
        static bool inFrame;
        static bool loading;
        internal static string ActiveScene = "";

        // Every line the game prints (logs, sounds, scene loads, ...).
        public static Action<string> Print = Console.WriteLine;

        #region Host API
        public static void RegisterScene(string name, Action build)
        {
            scenes[name] = build;
        }

        // One frame: Start, Update, coroutines, tweens, animators, LateUpdate, input edges,
        // destroys, scene load.
        public static void Frame(float dt)
        {
            inFrame = true;
            Time.deltaTime = dt;
            Time.time += dt;
            RunStarts();
            SendAll("Update");
            Guard(() => MEC.Timing.Step());
            Guard(() => DG.Tweening.DOTween.Step(dt));
            foreach (Behaviour b in behaviours.ToArray())
            {
                Animator a = b as Animator;
                if ((object)a != null && Runs(a))
                    a.Step();
            }
            SendAll("LateUpdate");
            Input.EndFrame();
            ProcessDestroys();
            inFrame = false;
            LoadPending();
        }

        // Frames of 1/30 s.
        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds * 30f);
            for (int i = 0; i < frames; i++)
                Frame(1f / 30f);
        }

        // Destroys every object (kept ones too) and clears coroutines, tweens, input, time and
        // the pending scene. Scene builders and prefabs stay registered.
        public static void Reset()
        {
            // OnDestroy may make new objects; those go too.
            for (int round = 0; round < 5 && roots.Count > 0; round++)
            {
                foreach (GameObject root in roots.ToArray())
                    DestroyTree(root);
            }
            roots.Clear();
            behaviours.Clear();
            pendingDestroy.Clear();
            pendingScene = null;
            ActiveScene = "";
            inFrame = false;
            loading = false;
            MEC.Timing.ResetAll();
            DG.Tweening.DOTween.ResetAll();
            Input.Reset();
            Time.deltaTime = 0f;
            Time.time = 0f;
            Application.ResetSettings();
        }

        public static void Quit()
        {
            SendAwoken("OnApplicationQuit", null);
        }

        public static void Pause(bool paused)
        {
            SendAwoken("OnApplicationPause", new object[] { paused });
        }

        static void SendAwoken(string message, object[] args)
        {
            foreach (Behaviour b in behaviours.ToArray())
            {
                if (b.awoken && !b.destroyed)
                    Invoke(b, message, args);
            }
        }

        public static void SetMouse(float x, float y, bool pressed)
        {
            Input.Set(x, y, pressed);
        }

        // First object whose hierarchy path is path or ends with "/" + path (no creation).
        public static GameObject FindByPath(string path)
        {
            foreach (GameObject root in roots.ToArray())
            {
                GameObject found = FindByPath(root, root.name, path);
                if ((object)found != null)
                    return found;
            }
            return null;
        }

        static GameObject FindByPath(GameObject go, string full, string path)
        {
            if (full == path || full.EndsWith("/" + path))
                return go;
            foreach (Transform child in go.transform.children)
            {
                GameObject found = FindByPath(child.gameObject, full + "/" + child.gameObject.name, path);
                if ((object)found != null)
                    return found;
            }
            return null;
        }

        // The scene's root objects (kept ones included), in order.
        public static List<GameObject> Roots
        {
            get { return new List<GameObject>(roots); }
        }
        #endregion

        #region Objects
        internal static void AddRoot(GameObject go)
        {
            roots.Add(go);
        }

        internal static void RemoveRoot(GameObject go)
        {
            roots.Remove(go);
        }

        internal static void AddBehaviour(Behaviour b)
        {
            behaviours.Add(b);
        }

        internal static void QueueDestroy(GameObject go)
        {
            if (!pendingDestroy.Contains(go))
                pendingDestroy.Add(go);
        }

        static void ProcessDestroys()
        {
            while (pendingDestroy.Count > 0)
            {
                GameObject[] list = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (GameObject go in list)
                    DestroyTree(go);
            }
            behaviours.RemoveAll(b => b.destroyed);
        }

        // OnDisable and OnDestroy on the whole tree, then it is gone.
        static void DestroyTree(GameObject go)
        {
            if (go.destroyed)
                return;
            List<GameObject> tree = new List<GameObject>();
            go.CollectTree(tree);
            foreach (GameObject g in tree)
            {
                if (g.activeInHierarchy)
                    g.SendDisable();
            }
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.components.ToArray())
                {
                    Behaviour b = c as Behaviour;
                    if ((object)b != null && b.awoken && !b.destroyed)
                        Send(b, "OnDestroy");
                }
            }
            go.transform.Detach();
            foreach (GameObject g in tree)
            {
                g.destroyed = true;
                foreach (Component c in g.components)
                    c.destroyed = true;
            }
        }
        #endregion

        #region Scenes
        internal static void LoadScene(string name)
        {
            pendingScene = name;
            // Called outside a frame and outside another load, the scene is swapped before this
            // call returns; Unity's LoadScene never loads at once, only in the next frame. Called
            // inside a frame, it waits until after that frame's destroys.
            if (!inFrame && !loading)
                LoadPending();
        }

        // A scene loaded by a builder is loaded after it, in the same loop.
        static void LoadPending()
        {
            loading = true;
            while (pendingScene != null)
            {
                string name = pendingScene;
                pendingScene = null;
                foreach (GameObject root in roots.ToArray())
                {
                    if (root.scene != DontDestroyScene)
                        DestroyTree(root);
                }
                behaviours.RemoveAll(b => b.destroyed);
                pendingDestroy.RemoveAll(o => o.destroyed);
                ActiveScene = name;
                Print("[scene] " + name);
                scenes[name]();
            }
            loading = false;
        }
        #endregion

        #region Messages
        static bool Runs(Behaviour b)
        {
            return !b.destroyed && b.gameObject.activeInHierarchy;
        }

        // Start for behaviours of active objects not yet started (again for ones
        // added by a Start).
        static void RunStarts()
        {
            for (int round = 0; round < 10; round++)
            {
                bool any = false;
                foreach (Behaviour b in behaviours.ToArray())
                {
                    if (b.started || !b.awoken || !Runs(b))
                        continue;
                    b.started = true;
                    any = true;
                    Send(b, "Start");
                }
                if (!any)
                    return;
            }
        }

        static void SendAll(string message)
        {
            foreach (Behaviour b in behaviours.ToArray())
            {
                if (b.started && Runs(b))
                    Send(b, message);
            }
        }

        internal static void Send(Behaviour b, string message)
        {
            Invoke(b, message, null);
        }

        static void Invoke(Behaviour b, string message, object[] args)
        {
            MethodInfo m = FindMessage(b.GetType(), message, args == null ? 0 : args.Length);
            if (m == null)
                return;
            try
            {
                m.Invoke(b, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            catch (Exception e)
            {
                Print("[error] " + b.GetType().Name + "." + message + ": " + e);
            }
        }

        // The most derived method of that name (private or public), walking the class hierarchy.
        static MethodInfo FindMessage(Type type, string message, int argCount)
        {
            (Type, string) key = (type, message);
            MethodInfo found;
            if (messages.TryGetValue(key, out found))
                return found;
            found = null;
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == message && !m.IsGenericMethod && m.GetParameters().Length == argCount)
                    {
                        found = m;
                        break;
                    }
                }
            }
            messages[key] = found;
            return found;
        }

        static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Print("[error] " + e);
            }
        }
        #endregion
    }

    // Object.Instantiate: copies a whole object tree with its components; references inside the
    // tree are remapped to the copies.
    internal static class Copier
    {
        // The game copies whole objects, given as the object or as one of its components.
        internal static Object Copy(Object original, Transform parent)
        {
            GameObject go = original as GameObject;
            Component comp = original as Component;
            GameObject src = (object)go != null ? go : comp.gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(src, parent, map);
            copy.name = src.name + "(Clone)";
            foreach (Object value in new List<Object>(map.Values))
            {
                Component c = value as Component;
                if ((object)c != null && !(c is Transform))
                    Remap(c, map);
            }
            List<GameObject> tree = new List<GameObject>();
            copy.CollectTree(tree);
            foreach (GameObject g in tree)
            {
                if (g.activeInHierarchy)
                    g.SendAwakeEnable();
            }
            return (object)go != null ? copy : map[comp];
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject g = new GameObject(src.name, parent);
            g.tag = src.tag;
            g.made = src.made;
            g.SetActive(src.activeSelf);
            g.transform.CopyFrom(src.transform);
            map[src] = g;
            map[src.transform] = g.transform;
            foreach (Component c in src.components)
            {
                if (c is Transform)
                    continue;
                Component clone = (Component)c.CloneRaw();
                clone.owner = g;
                Behaviour b = clone as Behaviour;
                if ((object)b != null)
                {
                    b.awoken = false;
                    b.started = false;
                    Engine.AddBehaviour(b);
                }
                g.components.Add(clone);
                map[c] = clone;
            }
            foreach (Transform child in src.transform.children)
                CopyTree(child.gameObject, g.transform, map);
            return g;
        }

        static void Remap(Component c, Dictionary<Object, Object> map)
        {
            for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object v = f.GetValue(c);
                    if (v == null)
                        continue;
                    object nv = MapValue(v, map);
                    if (!ReferenceEquals(nv, v))
                        f.SetValue(c, nv);
                }
            }
        }

        // Objects in the tree become their copies; arrays and lists are copied; events start
        // empty and delegates are dropped (Unity does not copy them either).
        static object MapValue(object v, Dictionary<Object, Object> map)
        {
            Object o = v as Object;
            if ((object)o != null)
            {
                Object n;
                return map.TryGetValue(o, out n) ? n : v;
            }
            if (v is Delegate)
                return null;
            Array arr = v as Array;
            if (arr != null)
            {
                Array copy = (Array)arr.Clone();
                for (int i = 0; i < copy.Length; i++)
                {
                    Object e = copy.GetValue(i) as Object;
                    Object n;
                    if ((object)e != null && map.TryGetValue(e, out n))
                        copy.SetValue(n, i);
                }
                return copy;
            }
            Type vt = v.GetType();
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(vt);
                foreach (object e in (IList)v)
                {
                    Object eo = e as Object;
                    Object n;
                    list.Add((object)eo != null && map.TryGetValue(eo, out n) ? n : e);
                }
                return list;
            }
            // Unity copies a UnityEvent's persistent listeners, the ones set in the inspector, to
            // the copy. In this stub every UnityEvent field gets a new, empty instance of its
            // type, so the copy keeps no listeners.
            if (v is Events.UnityEventBase)
                return Activator.CreateInstance(vt);
            return v;
        }
    }
}
