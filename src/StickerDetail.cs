using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Networking;

public class StickerDetail : MonoBehaviour
{
    public GameObject Image;
    public GameObject StikerDetailPrefab;
    public string urlAudio;
    public string urlImg;
    public AudioSource audioSource;
    public int id;
    private bool check;
    /// <summary>
    /// Sprite from the last successful load, kept so that the next load can destroy it and its
    /// texture.
    /// </summary>
    private Sprite imgLoaded;
    public GameObject LapLanhAnimation;

    public static GameObject aniLapLanh;

    void Start()
    {
      
       
    }

    private void OnEnable()
    {
        // The clip is cleared on each enable, so a re-shown sticker does not keep the last sound
        // it played.
        if(audioSource != null)
        {
            audioSource.clip = null;
        }
        if (urlImg != "")
        {
            StartCoroutine(LoadImageSticker(urlImg));
        }
    }

    void Update()
    {
    }

    public void OnClickShowStickerDetail()
    {
        GameObject mStickerDetailPrefab = Instantiate(StikerDetailPrefab, HomeManager.instance.PanelSticker.transform);
        mStickerDetailPrefab.GetComponent<StickerDetail>().Image.GetComponent<Image>().sprite = gameObject.GetComponent<Image>().sprite;
        // The copy's first child under Image is hidden.
        mStickerDetailPrefab.GetComponent<StickerDetail>().Image.transform.GetChild(0).gameObject.SetActive(false);
        if (urlAudio != "")
        {
            // The audio plays on this sticker's own AudioSource, not on the spawned copy's.
            StartCoroutine(LoadAudioClip(LocalPathUtils.domain + urlAudio));
        }
    }

    IEnumerator LoadAudioClip(string urlClip)
    {
        using (UnityWebRequest www = UnityWebRequestMultimedia.GetAudioClip(urlClip, AudioType.MPEG))
        {
            yield return www.Send();
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error);
            }
            else
            {
                var clip = DownloadHandlerAudioClip.GetContent(www);
                audioSource.clip = clip;
                audioSource.Play();
            }
        }
    }
    IEnumerator LoadImageSticker(string urlImg)
    {
        if (urlImg.Contains("https://") == false)
        {
            urlImg = LocalPathUtils.domain + urlImg;
        }
        using (UnityWebRequest www = new UnityWebRequest(urlImg))
        {
            // Passing true keeps the downloaded texture readable.
            DownloadHandlerTexture texD = new DownloadHandlerTexture(true);
            www.downloadHandler = texD;
            yield return www.SendWebRequest();
            if (!www.isNetworkError && !www.isHttpError)
            {
                
                Texture2D t = texD.texture;
                Sprite sprite = Sprite.Create(t, new Rect(0.0f, 0.0f, t.width, t.height), Vector2.one / 2);
                // The image loaded on an earlier enable is replaced, so it is destroyed.
                if (imgLoaded != null)
                {
                    Destroy(imgLoaded.texture);
                    Destroy(imgLoaded);
                }
                gameObject.GetComponent<UnityEngine.UI.Image>().sprite = imgLoaded = sprite;
                // The Button is enabled only after a successful load; a failed load leaves it as
                // it was.
                gameObject.GetComponent<UnityEngine.UI.Button>().enabled = true;
                sprite = null;
                t = null;
            }
            else
            {
                Debug.Log("Download fail image...");
            }
        }
    }

    public void DestroyGameObject()
    {
        Destroy(this.gameObject);
    }
    public void OnclickStickerVisible()
    {
        SoundManager.instance.StopfxMusic();
        GameObject mStickerDetailPrefab = Instantiate(StikerDetailPrefab, HomeManager.instance.PanelSticker.transform);
        mStickerDetailPrefab.GetComponent<StickerDetail>().Image.GetComponent<Image>().sprite = gameObject.GetComponent<Image>().sprite;

    }

    public void SinhLaplanh()
    {
        // Only one animation at a time: an earlier one is destroyed first.
        DestroyLaplanh();
        aniLapLanh = Instantiate(LapLanhAnimation);
    }

    public void DestroyLaplanh()
    {
        Destroy(aniLapLanh);

    }
}
