/*
 * Holds the activation-code panel's widgets. GetActiveCode returns the typed code with surrounding
 * whitespace removed.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PCActiveCodeForm : MonoBehaviour
{
    public TMP_InputField _code;
    public Button _btnSend;

    public GameObject _error;
    public GameObject _panelSuccess;

    public string GetActiveCode()
    {
        return _code.text.Trim();
    }
}
