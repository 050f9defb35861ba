/*
 * Drives the real Host as a separate process. Each test makes a ConfigFolder and runs the
 * configurator scene for the demo app with a script of wait, press, hover, toggle, select, type
 * and show commands. It then checks, through Shown, what the Host printed for chosen show
 * commands, or checks the profile that the run saved. Tests that edit and then run the Host again
 * check that the next run loads what was saved.
 */
using System;
using System.IO;
using Xunit;

// The configurator's jobs run as a user runs them: the Host's `configurator` scene with --name/--ver and commands.
[Collection("World")]
public class ConfiguratorRunTests
{
    /// <summary>
    /// The app name and binding version declared by the demo actions file, so the Host finds that
    /// file.
    /// </summary>
    const string Demo = "--name \"Demo App\" --ver 3";

    // What the Host printed for a command's nth run (up to the next command's echo).
    static string Shown(string output, string command, int nth = 1)
    {
        // Finds the nth echo of the command by searching again just past the previous match, so
        // with nth 2 the first echo is skipped. The slice runs up to the next echoed command, or
        // to the end of the output for the last one.
        int start = -1;
        for (int i = 0; i < nth; i++)
            start = output.IndexOf("> " + command + "\n", start + 1, StringComparison.Ordinal);
        Assert.True(start >= 0, "no output for " + command + " in:\n" + output);
        int end = output.IndexOf("\n> ", start + 2, StringComparison.Ordinal);
        return end < 0 ? output.Substring(start) : output.Substring(start, end - start);
    }

    [Fact]
    public void C1_StartShowsTheVersionAndTheConfiguredApp()
    {
        using var config = new ConfigFolder();
        // The first wait lets the scene start before anything is shown.
        string output = config.RunHost(Demo, "wait 0.1", "show Version", "show Currently Configuring Name", "show Currently Configuring Version");
        Assert.Contains("text = \"Version ", Shown(output, "show Version"));
        Assert.Contains("text = \"Demo App\"", Shown(output, "show Currently Configuring Name"));
        Assert.Contains("text = \"Binding Version 3\"", Shown(output, "show Currently Configuring Version"));
    }

    [Fact]
    public void C1_BadVersionShowsTheErrorPopupWhoseOkQuits()
    {
        using var config = new ConfigFolder();
        string output = config.RunHost("--name Demo --ver x3", "wait 0.1", "show ErrorDescription", "press PopupOk", "wait 0.1");
        Assert.Contains("`--ver` command line argument value was invalid", Shown(output, "show ErrorDescription"));
        // Nothing follows the echo of the press, not even the echo of the final wait, so the Host
        // quit on OK before reading further input.
        Assert.EndsWith("> press PopupOk\n", output);
    }

    [Fact]
    public void C2_TilesShowTheChosenHandsSuggestionsAndThePriorityFollowsTheSet()
    {
        using var config = new ConfigFolder();
        string output = config.RunHost(Demo, "wait 0.1", "press InputBindingsButton", "wait 0.1",
            "show ActionSetDropdown", "show ActionSetPriority", "show TileTrigger/Label1/Text", "show TileButtonX/Label1/Text",
            "press TileTrigger", "wait 0.1", "show TileTrigger/UserSpecified", "press Close", "press LeftHand", "wait 0.05", "show TileButtonX/Label1/Text",
            "select ActionSetDropdown 1", "wait 0.05", "show ActionSetPriority");
        // The right hand is shown first: the trigger carries its throttle suggestion, and X is
        // unbound because X's suggestion is for the left hand. After switching to LeftHand, the
        // second show of the X tile gives jump, and choosing the menu set at index 1 changes the
        // priority from 10 to 5.
        Assert.Contains("options = [gameplay, menu]", Shown(output, "show ActionSetDropdown"));
        Assert.Contains("text = \"10\"", Shown(output, "show ActionSetPriority"));
        Assert.Contains("text = \"throttle\"", Shown(output, "show TileTrigger/Label1/Text"));
        Assert.Contains("Unbound", Shown(output, "show TileButtonX/Label1/Text"));
        // A binding that came from a suggestion is not marked as user specified.
        Assert.Contains("active=False", Shown(output, "show TileTrigger/UserSpecified"));
        Assert.Contains("text = \"jump\"", Shown(output, "show TileButtonX/Label1/Text", 2));
        Assert.Contains("text = \"5\"", Shown(output, "show ActionSetPriority", 2));
    }

    [Fact]
    public void C3_EditsAreSavedToTheProfileReadBackAndResetToTheSuggestions()
    {
        using var config = new ConfigFolder();
        // On the right trigger, two entries are added. Entry2 becomes an action with invert,
        // absolute and ClampPositive, and Entry3 becomes scale 2.5 with invert. Then Entry1, the
        // throttle suggestion, is removed. The profile is read afterwards without any save command
        // having been sent.
        string edit = config.RunHost(Demo, "wait 0.1", "press InputBindingsButton", "wait 0.1", "hover TileTrigger", "press TileTrigger", "wait 0.1",
            "press Add", "wait 0.1", "press Entry2/ModeRadio/ActionMode", "wait 0.1", "toggle Entry2/Invert", "toggle Entry2/Absolute",
            "press Entry2/ClampRadio/ClampPositive", "press Add", "wait 0.1", "press Entry3/ModeRadio/ScaleMode", "wait 0.1",
            "toggle Entry3/Invert", "type Entry3/ScalePanel/ScaleValue 2.5", "show Entry3/Invert", "press Entry1/Remove", "wait 0.1");
        // Spaces and newlines are stripped so the check does not depend on the file's indentation.
        string saved = config.Profile.Replace(" ", "").Replace("\n", "");
        // Entry2 is saved with jump although no action was chosen for it; flags 7 and 2 encode the
        // toggles set on each entry.
        Assert.Contains("\"/user/hand/right/input/trigger/value\":[{\"type\":\"standard\",\"flags\":7,\"action\":\"jump\"},"
                      + "{\"type\":\"scale_set\",\"flags\":2,\"value\":2.5}]", saved);
        Assert.Contains("isOn = True", Shown(edit, "show Entry3/Invert"));

        // A second Host run reads the edits back, with label 1 showing the action and label 2 the
        // scale. Reset then restores the throttle suggestion and removes the trigger's bindings
        // from the profile file entirely.
        string output = config.RunHost(Demo, "wait 0.1", "press InputBindingsButton", "wait 0.1", "show TileTrigger/Label1/Text",
            "show TileTrigger/Label2/Text", "press TileTrigger", "wait 0.1", "press Reset", "wait 0.1", "show TileTrigger/Label1/Text");
        Assert.Contains("text = \"jump\"", Shown(output, "show TileTrigger/Label1/Text"));
        Assert.Contains("text = \"Set Scale (2.5)\"", Shown(output, "show TileTrigger/Label2/Text"));
        Assert.Contains("text = \"throttle\"", Shown(output, "show TileTrigger/Label1/Text", 2));
        Assert.DoesNotContain("trigger", config.Profile);
    }

    [Fact]
    public void C3_ActionChoiceOffersOnlyTypesTheEndpointTakes()
    {
        using var config = new ConfigFolder();
        // None of these tiles has a suggestion, so Add creates Entry1 each time. Its dropdown must
        // list only the set's actions that fit the endpoint: move for the thumbstick, aim for the
        // aim pose and rumble for haptics.
        string output = config.RunHost(Demo, "wait 0.1", "press InputBindingsButton", "wait 0.1",
            "press TileThumbstickBoth", "press Add", "wait 0.1", "show Entry1/ActionPanel/ActionDropdown",
            "press TilePoseAim", "press Add", "wait 0.1", "show Entry1/ActionPanel/ActionDropdown",
            "press TileHaptic", "press Add", "wait 0.1", "show Entry1/ActionPanel/ActionDropdown");
        Assert.Contains("options = [move]", Shown(output, "show Entry1/ActionPanel/ActionDropdown"));
        Assert.Contains("options = [aim]", Shown(output, "show Entry1/ActionPanel/ActionDropdown", 2));
        Assert.Contains("options = [rumble]", Shown(output, "show Entry1/ActionPanel/ActionDropdown", 3));
    }

    [Fact]
    public void C3_ALoadedScaleAdjustBindingShowsTheAdjustLabel()
    {
        using var config = new ConfigFolder();
        // A hand-written profile with one scale_adjust binding checks the label shown for a
        // binding loaded from disk rather than made in the editor.
        ConfigFolder.Write(config.Profiles, "demoapp_3.json", "{\"schema\":0,\"application\":{\"name\":\"Demo App\",\"version\":3},\"bindings\":"
            + "{\"gameplay\":{\"/user/hand/right/input/trigger/value\":[{\"type\":\"scale_adjust\",\"flags\":0,\"value\":0.5}]}}}");
        string output = config.RunHost(Demo, "wait 0.1", "press InputBindingsButton", "wait 0.1", "press TileTrigger", "wait 0.1",
            "show Entry1/ScalePanel/SetLabel", "show Entry1/ScalePanel/AdjustLabel");
        Assert.Contains("active=False", Shown(output, "show Entry1/ScalePanel/SetLabel"));
        Assert.Contains("active=True", Shown(output, "show Entry1/ScalePanel/AdjustLabel"));
    }

    [Fact]
    public void C5_TheSettingsPagesScaleIsSavedInTheProfile()
    {
        using var config = new ConfigFolder();
        // Typing the value alone saves it; the check expects the writer's ": " spacing.
        config.RunHost(Demo, "wait 0.1", "press ViewConfigButton", "type ScaleInput 1.75", "wait 0.05");
        Assert.Contains("\"scale\": 1.75", config.Profile);
    }

    [Fact]
    public void C6_MenusSwitchPagesRocketsFlyAndAHoveredTileLightsItsPartOfTheWand()
    {
        using var config = new ConfigFolder();
        string output = config.RunHost(Demo, "wait 0.1", "show RocketWand(Clone)", "wait 0.5", "show RocketWand(Clone)",
            "press InputBindingsButton", "wait 0.05", "show RocketHolder", "hover TileTrigger", "wait 0.05",
            "show Wand/RightWand/TriggerHighlight", "show HintLine", "unhover TileTrigger", "wait 0.05", "show HintLine",
            "press Return", "wait 0.05", "show MainMenu", "press SaveAndExitButton", "wait 0.1");
        // Takes 30 characters from the first mention of position, which is enough to compare the
        // rocket's position text between two shows half a second apart.
        string Position(string shown) => shown.Substring(shown.IndexOf("position", StringComparison.Ordinal), 30);
        Assert.NotEqual(Position(Shown(output, "show RocketWand(Clone)")), Position(Shown(output, "show RocketWand(Clone)", 2)));
        // Leaving the main menu hides the rockets. Hovering the trigger tile lights the trigger on
        // the right wand and shows the hint line, and unhovering hides the line again.
        Assert.Contains("active=False", Shown(output, "show RocketHolder"));
        Assert.Contains("active=True", Shown(output, "show Wand/RightWand/TriggerHighlight"));
        Assert.Contains("active=True", Shown(output, "show HintLine"));
        Assert.Contains("active=False", Shown(output, "show HintLine", 2));
        Assert.Contains("active=True", Shown(output, "show MainMenu"));
        // Nothing is printed after the echo of SaveAndExit, so the Host exited before the last
        // wait ran.
        Assert.EndsWith("> press SaveAndExitButton\n", output);
    }
}
