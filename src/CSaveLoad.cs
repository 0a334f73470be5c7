/*
 * Saves a value to a JSON file named after it under the application's persistent data folder and
 * loads it back. Like the binary formatter it replaces, it writes every field of a [Serializable]
 * class, private ones too, and no properties, so dictionaries, lists, dates and private nested
 * classes come back as they were. Load leaves the value untouched when there is no file.
 */
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine;

public static class CSaveLoad
{
    private const string EXTENSION = ".json";

    private static readonly JsonSerializerSettings SETTINGS = new JsonSerializerSettings
    {
        ContractResolver = new DefaultContractResolver { IgnoreSerializableAttribute = false },
        ObjectCreationHandling = ObjectCreationHandling.Replace,
        ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor
    };

    private static string FilePath(string aName)
    {
        return Path.Combine(Application.persistentDataPath, aName + EXTENSION);
    }

    public static void Save<T>(T aValue, string aName)
    {
        string tPath = FilePath(aName);
        Directory.CreateDirectory(Path.GetDirectoryName(tPath));
        File.WriteAllText(tPath, JsonConvert.SerializeObject(aValue, SETTINGS));
    }

    public static void Load<T>(ref T aValue, string aName)
    {
        string tPath = FilePath(aName);
        if (!File.Exists(tPath))
        {
            return;
        }
        aValue = JsonConvert.DeserializeObject<T>(File.ReadAllText(tPath), SETTINGS);
    }
}
