using System;

/// <summary>
/// Binding Layout config for bindings - currently just controller scale
/// </summary>
[Serializable]
public class Config
{
    public float scale;
}
