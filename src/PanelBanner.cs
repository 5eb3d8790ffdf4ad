/*
 * Shows a timed promotional banner to users without VIP days. Start either destroys the object at
 * once or asks APIRequest for banner data. The callback picks the first entry with context 1 and,
 * if the current time falls inside its window, shows the panel, loads its image and audio from
 * LocalPathUtils.domain plus the given paths, and starts a countdown that destroys it. Every way
 * out ends in Destroy, and OnDestroy then sets SplashController.isDoneBanner.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class PanelBanner : MonoBehaviour
{
    /// <summary>
    /// Seconds left before the banner closes, copied from the chosen entry and counted down by
    /// DestroyBanner.
    /// </summary>
    private int closeTime;
    public Text closeTimeText;
    public AudioSource Sound;
    private int vipDay;

    void Start()
    {
        Debug.Log("tester: " + APIRequest.instance.userInfo.info.days_vip);
        if (APIRequest.instance.userInfo.info.days_vip > 0)
        {
            Destroy(this.gameObject);
            return;
        }
        StartCoroutine(APIRequest.instance.ApiGetBanner(CallbackApiBanner));
    }


    public void CallbackApiBanner(bool callback)
    {
        if (callback == true)
        {
            if (APIRequest.instance.dataBanner.Count > 0)
            {
                // The loop stops at the first entry with context 1; with none, the banner closes.
                for (int i = 0; i < APIRequest.instance.dataBanner.Count; i++)
                {
                    if (APIRequest.instance.dataBanner[i].context == 1)
                    {
                        // startTime and endTime are milliseconds since the Unix epoch in UTC,
                        // compared here against UtcNow.
                        var startTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(APIRequest.instance.dataBanner[i].startTime);
                        var endTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(APIRequest.instance.dataBanner[i].endTime);
                        var timeNow = DateTime.UtcNow;
                        var compareStart = DateTime.Compare(timeNow, startTime);
                        var compareEnd = DateTime.Compare(timeNow, endTime);
                        // The window excludes the start instant and includes the end instant;
                        // outside it the whole banner is destroyed.
                        if (compareStart > 0 && compareEnd <= 0)
                        {
                            // Child 0 holds the visible banner; it is activated before the loads
                            // begin, and they fill in its image and sound later.
                            transform.gameObject.transform.GetChild(0).gameObject.SetActive(true);
                            if(!string.IsNullOrEmpty(APIRequest.instance.dataBanner[i].imagePath))
                                StartCoroutine(LoadImage(LocalPathUtils.domain + APIRequest.instance.dataBanner[i].imagePath));
                            if (!string.IsNullOrEmpty(APIRequest.instance.dataBanner[i].audioPath))
                                StartCoroutine(LoadAudioClip(LocalPathUtils.domain + APIRequest.instance.dataBanner[i].audioPath));


                            closeTime = APIRequest.instance.dataBanner[i].closeTime;
                            StartCoroutine(DestroyBanner());
                        }
                        else
                        {
                            Destroy(this.gameObject);
                        }
                        break;
                    }
                    else if (i == APIRequest.instance.dataBanner.Count - 1)
                    {
                        Destroy(this.gameObject);
                    }
                }
            }
            else
            {
                Destroy(this.gameObject);
            }
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    /// <summary>
    /// With closeTime 5 the text reads 5, then 4 down to 0 one second apart, and the object is
    /// destroyed at -1, about 6 seconds after the start. A negative closeTime skips the loop and
    /// leaves the banner until it is clicked.
    /// </summary>
    private IEnumerator DestroyBanner()
    {
        closeTimeText.text = closeTime + "";
        while (closeTime > -1)
        {
            yield return new WaitForSeconds(1);
            closeTime -= 1;
            closeTimeText.text = closeTime + "";
            if (closeTime == -1)
            {
                Destroy(gameObject);
            }
        }
    }
    public void onclickTimHieuThem()
    {
        // Sets the flag on APIRequest and closes the banner; OnDestroy then marks the banner step
        // as done.
        APIRequest.instance.isShowPanelThanhToan = true;
        Destroy(this.gameObject);
    }

    IEnumerator LoadImage(string urlImg)
    {
        using (WWW www = new WWW(urlImg))
        {
            yield return www;
            // A failed download keeps the banner's own image.
            if (!string.IsNullOrEmpty(www.error)) yield break;
            // LoadImageIntoTexture resizes the 1 by 1 texture to the downloaded image, and the
            // sprite's pivot is its centre.
            Texture2D texture = new Texture2D(1, 1);
            www.LoadImageIntoTexture(texture);
            Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.one / 2);
            transform.gameObject.transform.GetChild(0).GetChild(0).GetComponent<Image>().sprite = sprite;
        }
    }

    IEnumerator LoadImageButton(string urlImg)
    {
        using (WWW www = new WWW(urlImg))
        {
            yield return www;
            if (!string.IsNullOrEmpty(www.error)) yield break;
            Texture2D texture = new Texture2D(1, 1);
            www.LoadImageIntoTexture(texture);
            Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.one / 2);
            transform.gameObject.transform.GetChild(0).GetChild(2).GetComponent<Image>().sprite = sprite;
            transform.gameObject.transform.GetChild(0).GetChild(2).GetComponent<Image>().SetNativeSize();
        }
    }
    IEnumerator LoadAudioClip(string urlClip)
    {

        using (WWW www = new WWW(urlClip))
        {
            // Polls each frame until the download finishes. The bytes are then decoded as MP3,
            // unless the download failed.
            while (!www.isDone)
                yield return 0;
            if (!string.IsNullOrEmpty(www.error)) yield break;
            // The decoded clip replaces whatever Sound held and starts at once, even if the image
            // is still loading.
            Sound.clip = NAudioPlayer.FromMp3Data(www.bytes);
            Sound.Play();
        }
    }
    private void OnDestroy()
    {
        // Runs on every exit path, including the VIP case in Start and the end of the countdown,
        // so the flag is set however the banner ends.
        SplashController.isDoneBanner = true;
    }
}
