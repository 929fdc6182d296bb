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

    private static string loadedPath;
    private static JsonObject data;

    // The start program sets it before the game runs.
    public static string FilePath { get; set; } = "SaveFile.json";

    public static void Save<T>(string key, T value)
    {
        JsonObject store = Data();
        store[key] = JsonSerializer.SerializeToNode(value, options);
        File.WriteAllText(FilePath, store.ToJsonString(options));
    }

    public static T Load<T>(string key, T defaultValue)
    {
        JsonNode node;
        if (!Data().TryGetPropertyValue(key, out node))
        {
            return defaultValue;
        }
        return node.Deserialize<T>(options);
    }

    // The file's content, read once for each FilePath.
    private static JsonObject Data()
    {
        if (loadedPath != FilePath)
        {
            loadedPath = FilePath;
            data = File.Exists(loadedPath) ? JsonNode.Parse(File.ReadAllText(loadedPath)).AsObject() : new JsonObject();
        }
        return data;
    }
}
