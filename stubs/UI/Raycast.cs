// Stand-in for Unity's uGUI raycasting (GraphicRaycaster, EventSystem, PointerEventData, RaycastResult):
// real hit tests of graphic rectangles, see the rules below.
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem)
        {
        }

        public Vector2 position { get; set; }

        public Vector2 pressPosition { get; set; }
    }

    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }

        private void OnEnable()
        {
            current = this;
        }

        private void OnDestroy()
        {
            if (current == this)
            {
                current = null;
            }
        }

        // Every GraphicRaycaster of the scene, later roots first.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            var roots = Engine.Roots;
            for (int i = roots.Count - 1; i >= 0; i--)
            {
                foreach (var raycaster in roots[i].GetComponentsInChildren<GraphicRaycaster>())
                {
                    raycaster.Raycast(eventData, raycastResults);
                }
            }
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.EventSystems;

    public class GraphicRaycaster : MonoBehaviour
    {
        // Hit-tests every active raycast-target Graphic under this object.
        // The pointer is mapped into the canvas (this object's root) whose centre is the screen centre:
        // world = root.position + root.lossyScale * (p - screen centre).
        // A graphic's world rect has its centre at its world position and size sizeDelta * |lossyScale|.
        // Graphics under a CanvasGroup with blocksRaycasts false are skipped. Topmost (drawn last) first.
        public void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            if (!gameObject.activeInHierarchy)
            {
                return;
            }
            Transform root = transform.root;
            Vector3 rootPos = root.position;
            Vector3 rootScale = root.lossyScale;
            float px = rootPos.x + rootScale.x * (eventData.position.x - Screen.width / 2f);
            float py = rootPos.y + rootScale.y * (eventData.position.y - Screen.height / 2f);

            var drawn = new List<Graphic>();
            Collect(transform, BlocksAbove(transform), drawn);
            for (int i = drawn.Count - 1; i >= 0; i--)
            {
                Graphic g = drawn[i];
                Vector3 pos = g.transform.position;
                Vector3 scale = g.transform.lossyScale;
                Vector2 size = g.rectTransform.sizeDelta;
                float halfW = size.x * Math.Abs(scale.x) / 2f;
                float halfH = size.y * Math.Abs(scale.y) / 2f;
                if (px >= pos.x - halfW && px <= pos.x + halfW && py >= pos.y - halfH && py <= pos.y + halfH)
                {
                    resultAppendList.Add(new RaycastResult { gameObject = g.gameObject });
                }
            }
        }

        // Depth-first draw order: a parent before its children, children in sibling order.
        private static void Collect(Transform t, bool blocks, List<Graphic> drawn)
        {
            if (!t.gameObject.activeSelf)
            {
                return;
            }
            CanvasGroup group;
            if (t.gameObject.TryGetComponent(out group) && !group.blocksRaycasts)
            {
                blocks = false;
            }
            if (blocks)
            {
                foreach (Component c in t.gameObject.components)
                {
                    Graphic g = c as Graphic;
                    if ((object)g != null && !g.destroyed && g.raycastTarget)
                    {
                        drawn.Add(g);
                    }
                }
            }
            for (int i = 0; i < t.childCount; i++)
            {
                Collect(t.GetChild(i), blocks, drawn);
            }
        }

        // False when a CanvasGroup above t stops raycasts.
        private static bool BlocksAbove(Transform t)
        {
            for (Transform p = t.parent; p != null; p = p.parent)
            {
                CanvasGroup group;
                if (p.gameObject.TryGetComponent(out group) && !group.blocksRaycasts)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
