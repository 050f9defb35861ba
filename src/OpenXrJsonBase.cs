using System;
using Newtonsoft.Json;

/// <summary>
/// Base OpenXR application/action/binding/whatever JSON file
/// </summary>
[Serializable]
public class JsonSchema
{
    [JsonProperty(Order = 10)]
    public ulong schema;

    public static ulong? ReadVersion(string jsonString)
    {
        var xrSchema = JsonConvert.DeserializeObject<JsonSchema>(jsonString);
        return xrSchema?.schema;
    }
}

/// <summary>
/// OpenXR application/action/binding/whatever JSON file that contains application metadata
/// </summary>
[Serializable]
public class OpenXrJsonBase : JsonSchema
{
    /* Shared */
    [JsonProperty(Order = 20)]
    public ApplicationInfo application;
}
