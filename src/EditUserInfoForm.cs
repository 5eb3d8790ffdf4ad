/*
 * References for a single-field edit form. ClearAllText only empties the input and leaves the
 * error text as it is.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EditUserInfoForm : MonoBehaviour
{
    public TMP_Text title;
    public TMP_Text errorText;
    public TMP_InputField inputResult;
    public Button acceptBtn;
    public Button clearBtn;
    public Button backBtn;

    public void ClearAllText()
    {
        inputResult.text = "";
    }
}
