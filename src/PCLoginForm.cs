/*
 * Holds the login panel's inputs, buttons and error object. The getters return trimmed text, so
 * leading and trailing spaces in the username or password are dropped.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PCLoginForm : MonoBehaviour
{
    public TMP_InputField _inputUsername;
    public TMP_InputField _inputPassword;

    public Button _btnLogin;
    public Button _btnForgotPassword;
    public Button _btnActiveCode;

    public GameObject _errorObj;


    public string GetUserName()
    {
        return _inputUsername.text.Trim();
    }

    public string GetPassword()
    {
        return _inputPassword.text.Trim();
    }
}
