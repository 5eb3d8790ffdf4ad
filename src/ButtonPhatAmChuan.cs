using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// The speaker button of a line in the lesson report: plays the reference pronunciation
/// (the system's MP3 at urlAudio). The clip is fetched on the first tap and kept for the next.
/// </summary>
public class ButtonPhatAmChuan : MonoBehaviour
{
    public string urlAudio;

    private AudioClip clip;
    private string clipUrl;
    private bool isLoading;

    private void Awake()
    {
        // The button plays on its own tap; the report line only hands in the address.
        Button button = GetComponent<Button>();
        if (button != null)
        {
            button.onClick.AddListener(OnClickPhatAm);
        }
    }

    /// <summary>
    /// Plays the clip, fetching it first on the first tap.
    /// </summary>
    public void OnClickPhatAm()
    {
        if (string.IsNullOrEmpty(urlAudio) || isLoading)
        {
            return;
        }

        if (clip != null && clipUrl == urlAudio)
        {
            SoundManager.instance.PlayClip(clip);
            return;
        }
        StartCoroutine(LoadAndPlay(urlAudio));
    }

    private IEnumerator LoadAndPlay(string url)
    {
        isLoading = true;
        // The server sends media paths relative to its domain; a full address is used as it is.
        string address = url.StartsWith("http://") || url.StartsWith("https://") ? url : LocalPathUtils.GetURLString(url);
        using (UnityWebRequest www = UnityWebRequest.Get(address))
        {
            yield return www.SendWebRequest();
            isLoading = false;
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error);
                yield break;
            }

            clip = NAudioPlayer.FromMp3Data(www.downloadHandler.data);
            clipUrl = url;
        }
        SoundManager.instance.PlayClip(clip);
    }
}
