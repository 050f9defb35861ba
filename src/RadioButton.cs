/*
 * Makes a list of Unity buttons behave as a single-choice group. One button at a time wears the
 * highlight colors, and picking a new one reports its list index through OnValueChanged.
 * ApplyInitialSelection indexes and colors the buttons and hooks their clicks, OnButtonClick moves
 * the highlight, and _lastHighlighted carries the current choice between them.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class RadioButton : MonoBehaviour {

	// Buttons
	[Header("Buttons")]
	public List<Button> buttons;

	public Button initialSelection;

	public bool Interactable
	{
		get => interactable;
		set
		{
			interactable = value;
			// Setting the property pushes the flag to every button at once.
			UpdateButtonsInteractable();
		}
	}

	[SerializeField]
	private bool interactable = true;

	private void UpdateButtonsInteractable()
	{
		foreach (var button in buttons ?? new List<Button>())
		{
			button.interactable = interactable;
		}
	}

	/// <summary>
	/// Runs in the editor when values change, so the buttons follow the serialized flag without
	/// entering play mode.
	/// </summary>
	private void OnValidate()
	{
		UpdateButtonsInteractable();
	}

	// Externals

	public readonly RadioToggleEvent OnValueChanged = new RadioToggleEvent();

	// Colors
	[Header("Colors")]
	public Color normalColor = Configurator.BelvoViaWhite;

	public Color highlightColor = Configurator.BelvoViaGrey;

	public Color normalTextColor = Configurator.BelvoViaGrey;

	public Color highlightTextColor = Configurator.BelvoViaWhite;

	private static readonly Color DarkerShade = new Color32(224, 224, 224, 255);

	private readonly Dictionary<Button, TextMeshProUGUI>
		_buttonText = new Dictionary<Button, TextMeshProUGUI>();

	private readonly Dictionary<Button, int>
		_buttonIndex = new Dictionary<Button, int>();

	/// <summary>
	/// Hover and press states are darkened by multiplying with DarkerShade, which is 224/255, about
	/// 0.88 per channel. A white background gives about 0.88 when highlighted and about 0.77 when
	/// pressed.
	/// </summary>
	private static void SetColors(Graphic text, Selectable background, Color textColor, Color backgroundColor)
	{
		var colorBlock = background.colors;
		colorBlock.normalColor = backgroundColor;
		colorBlock.selectedColor = backgroundColor;
		colorBlock.highlightedColor = backgroundColor * DarkerShade;
		colorBlock.pressedColor = backgroundColor * DarkerShade * DarkerShade;
		background.colors = colorBlock;
		text.color = textColor;
	}

	private void Start()
	{
		ApplyInitialSelection();
	}

	public class RadioToggleEvent : UnityEvent<int>
	{
	}

	public void SetSelection(Button selected, bool triggerOnClick = true)
	{
		initialSelection = selected;
		ApplyInitialSelection();
		if (triggerOnClick && selected)
		{
			// Clearing this stops OnButtonClick from treating the just-applied selection as a
			// repeat, so the event still fires.
			_lastHighlighted = null;
			OnButtonClick(selected);
		}
	}

	private void ApplyInitialSelection()
	{
		var i = 0;
		_lastHighlighted = initialSelection;
		foreach (var button in buttons ?? new List<Button>())
		{
			var text = button.GetComponentInChildren<TextMeshProUGUI>();
			// A button already in the index got a listener on an earlier pass, so re-applying the
			// selection does not add a second one.
			var listening = _buttonIndex.ContainsKey(button);
			// Indices follow list order and are reassigned on every pass, so reordering the
			// buttons changes the values OnValueChanged reports.
			_buttonIndex[button] = i++;
			_buttonText[button] = text;
			SetColors(text, button,
				button == initialSelection ? highlightTextColor : normalTextColor,
				button == initialSelection ? highlightColor : normalColor);

			if (!listening)
			{
				button.onClick.AddListener(() => {
					OnButtonClick(button);
				});
			}
		}

		UpdateButtonsInteractable();
	}

	private Button _lastHighlighted;

	private void OnButtonClick(Button clickedButton)
	{
		if (_lastHighlighted)
		{
			if (clickedButton == _lastHighlighted)
			{
				// Skip changing colors and invoking the event if the user selects an option that was already highlighted
				return;
			}
			SetColors(_buttonText[_lastHighlighted], _lastHighlighted, normalTextColor, normalColor);
		}
		SetColors(_buttonText[clickedButton], clickedButton, highlightTextColor, highlightColor);
		_lastHighlighted = clickedButton;
		if (_buttonIndex.TryGetValue(clickedButton, out var i))
		{
			this.OnValueChanged.Invoke(i);
		}
	}
}
