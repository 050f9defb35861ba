// The `configurator` scene, built in code as the bindings configurator's scene holds it: the Configurator with its
// canvases (error popup, main menu, input bindings page, settings page), the wand, the rocket holder and templates.
// Buttons are wired to the public handlers as the scene's inspector wires them. Sprites are blank placeholders.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Builds the configurator's object tree under one root and writes every reference the
/// Configurator, its endpoint tile and its binding popup read into their fields. Build is the entry
/// point. The other methods are helpers, and each creates one named child under the parent it is
/// given.
/// </summary>
static class ConfiguratorScene
{
    public static void Build()
    {
        var configurator = new GameObject("Configurator").AddComponent<Configurator>();
        // SceneNames sits on the same root, so its LateUpdate runs for as long as the configurator
        // exists and keeps renaming the tiles and entries created at run time.
        configurator.gameObject.AddComponent<SceneNames>();
        Transform root = configurator.transform;

        // The error popup is a canvas holding a vertical panel with the description text and an OK
        // button. It is switched off at the end of this block so the scene starts with it hidden;
        // the Configurator reaches it again through errorPopupCanvas.
        var errorPopup = Page("ErrorPopup", root);
        var errorPanel = Ui<VerticalLayoutGroup>("ErrorPanel", errorPopup.transform).transform;
        configurator.errorPopupCanvas = errorPopup;
        configurator.popupErrorDescription = Text("ErrorDescription", errorPanel, "");
        // The handler is passed as a method group and converted to a UnityAction, so the button
        // calls the Configurator's own method when pressed.
        Button("PopupOk", errorPanel, "OK", configurator.OnPopupOkButtonClicked);
        errorPopup.gameObject.SetActive(false);

        var mainMenu = Page("MainMenu", root);
        configurator.mainMenuCanvas = mainMenu;
        configurator.versionText = Text("Version", mainMenu.transform, "");
        Text("Currently Configuring Name", mainMenu.transform, "");
        Text("Currently Configuring Version", mainMenu.transform, "");
        // The three menu entries open the bindings page, open the settings page, or save and exit.
        // Each label is the text shown on the button's child "Text" label.
        Button("InputBindingsButton", mainMenu.transform, "Input Bindings", configurator.OnInputBindingsMenuItemClick);
        Button("ViewConfigButton", mainMenu.transform, "View Settings", configurator.OnViewConfigMenuItemClick);
        Button("SaveAndExitButton", mainMenu.transform, "Save and Exit", configurator.OnSaveAndExitMenuItemClick);

        var bindings = Page("InputBindings", root);
        Transform page = bindings.transform;
        configurator.inputBindingsCanvas = bindings;
        configurator.actionSetDropdown = Ui<TMP_Dropdown>("ActionSetDropdown", page);
        configurator.actionSetPriority = Text("ActionSetPriority", page, "");
        // Radio creates its buttons in the order the names are given, so hands[0] is LeftHand and
        // hands[1] is RightHand, and the radio starts on the right hand. Reordering the names
        // would change which hand is selected first.
        configurator.wandHandRadio = Radio("HandRadio", page, out var hands, "LeftHand", "RightHand");
        configurator.wandHandRadio.initialSelection = hands[1];
        // The scroll view gets a TilesContent child with a vertical layout, created directly under
        // the scroll view's own object.
        configurator.endpointTilesScrollView = Ui<ScrollRect>("EndpointTiles", page);
        Ui<VerticalLayoutGroup>("TilesContent", configurator.endpointTilesScrollView.transform);

        // The tile template is a pressable object, since a Button is added to it. It holds a
        // UserSpecified marker, a hint-line start point shifted 0.5 to the left, and an icon/label
        // template with Icon and Text children.
        var tile = Ui<EndpointTile>("EndpointTileTemplate", page);
        tile.gameObject.AddComponent<Button>();
        tile.userSpecifiedBindingObject = Ui("UserSpecified", tile.transform).gameObject;
        tile.hintLineStart = Ui("HintLineStart", tile.transform);
        tile.hintLineStart.localPosition = new Vector3(-0.5f, 0f, 0f);
        tile.iconLabelTemplate = Ui<EndpointTileIconLabel>("IconLabelTemplate", tile.transform);
        tile.iconLabelTemplate.icon = Text("Icon", tile.iconLabelTemplate.transform, "");
        tile.iconLabelTemplate.label = Text("Text", tile.iconLabelTemplate.transform, "");
        // The icon/label template and then the whole tile are deactivated, so neither template
        // shows on the page.
        tile.iconLabelTemplate.gameObject.SetActive(false);
        tile.gameObject.SetActive(false);
        configurator.endpointTileTemplate = tile;

        // The binding popup has its own entries scroll view and entry template. Add and Reset call
        // the popup's handlers, while Close calls the Configurator's, which puts closing the popup
        // under the Configurator's control.
        var popup = Ui<BindingConfigPanel>("BindingConfigPopup", page);
        popup.bindingEntriesScrollView = Ui<ScrollRect>("BindingEntries", popup.transform);
        Ui<VerticalLayoutGroup>("EntriesContent", popup.bindingEntriesScrollView.transform);
        popup.bindingEntryTemplate = BindingEntryTemplate(popup);
        Button("Add", popup.transform, "Add", popup.OnAddBinding);
        Button("Reset", popup.transform, "Reset", popup.OnResetBindings);
        Button("Close", popup.transform, "Close", configurator.OnEndpointBindingsPopupCloseClick);
        configurator.bindingTileConfigPopup = popup;

        // The wand highlight sits on the bindings page. The hint line is given four positions up
        // front.
        configurator.wandHighlight = Wand(page);
        configurator.hintLine = Ui<LineRenderer>("HintLine", page);
        configurator.hintLine.positionCount = 4;
        // The Return button on this page and the one on the settings page call the same handler.
        Button("Return", page, "Return", configurator.OnReturnToMainMenu);

        var settings = Page("Settings", root);
        configurator.settingsCanvas = settings;
        configurator.initialScaleInputField = Ui<TMP_InputField>("ScaleInput", settings.transform);
        Button("Return", settings.transform, "Return", configurator.OnReturnToMainMenu);

        // The rocket holder is placed 10 units ahead on local z under the root. The rocket wand
        // template is wrapped by EngineLoop.Prefab first, and RocketWand is added to the wrapped
        // object afterwards.
        configurator.rocketHolder = Ui("RocketHolder", root).gameObject;
        configurator.rocketHolder.transform.localPosition = new Vector3(0f, 0f, 10f);
        configurator.rocketWandTemplate = EngineLoop.Prefab(new GameObject("RocketWand"));
        configurator.rocketWandTemplate.AddComponent<RocketWand>();
    }

    // One binding of the config popup: type radio, remove button, a panel per type, flags and the I/O graph.
    static BindingEntry BindingEntryTemplate(BindingConfigPanel popup)
    {
        // The entry template is parented to the popup and also keeps a reference back to it in
        // bindingConfigPanel.
        var entry = Ui<BindingEntry>("BindingEntryTemplate", popup.transform);
        Transform t = entry.transform;
        entry.bindingConfigPanel = popup;
        // The mode buttons are taken out of the list by index, in the order the names are given: 0
        // Action, 1 Keyboard, 2 Scale. Adding or reordering a name means changing these indices
        // too.
        entry.bindingModeRadio = Radio("ModeRadio", t, out var modes, "ActionMode", "KeyboardMode", "ScaleMode");
        entry.bindingModeActionButton = modes[0];
        entry.bindingModeKeyboardButton = modes[1];
        entry.bindingModeScaleButton = modes[2];
        // A null handler makes Button skip AddListener, so this Remove button has no listener
        // attached here.
        entry.deleteBindingButton = Button("Remove", t, "Remove", null);

        entry.actionConfigPanel = Ui("ActionPanel", t).gameObject;
        entry.actionDropdown = Ui<TMP_Dropdown>("ActionDropdown", entry.actionConfigPanel.transform);

        entry.keyboardConfigPanel = Ui("KeyboardPanel", t).gameObject;
        // The capture button has an idle label, a capturing label and a spinner as separate
        // children, with its spinner speed set to 180. The captured keys are shown in a separate
        // CaptureText label.
        entry.captureButton = Ui<CaptureButton>("Capture", entry.keyboardConfigPanel.transform);
        entry.captureButton.idleLabel = Text("IdleLabel", entry.captureButton.transform, "Capture").gameObject;
        entry.captureButton.capturingLabel = Text("CapturingLabel", entry.captureButton.transform, "Press keys").gameObject;
        entry.captureButton.capturingSpinner = Ui("Spinner", entry.captureButton.transform).gameObject;
        entry.captureButton.spinnerRotationSpeed = 180f;
        entry.captureText = Text("CaptureText", entry.keyboardConfigPanel.transform, "");

        entry.scaleConfigPanel = Ui("ScalePanel", t).gameObject;
        Transform scale = entry.scaleConfigPanel.transform;
        // The scale panel's radio offers SetMode at index 0 and AdjustMode at index 1. Each has a
        // matching label object, plus one input field for the value.
        entry.scaleModeRadio = Radio("ScaleModeRadio", scale, out var scaleModes, "SetMode", "AdjustMode");
        entry.scaleModeSetButton = scaleModes[0];
        entry.scaleModeAdjustButton = scaleModes[1];
        entry.scaleModeSetLabel = Text("SetLabel", scale, "Set scale to").gameObject;
        entry.scaleModeAdjustLabel = Text("AdjustLabel", scale, "Adjust scale by").gameObject;
        entry.scaleInputField = Ui<TMP_InputField>("ScaleValue", scale);

        entry.invertToggle = Ui<Toggle>("Invert", t);
        entry.absoluteToggle = Ui<Toggle>("Absolute", t);
        // The clamp choices are negative, off and positive, in that order. Index 1, ClampOff, is
        // the initial selection.
        entry.clampRadio = Radio("ClampRadio", t, out var clamps, "ClampNegative", "ClampOff", "ClampPositive");
        entry.clampNegativeButton = clamps[0];
        entry.clampOffButton = clamps[1];
        entry.clampPositiveButton = clamps[2];
        entry.clampRadio.initialSelection = clamps[1];

        // The I/O graph gets a left and a right image and six sprites, one for each of top, centre
        // and bottom on each side. Each sprite is a new blank Sprite told apart only by its name.
        entry.ioGraph = Ui<IoGraph>("IoGraph", t);
        entry.ioGraph.leftImage = Ui<Image>("LeftImage", entry.ioGraph.transform);
        entry.ioGraph.rightImage = Ui<Image>("RightImage", entry.ioGraph.transform);
        entry.ioGraph.leftTop = new Sprite { name = "LeftTop" };
        entry.ioGraph.leftCenter = new Sprite { name = "LeftCenter" };
        entry.ioGraph.leftBottom = new Sprite { name = "LeftBottom" };
        entry.ioGraph.rightTop = new Sprite { name = "RightTop" };
        entry.ioGraph.rightCenter = new Sprite { name = "RightCenter" };
        entry.ioGraph.rightBottom = new Sprite { name = "RightBottom" };

        // The entry template is hidden, like the tile template.
        entry.gameObject.SetActive(false);
        return entry;
    }

    // The wand of each hand, with a highlight object on each endpoint's part (shown by WandHighlight).
    static WandHighlight Wand(Transform parent)
    {
        // The wand is offset 3 units to the left of the page. Each hand's wand is its own child
        // object.
        var wand = Ui<WandHighlight>("Wand", parent);
        wand.transform.localPosition = new Vector3(-3f, 0f, 0f);
        wand.leftWand = Ui("LeftWand", wand.transform).gameObject;
        wand.rightWand = Ui("RightWand", wand.transform).gameObject;
        // Every EndpointTarget value except Unknown gets one Part, with an identically named
        // highlight object under both the left and the right wand.
        foreach (EndpointTarget target in Enum.GetValues(typeof(EndpointTarget)))
        {
            if (target == EndpointTarget.Unknown)
                continue;
            var part = new WandHighlight.Part { target = target };
            part.leftHighlight = Ui(target + "Highlight", wand.leftWand.transform).gameObject;
            part.rightHighlight = Ui(target + "Highlight", wand.rightWand.transform).gameObject;
            // The chained assignment gives both highlights the same height, 0.2 times the enum's
            // integer value, so targets stack upward in enum order. For example, a value of 3
            // gives y = 0.6.
            part.leftHighlight.transform.localPosition = part.rightHighlight.transform.localPosition = new Vector3(0f, 0.2f * (int)target, 0f);
            wand.parts.Add(part);
        }
        return wand;
    }

    /// <summary>
    /// A page is a Canvas on its own UI object.
    /// </summary>
    static Canvas Page(string name, Transform parent) { return Ui<Canvas>(name, parent); }

    static Transform Ui(string name, Transform parent)
    {
        // Passing RectTransform to the constructor makes the object's transform a RectTransform.
        // SetParent with false keeps the new object's local values at their defaults relative to
        // the parent.
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        return go.transform;
    }

    /// <summary>
    /// This generic form creates the named UI child and returns the one component of type T added
    /// to it.
    /// </summary>
    static T Ui<T>(string name, Transform parent) where T : Component { return Ui(name, parent).gameObject.AddComponent<T>(); }

    static TextMeshProUGUI Text(string name, Transform parent, string text)
    {
        // A text element is a TextMeshProUGUI on its own child, with its starting text set.
        var label = Ui<TextMeshProUGUI>(name, parent);
        label.text = text;
        return label;
    }

    static Button Button(string name, Transform parent, string label, UnityAction onClick)
    {
        // Each button gets a child called "Text" holding its label. A listener is added only when
        // a handler is given, so passing null leaves the button unwired.
        var button = Ui<Button>(name, parent);
        Text("Text", button.transform, label);
        if (onClick != null)
            button.onClick.AddListener(onClick);
        return button;
    }

    static RadioButton Radio(string name, Transform parent, out List<Button> buttons, params string[] names)
    {
        // Each name becomes a child button labelled with that same name and with no listener. The
        // list handed back through out is the same list stored in radio.buttons, so its indices
        // follow the order of the names.
        var radio = Ui<RadioButton>(name, parent);
        buttons = new List<Button>();
        foreach (string buttonName in names)
            buttons.Add(Button(buttonName, radio.transform, buttonName, null));
        radio.buttons = buttons;
        return radio;
    }
}

// Host helper: names the clones the configurator makes at run time so that a user can type them (a frame after
// they appear): endpoint tiles `Tile<Endpoint>`, their shown labels `Label1`.., the popup's binding entries `Entry1`..
class SceneNames : MonoBehaviour
{
    void LateUpdate()
    {
        // Runs every frame after the updates, so objects cloned during a frame have their names by
        // the next one. Each tile is named "Tile" followed by its target.
        foreach (var tile in FindObjectsOfType<EndpointTile>())
        {
            tile.name = "Tile" + tile.target;
            // Only active children that carry an EndpointTileIconLabel are counted, so hidden
            // labels such as the template are skipped. The prefix increment makes the first shown
            // label Label1.
            int shown = 0;
            foreach (Transform child in tile.transform)
                if (child.gameObject.activeSelf && child.GetComponent<EndpointTileIconLabel>() != null)
                    child.name = "Label" + ++shown;
        }

        // Each entry's number is its sibling index plus one, and that index counts every child of
        // the same parent, not just entries. For example, an entry at sibling index 2 becomes
        // Entry3.
        foreach (var entry in FindObjectsOfType<BindingEntry>())
            entry.name = "Entry" + (entry.transform.GetSiblingIndex() + 1);
    }
}
