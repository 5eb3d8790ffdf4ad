/*
 * Mirrors typed text into a display wrapped in a monospace tag, so each character gets an
 * equal-width slot.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class OTPInput : MonoBehaviour
{
    public TMP_Text input;

    public void OnValueChanged(string text)
    {
        input.text = "<mspace=140>" + text + "</mspace>";
    }
}
