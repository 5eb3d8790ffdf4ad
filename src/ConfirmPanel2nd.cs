/*
 * Holds the second panel's widgets; ConfirmInfomation reads and resets the number field and error
 * text.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ConfirmPanel2nd : MonoBehaviour
{
    public TMP_InputField intputNumbers;
    public Button BtnToOTP;
    public TMP_Text errorPhone;
}
