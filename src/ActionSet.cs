using System;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// An OpenXR action set of the actions file: its priority and its actions (action name to XrActionType code)
/// </summary>
[Serializable]
public class ActionSet
{
    public ulong priority;

    [JsonProperty("actions")]
    public Dictionary<string, ulong> Actions = new Dictionary<string, ulong>();
}
