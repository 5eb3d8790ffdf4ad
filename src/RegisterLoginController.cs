/*
 * Drives a signup and login screen: a birthday-then-level registration that creates or reuses a
 * device user and asks for a phone number, plus three login paths using username and password,
 * phone number with a one-time code, or an activation code. Each button handler reads its input
 * from the panels under form, checks connectivity and basic input shape, shows WaitingCycle, and
 * starts an APIRequest coroutine whose callback either writes an error label or loads the Home
 * scene. The phoneNumbers field is shared state: every code request, code check, resend and phone
 * update reads it, so the step that stores a number must run before them. Stored user id and token
 * come from PlayerPrefs, with -1 and an empty string meaning absent. The waiting cycle is hidden
 * in failure callbacks, or by LoadSceneCompleted once Home finishes loading.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System;
using System.Text.RegularExpressions;
using UnityEngine.SceneManagement;

public class RegisterLoginController : MonoBehaviour
{
    /// <summary>
    /// Every panel this controller shows, hides or reads is reached through this one reference, so
    /// it must be assigned before any handler runs.
    /// </summary>
    public RegisterLoginForm form;
    public GameObject BtnNhapMaKichHoat;

    /// <summary>
    /// Set by GetBirthday and sent only by CreateNewUser; it stays empty if the level step is
    /// reached without picking a date.
    /// </summary>
    private string birthday = "";
    /// <summary>
    /// Holds the number most recently accepted by validation or copied from the server's user info;
    /// a rejected entry leaves the previous value in place.
    /// </summary>
    private string phoneNumbers = "";
    /// <summary>
    /// Set by GetLevel, sent with user creation, and reused by OnClickNotNow to style the
    /// recommendation panel.
    /// </summary>
    private int levelProfile = 0;
    /// <summary>
    /// True when the activation-code panel was opened from the package panel, so BackFromType_3
    /// returns there instead of to the login panel.
    /// </summary>
    public bool isShowMKH;
    // Start is called before the first frame update
    void Start()
    {
        // Records the first onboarding view, which needs UsingFirebaseAnalytic.instance to exist
        // before this Start runs.
        UsingFirebaseAnalytic.instance.OnboardingView("step1");
    }

    /// <summary>
    /// Returns an empty string when the platform cannot supply a unique identifier, and that empty
    /// value is still sent with user creation and every login request.
    /// </summary>
    private string GetDeviceID()
    {
        string deviceID = "";
        if (SystemInfo.deviceUniqueIdentifier != SystemInfo.unsupportedIdentifier)
        {
            deviceID = SystemInfo.deviceUniqueIdentifier;
            Debug.Log("deviceUniqueIdentifier: " + deviceID);
        }
        else
        {
            Debug.Log("Value returned by SystemInfo string properties which are not supported on the current platform.");
        }
        return deviceID;
    }
    private string GetOperatingSystem()
    {
        string operatingSystem = SystemInfo.operatingSystem;
        Debug.Log("operatingSystem: " + operatingSystem);
        return operatingSystem;
    }

    /// <summary>
    /// Gated on the same unique-identifier check as GetDeviceID, so the model comes back empty
    /// whenever the identifier is unsupported.
    /// </summary>
    private string GetDeviceModel()
    {
        string deviceModel = "";
        if (SystemInfo.deviceUniqueIdentifier != SystemInfo.unsupportedIdentifier)
        {
            deviceModel = SystemInfo.deviceModel;
            Debug.Log("deviceModel: " + deviceModel);
        }
        else
        {
            Debug.Log("Value returned by SystemInfo string properties which are not supported on the current platform.");
        }
        return deviceModel;
    }

    /// <summary>
    /// Any platform other than iPhone or Android, including the editor and desktop builds, yields
    /// an empty string for the server.
    /// </summary>
    private string GetPlatform()
    {
        RuntimePlatform platform = Application.platform;
        if (platform == RuntimePlatform.IPhonePlayer)
            return "ios";
        if (platform == RuntimePlatform.Android)
            return "android";
        return "";
    }

    private void CreateNewUser()
    {
        // The -1 and empty-string defaults mean that a stored id of 0 or more together with a
        // non-empty token marks a user already created on this device.
        int existUserId = GetIntPlayerPref(DataInfo.KEY_USER_ID);
        string existToken = GetStringPlayerPref(DataInfo.KEY_TOKEN);
        // The cycle is shown before either branch: the stored-user branch hides it at once, while
        // the API branch leaves it for StartConfirmPhone.
        WaitingCycle.WaitingForResponse();
        if (existUserId >= 0 && !string.IsNullOrEmpty(existToken))
        {
            ActiveWhenChooseLevel();
            WaitingCycle.HideCycle();
        }
        else
        {
            // The birthday and level chosen on the steps before are sent for the new trial user.
            // StartConfirmPhone only opens the phone step when creation succeeds.
            StartCoroutine(APIRequest.instance.ApiCreateNewUser(birthday, GetDeviceID(),
                       levelProfile, GetDeviceModel(), GetOperatingSystem(), StartConfirmPhone));
        }
    }

    /// <summary>
    /// On failure only the cycle is hidden, so the level panel stays on screen and a second level
    /// choice retries creation.
    /// </summary>
    private void StartConfirmPhone(bool result)
    {
        // The waiting cycle stays up until the server replies.
        WaitingCycle.HideCycle();
        if (result)
            ActiveWhenChooseLevel();
    }

    /// <summary>
    /// Clears any stale phone error before the profile form appears, so a message from an earlier
    /// attempt is not shown again.
    /// </summary>
    private void SetUIUpdatePhoneForExistUser()
    {
        ProfileForm profile = form.profile;
        profile.phone.errorPhone.text = "";
        profile.phone.errorPhone.gameObject.SetActive(false);
        profile.gameObject.SetActive(true);
        UsingFirebaseAnalytic.instance.TrialAccountView();
    }

    /// <summary>
    /// First registration step: the calendar's date string is kept for creation, the date panel
    /// gives way to the level panel, and progress moves to half.
    /// </summary>
    public void GetBirthday()
    {
        birthday = form.profile.date.calendar.GetStringDate();
        Debug.Log(birthday);
       ActiveWhenChooseBirthday();
       UsingFirebaseAnalytic.instance.CreatAccountStep_2();
    }

    /// <summary>
    /// Choosing a level triggers creation at once, so the birthday must already have been picked
    /// for it to be sent.
    /// </summary>
    public void GetLevel(int point)
    {
        levelProfile = point;
        CreateNewUser();
    }

    /// <summary>
    /// The checks run in a fixed order: connectivity first, then length, and only then is the
    /// number stored and the update sent, which keeps a rejected number out of phoneNumbers.
    /// </summary>
    public void GetPhoneNumbers()
    {
        PhoneForm phone = form.profile.phone;
        string numbers = phone.inputPhone.text;
        if (CheckInternetConnection.CheckConnectionNow())
        {
            if (ValidateInputPhoneNumbers(numbers))
            {
                WaitingCycle.WaitingForResponse();
                phoneNumbers = numbers;
                UpdatePhoneNumbers();
            }                
            else
            {
                phone.errorPhone.text = "Số điện thoại không đúng";
                phone.errorPhone.gameObject.SetActive(true);
            }
            
        }
        else
        {
            PopupNetworkingWarning();
        }
    }

    /// <summary>
    /// Passes 0 as the second-to-last argument, while AuthenticatePhoneNumbers passes 1 for the
    /// same call after a successful code check.
    /// </summary>
    private void UpdatePhoneNumbers()
    {
        int userId = GetIntPlayerPref(DataInfo.KEY_USER_ID);
        string token = GetStringPlayerPref(DataInfo.KEY_TOKEN);
        StartCoroutine(APIRequest.instance.ApiUpdateUserPhone(userId, phoneNumbers, token, GetPlatform(), Application.version,  0, MesOnUpdatePhone));
    }

    /// <summary>
    /// The -1 default lets callers tell a missing id apart from any id the server stores, which
    /// CreateNewUser relies on.
    /// </summary>
    private int GetIntPlayerPref(string key)
    {
        return PlayerPrefs.GetInt(key, -1);
    }

    private string GetStringPlayerPref(string key)
    {
        return PlayerPrefs.GetString(key, "");
    }

    /// <summary>
    /// Only res2 == 1 gets its own handling; any other failure shows the server text, and an empty
    /// text leaves no visible error.
    /// </summary>
    private void MesOnUpdatePhone(bool res, string res1, int res2)
    {
        PhoneForm phone = form.profile.phone;
        if (res)
        {
            Debug.Log("Update user phone numbers success!");

            UsingFirebaseAnalytic.instance.CompletedRegistration();
            UsingFirebaseAnalytic.instance.FB_CompletedRegistration();
            GoToHomeScene();
        }
        else
        {
            if (res2 == 1)
            {
                // The first callback continues to Home with the registration events recorded; the
                // second requests a code for the stored number and lets ReceivedOTP open the code
                // step.
                PopupManager.PopUpDialog("Cảnh báo", "Số điện thoại của bạn đã đăng ký tài khoản Babilala trước đó. Chọn Bỏ qua để học lại từ đầu HOẶC chọn Xác thực số điện thoại để học tiếp!", "", "Bỏ qua", "Xác thực", PopupManager.DialogType.YesNoDialog, () =>
                 {
                     WaitingCycle.WaitingForResponse();
                     UsingFirebaseAnalytic.instance.CompletedRegistration();
                     UsingFirebaseAnalytic.instance.FB_CompletedRegistration();
                     GoToHomeScene();
                 }, () =>
                 {
                     WaitingCycle.WaitingForResponse();
                     StartCoroutine(APIRequest.instance.ApiGetOTP(phoneNumbers, ReceivedOTP));
                 });
            }
            else
            {
                if (!string.IsNullOrEmpty(res1))
                {
                    phone.errorPhone.text = res1;
                    phone.errorPhone.gameObject.SetActive(true);
                }
            }
        }
        // This runs right after the dialog opens, before either dialog callback, so each callback
        // shows the cycle again for its own work.
        WaitingCycle.HideCycle();
    }

    /// <summary>
    /// On success the old code input and error are cleared before step2 opens; on failure the
    /// message goes on the phone field, because the code step is not open yet.
    /// </summary>
    private void ReceivedOTP(bool res, string message)
    {
        PhoneForm phone = form.profile.phone;
        if (res)
        {
            phone.inputOTP.text = null;
            phone.errorOTP.gameObject.SetActive(false);
            phone.SetTextToPhoneNumbers(phoneNumbers);
            phone.step2.SetActive(true);
        }
        else
        {
            phone.errorPhone.text = message;
            phone.errorPhone.gameObject.SetActive(true);
        }
        WaitingCycle.HideCycle();
    }

    /// <summary>
    /// Progress is 0.5 after the birthday and 1.0 after the level, as set in ActiveWhenChooseLevel.
    /// </summary>
    private void ActiveWhenChooseBirthday()
    {
        ProfileForm profile = form.profile;
        profile.date.gameObject.SetActive(false);
        profile.level.gameObject.SetActive(true);
        profile.top.SetProgressValue(0.5f);
    }

    private void ActiveWhenChooseLevel()
    {
        ProfileForm profile = form.profile;
        profile.level.gameObject.SetActive(false);
        profile.phone.gameObject.SetActive(true);
        // Hiding back and showing notNow means the phone step can only be left through
        // OnClickNotNow.
        profile.top.back.gameObject.SetActive(false);
        profile.top.notNow.gameObject.SetActive(true);
        profile.top.SetProgressValue(1.0f);
        profile.top.SetTask2Color();
    }

    /// <summary>
    /// Chains ApiCheckOTP and then ApiUpdateUserPhone; the cycle stays up across both and is hidden
    /// only when one of them fails, or when Home finishes loading on success.
    /// </summary>
    public void AuthenticatePhoneNumbers()
    {
        PhoneForm phone = form.profile.phone;
        string otp = phone.inputOTP.text;
        if (CheckInternetConnection.CheckConnectionNow())
        {
            if (ValidateInputOTP(otp))
            {
                WaitingCycle.WaitingForResponse();
                StartCoroutine(APIRequest.instance.ApiCheckOTP(phoneNumbers, otp, (bool res, string message) =>
                {
                    if (res)
                    {
                        int userId = GetIntPlayerPref(DataInfo.KEY_USER_ID);
                        string token = GetStringPlayerPref(DataInfo.KEY_TOKEN);
                        StartCoroutine(APIRequest.instance.ApiUpdateUserPhone(userId, phoneNumbers, token, GetPlatform(), Application.version, 1, AuthenticateDone));
                    }
                    else
                    {
                        phone.errorOTP.text = message;
                        phone.errorOTP.gameObject.SetActive(true);
                        WaitingCycle.HideCycle();
                    }
                }));
            }
            else
            {
                phone.errorOTP.text = "Mã xác thực không đúng";
                phone.errorOTP.gameObject.SetActive(true);
            }
        }
        else
        {
            PopupNetworkingWarning();
        }
    }

    /// <summary>
    /// On success the cycle stays visible until LoadSceneCompleted hides it after Home loads.
    /// </summary>
    private void AuthenticateDone(bool res, string res1, int res2)
    {
        if (res)
        {
            GoToHomeScene();
        }
        else
        {
            PhoneForm phone = form.profile.phone;
            phone.errorOTP.text = res1;
            phone.errorOTP.gameObject.SetActive(true);
            WaitingCycle.HideCycle();
        }
    }

    private bool ValidateInputText(string text)
    {
        // IsNullOrWhiteSpace already covers the empty case, so null, "" and "   " are all
        // rejected.
        if (string.IsNullOrEmpty(text) || string.IsNullOrWhiteSpace(text))
            return false;
        return true;
    }

    /// <summary>
    /// Only length is counted and any characters pass: "0912345" (7 chars) fails, while "09123456"
    /// (8) passes.
    /// </summary>
    private bool ValidateInputPhoneNumbers(string numbers)
    {
        if (numbers.Length < 8)
            return false;
        return true;
    }

    /// <summary>
    /// A minimum of four characters with no upper bound: "123" fails, "1234" and "123456" pass.
    /// </summary>
    private bool ValidateInputOTP(string otp)
    {
        if (otp.Length < 4)
            return false;
        return true;
    }

    private bool ValidateInputCode(string code)
    {
        // The pattern is unanchored, so one ASCII letter or digit anywhere is enough: "!!a!!"
        // passes, "---" fails, and accented letters alone fail.
        Regex regex = new Regex(@"[a-zA-Z0-9]");
        if (string.IsNullOrEmpty(code) || string.IsNullOrWhiteSpace(code) || !regex.IsMatch(code.Trim()))
            return false;
        return true;
    }

    private void PopupNetworkingWarning()
    {
        // A single-button notice whose callback does nothing, so closing it leaves the current
        // panel and its input as they were.
        PopupManager.PopUpDialog("Thông báo", "Có lỗi xảy ra. Vui lòng kiểm tra kết nối mạng!", "Đóng", "", "", PopupManager.DialogType.OkDialog, () =>
        {
             return;
        }, null);
    }

    public void ShowLoginType_1()
    {
        // Fields and error are reset every time the panel opens, so text from an earlier attempt
        // is never resent.
        UserNameAndPasswordController controller = form.login.type_1;
        controller.username.text = "";
        controller.password.text = "";
        controller.errror.gameObject.SetActive(false);
        controller.gameObject.SetActive(true);
    }

    public void BackFromType_1()
    {
        form.login.type_1.gameObject.SetActive(false);
    }

    private string GetUserName()
    {
        // Trimming happens before validation, so a name made only of spaces reaches
        // ValidateInputText as "" and is rejected.
        return (form.login.type_1.username.text).Trim();
    }

    private string GetPassword()
    {
        return (form.login.type_1.password.text).Trim();
    }

    /// <summary>
    /// Both fields must be non-blank; otherwise one generic error is shown and no request is made.
    /// </summary>
    public void LoginByUserNameAndPassword()
    {
        string userName = GetUserName();
        string password = GetPassword();
        if (CheckInternetConnection.CheckConnectionNow())
        {
            if (ValidateInputText(userName) && ValidateInputText(password))
            {
                WaitingCycle.WaitingForResponse();
                StartCoroutine(APIRequest.instance.ApiLoginByUserNameAndPassword(userName, password, 
                                GetDeviceID(), LoginType_1Success));
            }                
            else
            {
                form.login.type_1.errror.text = "Tài khoản không đúng";
                form.login.type_1.errror.gameObject.SetActive(true);
            }
        }
        else
        {
            PopupNetworkingWarning();
        }
    }

    /// <summary>
    /// A failure with an empty message keeps whatever error state the panel already had.
    /// </summary>
    private void LoginType_1Success(bool result, string message)
    {
        if (result)
        {
            UsingFirebaseAnalytic.instance.LoginSuccess("login_by_username_and_password_success");
            UsingFirebaseAnalytic.instance.LoginAccountSuccess();
            GoToHomeScene();
        }
        else
        {
            if (!string.IsNullOrEmpty(message))
            {
                form.login.type_1.errror.text = message;
                form.login.type_1.errror.gameObject.SetActive(true);
            }
        }
        WaitingCycle.HideCycle();
    }

    public void BackToOnBoarding()
    {
        form.login.gameObject.SetActive(false);
        form.package.gameObject.SetActive(true);
    }

    public void ShowLoginType_2(int index)
    {
        // Index 0 records the forgot-password event and any other index records phone login step1;
        // both open the same phone panel.
        if(index == 0)
            UsingFirebaseAnalytic.instance.ForgetPassword();
        else
        UsingFirebaseAnalytic.instance.LoginPhone("step1");
        
        PhoneNumbersController controller = form.login.type_2;
        controller.inputPhone.text = "";
        controller.errrorPhone.gameObject.SetActive(false);
        controller.gameObject.SetActive(true);
    }

    public void BackFromType_2()
    {
        form.login.type_2.gameObject.SetActive(false);
    }

    /// <summary>
    /// Hides only the code panel, so the phone panel and the typed number stay for a new request.
    /// </summary>
    public void BackFromStep2()
    {
        PhoneNumbersController controller = form.login.type_2;
        controller.errrorPhone.gameObject.SetActive(false);
        controller.panel_2.SetActive(false);
    }

    public void GetNumbers()
    {
        PhoneNumbersController controller = form.login.type_2;
        string numbers = controller.inputPhone.text;
        if (CheckInternetConnection.CheckConnectionNow())
        {
            if (ValidateInputPhoneNumbers(numbers))
            {
                WaitingCycle.WaitingForResponse();
                // Stored before the request so AuthToLogin and ReSendOTP(1) later use this same
                // number.
                phoneNumbers = numbers;
                StartCoroutine(APIRequest.instance.ApiGetOTP(numbers, (bool res, string message) =>
                {
                    if (!res)
                    {
                        controller.errrorPhone.text = message;
                        controller.errrorPhone.gameObject.SetActive(true);
                    }
                    else
                    {
                        controller.otp.text = "";
                        controller.errorOTP.gameObject.SetActive(false);
                        controller.panel_2.SetActive(true);
                        controller.SetTextToPhoneNumbers(numbers);
                        UsingFirebaseAnalytic.instance.LoginPhone("step2");
                    }
                    WaitingCycle.HideCycle();
                }));
            }
            else
            {
                controller.errrorPhone.text = "Số điện thoại không đúng";
                controller.errrorPhone.gameObject.SetActive(true);
            }
        }
        else
        {
            PopupNetworkingWarning();
        }
    }

    /// <summary>
    /// A valid code leads to LoginByPhone; this callback then hides the cycle while that login
    /// request is still running, and LoginType_2Success hides it again.
    /// </summary>
    public void AuthToLogin()
    {
        PhoneNumbersController controller = form.login.type_2;
        string otp = controller.otp.text;
        if (CheckInternetConnection.CheckConnectionNow())
        {
            if (ValidateInputOTP(otp))
            {
                WaitingCycle.WaitingForResponse();
                StartCoroutine(APIRequest.instance.ApiCheckOTP(phoneNumbers, otp, (bool res, string message) =>
                {
                    if (res)
                    {
                        LoginByPhone();
                    }
                    else
                    {
                        controller.errorOTP.text = message;
                        controller.errorOTP.gameObject.SetActive(true);
                    }
                    WaitingCycle.HideCycle();
                }));
            }
            else
            {
                controller.errorOTP.text = "Mã xác thực không đúng";
                controller.errorOTP.gameObject.SetActive(true);
            }   
        }
        else
        {
            PopupNetworkingWarning();
        }
    }

    private void LoginByPhone()
    {
        StartCoroutine(APIRequest.instance.ApiLoginByPhoneNumbers(phoneNumbers, GetDeviceID(), LoginType_2Success));
    }

    /// <summary>
    /// Any failure with a non-empty message shows the fixed invalid-code text rather than the
    /// server's message.
    /// </summary>
    private void LoginType_2Success(bool result, string message)
    {
        if (result)
        {
            UsingFirebaseAnalytic.instance.LoginPhone("step3");
            UsingFirebaseAnalytic.instance.LoginSuccess("login_by_phone_numbers_success");
            GoToHomeScene();
        }
        else
        {
            if (!string.IsNullOrEmpty(message))
            {
                form.login.type_2.errorOTP.text = "Mã xác thực không đúng";
                form.login.type_2.errorOTP.gameObject.SetActive(true);
            }
        }
        WaitingCycle.HideCycle();
    }

    public void ShowLoginType_3(bool isShow)
    {
        // Stored here and read later by BackFromType_3 to choose where going back leads.
        isShowMKH = isShow;
        ActiveCodeController controller = form.login.type_3;
        controller.activeCode.text = "";
        controller.gameObject.SetActive(true);
    }

    public void BackFromType_3()
    {
        form.login.type_3.gameObject.SetActive(false);
        if(isShowMKH)
        {
            form.package.gameObject.SetActive(true);
            form.login.gameObject.SetActive(false);
        }
    }

    private string GetActiveCode()
    {
        return form.login.type_3.activeCode.text;
    }

    /// <summary>
    /// A missing stored user is sent as -1 together with the code and device id.
    /// </summary>
    public void LoginByActiveCode()
    {
        string activeCode = GetActiveCode();
        int userId = GetIntPlayerPref(DataInfo.KEY_USER_ID);
        if (CheckInternetConnection.CheckConnectionNow())
        {
            if (ValidateInputCode(activeCode))
            {
                StartCoroutine(APIRequest.instance.ApiLoginByActiveCode(activeCode, GetDeviceID(), userId,
                                LoginType_3Success));
            }                
            else
            {
                form.login.type_3.activeFail.SetActive(true);
            }
        }
        else
        {
            PopupNetworkingWarning();
        }
    }

    /// <summary>
    /// Success does not leave the scene: it shows successPanel, and moving on happens through
    /// GoToConfirmUserPanel.
    /// </summary>
    private void LoginType_3Success(bool result, string res2)
    {
        ActiveCodeController controller = form.login.type_3;
        if(result)
        {
            controller.successPanel.gameObject.SetActive(true);
            UsingFirebaseAnalytic.instance.LoginSuccess("login_by_active_code_success");
            UsingFirebaseAnalytic.instance.ActivedCode("Login_Scene");
        }
        else
        {
            controller.activeFail.SetActive(true);
        }
    }

    public void GoToConfirmUserPanel()
    {
        // Reads the user info filled in by the earlier API calls; when active_state is empty
        // nothing changes on screen.
        MainInfo userInfo = APIRequest.instance.userInfo.info;
        ConfirmInfomation confirm = form.login.confirm;
        if (!string.IsNullOrEmpty(userInfo.active_state))
        {
            // int.Parse throws FormatException if either server string is not a plain integer, and
            // is_voucher is only parsed when active_state is present.
            int state = int.Parse(userInfo.active_state);
            int is_voucher = int.Parse(userInfo.is_voucher);

            confirm.panel_1st.SetInputStyleByActiveState(state, is_voucher, userInfo.attach_phone);
            confirm.gameObject.SetActive(true);
            form.login.type_3.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Sends the server's attached phone to ApiActiveCodeUpdateInfo without a code check, the same
    /// call Auth_ActiveCode makes after one.
    /// </summary>
    public void AcceptNow()
    {
        phoneNumbers = APIRequest.instance.userInfo.info.attach_phone;
        int userId = GetIntPlayerPref(DataInfo.KEY_USER_ID);
        string token = GetStringPlayerPref(DataInfo.KEY_TOKEN);
        if(CheckInternetConnection.CheckConnectionNow())
        {
            WaitingCycle.WaitingForResponse();
            StartCoroutine(APIRequest.instance.ApiActiveCodeUpdateInfo(phoneNumbers, userId, token, AcceptNowSuccess));
        }
        else
        {
            PopupNetworkingWarning();
        }
    }

    private void AcceptNowSuccess(bool res, string mess)
    {
        if(res)
        {
            UsingFirebaseAnalytic.instance.FB_Actived();
            GoToHomeScene();
        }
        else
        {
            if (!string.IsNullOrEmpty(mess))
            {
                ConfirmPanel1st panel_1st = form.login.confirm.panel_1st;
                panel_1st.errorText.text = mess;
                panel_1st.errorText.gameObject.SetActive(true);
            }
        }
        WaitingCycle.HideCycle();
    }

    public void VerifyPhoneNow()
    {
        // Copies the server's attached phone into the shared field so the later code check and
        // update use it.
        phoneNumbers = APIRequest.instance.userInfo.info.attach_phone;
        if(CheckInternetConnection.CheckConnectionNow())
        {
            // If the attached phone is shorter than 8 characters, no request is made and no
            // message is shown.
            if(ValidateInputPhoneNumbers(phoneNumbers))
            {
                WaitingCycle.WaitingForResponse();
                StartCoroutine(APIRequest.instance.ApiGetOTP(phoneNumbers, (bool res, string message) =>
                {
                    if(!res)
                    {
                        ConfirmPanel1st panel_1st = form.login.confirm.panel_1st;
                        panel_1st.errorText.text = message;
                        panel_1st.errorText.gameObject.SetActive(true);
                    }
                    else
                    {
                        ConfirmPanel3rd panel_3rd = form.login.confirm.panel_3rd;
                        panel_3rd.inputOTP.text = "";
                        panel_3rd.errorOTP.gameObject.SetActive(false);
                        panel_3rd.SetTextToPhoneNumbers(phoneNumbers);
                        panel_3rd.gameObject.SetActive(true);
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

    public void ChangeAnotherPhoneNumbers()
    {
        ConfirmPanel2nd panel_2nd = form.login.confirm.panel_2nd;
        panel_2nd.intputNumbers.text = "";
        panel_2nd.errorPhone.gameObject.SetActive(false);
        panel_2nd.gameObject.SetActive(true);
    }

    /// <summary>
    /// Step 0 reads the first confirm panel and any other value reads the second; errors are routed
    /// back to the same panel by the same test.
    /// </summary>
    public void VerifyPhoneFromUserInput(int step)
    {
        string numbers = "";
        if(step == 0)
        {
            numbers = form.login.confirm.panel_1st.inputNumbers.text;
        }
        else
        {
            numbers = form.login.confirm.panel_2nd.intputNumbers.text;
        }
        if (CheckInternetConnection.CheckConnectionNow())
        {
            if(ValidateInputPhoneNumbers(numbers))
            {
                WaitingCycle.WaitingForResponse();
                phoneNumbers = numbers;
                WaitingCycle.WaitingForResponse();
                StartCoroutine(APIRequest.instance.ApiGetOTP(phoneNumbers, (bool res, string message) =>
                {
                    if (!res)
                    {
                        if(step == 0)
                        {
                            ConfirmPanel1st panel_1st = form.login.confirm.panel_1st;
                            panel_1st.errorText.text = message;
                            panel_1st.errorText.gameObject.SetActive(true);
                        }
                        else
                        {
                            ConfirmPanel2nd panel_2nd = form.login.confirm.panel_2nd;
                            panel_2nd.errorPhone.text = message;
                            panel_2nd.errorPhone.gameObject.SetActive(true);
                        }
                    }
                    else
                    {
                        ConfirmPanel3rd panel_3rd = form.login.confirm.panel_3rd;
                        panel_3rd.inputOTP.text = "";
                        panel_3rd.errorOTP.gameObject.SetActive(false);
                        panel_3rd.SetTextToPhoneNumbers(phoneNumbers);
                        panel_3rd.gameObject.SetActive(true);
                    }
                    WaitingCycle.HideCycle();
                }));
            }
            else
            {
                if(step == 0)
                {
                    ConfirmPanel1st panel_1st = form.login.confirm.panel_1st;
                    panel_1st.errorText.text = "Số điện thoại không đúng";
                    panel_1st.errorText.gameObject.SetActive(true);
                }
                else
                {
                    ConfirmPanel2nd panel_2nd = form.login.confirm.panel_2nd;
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
    /// Resends to the stored number; inputType picks the error label: 0 is the registration phone
    /// form, 1 the login phone panel, 2 the third confirm panel, and any other value shows nothing.
    /// </summary>
    public void ReSendOTP(int inputType)
    {
        if (CheckInternetConnection.CheckConnectionNow())
        {
            WaitingCycle.WaitingForResponse();
            StartCoroutine(APIRequest.instance.ApiGetOTP(phoneNumbers, (bool res, string message) =>
            {
                if (!res)
                {
                    switch (inputType)
                    {
                        case 0:
                            PhoneForm phone = form.profile.phone;
                            phone.errorOTP.text = message;
                            phone.errorOTP.gameObject.SetActive(true);
                            break;
                        case 1:
                            PhoneNumbersController controller = form.login.type_2;
                            controller.errorOTP.text = message;
                            controller.errorOTP.gameObject.SetActive(true);
                            break;
                        case 2:
                            ConfirmPanel3rd panel_3rd = form.login.confirm.panel_3rd;
                            panel_3rd.errorOTP.text = message;
                            panel_3rd.errorOTP.gameObject.SetActive(true);
                            break;
                    }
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
    /// Checks the code for the stored number, then hands off to ActiveCodeUpdateInfo, whose result
    /// AcceptPhoneSuccess handles.
    /// </summary>
    public void Auth_ActiveCode()
    {
        ConfirmPanel3rd panel_3rd = form.login.confirm.panel_3rd;
        string otp = panel_3rd.inputOTP.text;
        if (CheckInternetConnection.CheckConnectionNow())
        {
            if (ValidateInputOTP(otp))
            {
                WaitingCycle.WaitingForResponse();
                StartCoroutine(APIRequest.instance.ApiCheckOTP(phoneNumbers, otp, (bool res, string message) =>
                {
                    if (res)
                    {
                        ActiveCodeUpdateInfo();                        
                    }                        
                    else
                    {
                        panel_3rd.errorOTP.text = message;
                        panel_3rd.errorOTP.gameObject.SetActive(true);
                    }
                    WaitingCycle.HideCycle();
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
    /// Uses the same stored id and token as the phone update, with the number that was just
    /// checked.
    /// </summary>
    private void ActiveCodeUpdateInfo()
    {
        int userId = GetIntPlayerPref(DataInfo.KEY_USER_ID);
        string token = GetStringPlayerPref(DataInfo.KEY_TOKEN);
        StartCoroutine(APIRequest.instance.ApiActiveCodeUpdateInfo(phoneNumbers, userId, token, AcceptPhoneSuccess));
    }

    /// <summary>
    /// Failure messages appear under the code input, where the user can correct the code and try
    /// again.
    /// </summary>
    private void AcceptPhoneSuccess(bool res, string mess)
    {
        if(res)
        {
            UsingFirebaseAnalytic.instance.FB_Actived();
            GoToHomeScene();
        }
        else
        {
            if (!string.IsNullOrEmpty(mess))
            {
                ConfirmPanel3rd panel_3rd = form.login.confirm.panel_3rd;
                panel_3rd.errorOTP.text = mess;
                panel_3rd.errorOTP.gameObject.SetActive(true);
            }
        }
        WaitingCycle.HideCycle();
    }

    /// <summary>
    /// Only opens the cancel prompt; OnClickExitConfirmPhone and OnClickStayConfirmPhone decide
    /// what happens next.
    /// </summary>
    public void CancelUpdateUserInfo()
    {
        form.login.confirm.cancelConfirmPhone.gameObject.SetActive(true);
    }

    /// <summary>
    /// Leaving still records the activation event before going to Home.
    /// </summary>
    public void OnClickExitConfirmPhone()
    {
        UsingFirebaseAnalytic.instance.FB_Actived();
        NextToSceneHome();
    }

    public void OnClickStayConfirmPhone()
    {
        form.login.confirm.cancelConfirmPhone.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows the cycle so it stays up until LoadSceneCompleted hides it.
    /// </summary>
    public void NextToSceneHome()
    {
        WaitingCycle.WaitingForResponse();
        GoToHomeScene();
    }

    public void Back_Active_Step1()
    {
        form.login.confirm.panel_2nd.gameObject.SetActive(false);
    }

    public void Back_Active_Step2()
    {
        form.login.confirm.panel_3rd.gameObject.SetActive(false);
    }

    /// <summary>
    /// The scene loads asynchronously by name, so "Home" must be in the build's scene list; the
    /// completed handler hides the cycle that callers left up.
    /// </summary>
    private void GoToHomeScene()
    {
        SceneManager.LoadSceneAsync("Home").completed += LoadSceneCompleted;
    }

    void LoadSceneCompleted(AsyncOperation asyncOperation)
    {
        WaitingCycle.HideCycle();
    }

    public void OnClickNotNow()
    {
        
        // An active step1 means the user skipped at number entry (step3); otherwise they skipped
        // at the code step (step4).
        if (form.profile.phone.step1.activeInHierarchy)
            UsingFirebaseAnalytic.instance.SkipRegistration("step3");
        else
            UsingFirebaseAnalytic.instance.SkipRegistration("step4");

        form.recommend.gameObject.SetActive(true);
        // Uses the level chosen earlier; if GetLevel never ran, levelProfile is still 0.
        form.recommend.bottom.SetColorForLevel(levelProfile);
        form.recommend.bottom.SetLineForLevel(levelProfile);
        form.profile.gameObject.SetActive(false);

    }

    /// <summary>
    /// Back first closes the code step when it is open; only a second press closes the whole
    /// profile form.
    /// </summary>
    public void BackToPanel()
    {
        ProfileForm profile = form.profile;
        if(profile.phone.step2.activeSelf)
        {
            profile.phone.step2.SetActive(false);
        }
        else
        {
            form.profile.gameObject.SetActive(false);
        }
    }

    public void ShowPanelPackage()
    {
        form.package.gameObject.SetActive(true);
        form.onBoarding.gameObject.SetActive(false);
    }

    /// <summary>
    /// Sets isShowMKH through ShowLoginType_3 so going back from the activation-code panel returns
    /// to the package panel.
    /// </summary>
    public void OnClickPackage_ActiveCode()
    {
        form.login.gameObject.SetActive(true);
        ShowLoginType_3(true);
        form.package.gameObject.SetActive(true);
    }

    public void BackFromPanelPackage()
    {
        form.onBoarding.gameObject.SetActive(true);
        form.package.gameObject.SetActive(false);
    }
    /// <summary>
    /// The profile form opens only when a connection is present; otherwise the network warning is
    /// shown.
    /// </summary>
    public void ShowRegister()
    {
        if(CheckInternetConnection.CheckConnectionNow())
    	{
            SetUIUpdatePhoneForExistUser();
        }
        else
        {
            PopupNetworkingWarning();
        }
    }

    /// <summary>
    /// Swaps the package panel for the login panel and records the login screen view.
    /// </summary>
    public void ShowLogin()
    {
        form.login.gameObject.SetActive(true);
        form.package.gameObject.SetActive(false);
        UsingFirebaseAnalytic.instance.LoginScreenView();
    }

    public void MakePhoneCall()
    {
        // Hands a tel: URL to the operating system, which opens its dialer where one exists.
        Application.OpenURL("tel:+84900000000");
    }
}

/// <summary>
/// Groups the five top-level panels that the controller switches between, referenced through its
/// form field.
/// </summary>
public class RegisterLoginForm : MonoBehaviour
{
    public ProfileForm profile;
    public ShowLevelForm recommend;
    public LoginForm login;
    public OnBoardingForm onBoarding;
    public SelectPackageForm package;
}
