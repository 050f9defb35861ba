/*
 * Loads and saves a bindings file: schema and application info from the base class, a scale
 * config, and per-action-set maps from endpoint path to binding lists. CreateFromJson reads
 * through BindingJsonConverter, checks the required keys, then drops bindings the converter
 * returned as null. ToJsonString writes through the same converter.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Base OpenXR Bindings File with matching signature
/// Basic JSON serialization/deserialization handling for the outer structure
/// Binding types have their own Json Converter implementations
/// </summary>
[Serializable]
public class OpenXrBindings : OpenXrJsonBase
{
    public static OpenXrBindings CreateFromJson(string jsonString)
    {
        var settings = new JsonSerializerSettings();
        // Each binding object is read by this converter, which yields null for unknown types or
        // missing payloads.
        settings.Converters.Add(new BindingJsonConverter());
        
        var openXrBindings = JsonConvert.DeserializeObject<OpenXrBindings>(jsonString, settings);

        if (openXrBindings is null)
            throw new FormatException("JSON candidate deserialization failed");

        if (openXrBindings.application.name is null)
            throw new FormatException("JSON candidate is missing the 'application.name' key");

        if (openXrBindings.bindings is null)
            throw new FormatException("JSON candidate is missing the 'bindings' key");

        // Strips the null entries left by the converter, so every list holds only usable bindings.
        foreach (var (actionSetName, endpoints) in openXrBindings.bindings)
        foreach (var (endpointPath, endpointBindings) in endpoints)
            endpointBindings.RemoveAll(item => item == null);

        return openXrBindings;
    }

    public string ToJsonString()
    {
        var stringBuilder = new StringBuilder();
            
        var jsonWriter = new JsonTextWriter(new System.IO.StringWriter(stringBuilder))
        {
            Indentation = 4,
        };
            
        // Indented with four spaces, and fields that are null are left out of the output.
        var jsonSerializer = new JsonSerializer()
        {
            Formatting = Formatting.Indented,
            NullValueHandling = NullValueHandling.Ignore,
        };
        
        jsonSerializer.Converters.Add(new BindingJsonConverter());
            
        jsonSerializer.Serialize(jsonWriter, this);

        return stringBuilder.ToString();
    }

    /// <summary>
    /// The Order values place config after schema (10) and application (20), and before bindings
    /// (40).
    /// </summary>
    [JsonProperty(Order = 30)]
    public Config config = new Config();
    [JsonProperty(Order = 40)]
    public Dictionary<string, Dictionary<string, List<Binding>>> bindings = new Dictionary<string, Dictionary<string, List<Binding>>>();
}
