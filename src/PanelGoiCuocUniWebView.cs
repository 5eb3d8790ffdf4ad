/*
 * On start, finds the config entry with a fixed key and adds utm_source and utm_medium query
 * values to its URL. It then opens that URL outside the app and destroys itself. If no entry
 * matches, the panel stays until btnBack.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelGoiCuocUniWebView : MonoBehaviour
{
    private void Awake()
    {
    }

    void Start()
    {
        foreach (var item in APIRequest.instance.dataConfig.data.configs)
        {
            if(item.key == "Link Gói Cước App")
            {
                string linkGoiCuoc = item.value;
                // A null userInfo or an empty phone both fall back to the fixed medium value.
                if (APIRequest.instance.userInfo != null)
                {
                    if (APIRequest.instance.userInfo.info.phone != "")
                        linkGoiCuoc = item.value + "?utm_source=" + APIRequest.source_banner + "&utm_medium=" + APIRequest.instance.userInfo.info.phone;
                    else
                        linkGoiCuoc = item.value + "?utm_source=" + APIRequest.source_banner + "&utm_medium=" + "0988888888";
                }
                else
                    linkGoiCuoc = item.value + "?utm_source=" + APIRequest.source_banner + "&utm_medium=" + "0988888888";
                Debug.Log(linkGoiCuoc);
                Application.OpenURL(linkGoiCuoc);
                Destroy(gameObject);
                return;
            }
        }
    }

    public void btnBack()
    {
        Destroy(gameObject);
    }
}
