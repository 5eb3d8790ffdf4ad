/*
 * Runs the activation-code panel. The confirm button checks the connection and the form of the
 * code, then sends the code, the device ID and the stored user ID to the server.
 * CallbackActiveCode gets the answer and shows either the success panel or the failure panel.
 * Closing the success panel reads active_state again to choose between loading Home and opening
 * the user-confirmation panel, and then destroys this panel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public class ActiveCodeController : MonoBehaviour
{
    public InputField activeCode;
    public Button confirm;
    public ActiveCodeSuccessPanel successPanel;
    public GameObject activeFail;
    public GameObject ConfirmInfoPrefab;
    /// <summary>
    /// Escape acts like the back button and removes the whole panel.
    /// </summary>
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnClickBack();
        }
    }

    public void OnClickBack()
    {
        Destroy(gameObject);
    }

    public void OnClickXacNhan()
    {
        string code = activeCode.text;
        if (CheckInternetConnection.CheckConnectionNow())
        {
            if (ValidateInputCode(code))
            {
                // The request coroutine runs on this component, so destroying the panel before the
                // answer arrives also stops it. A missing stored user ID is sent as -1.
                StartCoroutine(APIRequest.instance.ApiLoginByActiveCode(activeCode.text, GetDeviceID(), GetIntPlayerPref(DataInfo.KEY_USER_ID),
                    CallbackActiveCode));
            }
            else
            {
                activeFail.SetActive(true);                
            }
        }
        else
        {
            PopupNetworkingWarning();
        }
    }

    private int GetIntPlayerPref(string key)
    {
        return PlayerPrefs.GetInt(key, -1);
    }

    private string GetDeviceID()
	{
		string result = "";
		// When the identifier equals "n/a", an empty string is sent instead.
		if ("n/a" != SystemInfo.deviceUniqueIdentifier)
		{
			result = SystemInfo.deviceUniqueIdentifier;
			Debug.Log("result: " + result);

		}
		else
		{
			Debug.Log("Value returned by SystemInfo string properties which are not supported on the current platform.");
		}

        Debug.Log(result.ToString());
		return result;
	}

    public void CallbackActiveCode(bool callback, string message)
    {
        if (callback)
        {
            UsingFirebaseAnalytic.instance.ActivedCode("Home_Scene");
            MainInfo info = APIRequest.instance.userInfo.info;
            // An empty active_state leaves the panel's texts as they were. "0" hides the extra
            // content and sets the start label; any other number shows the content and sets the
            // check label.
            if (!string.IsNullOrEmpty(info.active_state))
            {
                if (int.Parse(info.active_state) == 0)
                {
                    successPanel.content.gameObject.SetActive(false);
                    successPanel.btnLabel.text = "Bắt đầu học ngay";
                    
                }
                else
                {
                    successPanel.content.gameObject.SetActive(true);
                    successPanel.btnLabel.text = "Kiểm tra";
                }
            }
            successPanel.gameObject.SetActive(true);
            // VIP days are copied to the static HomeManager field and its flag is set. The nearest
            // PanelAccountDetail on this object or above it is then refilled with the new name, ID
            // and VIP days.
            HomeManager.vipDay = APIRequest.instance.userInfo.info.days_vip;
            HomeManager.instance.checkVipDay = true;
            GetComponentInParent<PanelAccountDetail>().Initialize(info.full_name, info.id.ToString(), info.days_vip.ToString());
        }
        else
        {
            // The failure panel tells the server's reason (a wrong or used code).
            Text reason = activeFail.GetComponentInChildren<Text>(true);
            if (reason != null && !string.IsNullOrEmpty(message)) reason.text = message;
            activeFail.SetActive(true);
        }
    }

    public void OnClickClosePanelKickHoatThanhCong()
    {
        MainInfo info = APIRequest.instance.userInfo.info;
        successPanel.gameObject.SetActive(false);
        // The same active_state rule as in CallbackActiveCode picks the next step; an empty value
        // only closes the panel.
        if (!string.IsNullOrEmpty(info.active_state))
        {
            if (int.Parse(info.active_state) == 0)
            {
                UsingFirebaseAnalytic.instance.FB_Actived();
                // LoadSceneCompleted hides this waiting cycle once Home has loaded.
                WaitingCycle.WaitingForResponse();
                GoToHomeScene();
            }
            else
            {
                // The confirmation panel is created under this panel's parent, so it stays after
                // this object is destroyed below.
                Instantiate(ConfirmInfoPrefab, transform.parent).GetComponent<ConfirmInfomation>().GoToConfirmUserPanel();
            }
        }
        Destroy(this.gameObject);
    }
    public void OnClickCloasePanelKichHoatThatBai()
    {
        activeFail.SetActive(false);
    }

    public void CancelFailedActiveCodePanel()
    {
        activeFail.SetActive(false);
    }

    public void OnclickCallPhone()
    {
        HomeManager.instance.PhoneCall();
    }

    private bool ValidateInputCode(string code)
    {
        // The pattern has no anchors, so it matches when any single ASCII letter or digit occurs:
        // "ab-!" passes and "---" fails.
        System.Text.RegularExpressions.Regex rex = new System.Text.RegularExpressions.Regex(@"[a-zA-Z0-9]");
        if (!string.IsNullOrEmpty(code) && !string.IsNullOrWhiteSpace(code) && rex.IsMatch(code.Trim()))
        {
            return true;
        }
        else
            return false;
    }

    private void GoToHomeScene() {
		SceneManager.LoadSceneAsync("Home").completed += LoadSceneCompleted;
	}

	void LoadSceneCompleted(AsyncOperation asyncOperation) {
		WaitingCycle.HideCycle();
	}

    void PopupNetworkingWarning()
    {
        PopupManager.PopUpDialog("Thông báo", "Có lỗi xảy ra. Vui lòng kiểm tra kết nối mạng!", "Đóng", "", "", PopupManager.DialogType.OkDialog,
                                        delegate { }, null);
    }


}
