/*
 * Obsolete container grouping the three older login controllers and the activation confirm dialog.
 */
using System;
using UnityEngine;

[Obsolete]
public class LoginForm : MonoBehaviour
{
    public UserNameAndPasswordController type_1;
    public PhoneNumbersController type_2;
    public ActiveCodeController type_3;
    public ConfirmInfomation confirm;
}
