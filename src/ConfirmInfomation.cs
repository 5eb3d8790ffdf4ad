/*
 * Drives the account-activation dialog. GoToConfirmUserPanel reads the cached user info, and the
 * first panel picks its layout from active_state. From there the user accepts the stored number,
 * verifies it by OTP, or enters another one. Each network step runs as a coroutine on the shared
 * APIRequest instance behind a connectivity check and a waiting spinner. The phoneNumbers field
 * carries the chosen number from the OTP request to resend, code check and the final info update.
 * Success logs FB_Actived and loads the Home scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ConfirmInfomation : MonoBehaviour
{
    public ConfirmPanel1st panel_1st;
    public ConfirmPanel2nd panel_2nd;
    public ConfirmPanel3rd panel_3rd;
    public ConfirmPanel4th cancelConfirmPhone;

    /// <summary>
    /// Number the OTP was last requested for. It starts empty and is set by AcceptNow,
    /// VerifyPhoneNow or VerifyPhoneFromUserInput. ReSendOTP, Auth_ActiveCode and
    /// ActiveCodeUpdateInfo send whatever it holds.
    /// </summary>
    private string phoneNumbers = "";

    public void GoToConfirmUserPanel()
    {
        var info = APIRequest.instance.userInfo.info;
        // Without an active_state nothing is parsed and the dialog stays hidden. active_state and
        // is_voucher must hold integer text for int.Parse.
        if (string.IsNullOrEmpty(info.active_state)) return;

        int state = int.Parse(info.active_state);
        int isVoucher = int.Parse(info.is_voucher);
        // The panel picks buttons and wording from the state. attach_phone only appears in the
        // text for states 2 and 3.
        panel_1st.SetInputStyleByActiveState(state, isVoucher, info.attach_phone);
        gameObject.SetActive(true);
    }



    #region Confirm active state 3 ( phone numbers in storage -> verify is change ? via OTP : no changed )
    /// <summary>
    /// Confirms the already attached number without an OTP by sending it straight to the
    /// update-info call with the stored user id and token.
    /// </summary>
    public void AcceptNow()
    {
        phoneNumbers = APIRequest.instance.userInfo.info.attach_phone;
        // Missing prefs come back as -1 and an empty token, and they are sent as they are.
        int userId = GetIntPlayerPref(DataInfo.KEY_USER_ID);
        string token = GetStringPlayerPref(DataInfo.KEY_TOKEN);

        if (CheckInternetConnection.CheckConnectionNow())
        {
            WaitingCycle.WaitingForResponse();
            StartCoroutine(APIRequest.instance.ApiActiveCodeUpdateInfo(phoneNumbers, userId, token, AcceptNowSuccess));
        }
        else
        {
            PopupNetworkingWarning();
        }
    }


    /// <summary>
    /// On success the spinner stays up and LoadSceneCompleted hides it once Home has loaded. On
    /// failure a non-empty message goes to the first panel and the spinner is hidden here.
    /// </summary>
    private void AcceptNowSuccess(bool res, string mess)
    {
        if (res)
        {
            UsingFirebaseAnalytic.instance.FB_Actived();

            GoToHomeScene();
        }
        else
        {
            if (!string.IsNullOrEmpty(mess))
            {
                panel_1st.errorText.text = mess;
                panel_1st.errorText.gameObject.SetActive(true);
            }

            WaitingCycle.HideCycle();
        }
    }


    #endregion





    #region Verify phone: use phone numbers get from API 
    /// <summary>
    /// Active step 2, panel 1st and phone numbers from APIRequest instance info
    /// </summary>
    public void VerifyPhoneNow()
    {
        // This uses the stored attach_phone, not the input field. If it has fewer than 8
        // characters the method does nothing and shows no error.
        phoneNumbers = APIRequest.instance.userInfo.info.attach_phone;

        if (CheckInternetConnection.CheckConnectionNow())
        {
            if (ValidateInputPhoneNumbers(phoneNumbers))
            {
                WaitingCycle.WaitingForResponse();
                StartCoroutine(APIRequest.instance.ApiGetOTP(phoneNumbers, (res, message) =>
                {
                    // On success the OTP panel is reset (empty code, hidden error), shows the
                    // target number and opens. On failure the server message goes to the first
                    // panel. Both paths hide the spinner.
                    if (res)
                    {
                        panel_3rd.inputOTP.text = "";
                        panel_3rd.errorOTP.gameObject.SetActive(false);
                        panel_3rd.SetTextToPhoneNumbers(phoneNumbers);
                        panel_3rd.gameObject.SetActive(true);
                    }
                    else
                    {
                        panel_1st.errorText.text = message;
                        panel_1st.errorText.gameObject.SetActive(true);
                    }
                    WaitingCycle.HideCycle();
                }));
            }
        }
        else
        {
            PopupNetworkingWarning();
        }
    }


    /// <summary>
    /// Active step 2, panel 1st, step 2nd
    /// </summary>
    public void ChangeAnotherPhoneNumbers()
    {
        // Clears the previous entry and error so the second panel opens fresh each time.
        panel_2nd.intputNumbers.text = "";
        panel_2nd.errorPhone.gameObject.SetActive(false);
        panel_2nd.gameObject.SetActive(true);
    }


    /// <summary>
    /// Step is position panel [ 0 -> 1st, 1 -> 2rd]
    /// </summary>
    /// <param name="step"></param>
    public void VerifyPhoneFromUserInput(int step)
    {
        string input = "";
        // step 0 reads the first panel's field and any other value reads the second panel's.
        // Errors are later shown on that same panel.
        if (step == 0)
        {
            input = panel_1st.inputNumbers.text;
        }
        else
        {
            input = panel_2nd.intputNumbers.text;
        }

        if (CheckInternetConnection.CheckConnectionNow())
        {
            if (ValidateInputPhoneNumbers(input))
            {
                WaitingCycle.WaitingForResponse();
                // phoneNumbers is only replaced after validation passes, so a rejected entry keeps
                // the previously requested number for resend and check.
                phoneNumbers = input;
                WaitingCycle.WaitingForResponse();
                StartCoroutine(APIRequest.instance.ApiGetOTP(phoneNumbers, (res, message) =>
                {
                    if (res)
                    {
                        panel_3rd.inputOTP.text = "";
                        panel_3rd.errorOTP.gameObject.SetActive(false);
                        panel_3rd.SetTextToPhoneNumbers(phoneNumbers);
                        panel_3rd.gameObject.SetActive(true);
                    }
                    else
                    {
                        if (step == 0)
                        {
                            panel_1st.errorText.text = message;
                            panel_1st.errorText.gameObject.SetActive(true);
                        }
                        else
                        {
                            panel_2nd.errorPhone.text = message;
                            panel_2nd.errorPhone.gameObject.SetActive(true);
                        }
                    }
                    WaitingCycle.HideCycle();
                }));
            }
            else
            {
                // Length failure is reported locally with no request. A 7-character entry lands
                // here, while an 8-character one is sent.
                if (step == 0)
                {
                    panel_1st.errorText.text = "Số điện thoại không đúng";
                    panel_1st.errorText.gameObject.SetActive(true);
                }
                else
                {
                    panel_2nd.errorPhone.text = "Số điện thoại không đúng";
                    panel_2nd.errorPhone.gameObject.SetActive(true);
                }
            }
        }
        else
        {
            PopupNetworkingWarning();
        }
    }



    /// <summary>
    /// Step 3rd -> get OTP via phoneNumbers parameter variable
    /// </summary>
    public void ReSendOTP()
    {
        // Resends to the number from the last request. Only a failure is shown, on the OTP panel;
        // a success changes nothing visible.
        if (CheckInternetConnection.CheckConnectionNow())
        {
            WaitingCycle.WaitingForResponse();
            StartCoroutine(APIRequest.instance.ApiGetOTP(phoneNumbers, (res, message) =>
            {
                if (!res)
                {
                    panel_3rd.errorOTP.text = message;
                    panel_3rd.errorOTP.gameObject.SetActive(true);
                }
                WaitingCycle.HideCycle();
            }));
        }
        else
        {
            PopupNetworkingWarning();
        }
    }



    /// <summary>
    /// Step 3rd -> verity OTP via user input
    /// </summary>
    public void Auth_ActiveCode()
    {
        // Codes under 4 characters are rejected before any request. Anything longer is left to the
        // server to judge.
        string otp = panel_3rd.inputOTP.text;

        if (CheckInternetConnection.CheckConnectionNow())
        {
            if (ValidateInputOTP(otp))
            {
                WaitingCycle.WaitingForResponse();

                // The code is checked against phoneNumbers, the number the OTP was requested for.
                StartCoroutine(APIRequest.instance.ApiCheckOTP(phoneNumbers, otp, (res, message) =>
                {
                    if (res)
                    {
                        // The spinner stays up while the update runs; AcceptPhoneSuccess hides it.
                        ActiveCodeUpdateInfo();
                    }
                    else
                    {
                        panel_3rd.errorOTP.text = message;
                        panel_3rd.errorOTP.gameObject.SetActive(true);
                        WaitingCycle.HideCycle();
                    }
                }));
            }
            else
            {
                panel_3rd.errorOTP.text = "Mã xác thực không đúng";
                panel_3rd.errorOTP.gameObject.SetActive(true);
            }
        }
        else
        {
            PopupNetworkingWarning();
        }
    }



    /// <summary>
    /// Second request after a good OTP, binding phoneNumbers to the account. It runs without its
    /// own connectivity check and is reached only from the OTP-check callback.
    /// </summary>
    private void ActiveCodeUpdateInfo()
    {
        int userId = GetIntPlayerPref(DataInfo.KEY_USER_ID);
        string token = GetStringPlayerPref(DataInfo.KEY_TOKEN);

        StartCoroutine(APIRequest.instance.ApiActiveCodeUpdateInfo(phoneNumbers, userId, token, AcceptPhoneSuccess));
    }


    /// <summary>
    /// Same outcome handling as AcceptNowSuccess, but failures are shown on the OTP panel, where
    /// the user is at this point.
    /// </summary>
    private void AcceptPhoneSuccess(bool res, string mess)
    {
        if (res)
        {
            UsingFirebaseAnalytic.instance.FB_Actived();

            GoToHomeScene();
        }
        else
        {
            if (!string.IsNullOrEmpty(mess))
            {
                panel_3rd.errorOTP.text = mess;
                panel_3rd.errorOTP.gameObject.SetActive(true);
            }

            WaitingCycle.HideCycle();
        }
    }


    #endregion



    #region Bottom Panels
    /// <summary>
    /// Only shows the cancel-confirmation panel. OnClickExitConfirmPhone and
    /// OnClickStayConfirmPhone handle the two choices.
    /// </summary>
    public void CancelUpdateUserInfo()
    {
        cancelConfirmPhone.gameObject.SetActive(true);
    }

    public void OnClickExitConfirmPhone()
    {
        // Leaving without confirming logs the same FB_Actived event as a successful activation
        // before heading Home.
        UsingFirebaseAnalytic.instance.FB_Actived();

        NextToSceneHome();
    }

    public void OnClickStayConfirmPhone()
    {
        cancelConfirmPhone.gameObject.SetActive(false);
    }

    private void NextToSceneHome()
    {
        // The spinner covers the async load, and LoadSceneCompleted hides it.
        WaitingCycle.WaitingForResponse();

        GoToHomeScene();
    }



    private void GoToHomeScene()
    {
        // Loads asynchronously, and the completed handler hides the spinner for every path that
        // reaches Home.
        SceneManager.LoadSceneAsync("Home").completed += LoadSceneCompleted;

    }


    private void LoadSceneCompleted(AsyncOperation asyncOperation)
    {
        WaitingCycle.HideCycle();
    }


    /// <summary>
    /// The back steps only hide the panel they own: the second panel here, the OTP panel below.
    /// </summary>
    public void Back_Active_Step1()
    {
        panel_2nd.gameObject.SetActive(false);
    }
    public void Back_Active_Step2()
    {
        panel_3rd.gameObject.SetActive(false);
    }
    #endregion



    #region Local storage
    /// <summary>
    /// Unsaved keys fall back to -1 for ints and an empty string for strings.
    /// </summary>
    private int GetIntPlayerPref(string key)
    {
        return PlayerPrefs.GetInt(key, -1);
    }

    private string GetStringPlayerPref(string key)
    {
        return PlayerPrefs.GetString(key, "");
    }

    #endregion



    #region Verify
    /// <summary>
    /// Only length is checked. Eight or more characters pass, and digits or format are not
    /// inspected.
    /// </summary>
    private bool ValidateInputPhoneNumbers(string numbers)
    {
        if (numbers.Length < 8)
        {
            return false;
        }
        return true;
    }



    /// <summary>
    /// Same length-only rule with a minimum of 4 characters.
    /// </summary>
    private bool ValidateInputOTP(string otp)
    {
        if (otp.Length < 4)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Shared offline warning. Its OK action has an empty body, so it only closes the dialog.
    /// </summary>
    private void PopupNetworkingWarning()
    {
        PopupManager.PopUpDialog("Thông báo", "Có lỗi xảy ra. Vui lòng kiểm tra kết nối mạng!", "Đóng", "", "", PopupManager.DialogType.OkDialog, () =>
        {

        }, null);
    }
    #endregion
}
