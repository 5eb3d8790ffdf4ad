using Newtonsoft.Json;
using System.IO;

public static class JsonSerialisationHelper
{
    private static JsonSerializerSettings _settings;

    private static JsonSerializerSettings Settings
    {
        get
        {
            if (_settings == null)
                GetSettings();

            return _settings;
        }
    }

    private static void GetSettings()
    {
        _settings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto,
            Formatting = Formatting.Indented
        };
    }

    public static void Save<T>(string path, T obj)
    {
        var json = ConvertToJson(obj);
        File.WriteAllText(path, json);
    }

    public static string ConvertToJson<T>(T obj)
    {
        return JsonConvert.SerializeObject(obj, typeof(T), Settings);
    }

    public static object LoadFromFile<T>(string path)
    {
        return LoadFromString<T>(File.ReadAllText(path));
    }

    public static object LoadFromString<T>(string payload)
    {
        return JsonConvert.DeserializeObject(payload, typeof(T), Settings);
    }
}
