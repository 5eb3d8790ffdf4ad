/*
 * Shows the current profile in a card and lets it be edited and saved. Start builds a ProfileData
 * from the first user and the first access token and stores it on APIRequest.instance, where the
 * edit form and the save step read it. Saving sends the edited name, birthday, gender and stored
 * avatar image. Only a successful answer closes the edit form and refills the card.
 */
using UnityEngine;
using UnityEngine.UI;

public class EditForm : MonoBehaviour
{
    public ShowProfileForm showListProfile;
    public EditProfileForm editProfile;

    private void Start()
    {
        FillDataProfile();
    }

    private void FillDataProfile()
    {
        UserInfo user = APIRequest.instance.userInfo;
        // Element 0 of both arrays is used, so each must hold at least one entry.
        APIRequest.instance.profileData = ConvertToDisplayData(user.users[0], user.access_token[0]);
        ProfileData data = APIRequest.instance.profileData;
        Debug.Log(APIRequest.instance.profileData);
        showListProfile.card.Initialize(data.avatarPath, data.name, AgeCalculator.GetYearNumbers(data.birthday), () => EditCurrentProfile());
    }

    public void EditCurrentProfile()
    {
        editProfile.gameObject.SetActive(true);
        ProfileData currentData = APIRequest.instance.profileData;
        editProfile.Initialize(currentData.avatarPath, currentData.name, currentData.birthday, currentData.gender);
    }

    private ProfileData ConvertToDisplayData(ProfileInfo info, Profile profile)
    {
        return new ProfileData
        {
            profileid = info.id.ToString(),
            token = profile.token,
            avatarPath = info.avatar,
            name = info.profile_name,
            birthday = info.birthday,
            gender = info.gender
        };
    }

    public void SaveProfile()
    {
        Save(() => {
            Debug.Log("Save done and back!");
            BackFromEditProfile();
            FillDataProfile();
        });
    }

    void Save(System.Action action)
    {
        string name = editProfile.nameProfileText.text.Trim();
        string birthday = AgeCalculator.ReturnStandardFormat(editProfile.birthdayText.text.Trim());
        int gender = editProfile.ReturnGenderValue();
        // The profile ID and token come from PlayerPrefs, not from profileData; missing values are
        // sent as -1 and an empty string.
        int profileId = PlayerPrefs.GetInt(DataInfo.KEY_PROFILE_ID, -1);
        string token = PlayerPrefs.GetString(DataInfo.KEY_TOKEN, "");
        string path = $"{Application.persistentDataPath}/{APIRequest.instance.profileData.profileid}.png";
        byte[] pic;
        // The image file is decoded and encoded again as PNG; when no file exists, an empty array
        // is sent.
        if (System.IO.File.Exists(path))
        {
            byte[] bytes = System.IO.File.ReadAllBytes(path);
            Texture2D img = new Texture2D(192, 192, TextureFormat.RGB24, false);
            img.LoadImage(bytes);
            img.Apply();
            pic = img.EncodeToPNG();
            Destroy(img);
        }
        else
        {
            pic = new byte[0];
        }

        StartCoroutine(APIRequest.instance.ApiUpdateProfileInfo(name, birthday, gender, pic, profileId, token, (bool res, string message) =>
         {
             Debug.Log(res);
             Debug.Log(message);
             // A failed save only logs and leaves the edit form open.
             if (res)
             {
                 action?.Invoke();
             }
         }));
    }

    public void BackFromEditProfile()
    {
        // Initialize only turns one gender mark on, so all marks are cleared here to keep two from
        // showing the next time.
        editProfile.SetOffAllGender();
        editProfile.gameObject.SetActive(false);
    }

    public void ProfileBack()
    {
        if (editProfile.gameObject.activeInHierarchy)
        {
            BackFromEditProfile();
        }
        else
        {
            Destroy(this.gameObject);
        }
    }
}
