using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Drives the sign-in panels: username and password, or an activation code followed by user-info
/// confirmation, then the Home scene.
/// </summary>
public class PCRegisterLogin : MonoBehaviour
{
    public PCForm form;

    /// <summary>
    /// Gets the device unique identifier.
    /// </summary>
    /// <returns>The device unique identifier.</returns>
    private string GetDeviceID()
    {
        string deviceID = "";

        // On platforms that do not support the identifier, this property equals
        // unsupportedIdentifier, and the empty string is sent as the device ID.
        if (SystemInfo.unsupportedIdentifier != SystemInfo.deviceUniqueIdentifier)
        {
            deviceID = SystemInfo.deviceUniqueIdentifier;
        }
        else
        {
            Debug.Log("Value returned by SystemInfo string properties which are not supported on the current platform.");
        }

        return deviceID;
    }

    public void PCLoginByUserNameAndPassword()
    {
        PCLoginForm loginForm = form.login;

        string username = loginForm.GetUserName();
        string password = loginForm.GetPassword();

        // A blank or whitespace-only field shows the error without calling the server.
        if (ValidateInputText(username) && ValidateInputText(password))
        {
            StartCoroutine(APIRequest.instance.ApiLoginByUserNameAndPassword(username, password, GetDeviceID(), PCLoginSuccess));
        }
        else
        {
            loginForm._errorObj.GetComponentInChildren<TMPro.TMP_Text>().text = "Đăng nhập không thành công. Vui lòng thử lại";
            loginForm._errorObj.SetActive(true);
        }
    }

    private void PCLoginSuccess(bool res, string message)
    {
        if (res)
        {
            NextToSceneHome();
        }
        else
        {
            // A failure without a message shows nothing, and any earlier error stays as it was.
            if (!string.IsNullOrEmpty(message))
            {
                form.login._errorObj.GetComponentInChildren<TMPro.TMP_Text>().text = message;
                form.login._errorObj.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Bấm vào nút Thuê bao thì show thuê bao lên
    /// </summary>
    public void PCShowActiveCode()
    {
        form.activeCode.gameObject.SetActive(true);
        form.login.gameObject.SetActive(false);
    }

    /// <summary>
    /// Bấm vào nút ở màn hình thuê bao để quay lại đăng nhập
    /// </summary>
    public void PCBackToLogin()
    {
        form.login.gameObject.SetActive(true);
        form.activeCode.gameObject.SetActive(false);
    }

    private int GetIntPlayerPref(string key)
    {
        return PlayerPrefs.GetInt(key, -1);
    }

    private string GetStringPlayerPref(string key)
    {
        return PlayerPrefs.GetString(key, "");
    }

    /// <summary>
    /// Bấm vào gửi mã kích hoạt
    /// </summary>
    public void PCLoginByActiveCode()
    {
        string code = form.activeCode.GetActiveCode();
        // This is -1 when no user ID is stored.
        int userid = GetIntPlayerPref(DataInfo.KEY_USER_ID);

        // A blank code does nothing and shows no error.
        if (ValidateInputText(code))
        {
            StartCoroutine(APIRequest.instance.ApiLoginByActiveCode(code, GetDeviceID(), userid, PCActiveCodeSuccess));
        }
    }

    /// <summary>
    /// Hàm quay về 
    /// </summary>
    /// <param name="res"></param>
    /// <param name="res1"></param>
    private void PCActiveCodeSuccess(bool res, string res1)
    {
        if (res)
        {
            form.activeCode._panelSuccess.SetActive(true);
        }
        else
        {
            if (!string.IsNullOrEmpty(res1))
            {
                form.activeCode._error.GetComponentInChildren<TMPro.TMP_Text>().text = res1;
                form.activeCode._error.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Bấm vào nút Hoàn tất trên thông báo Thuê bao thành công - Chuyển qua Form xác nhận thông tin
    /// </summary>
    public void GoToConfirmPanel()
    {
        form.confirmInfo.gameObject.SetActive(true);
        form.activeCode.gameObject.SetActive(false);
    }

    /// <summary>
    /// Bấm vào nút xác nhận thông tin
    /// </summary>
    public void ConfirmUserInfo()
    {
        PCConfirmUserInfo userInfo = form.confirmInfo;

        string fullname = userInfo.GetFullName();
        string phone = userInfo.GetPhoneNumbers();
        string address = userInfo.GetAddress();

        // Each request below starts from the previous request's callback without checking its
        // result. Only the phone update's result reaches UpdateUserInfoSuccess.
        int userid = GetIntPlayerPref(DataInfo.KEY_USER_ID);
        string token = GetStringPlayerPref(DataInfo.KEY_TOKEN);

        // The full name (type 0) and the address (type 4) are saved first, then the phone.
        StartCoroutine(APIRequest.instance.ApiUpdateUserInfo(userid, token, 0, (res0, mess0) =>
            StartCoroutine(APIRequest.instance.ApiUpdateUserInfo(userid, token, 4, (res4, mess4) =>
                StartCoroutine(APIRequest.instance.ApiActiveCodeUpdateInfo(phone, userid, token, UpdateUserInfoSuccess)),
                address: address)), fullName: fullname));
    }

    private void UpdateUserInfoSuccess(bool res, string message)
    {
        if (res)
        {

            NextToSceneHome();
        }
        else
        {
            if (!string.IsNullOrEmpty(message))
            {
                PopupManager.PopUpDialog("Thông báo", message, "Đóng", "", "", PopupManager.DialogType.OkDialog);
            }
        }
    }

    /// <summary>
    /// Bấm vào nút Hoàn tất 
    /// </summary>
    public void NextToSceneHome()
    {
        // The "Home" scene must be in the build's scene list.
        SceneManager.LoadScene("Home");
    }

    public void OnClickPCForgotPassword()
    {
        form.forgotPass.SetActive(true);
        form.login.gameObject.SetActive(false);
    }

    public void OnClickBackBtn()
    {
        form.login.gameObject.SetActive(true);
        form.forgotPass.SetActive(false);
    }

    /// <summary>
    /// Returns false for null, empty or whitespace-only text.
    /// </summary>
    private bool ValidateInputText(string text)
    {
        if (string.IsNullOrEmpty(text) || string.IsNullOrWhiteSpace(text))
        {
            return false;
        }
        return true;
    }
}
