/*
 * Shows the field's characters as a dd/mm/yyyy style date in a separate text. It accepts at most
 * eight characters, and longer input is replaced by the last accepted text.
 */
using UnityEngine;
using UnityEngine.UI;

public class DateInput : MonoBehaviour
{
    public InputField inputField;
    public Text displayText;

    private string lastValidInput = string.Empty;

    void Start()
    {
        OnValueChanged(inputField.text);
        inputField.onValueChanged.AddListener(OnValueChanged);
    }

    public void OnValueChanged(string text)
    {
        string displayFormat = "{0}{1}/{2}{3}/{4}{5}{6}{7}";
        string[] displayArguments = new string[text.Length];
        // The format is cut just after the placeholder of the last typed character, and
        // includeIntact is 3 for every length from 1 to 8. For "1203", "{3}" starts at 10, which
        // gives "{0}{1}/{2}{3}" and "12/03". A ninth character finds no placeholder.
        int indexOfLastCharacter = displayFormat.IndexOf("{" + (text.Length - 1) + "}");

        if (text.Length == 0)
        {
            displayText.text = string.Empty;
            return;
        }
        else if (indexOfLastCharacter >= 0)
        {
            int digits = inputField.text.Length;
            int includeIntact = digits == 1 ? 3 : Mathf.CeilToInt(Mathf.Log10(digits)) + 2;
            displayFormat = displayFormat.Substring(0, indexOfLastCharacter + includeIntact);
        }
        else
        {
            inputField.text = lastValidInput;
            return;
        }

        for (int i = 0; i < text.Length; i++)
        {
            displayArguments[i] = string.Empty + text[i].ToString();
        }
        lastValidInput = text;
        displayText.text = string.Format(displayFormat, displayArguments);
    }
}
