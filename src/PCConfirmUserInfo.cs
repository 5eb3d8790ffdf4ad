/*
 * Holds the user-info confirmation panel's three inputs and its update button. Each getter returns
 * its field's text trimmed, so an input holding only spaces yields an empty string.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PCConfirmUserInfo : MonoBehaviour
{
    public TMP_InputField _fullName;
    public TMP_InputField _phone;
    public TMP_InputField _address;

    public Button _btnUpdate;

    public string GetFullName()
    {
        return _fullName.text.Trim();
    }

    public string GetPhoneNumbers()
    {
        return _phone.text.Trim();
    }

    public string GetAddress()
    {
        return _address.text.Trim();
    }
}
