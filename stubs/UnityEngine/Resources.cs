// Stand-in for Unity's TextAsset, Resources and PlayerPrefs: data files, registered assets, saved settings.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        [SerializeField]
        string textValue = "";

        public TextAsset(string text)
        {
            textValue = text ?? "";
        }

        // Unity's TextAsset gives its text here, and the game reads it so.
        public override string ToString()
        {
            return textValue;
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
        static readonly Dictionary<string, Sprite> blankSprites = new Dictionary<string, Sprite>();

        // The data files: src/Resources, copied beside the running program.
        static string DataFolder
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
        }

        // A data file (path.json, then path.txt), else what the start registered, else null.
        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        // As Load, keeping only an asset of the given type; a Sprite asked for by a name
        // with nothing behind it is a blank one of that name (the art is not here).
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            Type type = systemTypeInstance ?? typeof(Object);
            if (type.IsAssignableFrom(typeof(TextAsset)))
            {
                TextAsset file = LoadFile(path);
                if (file != null)
                {
                    return file;
                }
            }
            if (registered.TryGetValue(path, out Object asset) && asset && type.IsInstanceOfType(asset))
            {
                return asset;
            }
            if (type == typeof(Sprite))
            {
                if (!blankSprites.TryGetValue(path, out Sprite sprite))
                {
                    sprite = new Sprite();
                    sprite.name = LastSegment(path);
                    blankSprites[path] = sprite;
                }
                return sprite;
            }
            return null;
        }

        // For the start: prefabs and other assets the game loads by name.
        public static void Register(string path, Object asset)
        {
            registered[path] = asset;
        }

        internal static void Reset()
        {
            registered.Clear();
            blankSprites.Clear();
        }

        static TextAsset LoadFile(string path)
        {
            foreach (string extension in new[] { ".json", ".txt" })
            {
                string file = Path.Combine(DataFolder, path + extension);
                if (File.Exists(file))
                {
                    TextAsset asset = new TextAsset(File.ReadAllText(file));
                    asset.name = LastSegment(path);
                    return asset;
                }
            }
            return null;
        }

        static string LastSegment(string path)
        {
            int slash = path.LastIndexOf('/');
            return slash >= 0 ? path.Substring(slash + 1) : path;
        }
    }

    // Kept in prefs.json in the data folder, read on first use and written on every change.
    // The scripts store ints only.
    public static class PlayerPrefs
    {
        static Dictionary<string, int> values;

        static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "prefs.json"); }
        }

        static Dictionary<string, int> Values
        {
            get
            {
                if (values == null)
                {
                    values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, int>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, int>();
                }
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue)
        {
            return Values.TryGetValue(key, out int value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }

        // Forgets what was read, so the next use reads the (maybe other) data folder again.
        internal static void Reset()
        {
            values = null;
        }
    }
}
