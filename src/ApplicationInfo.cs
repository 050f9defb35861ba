using System;

/// <summary>
/// The application an actions or bindings file belongs to (JSON key `application`)
/// </summary>
[Serializable]
public class ApplicationInfo
{
    public string name;
    public ulong version;
}
