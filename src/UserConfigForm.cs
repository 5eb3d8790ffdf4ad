using TMPro;
using UnityEngine;

/// <summary>
/// The parent's account settings screen. ShowUserInfo opens it straight on the account's
/// details, filled from the signed-in user. A detail is changed in the one-field form
/// (EditUserInfoForm) or, for the password, in EditUserPasswordForm; both send updateUserInfo.
/// </summary>
public class UserConfigForm : MonoBehaviour
{
    /// <summary>The page with the account's details.</summary>
    public GameObject userInfoPanel;
    public TMP_Text fullNameText;
    public TMP_Text phoneText;
    public EditUserInfoForm editInfoForm;
    public EditUserPasswordForm editPasswordForm;

    // The one-field form's title per field, in ApiUpdateUserInfo's order (typeInput 0 to 4).
    static readonly string[] titles = { "Họ và tên", "Số điện thoại", "Tên đăng nhập", "Email", "Địa chỉ" };

    public void ShowUserInfo()
    {
        MainInfo info = APIRequest.instance.userInfo.info;
        fullNameText.text = info.full_name ?? "";
        // An account made by activation code may only have an attached phone.
        phoneText.text = !string.IsNullOrEmpty(info.phone) ? info.phone : (info.attach_phone ?? "");
        userInfoPanel.SetActive(true);
    }

    /// <summary>
    /// Opens the one-field form for a detail: 0 full name, 1 phone, 2 user name, 3 email,
    /// 4 address.
    /// </summary>
    public void OnClickEditInfo(int typeInput)
    {
        EditUserInfoForm form = editInfoForm;
        form.title.text = titles[typeInput];
        form.ClearAllText();
        Open(form.gameObject, form.errorText, form.acceptBtn, form.backBtn, () => Send(typeInput, form.inputResult.text.Trim(), form.gameObject, form.errorText));
        form.clearBtn.onClick.RemoveAllListeners();
        form.clearBtn.onClick.AddListener(form.ClearAllText);
    }

    public void OnClickEditPassword()
    {
        EditUserPasswordForm form = editPasswordForm;
        form.inputPasswordResult.text = "";
        Open(form.gameObject, form.errorText, form.acceptBtn, form.backBtn, () => Send(5, form.inputPasswordResult.text, form.gameObject, form.errorText));
    }

    void Open(GameObject form, TMP_Text errorText, UnityEngine.UI.Button acceptBtn, UnityEngine.UI.Button backBtn, UnityEngine.Events.UnityAction accept)
    {
        errorText.text = "";
        acceptBtn.onClick.RemoveAllListeners();
        acceptBtn.onClick.AddListener(accept);
        backBtn.onClick.RemoveAllListeners();
        backBtn.onClick.AddListener(() => form.SetActive(false));
        form.SetActive(true);
    }

    /// <summary>
    /// Sends the one changed detail; on success the form closes and the details are shown again,
    /// otherwise the server's message shows on the form.
    /// </summary>
    void Send(int typeInput, string value, GameObject form, TMP_Text errorText)
    {
        StartCoroutine(APIRequest.instance.ApiUpdateUserInfo(PlayerPrefs.GetInt(DataInfo.KEY_USER_ID, -1), PlayerPrefs.GetString(DataInfo.KEY_TOKEN, ""), typeInput,
            (isDone, message) =>
            {
                if (isDone)
                {
                    form.SetActive(false);
                    ShowUserInfo();
                }
                else
                {
                    errorText.text = message;
                }
            }, value, value, value, value, value, value));
    }
}
