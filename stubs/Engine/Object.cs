// Stand-in for the Unity engine's base objects (UnityEngine.Object, Component, Behaviour, MonoBehaviour),
// for running the game's scripts without Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;

        int instanceId = ++nextId;
        string objectName = "";
        internal bool destroyed;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        public int GetInstanceID()
        {
            return instanceId;
        }

        // A destroyed object counts as null, as in Unity.
        internal static bool IsNull(Object o)
        {
            return (object)o == null || o.destroyed;
        }

        public static implicit operator bool(Object exists)
        {
            return !IsNull(exists);
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a);
            bool bNull = IsNull(b);
            if (aNull || bNull)
                return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            if (other == null)
                return IsNull(this);
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return instanceId;
        }

        // A shallow copy with its own id (used by Instantiate).
        internal Object CloneRaw()
        {
            Object copy = (Object)MemberwiseClone();
            copy.instanceId = ++nextId;
            copy.destroyed = false;
            return copy;
        }

        #region Instantiate / Destroy
        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Copier.Copy(original, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Copier.Copy(original, parent);
        }

        // A whole object is destroyed at the end of the frame, anything else (a made sprite) at once.
        public static void Destroy(Object obj)
        {
            if (IsNull(obj))
                return;
            if (obj is GameObject go)
                Engine.QueueDestroy(go);
            else
                obj.destroyed = true;
        }

        // The game passes its own gameObject.
        public static void DontDestroyOnLoad(Object target)
        {
            ((GameObject)target).transform.root.gameObject.SetSceneTree(Engine.DontDestroyScene);
        }
        #endregion
    }

    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject
        {
            get { return owner; }
        }

        public Transform transform
        {
            get { return owner.transform; }
        }

        public override string name
        {
            get { return owner.name; }
            set { owner.name = value; }
        }

        public T GetComponent<T>()
        {
            return owner.GetComponent<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return owner.GetComponentsInChildren<T>();
        }
    }

    // Always enabled: the game never turns a behaviour off, only objects.
    public class Behaviour : Component
    {
        internal bool awoken;
        internal bool started;
    }

    public class MonoBehaviour : Behaviour
    {
    }
}
