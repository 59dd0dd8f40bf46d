using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using TMPro;

/// <summary>
/// Checks the input's text against a pattern on every change and raises onValidationChange when
/// the result changes. The text counts as invalid until a change proves otherwise.
/// </summary>
[RequireComponent(typeof(TMP_InputField))]
public class InputFieldRegexValidator : MonoBehaviour {

    [Serializable]
    public class ValidationEvent : UnityEvent<bool> { }

    [SerializeField]
    private string pattern = @"^[A-Za-z0-9 ]{3,20}$";

    public ValidationEvent onValidationChange = new ValidationEvent();

    private bool isValid = false;

    void Awake() {
        GetComponent<TMP_InputField>().onValueChanged.AddListener(Validate);
    }

    private void Validate(string text) {
        bool valid = Regex.IsMatch(text ?? string.Empty, pattern);
        if (valid != isValid) {
            isValid = valid;
            onValidationChange.Invoke(valid);
        }
    }
}
