// Stand-in for the Unity engine's assets and Resources folder (UnityEngine: Resources, Sprite, Texture,
// Texture2D, AudioClip, TextAsset), for running the game's scripts without Unity. The art and sounds are
// missing, so they load as blank placeholders named after the path.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static readonly Dictionary<string, Object> placeholders = new Dictionary<string, Object>();

        // Folder of the data files (Preset/*.json).
        public static string Root { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        // The object tree becomes an asset (out of the scene). Build it inactive so that no Awake
        // runs on it; the asset's root is made active again here.
        public static void RegisterPrefab(string path, GameObject prefab)
        {
            prefab.transform.Detach();
            List<GameObject> tree = new List<GameObject>();
            prefab.CollectTree(tree);
            foreach (GameObject go in tree)
                go.asset = true;
            prefab.SetActiveQuiet(true);
            prefabs[path] = prefab;
        }

        public static Object Load(string path)
        {
            GameObject prefab;
            if (prefabs.TryGetValue(path, out prefab))
                return prefab;
            TextAsset text = LoadText(path);
            if ((object)text != null)
                return text;
            return LoadGameObject(path);
        }

        public static T Load<T>(string path) where T : Object
        {
            Type t = typeof(T);
            if (t == typeof(GameObject) || t == typeof(Object))
                return (T)Load(path);
            if (typeof(Component).IsAssignableFrom(t))
                return LoadGameObject(path).GetComponent<T>();
            if (t == typeof(TextAsset))
                return (T)(Object)LoadText(path);
            return (T)Placeholder(t, path);
        }

        // A registered prefab, else an empty placeholder (made: it adds the components asked for).
        static GameObject LoadGameObject(string path)
        {
            GameObject prefab;
            if (prefabs.TryGetValue(path, out prefab))
                return prefab;
            Object cached;
            if (placeholders.TryGetValue("GameObject:" + path, out cached))
                return (GameObject)cached;
            GameObject go = new GameObject(LastPart(path));
            go.made = true;
            go.transform.Detach();
            go.asset = true;
            placeholders["GameObject:" + path] = go;
            return go;
        }

        static TextAsset LoadText(string path)
        {
            foreach (string ext in new[] { ".json", ".txt" })
            {
                string file = Path.Combine(Root, path + ext);
                if (File.Exists(file))
                {
                    TextAsset asset = new TextAsset(File.ReadAllText(file));
                    asset.name = LastPart(path);
                    return asset;
                }
            }
            return null;
        }

        static Object Placeholder(Type t, string path)
        {
            string key = t.Name + ":" + path;
            Object cached;
            if (placeholders.TryGetValue(key, out cached))
                return cached;
            Object o;
            if (t == typeof(Sprite))
                o = Sprite.Create(new Texture2D(100, 100), new Rect(0f, 0f, 100f, 100f), new Vector2(0.5f, 0.5f));
            else if (t == typeof(Texture2D) || t == typeof(Texture))
                o = new Texture2D(100, 100);
            else
                o = (Object)Activator.CreateInstance(t, true);
            o.name = LastPart(path);
            placeholders[key] = o;
            return o;
        }

        static string LastPart(string path)
        {
            int slash = path.LastIndexOf('/');
            return slash < 0 ? path : path.Substring(slash + 1);
        }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public sealed class Sprite : Object
    {
        public Rect rect { get; private set; }
        public Texture2D texture { get; private set; }
        public Vector2 pivot { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            Sprite s = new Sprite();
            s.texture = texture;
            s.rect = rect;
            s.pivot = pivot;
            if ((object)texture != null)
                s.name = texture.name;
            return s;
        }
    }

    public sealed class AudioClip : Object
    {
    }

    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; private set; }
    }
}
