using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using TMPro;
using System;

public class ProfileCardController : MonoBehaviour
{
    public Image avatarImage;
    public TMP_Text nameText;
    public TMP_Text ageText;

    private Action EditProfile;
    private string avatarPath;
    private Sprite avatarLoaded;

    /// <summary>
    /// A null age hides the age label. A null callback leaves any earlier edit action in place.
    /// Only the avatar of the latest call is shown; the one it replaces is destroyed.
    /// </summary>
    public void Initialize(string avatarPath, string name, string age = null, Action editProfile = null)
    {
        this.avatarPath = avatarPath;
        StartCoroutine(GetImageFromURL(avatarPath, (Sprite res) => 
        {
            // A download for an earlier call that ends last is dropped.
            if (avatarPath != this.avatarPath)
            {
                Destroy(res.texture);
                Destroy(res);
                return;
            }
            if (avatarLoaded != null)
            {
                Destroy(avatarLoaded.texture);
                Destroy(avatarLoaded);
            }
            avatarImage.sprite = avatarLoaded = res;
        }));
        this.nameText.text = name;
        if (!string.IsNullOrEmpty(age))
        {
            this.ageText.text = age;
            this.ageText.gameObject.SetActive(true);
        }
        else
        {
            this.ageText.gameObject.SetActive(false);
        }
        if (editProfile != null)
        {
            this.EditProfile = editProfile;
        }
    }

    public void OnEditButtonClicked()
    {
        EditProfile?.Invoke();
    }

    /// <summary>
    /// On a network or HTTP error the callback never runs, and the current sprite stays.
    /// </summary>
    IEnumerator GetImageFromURL(string url, System.Action<Sprite> sprite)
    {
        using (UnityWebRequest uwr = new UnityWebRequest(url))
        {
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
}
