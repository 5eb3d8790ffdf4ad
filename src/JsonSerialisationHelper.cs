/*
 * Turns objects into indented JSON and back, writing to and reading from files or strings through
 * one shared settings object. The settings are built on first use and embed type names wherever
 * the runtime type differs from the declared one, so derived game objects keep their type across a
 * round trip. On reading, each embedded type name goes through a binder that accepts only types
 * from this class's own assembly, arrays of them, or System.Collections.Generic types whose
 * arguments are primitives, strings or such types.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.IO;
using System.Linq;

public static class JsonSerialisationHelper
{
    private static JsonSerializerSettings _settings;

    private static JsonSerializerSettings Settings
    {
        get
        {
            // The settings are built on first access, and every later call reuses the same
            // instance.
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
            SerializationBinder = new GameTypesBinder(),
            Formatting = Formatting.Indented
        };
    }

    /// <summary>
    /// Embedded type names resolve only to the game's own types, arrays and generic collections
    /// of them (with primitive and string arguments), as Save writes them; any other type named in
    /// a file or payload is refused.
    /// </summary>
    private class GameTypesBinder : DefaultSerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            Type type = base.BindToType(assemblyName, typeName);
            if (!IsGameType(type))
                throw new JsonSerializationException("Type not allowed in saved data: " + typeName);
            return type;
        }

        private static bool IsGameType(Type type)
        {
            // Arrays are judged by their element type: GameItem[][] recurses down to GameItem,
            // while int[] falls through to the assembly test and is refused.
            if (type.IsArray)
                return IsGameType(type.GetElementType());
            // A generic collection such as List<string> or Dictionary<string, Unit> passes only if
            // every type argument is primitive, string or itself allowed.
            if (type.IsGenericType && type.Namespace == "System.Collections.Generic")
                return type.GetGenericArguments().All(t => t.IsPrimitive || t == typeof(string) || IsGameType(t));
            return type.Assembly == typeof(JsonSerialisationHelper).Assembly;
        }
    }

    public static void Save<T>(string path, T obj)
    {
        var json = ConvertToJson(obj);
        File.WriteAllText(path, json);
    }

    public static string ConvertToJson<T>(T obj)
    {
        // Passing typeof(T) as the root type lets Auto handling write a $type for the root when
        // the object is a subclass of T.
        return JsonConvert.SerializeObject(obj, typeof(T), Settings);
    }

    public static object LoadFromFile<T>(string path)
    {
        return LoadFromString<T>(File.ReadAllText(path));
    }

    public static object LoadFromString<T>(string payload)
    {
        // The result is returned as object, so callers cast it to T themselves.
        return JsonConvert.DeserializeObject(payload, typeof(T), Settings);
    }
}
