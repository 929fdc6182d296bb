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
        static readonly string root = Path.Combine(AppContext.BaseDirectory, "Resources");

        // The object tree becomes an asset (out of the scene). Build it inactive so that no Awake
        // runs on it; the asset's root is made active again here (no messages reach an asset).
        public static void RegisterPrefab(string path, GameObject prefab)
        {
            prefab.transform.Detach();
            List<GameObject> tree = new List<GameObject>();
            prefab.CollectTree(tree);
            foreach (GameObject go in tree)
                go.asset = true;
            prefab.SetActive(true);
            prefabs[path] = prefab;
        }

        // The game loads only prefabs this way.
        public static Object Load(string path)
        {
            return LoadGameObject(path);
        }

        public static T Load<T>(string path) where T : Object
        {
            Type t = typeof(T);
            if (t == typeof(GameObject))
                return (T)(Object)LoadGameObject(path);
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
            if (!prefabs.TryGetValue(path, out prefab))
            {
                prefab = new GameObject(LastPart(path));
                prefab.made = true;
                RegisterPrefab(path, prefab);
            }
            return prefab;
        }

        static TextAsset LoadText(string path)
        {
            string file = Path.Combine(root, path + ".json");
            if (!File.Exists(file))
                return null;
            TextAsset asset = new TextAsset(File.ReadAllText(file));
            asset.name = LastPart(path);
            return asset;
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
            else if (t == typeof(Texture2D))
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

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            Sprite s = new Sprite();
            s.rect = rect;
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
