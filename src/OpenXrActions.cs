using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Base OpenXR Actions File with matching signature
/// Basic JSON serialization/deserialization handling for the outer structure
/// Action and Binding types have their own Json Converter implementations
/// </summary>
[Serializable]
public class OpenXrActions : OpenXrJsonBase
{
    public static OpenXrActions CreateFromJson(string jsonString)
    {
        var settings = new JsonSerializerSettings();
        settings.Converters.Add(new ActionBindingJsonConverter());
        
        var openXrActions = JsonConvert.DeserializeObject<OpenXrActions>(jsonString, settings);

        if (openXrActions is null)
            throw new FormatException("JSON candidate deserialization failed");

        if (openXrActions.application.name is null)
            throw new FormatException("JSON candidate is missing the 'application.name' key");

        if (openXrActions.actions is null)
            throw new FormatException("JSON candidate  is missing the 'actions' key");

        return openXrActions;
    }

    public Dictionary<string, ActionSet> actions = new Dictionary<string, ActionSet>();
    public Dictionary<string, Dictionary<string, Dictionary<string, List<Binding>>>> suggestions = new Dictionary<string, Dictionary<string, Dictionary<string, List<Binding>>>>();
}
