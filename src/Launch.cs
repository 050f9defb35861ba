/*
 * Reads key=value pairs from launch.cfg at Awake into a static dictionary that other panels read
 * through Config, then activates m_FirstPanel at Start.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class Launch : MonoBehaviour
{
    public string m_FirstPanel = "HostOrJoin";

    private static Dictionary<string, string> s_Config;

    void Awake()
    {
        Screen.SetResolution(1024, 768, false);

        s_Config = new Dictionary<string, string>();
        try
        {
            using (StreamReader sr = new StreamReader("launch.cfg"))
            {
                while (!sr.EndOfStream)
                {
                    // All spaces and tabs are removed, so "host_or_join = join" gives key
                    // host_or_join and value join. Lines with no '=' or extra parts are skipped,
                    // backslash keys are skipped, a repeated key keeps its last value, and a
                    // missing file leaves the dictionary empty.
                    var line = sr.ReadLine().Replace(" ","").Replace("\t", "");
                    var result = line.Split(new[] { '=' }, StringSplitOptions.RemoveEmptyEntries);
                    if (result.Length != 2)
                        continue;
                    if (result[0].StartsWith("\\"))
                        continue;
                    s_Config[result[0]] = result[1];
                }
            }
        }
        catch (Exception)
        {
        }
    }

    void Start()
    {
        GUIPanels.Activate(m_FirstPanel);
    }

    public static Dictionary<string, string> Config {
        get {
            return s_Config;
        }
    }
}
