// Stand-in for Easy Save 3 (global ES3 class): a real key/value store kept in one JSON file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

public static class ES3
{
    private static readonly JsonSerializerOptions options = new JsonSerializerOptions
    {
        IncludeFields = true,
        WriteIndented = true,
        Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
    };

    private static string filePath;
    private static string loadedPath;
    private static JsonObject data;
    private static DateTime loadedWriteTime;

    // Default: env CATCAFE_SAVE, else SaveFile.json in the current folder.
    public static string FilePath
    {
        get
        {
            if (filePath == null)
            {
                string env = Environment.GetEnvironmentVariable("CATCAFE_SAVE");
                filePath = string.IsNullOrEmpty(env) ? "SaveFile.json" : env;
            }
            return filePath;
        }
        set { filePath = value; }
    }

    public static void Save<T>(string key, T value)
    {
        JsonObject store = Data();
        store[key] = JsonSerializer.SerializeToNode(value, options);
        string dir = Path.GetDirectoryName(Path.GetFullPath(FilePath));
        Directory.CreateDirectory(dir);
        File.WriteAllText(FilePath, store.ToJsonString(options));
        loadedWriteTime = WriteTime(FilePath);
    }

    public static T Load<T>(string key, T defaultValue)
    {
        JsonNode node;
        if (!Data().TryGetPropertyValue(key, out node))
        {
            return defaultValue;
        }
        if (node == null)
        {
            return default(T);
        }
        return node.Deserialize<T>(options);
    }

    public static bool KeyExists(string key)
    {
        return Data().ContainsKey(key);
    }

    public static void DeleteFile()
    {
        if (File.Exists(FilePath))
        {
            File.Delete(FilePath);
        }
        data = new JsonObject();
        loadedPath = FilePath;
        loadedWriteTime = DateTime.MinValue;
    }

    private static DateTime WriteTime(string path)
    {
        return File.Exists(path) ? File.GetLastWriteTimeUtc(path) : DateTime.MinValue;
    }

    // The file's content, read again whenever FilePath changes or the file was changed from outside.
    private static JsonObject Data()
    {
        if (data == null || loadedPath != FilePath || loadedWriteTime != WriteTime(FilePath))
        {
            loadedPath = FilePath;
            loadedWriteTime = WriteTime(loadedPath);
            data = null;
            if (File.Exists(loadedPath))
            {
                string text = File.ReadAllText(loadedPath);
                if (text.Trim().Length > 0)
                {
                    data = JsonNode.Parse(text) as JsonObject;
                }
            }
            if (data == null)
            {
                data = new JsonObject();
            }
        }
        return data;
    }
}
