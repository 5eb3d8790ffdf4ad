/*
 * Fills one notification card: the text fields are set at once, while the icon is downloaded
 * asynchronously and swapped in when the request finishes. The stored action runs when the card's
 * button is clicked.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI.ProceduralImage;

public class NotifyCardController : MonoBehaviour
{
    public ProceduralImage icon;

    public TMP_Text contentText;

    public TMP_Text timeCountText;

    private System.Action ShowURLButtonAction;

    public void Initialize(string avatarPath, string content, string timeCount, System.Action showURL = null)
    {
        // The coroutine runs on this card, so destroying the card before the download finishes
        // stops it and leaves the icon unset.
        StartCoroutine(GetImageFromURL(avatarPath,
            (Sprite res) =>
            {
                icon.sprite = res;
            }));

        contentText.text = content;
        timeCountText.text = timeCount;

        // Passing null keeps any action stored by an earlier Initialize call instead of clearing
        // it.
        if (showURL != null)
        {
            ShowURLButtonAction = showURL;
        }
    }

    public void OnBtnClicked()
    {
        ShowURLButtonAction?.Invoke();
    }

    private IEnumerator GetImageFromURL(string url, System.Action<Sprite> sprite)
    {
        using (UnityWebRequest uwr = new UnityWebRequest(url))
        {
            DownloadHandlerTexture texD = new DownloadHandlerTexture(true);
            uwr.downloadHandler = texD;

            yield return uwr.SendWebRequest();

            // On a network or HTTP error the callback is never invoked, so the icon keeps whatever
            // sprite it already had.
            if (uwr.isNetworkError || uwr.isHttpError)
            {

            }
            else
            {
                // Get downloaded texture
                Texture2D tex = texD.texture;

                // Create Sprite from Texture2D
                Sprite s = Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), Vector2.one / 2f);

                // The sprite covers the whole texture with a centred pivot.
                sprite.Invoke(s);
            }
        }
    }
}
