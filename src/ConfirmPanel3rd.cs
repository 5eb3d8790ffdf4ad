/*
 * OTP entry panel. It shows the number the code went to, in +84 form, and runs a 60-second
 * countdown that keeps resend hidden until it ends. SetHideBtnReSend starts a fresh countdown
 * coroutine on each call.
 */
using System.Collections;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ConfirmPanel3rd : MonoBehaviour
{
    public TMP_Text content;
    public TMP_InputField inputOTP;
    public TMP_Text errorOTP;
    public TMP_Text timer;
    public TMP_Text timerPa;
    public Button resendOTP;



    /// <summary>
    /// Minutes are fixed at 00, which holds because the countdown only passes values from 59 down
    /// to 0.
    /// </summary>
    public void SetTime(float _time)
    {
        // Seconds are zero-padded to two digits: 5 shows as "00:05s".
        timer.text = "00:" + (_time % 60).ToString("00") + "s";
    }



    /// <summary>
    /// Starts at 01:00s and drops one second per wait, showing 00:59s down to 00:00s. It then hides
    /// the timer parent and shows resend again.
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
        resendOTP.gameObject.SetActive(true);
    }



    public void SetHideBtnReSend()
    {
        resendOTP.gameObject.SetActive(false);
        StartCoroutine(StartCountdown());
    }



    /// <summary>
    /// Replace number 0 to +84 and set to text for UI
    /// </summary>
    public void SetTextToPhoneNumbers(string input)
    {
        string output = input.Trim();

        if (output.StartsWith("0"))
        {
            // Only the first leading 0 is swapped, so "0912" becomes "+84912". A leading "84"
            // becomes "+84" in the same way, and other input is shown unchanged.
            output = new Regex(Regex.Escape("0")).Replace(output, "+84", 1);
        }
        else if (output.StartsWith("84"))
        {
            output = new Regex(Regex.Escape("84")).Replace(output, "+84", 1);
        }

        content.text = string.Format("Nhập mã gồm 4 chữ số đã được gửi đến số điện thoại <b>{0}</b>.", output);
    }
}
