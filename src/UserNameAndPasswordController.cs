/*
 * Obsolete holder for the username and password login widgets, with no behavior of its own.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[Obsolete]
public class UserNameAndPasswordController : MonoBehaviour
{
    public Button back;
    public Button login;
    public Button forgetPass;
    public TMP_InputField username;
    public TMP_InputField password;
    public TMP_Text errror;
}
