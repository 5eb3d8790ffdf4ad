/*
 * Loads a sticker picture into this object's Image once on start, then sizes the Image to the
 * picture's native size.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Networking;

public class Sticker1 : MonoBehaviour
{
    public string urlImg;
    void Start()
    {
        // An empty urlImg skips the download, and the Image keeps its own sprite.
        if (urlImg != "")
        {
            StartCoroutine(LoadImageSticker(urlImg));
        }
       
        
    }

    void Update()
    {
       
    }

    IEnumerator LoadImageSticker(string urlImg)
    {
        if(urlImg.Contains("https://")==false)
        {
            urlImg = LocalPathUtils.domain + urlImg;
        }
        using (WWW www = new WWW(urlImg))
        {
            yield return www;
            // A failed download keeps the sticker's own image.
            if (!string.IsNullOrEmpty(www.error)) yield break;
            Texture2D t = new Texture2D(1, 1);
            www.LoadImageIntoTexture(t);
            Sprite sprite = Sprite.Create(t, new Rect(0.0f, 0.0f, t.width, t.height), Vector2.one / 2);
            gameObject.GetComponent<UnityEngine.UI.Image>().sprite = sprite;
            gameObject.GetComponent<UnityEngine.UI.Image>().SetNativeSize();
           
        }
    }
}
