/*
 * Tests the configurator's data layer in process, without the Host. It covers how JsonIO picks and
 * saves the actions and profile files in a ConfigFolder root, how bindings and their flags survive
 * a JSON round trip, how endpoint paths and key codes convert, and which sprite IoGraph shows for
 * each flag combination. The environment variable and the engine world are process-wide, so these
 * tests run one at a time in the World collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The configurator's data: JsonIO's choice of files, the profile's converters, endpoint paths, key codes, the I/O graph.
[Collection("World")]
public class ConfiguratorDataTests
{
    /// <summary>
    /// Builds a minimal file for an app name and version with the given top-level members; for
    /// example, File("Demo App", 1, Sets) gives a schema-0 actions file with one set holding action
    /// a.
    /// </summary>
    static string File(string name, int version, string body) =>
        "{\"schema\":0,\"application\":{\"name\":\"" + name + "\",\"version\":" + version + "}," + body + "}";

    const string Sets = "\"actions\":{\"set\":{\"priority\":1,\"actions\":{\"a\":1}}}";

    [Fact]
    public void C2_JsonIOPicksTheNewestActionsAndProfileNotAboveTheVersionSkippingBadFiles()
    {
        // Asking for version 3 with actions at 1, 2 and 5 must give 2. Version 5 is above the
        // request, and the three version-3 candidates (truncated JSON, schema 1, null actions) are
        // skipped as unreadable instead of failing the load. Profiles at 1, 2 and 4 likewise give
        // 2, and other.json is skipped because its name differs.
        using var config = new ConfigFolder(withActions: false);
        ConfigFolder.Write(config.Actions, "v1.json", File("Demo App", 1, Sets));
        ConfigFolder.Write(config.Actions, "v2.json", File("Demo App", 2, Sets));
        ConfigFolder.Write(config.Actions, "v5.json", File("Demo App", 5, Sets));
        ConfigFolder.Write(config.Actions, "other.json", File("Other", 3, Sets));
        ConfigFolder.Write(config.Actions, "broken.json", "{ \"schema\": 0, \"application\": ");
        ConfigFolder.Write(config.Actions, "schema1.json", File("Demo App", 3, Sets).Replace("\"schema\":0", "\"schema\":1"));
        ConfigFolder.Write(config.Actions, "noactions.json", File("Demo App", 3, "\"actions\":null"));
        ConfigFolder.Write(config.Profiles, "p1.json", File("Demo App", 1, "\"bindings\":{}"));
        ConfigFolder.Write(config.Profiles, "p2.json", File("Demo App", 2, "\"bindings\":{}"));
        ConfigFolder.Write(config.Profiles, "p4.json", File("Demo App", 4, "\"bindings\":{}"));

        var jsonIO = new JsonIO("actions", "profiles");
        Assert.True(jsonIO.TryLoadProfile("Demo App", 3, out var actions, out var profile, out _, out _));
        Assert.Equal(2ul, actions.application.version);
        Assert.Equal(2ul, profile.application.version);

        // Saved under version 3, the profile says so and is the one read next
        Assert.True(jsonIO.TrySaveProfile("Demo App", 3, profile, out _, out _));
        Assert.True(jsonIO.TryLoadProfile("Demo App", 3, out _, out profile, out _, out _));
        Assert.Equal(3ul, profile.application.version);
    }

    [Fact]
    public void C2_JsonIOReportsAMissingActionsFolderAndAnUnknownApp()
    {
        using var config = new ConfigFolder(withActions: false);
        var jsonIO = new JsonIO("actions", "profiles");
        // With no actions folder the load fails before any app is matched, and it reports
        // FailedToGetT5Paths.
        Assert.False(jsonIO.TryLoadProfile("Demo App", 3, out _, out _, out var error, out _));
        Assert.Equal(LoadProfileError.FailedToGetT5Paths, error);

        ConfigFolder.Write(config.Actions, "demo.json", ConfigFolder.DemoActions);
        // Once an actions file exists, an unknown app name reports NotFound, and the failed load
        // still creates the profiles folder.
        Assert.False(jsonIO.TryLoadProfile("Someone Else", 3, out _, out _, out error, out _));
        Assert.Equal(LoadProfileError.NotFound, error);
        Assert.True(Directory.Exists(config.Profiles));
    }

    [Fact]
    public void C3_TheProfileIsWrittenAndReadBackThroughTheConverters()
    {
        using var config = new ConfigFolder();
        var jsonIO = new JsonIO("actions", "profiles");
        var profile = new OpenXrBindings { application = new ApplicationInfo { name = "Demo App", version = 3 } };
        profile.config.scale = 1.5f;
        // One endpoint holds one binding of each type in a known order, so the read-back can be
        // checked position by position.
        profile.bindings["gameplay"] = new Dictionary<string, List<Binding>>
        {
            ["/user/hand/left/input/trigger/value"] = new List<Binding>
            {
                Binding.ForStandard("jump").WithFlags(1 | 2 | 8), Binding.ForKeyboard(new List<byte> { 0xE0, 0x48, 0x1E }),
                Binding.ForScaleSet(2f), Binding.ForScaleAdjust(-0.5f).WithFlags(4), Binding.ForNew()
            }
        };
        Assert.True(jsonIO.TrySaveProfile("Demo App", 3, profile, out _, out _));
        // Scancodes are stored as a hex string of two digits per byte: the bytes E0, 48, 1E become
        // E0481E.
        Assert.Contains("\"scancodes\": \"E0481E\"", config.Profile);

        Assert.True(jsonIO.TryLoadProfile("Demo App", 3, out _, out var read, out _, out _));
        var bindings = read.bindings["gameplay"]["/user/hand/left/input/trigger/value"];
        Assert.Equal(new[] { BindingType.Standard, BindingType.Keyboard, BindingType.ScaleSet, BindingType.ScaleAdjust, BindingType.New },
                     bindings.Select(binding => binding.type));
        Assert.Equal("jump", bindings[0].action);
        // Flags 1|2|8 read back as absolute, invert and ClampNegative, and flag 4 on the
        // scale-adjust binding reads back as ClampPositive.
        Assert.True(bindings[0].flagsAbsolute && bindings[0].flagsInvert);
        Assert.Equal(ClampMode.ClampNegative, bindings[0].flagsClampMode);
        Assert.Equal(new byte[] { 0xE0, 0x48, 0x1E }, bindings[1].scancodes);
        Assert.Equal(2f, bindings[2].value);
        Assert.Equal(-0.5f, bindings[3].value);
        Assert.Equal(ClampMode.ClampPositive, bindings[3].flagsClampMode);
        Assert.Equal(1.5f, read.config.scale);
    }

    [Fact]
    public void C3_BindingsThatDoNotReadAreDroppedAndBadHexReadsAsNoKeys()
    {
        using var config = new ConfigFolder();
        // Of the four raw bindings, the unknown type and the standard binding that lacks an action
        // are expected to be dropped. The odd-length hex E04 must read as an empty key list rather
        // than fail, and the upper-case type name must still match standard, with flag 2 setting
        // invert.
        ConfigFolder.Write(config.Profiles, "hand.json", File("Demo App", 3, "\"bindings\":{\"set\":{\"p\":["
            + "{\"type\":\"mystery\",\"flags\":0},{\"type\":\"standard\",\"flags\":0},{\"type\":\"keyboard\",\"flags\":0,\"scancodes\":\"E04\"},"
            + "{\"type\":\"STANDARD\",\"flags\":2,\"action\":\"go\"}]}}"));
        Assert.True(new JsonIO("actions", "profiles").TryLoadProfile("Demo App", 3, out _, out var read, out _, out _));
        var bindings = read.bindings["set"]["p"];
        Assert.Equal(2, bindings.Count);
        Assert.Equal(BindingType.Keyboard, bindings[0].type);
        Assert.Empty(bindings[0].scancodes);
        Assert.Equal("go", bindings[1].action);
        Assert.True(bindings[1].flagsInvert);
    }

    [Fact]
    public void C3_AScaleWrittenAsAWholeNumberReads()
    {
        using var config = new ConfigFolder();
        // Values written as the JSON integers 2 and -1 must still read as floats.
        ConfigFolder.Write(config.Profiles, "whole.json", File("Demo App", 3, "\"bindings\":{\"set\":{\"p\":["
            + "{\"type\":\"scale_set\",\"flags\":0,\"value\":2},{\"type\":\"scale_adjust\",\"flags\":4,\"value\":-1}]}}"));
        Assert.True(new JsonIO("actions", "profiles").TryLoadProfile("Demo App", 3, out _, out var read, out _, out _));
        Assert.Equal(new float?[] { 2f, -1f }, read.bindings["set"]["p"].Select(binding => binding.value));
    }

    [Fact]
    public void C2_EndpointPathsConvertBothWays()
    {
        // Every endpoint except Unknown, paired with every hand, must survive ToString followed by
        // FromPath unchanged.
        foreach (EndpointTarget endpoint in Enum.GetValues<EndpointTarget>().Where(target => target != EndpointTarget.Unknown))
        foreach (WandHand hand in Enum.GetValues<WandHand>())
        {
            var back = EndpointAndHand.FromPath(new EndpointAndHand { Endpoint = endpoint, Hand = hand }.ToString());
            Assert.Equal((endpoint, hand), (back.Endpoint, back.Hand));
        }
        Assert.Equal("/user/hand/left/input/thumbstick/x",
                     new EndpointAndHand { Endpoint = EndpointTarget.ThumbstickHorizontal, Hand = WandHand.Left }.ToString());
        // A hand path with an unknown component and a non-hand path both read as null rather than
        // throwing; only writing Unknown throws.
        Assert.Null(EndpointAndHand.FromPath("/user/hand/left/input/z/click"));
        Assert.Null(EndpointAndHand.FromPath("/user/head/input/a/click"));
        Assert.Throws<ArgumentOutOfRangeException>(() => new EndpointAndHand { Endpoint = EndpointTarget.Unknown }.ToString());
    }

    [Fact]
    public void C4_ScancodeTextReadsExtendedSequencesAndUnknownCodes()
    {
        // Keys are joined with " + ", and a code with no name is shown as its hex value in angle
        // brackets.
        byte[] scancodes = { 0x1D, 0x59, 0xE0, 0x48, 0xE0, 0x2A, 0xE0, 0x37, 0xE1, 0x1D, 0x45, 0xE1, 0x9D, 0xC5 };
        Assert.Equal("LeftCtrl + <0x59> + Up + SysRq + Pause", Keyboard.ScancodesToText(scancodes));
        // A trailing E0 with nothing after it adds no key, so only A is shown.
        Assert.Equal("A", Keyboard.ScancodesToText(new byte[] { 0x1E, 0xE0 }));
    }

    [Fact]
    public void C4_WindowsKeysGoThroughKernelKeycodesToScancodes()
    {
        // Windows virtual-key codes are turned into kernel key codes first; the fourth has no
        // mapping and becomes 0.
        int[] kernel = new[] { 0xA3, 0x26, 0x41, 0x5B, 0x13 }.Select(WinVk.ToKernelKeycode).ToArray();
        Assert.Equal(new[] { KernelKeycode.KEY_RIGHTCTRL, KernelKeycode.KEY_UP, KernelKeycode.KEY_A, 0, KernelKeycode.KEY_PAUSE }, kernel);
        byte[] scancodes = Keyboard.KeyCodesToScancodes(kernel).ToArray();
        // The 0 key adds no bytes, so the four remaining keys give nine scancodes, of which the
        // last four are Pause alone.
        Assert.Equal(new byte[] { 0xE0, 0x1D, 0xE0, 0x48, 0x1E, 0xE0, 0x46, 0xE0, 0xC6 }, scancodes);
        Assert.Equal("RightCtrl + Up + A + Pause", Keyboard.ScancodesToText(scancodes));

        string Text(int vk) => Keyboard.ScancodesToText(Keyboard.KeyCodesToScancodes(new[] { WinVk.ToKernelKeycode(vk) }));
        // Letters and digits pass their character code as the virtual key, and F1 to F12 use 0x6F
        // + f, so F1 is 0x70 and F12 is 0x7B.
        foreach (char key in "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789")
            Assert.Equal(key.ToString(), Text(key));
        for (int f = 1; f <= 12; f++)
            Assert.Equal("F" + f, Text(0x6F + f));
    }

    [Fact]
    public void C3_IoGraphShowsTheOutputAtEachEndOfTheInput()
    {
        // Each side image gets its own three sprites named top, center and bottom, so the sprite
        // it shows can be checked by name.
        World.Fresh();
        var graph = new GameObject("graph").AddComponent<IoGraph>();
        graph.leftImage = new GameObject("left").AddComponent<Image>();
        graph.rightImage = new GameObject("right").AddComponent<Image>();
        (graph.leftTop, graph.leftCenter, graph.leftBottom) = (new Sprite { name = "top" }, new Sprite { name = "center" }, new Sprite { name = "bottom" });
        (graph.rightTop, graph.rightCenter, graph.rightBottom) = (new Sprite { name = "top" }, new Sprite { name = "center" }, new Sprite { name = "bottom" });
        string Level(float output) => output > 0 ? "top" : output < 0 ? "bottom" : "center";

        foreach (bool absolute in new[] { false, true })
        foreach (bool invert in new[] { false, true })
        foreach (ClampMode clamp in Enum.GetValues<ClampMode>())
        {
            graph.Absolute = absolute;
            graph.Invert = invert;
            graph.Clamp = clamp;
            // The reference transfer takes the absolute value, then negates, then clamps, and any
            // other clamp value passes the value through. For example, absolute and invert with
            // ClampPositive turn -1 into 1, then -1, then 0, so both images must show center.
            float Output(float input)
            {
                float value = (absolute ? Math.Abs(input) : input) * (invert ? -1 : 1);
                return clamp == ClampMode.ClampPositive ? Math.Max(0, value) : clamp == ClampMode.ClampNegative ? Math.Min(0, value) : value;
            }
            // The left image stands for input -1 and the right image for +1.
            Assert.Equal((Level(Output(-1)), Level(Output(1))), (graph.leftImage.sprite.name, graph.rightImage.sprite.name));
        }
    }
}
