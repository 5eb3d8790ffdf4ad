/*
 * Edit panel for one profile. It fills the name, the birthday and the gender marks, downloads the
 * avatar, and lets the user pick a new avatar from the gallery. The first child of each gender
 * button is its mark, and the active mark is what ReturnGenderValue reports when the profile is
 * saved. A picked image is shown at once and passed to ImagePersistor.SaveTextureToFile with the
 * profile's temp path.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Networking;
using System.IO;

public class EditProfileForm : MonoBehaviour
{
    public Image avatarImage;
    public InputField nameProfileText;
    public InputField birthdayText;
    public List<Button> groupBtn;
    public TMP_Text error;

    public void Initialize(string avatarPath, string name, string birthday, int gender)
    {
        // The avatar sprite is set only when the download finishes; a failed download leaves the
        // earlier sprite.
        StartCoroutine(GetImageFromURL(avatarPath, (Sprite res) =>
        {
            avatarImage.sprite = res;
        }));
        nameProfileText.text = name;
        birthdayText.text = AgeCalculator.TransToNewFormat(birthday);
        // Gender 1 marks button 1; any other value marks button 0.
        groupBtn[FromBoolToInt(gender)].transform.GetChild(0).gameObject.SetActive(true);
    }

    private int FromBoolToInt(int input)
    {
        return input == 1 ? 1 : 0;
    }

    public int ReturnGenderValue()
    {
        for (int i = 0; i < groupBtn.Count; i++)
        {
            // activeInHierarchy also needs every parent to be active. While this panel is hidden
            // no mark counts, and the default of 1 is returned.
            if (groupBtn[i].transform.GetChild(0).gameObject.activeInHierarchy)
            {
                // The first active mark wins: index 0 gives 0 and any later index gives 1.
                return i == 0 ? 0 : 1;
            }
        }
        return 1;
    }

    public void SetValueGenderOnClick(int index)
    {
        // Works like a radio group: only the clicked index stays marked, and an index outside the
        // list clears every mark.
        for (int i = 0; i < groupBtn.Count; i++)
        {
            if (i == index)
            {
                groupBtn[i].transform.GetChild(0).gameObject.SetActive(true);
            }
            else
            {
                groupBtn[i].transform.GetChild(0).gameObject.SetActive(false);
            }
        }
    }

    public void SetOffAllGender()
    {
        for (int i = 0; i < groupBtn.Count; i++)
        {           
            groupBtn[i].transform.GetChild(0).gameObject.SetActive(false);
        }
    }

    IEnumerator GetImageFromURL(string url, System.Action<Sprite> sprite)
    {
        using (UnityWebRequest uwr = new UnityWebRequest(url))
        {
            // The true flag keeps the downloaded texture's pixels readable.
            DownloadHandlerTexture texD = new DownloadHandlerTexture(true);
            uwr.downloadHandler = texD;
            yield return uwr.SendWebRequest();

            if (!uwr.isNetworkError && !uwr.isHttpError)
            {
                Texture2D _t = texD.texture;
                Sprite result = Sprite.Create(_t, new Rect(0, 0, _t.width, _t.height), (Vector2.one / 2));
                sprite.Invoke(result);

            }
        }

    }

    public void OnAvatarClicked()
    {
        PickImageFromGallery(1024);
    }

    private void PickImageFromGallery(int maxSize)
    {
        var resultPer = AndroidRuntimePermissions.RequestPermissions("android.permission.WRITE_EXTERNAL_STORAGE", "android.permission.READ_EXTERNAL_STORAGE");

        // The results follow the order of the requested permissions, and both must be granted
        // before the gallery opens.
        if (resultPer[0] == AndroidRuntimePermissions.Permission.Granted && resultPer[1] == AndroidRuntimePermissions.Permission.Granted)
        {
            Debug.Log("We have all the permissions!");
            NativeGallery.Permission permissionResult = NativeGallery.GetImageFromGallery((path) =>
            {
                Debug.Log("Image path: " + path);
                // A null path means no image was chosen.
                if (path != null)
                {
                    // Create Texture from selected image
                    Texture2D texture = NativeGallery.LoadImageAtPath(path, maxSize, true, true, false);
                    // A null texture means the file could not be loaded, and the avatar is left
                    // unchanged.
                    if (texture == null)
                    {
                        Debug.Log("Couldn't load texture from " + path);
                        return;
                    }

                    // The picked image is copied (the loaded original is then destroyed), saved as
                    // the profile's temp image and shown as the avatar; it goes to the server only
                    // when the profile is saved.
                    Texture2D newTexture = ImagePersistor.DuplicateTexture(texture);
                    Destroy(texture);
                    string _path = LocalPathUtils.GetTempImagePathForProfile(APIRequest.instance.profileData.profileid);
                    ImagePersistor.SaveTextureToFile(newTexture, _path);
                    Sprite texture2BSprite = ImagePersistor.SpriteFromTexture(newTexture);
                    avatarImage.sprite = texture2BSprite;
                }
            }, "", "image/png");

            Debug.Log("Permission result: " + permissionResult);
        }
        else
        {
            Debug.Log("Some permission(s) are not granted...");
        }
    }
}
