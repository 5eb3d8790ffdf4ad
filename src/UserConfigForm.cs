using TMPro;
using UnityEngine;

/// <summary>
/// The parent's account settings screen. ShowUserInfo opens it straight on the account's
/// details, filled from the signed-in user.
/// </summary>
public class UserConfigForm : MonoBehaviour
{
    /// <summary>The page with the account's details.</summary>
    public GameObject userInfoPanel;
    public TMP_Text fullNameText;
    public TMP_Text phoneText;

    public void ShowUserInfo()
    {
        MainInfo info = APIRequest.instance.userInfo.info;
        fullNameText.text = info.full_name ?? "";
        // An account made by activation code may only have an attached phone.
        phoneText.text = !string.IsNullOrEmpty(info.phone) ? info.phone : (info.attach_phone ?? "");
        userInfoPanel.SetActive(true);
    }
}
