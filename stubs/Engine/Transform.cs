// Stand-in for the Unity engine's Transform and RectTransform (UnityEngine), for running the game's scripts
// without Unity. No rotation: world position = parent position + parent lossy scale * local position.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 position
        {
            get
            {
                if ((object)parent == null)
                    return localPosition;
                return parent.position + Vector3.Scale(parent.lossyScale, localPosition);
            }
        }

        public Vector3 lossyScale
        {
            get
            {
                if ((object)parent == null)
                    return localScale;
                return Vector3.Scale(parent.lossyScale, localScale);
            }
        }

        public Transform root
        {
            get { return (object)parent == null ? this : parent.root; }
        }

        #region Hierarchy
        public Transform parent { get; private set; }

        // Keeps the local values. The game always gives a parent.
        public void SetParent(Transform p)
        {
            if ((object)p == (object)parent)
                return;
            List<GameObject> tree = new List<GameObject>();
            gameObject.CollectTree(tree);
            bool[] was = GameObject.ActiveStates(tree);
            Detach();
            Attach(p);
            // Moving into or out of an inactive branch turns behaviours on or off.
            GameObject.SendActiveChanges(tree, was);
        }

        internal void Detach()
        {
            if ((object)parent != null)
                parent.children.Remove(this);
            else
                Engine.RemoveRoot(gameObject);
            parent = null;
        }

        // Becomes the last child of p, taking its scene and asset state.
        internal void Attach(Transform p)
        {
            parent = p;
            p.children.Add(this);
            GameObject go = gameObject;
            List<GameObject> tree = new List<GameObject>();
            go.CollectTree(tree);
            foreach (GameObject g in tree)
            {
                g.scene = p.gameObject.scene;
                g.asset = p.gameObject.asset;
            }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        // Finds a child by path ("A/B"), inactive ones too. A missing part is made on the spot
        // as an empty active child, remembered as made.
        public Transform Find(string n)
        {
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0)
                    continue;
                Transform next = null;
                foreach (Transform child in current.children)
                {
                    if (child.gameObject.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if ((object)next == null)
                {
                    GameObject go = new GameObject(part, current);
                    go.made = true;
                    next = go.transform;
                }
                current = next;
            }
            return current;
        }

        // The game reorders only children, never roots.
        public int GetSiblingIndex()
        {
            return parent.children.IndexOf(this);
        }

        public void SetSiblingIndex(int index)
        {
            List<Transform> list = parent.children;
            list.Remove(this);
            if (index < 0)
                index = 0;
            if (index > list.Count)
                index = list.Count;
            list.Insert(index, this);
        }
        #endregion

        internal virtual void CopyFrom(Transform src)
        {
            localPosition = src.localPosition;
            localRotation = src.localRotation;
            localScale = src.localScale;
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

        internal override void CopyFrom(Transform src)
        {
            base.CopyFrom(src);
            RectTransform r = src as RectTransform;
            if ((object)r != null)
                sizeDelta = r.sizeDelta;
        }
    }
}
