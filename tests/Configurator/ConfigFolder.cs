/*
 * Gives each test a throwaway config root under the temp folder and optionally seeds it with the
 * demo actions file. It points BELVOVIA_OXR_UCONFIG at that root both in this process and in the
 * Host child process. Tests add action or profile files with Write, run the Host on the folder
 * with RunHost, and read the saved profile back through Profile. Dispose clears the variable and
 * deletes the folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

// A config folder of its own (BELVOVIA_OXR_UCONFIG) with an actions file, and the Host run on it as a user starts it.
public sealed class ConfigFolder : IDisposable
{
    /// <summary>
    /// A fresh GUID per instance keeps each test's folder apart from any other; Actions and
    /// Profiles are derived from this root on every read.
    /// </summary>
    public readonly string Root = Path.Combine(Path.GetTempPath(), "cfgtest-" + Guid.NewGuid().ToString("N"));
    public string Actions => Path.Combine(Root, "belvovia", "oxr", "actions");
    public string Profiles => Path.Combine(Root, "belvovia", "oxr", "profiles");

    public const string DemoActions = @"{
  ""schema"": 0, ""application"": { ""name"": ""Demo App"", ""version"": 3 },
  ""actions"": {
    ""gameplay"": { ""priority"": 10, ""actions"": { ""jump"": 1, ""throttle"": 2, ""move"": 3, ""aim"": 4, ""rumble"": 100 } },
    ""menu"": { ""priority"": 5, ""actions"": { ""select"": 1, ""point"": 4 } } },
  ""suggestions"": { ""/interaction_profiles/t5/t500_wand"": {
    ""gameplay"": { ""/user/hand/right/input/trigger/value"": [ ""throttle"" ], ""/user/hand/left/input/x/click"": [ ""jump"" ] },
    ""menu"": { ""/user/hand/right/input/select/click"": [ ""select"" ] } } } }";

    public ConfigFolder(bool withActions = true)
    {
        Directory.CreateDirectory(Path.Combine(Root, "belvovia", "oxr"));
        if (withActions)
            Write(Actions, "demo.json", DemoActions);
        // This is set after the folder exists, so code in this process that reads the variable
        // resolves its paths against this root.
        Environment.SetEnvironmentVariable("BELVOVIA_OXR_UCONFIG", Root);
    }

    public static void Write(string folder, string file, string json)
    {
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, file), json);
    }

    /// <summary>
    /// The file name under which the saved profile for Demo App at version 3 is expected; reading
    /// throws if nothing was saved there.
    /// </summary>
    public string Profile => File.ReadAllText(Path.Combine(Profiles, "demoapp_3.json"));

    // Runs `Host configurator ARGS` with these commands on its input; returns its output once it has exited.
    public string RunHost(string args, params string[] commands)
    {
        var start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Host.dll") + "\" configurator " + args)
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false
        };
        start.Environment["BELVOVIA_OXR_UCONFIG"] = Root;
        using var host = Process.Start(start);
        // Output is read asynchronously before any command is written, so a full output pipe
        // cannot stall the Host while commands are still being sent. Closing input afterwards ends
        // the Host's command stream.
        var output = host.StandardOutput.ReadToEndAsync();
        foreach (string command in commands)
            host.StandardInput.WriteLine(command);
        host.StandardInput.Close();
        // Sixty seconds; on a timeout the assertion fails instead of returning partial output.
        Assert.True(host.WaitForExit(60000), "the Host did not exit");
        return output.Result;
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("BELVOVIA_OXR_UCONFIG", null);
        // An IOException during deletion, such as a file still held open, is swallowed so that
        // cleanup does not fail the test.
        try { Directory.Delete(Root, true); } catch (IOException) { }
    }
}
