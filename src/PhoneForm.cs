/*
 * Two-part phone form for the profile flow, with step1 for the number and step2 for the code.
 * SetHideBtnReSend hides reSend and runs a 60-second countdown, after which reSend reappears.
 * SetTextToPhoneNumbers shows the number with a leading 0 or 84 turned into +84. Switching between
 * step1 and step2 is not done here.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PhoneForm : MonoBehaviour
{
    public GameObject step1;
    public GameObject step2;
    public TMP_InputField inputPhone;
    public TMP_Text errorPhone;
    public TMP_Text toPhoneNumbers;
    public TMP_InputField inputOTP;
    public TMP_Text errorOTP;
    public TMP_Text timerPa;
    public TMP_Text timer;
    public Button reSend;

    public void SetTime(float _time)
    {
        // Padded seconds: 7 shows as "00:07s".
        timer.text = "00:" + (_time % 60).ToString("00") + "s";
    }

    /// <summary>
    /// Shows 01:00s first, then after each one-second wait subtracts one and shows 00:59s down to
    /// 00:00s before restoring reSend.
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
        reSend.gameObject.SetActive(true);
    }

    public void SetHideBtnReSend()
    {
        reSend.gameObject.SetActive(false);
        StartCoroutine(StartCountdown());
    }

    /// <summary>
    /// Replace number 0 to +84 and set to text for UI
    /// </summary>
    public void SetTextToPhoneNumbers(string input)
    {
        // Trimming first lets a padded entry still match, so " 0912 " becomes "+84912".
        string output = input.Trim();

        if (output.StartsWith("0"))
        {
            output = new Regex(Regex.Escape("0")).Replace(output, "+84", 1);
        }
        else if(output.StartsWith("84"))
        {
            output = new Regex(Regex.Escape("84")).Replace(output, "+84", 1);
        }

        toPhoneNumbers.text = string.Format("Nhập mã gồm 4 chữ số đã được gửi đến số điện thoại <b>{0}</b>.", output);
    }
}
