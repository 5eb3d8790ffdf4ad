/*
 * Builds the notification list. Start requests the current user's notifications, and on a
 * successful callback it spawns one card prefab under root for each entry in
 * APIRequest.instance.notifyDatas. Each card's click opens that entry's URL, and the back action
 * destroys the whole form.
 */
using System.Collections.Generic;
using UnityEngine;

public class NofifyForm : MonoBehaviour
{
    public GameObject prefab;

    public RectTransform root;

    private void Start()
    {
        GetAllNotifies();
    }

    private void GetAllNotifies()
    {
        MainInfo info = APIRequest.instance.userInfo.info;

        StartCoroutine(
            APIRequest.instance.ApiGetAllNotifies(
                info.id.ToString(),
            OnLoadDone));
    }

    private void OnLoadDone(bool res)
    {
        if (res)
        {
            Debug.Log(res);
            // Reads the list that the completed request stored on APIRequest; a failed request
            // spawns nothing.
            InsertNotifyCards();
        }
    }

    private void InsertNotifyCards()
    {
        List<NotifyData> notifies = APIRequest.instance.notifyDatas;

        foreach (var data in notifies)
        {
            // Spawn
            GameObject prf = Instantiate(prefab, root);
            NotifyCardController cardController = prf.GetComponent<NotifyCardController>();

            // Initialize
            cardController.Initialize(
                data.image,
                data.content,
                AgeCalculator.DisplayTimeAgo(data.time),
                () =>
                {
                    // The foreach variable is fresh on each pass, so each card's lambda keeps its
                    // own type and url.
                    ActionByType(data.type, data.url);
                });
        }
    }

    private void ActionByType(int type, string url)
    {
        // The type argument is ignored; every notification opens its url.
        Application.OpenURL(url);
    }

    public void BackFromNotifyPanel()
    {
        Destroy(gameObject);
    }
}
