/*
 * Obsolete phone-login view. Start fills the field with the stored user phone. SetHidePanelReSend
 * closes the resend confirmation, hides the show button and runs a 60-second countdown, after
 * which show reappears. ShowPanelResend and CancelResend only open and close that confirmation.
 * The target number is displayed with +84 replacing a leading 0 or 84.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[Obsolete]
public class PhoneNumbersController : MonoBehaviour
{
    public GameObject panel_1;
    public GameObject panel_2;
    public GameObject panelConfirmResend;
    public Button back;
    public Button back_2;
    public Button send;
    public Button show;
    public TMP_InputField inputPhone;
    public TMP_InputField otp;
    public TMP_Text errrorPhone;
    public TMP_Text errorOTP;
    public TMP_Text timer;
    public TMP_Text timerPa;
    public TMP_Text toPhoneNumbers;

    public void Start()
    {
        // Reads APIRequest.instance.userData, so that instance and its data must exist before this
        // Start runs.
        inputPhone.text = APIRequest.instance.userData.phone;
    }

    public void SetTime(float _time)
    {
        // Seconds are zero-padded, so 9 shows as "00:09s".
        timer.text = "00:" + (_time % 60).ToString("00") + "s";
    }


    /// <summary>
    /// Shows 01:00s, then ticks once per second from 00:59s to 00:00s. At the end it hides the
    /// timer parent and brings back the show button.
    /// </summary>
    public IEnumerator StartCountdown()
    {
        timer.text = "01:00s";
        timerPa.gameObject.SetActive(true);

        float timeGame = 60;
        while (timeGame > 0)
        {
            yield return new WaitForSeconds(1);
            timeGame--;
            SetTime(timeGame);
        }
        timerPa.gameObject.SetActive(false);
        show.gameObject.SetActive(true);
    }


    public void ShowPanelResend()
    {
        panelConfirmResend.gameObject.SetActive(true);
    }

    public void SetHidePanelReSend()
    {
        panelConfirmResend.gameObject.SetActive(false);
        show.gameObject.SetActive(false);
        StartCoroutine(StartCountdown());
    }

    /// <summary>
    /// Replace number 0 to +84 and set to text for UI
    /// </summary>
    public void SetTextToPhoneNumbers(string input)
    {
        // After trimming, "84912" becomes "+84912", "0912" becomes "+84912", and any other prefix
        // is shown as entered.
        string output = input.Trim();

        if (output.StartsWith("0"))
        {
            output = new Regex(Regex.Escape("0")).Replace(output, "+84", 1);
        }
        else if (output.StartsWith("84"))
        {
            output = new Regex(Regex.Escape("84")).Replace(output, "+84", 1);
        }

        toPhoneNumbers.text = string.Format("Nhập mã gồm 4 chữ số đã được gửi đến số điện thoại <b>{0}</b>.", output);
    }

    /// <summary>
    /// Closing without confirming leaves the show button and any running countdown untouched.
    /// </summary>
    public void CancelResend()
    {
        panelConfirmResend.gameObject.SetActive(false);
    }
}
