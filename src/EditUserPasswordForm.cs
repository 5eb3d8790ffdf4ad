/*
 * Holds references for the password edit form and has no behavior of its own.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EditUserPasswordForm : MonoBehaviour
{
    public TMP_Text title;
    public TMP_Text errorText;
    public TMP_InputField inputPasswordResult;
    public Button acceptBtn;
    public Button backBtn;
}
