/*
 * Plays the startup transition, then loads the user's profile to set up the home screen. A
 * coroutine hides the home panel, animates the bird, switches the screen to landscape and waits
 * for the change, then shows the background and requests the profile. The request's callback fills
 * the learned totals, schedules reminder notifications for users without VIP days and shows the
 * intro for new profiles; on failure it shows a popup whose button quits the app. Most of the
 * state lives on the HomeManager, FullScreen and APIRequest singletons, which are used without
 * null checks.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Loadding : MonoBehaviour
{
    public GameObject PanelHome;
    public GameObject ObjLoadding;

    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(LoaddingTime());
    }

    IEnumerator LoaddingTime()
    {
        PanelHome.SetActive(false);
        // In portrait the canvas scaler gets a 750 by 1334 reference resolution matched on width
        // (0), before the rotation below.
        if (Screen.orientation == ScreenOrientation.Portrait)
        {
            FullScreen.instance.mCanvasScaler.GetComponent<CanvasScaler>().referenceResolution = new Vector2(750, 1334);
            FullScreen.instance.mCanvasScaler.GetComponent<CanvasScaler>().matchWidthOrHeight = 0;
        }

        HomeManager.instance.BGRepeat.SetActive(false);
        HomeManager.instance.Bird.SetActive(true);
        // The bird starts at PointCheckBot, has its rotation reset at once (duration 0) and glides
        // to its parent's origin in 0.65 s; the 0.75 s wait lets that move finish.
        HomeManager.instance.Bird.transform.position = HomeManager.instance.PointCheckBot.position;
        HomeManager.instance.Bird.transform.DOLocalRotate(Vector3.zero, 0);
        HomeManager.instance.Bird.transform.DOLocalMove(Vector3.zero, 0.65f);
        yield return new WaitForSeconds(0.75f);
        // Turns the bird 90 degrees clockwise in 0.2 s, and only then starts a 0.35 s move to
        // PointCheckRight's local position.
        HomeManager.instance.Bird.transform.DOLocalRotate(new Vector3(0, 0, -90), 0.2f).OnComplete(() =>
        {
            HomeManager.instance.Bird.transform.DOLocalMove(HomeManager.instance.PointCheckRight.localPosition, 0.35f);
        });
        yield return new WaitForSeconds(0.5f);
        HomeManager.instance.Bird.SetActive(false);
        yield return new WaitForSeconds(0.05f);
        FullScreen.instance.ShowLandScapeLeft(true);
        // Unless the test flag is set, waits until the device reports LandscapeLeft, then another
        // 0.6 s before the background is laid out.
        if (!HomeManager.instance.isTestQuayManHinh)
        {
            yield return new WaitUntil(() => Screen.orientation == ScreenOrientation.LandscapeLeft);
        }
        yield return new WaitForSeconds(0.6f);

        HomeManager.instance.BGRepeat.SetActive(true);
        // ScreenSize runs only after the background is active again and the screen is landscape.
        BackGroundRepeat.instance.ScreenSize();

        HomeManager.instance.Loadding2.SetActive(true);
        // Level 24 is used when no LevelId is stored; a missing profile id or token is sent as -1
        // or as an empty string.
        HomeManager.idLevel = PlayerPrefs.GetInt("LevelId", 24);
        HomeManager.instance.CheckUserInfomationExist();
        StartCoroutine(APIRequest.instance.ApiProfileUser(PlayerPrefs.GetInt(DataInfo.KEY_PROFILE_ID, -1).ToString(), PlayerPrefs.GetString(DataInfo.KEY_TOKEN, ""), CallbackApiProfileUser));
    }

    public void CallbackApiProfileUser(bool callback)
    {

        if (callback == true)
        {
            PanelHome.SetActive(true);
            if (APIRequest.instance.profileUser.data != null)
            {
                // If the profile has data but no entry for this level, both totals keep their
                // earlier values.
                if (APIRequest.instance.profileUser.data.levelInfos.ContainsKey(HomeManager.idLevel.ToString()))
                {
                    HomeManager.instance.totalWordLearned = APIRequest.instance.profileUser.data.levelInfos[HomeManager.idLevel.ToString()].totalWordLearned;
                    HomeManager.instance.totalSentenceLearned = APIRequest.instance.profileUser.data.profileStatistical.totalSentenceLearned;
                }
            }
            else
            {
                HomeManager.instance.totalWordLearned = 0;
                HomeManager.instance.totalSentenceLearned = 0;
            }
            // The map may be built before the profile comes: its finished lessons are filled now.
            StartCoroutine(HomeManager.instance.FillTotalsFromProfile());
            int lessonFinished = 0;
            if (APIRequest.instance.profileUser.data != null && APIRequest.instance.profileUser.data.levelInfos.ContainsKey(HomeManager.idLevel.ToString()))
            {
                lessonFinished = APIRequest.instance.profileUser.data.levelInfos[HomeManager.idLevel.ToString()].lessonFinished.Count;
            }
            // Only users with no VIP days get reminders, chosen by the lessons finished in the
            // current level: 2 gives study reminders, 3 gives purchase reminders.
            if (DemoSendNotify.instance != null && APIRequest.instance.userInfo.info.days_vip <= 0)
            {
                if (lessonFinished < 3)
                    DemoSendNotify.instance.ClickSendStudyReminder();
                else
                    DemoSendNotify.instance.ClickSendBuyPackReminder();
            }
            // A profile that has finished no lesson yet is shown the intro.
            if (APIRequest.instance.profileUser.data == null || APIRequest.instance.profileUser.data.profileStatistical.lessonFinished.Count == 0)
            {
                Instantiate(HomeManager.instance.IntroPrefab, HomeManager.instance.canvas2.transform);
            }
            // ActionNotify runs after the intro check on every successful load.
            HomeManager.instance.ActionNotify();
        }
        else
        {
            // The popup's own Button is disabled, so only the relabelled button on its third child
            // responds.
            GameObject pPopUp = Instantiate(HomeManager.instance.PanelPopUpPanelThongBao, HomeManager.instance.canvas2.transform);
            pPopUp.GetComponent<PanelPopUpThongBaoUnLock>().popUp1.SetActive(true);
            pPopUp.GetComponent<Button>().enabled = false;
            pPopUp.GetComponent<PanelPopUpThongBaoUnLock>().textPopUp1.text = "Mất kết nối vui lòng thử lại sau";
            pPopUp.GetComponent<PanelPopUpThongBaoUnLock>().popUp1.transform.GetChild(2).gameObject.SetActive(true);

            pPopUp.GetComponent<PanelPopUpThongBaoUnLock>().popUp1.transform.GetChild(2).GetChild(0).GetComponent<Text>().text = "Thoát";
            pPopUp.GetComponent<PanelPopUpThongBaoUnLock>().popUp1.transform.GetChild(2).GetComponent<Button>().onClick.AddListener(() =>
            {
                RetryConnect(pPopUp);
            });
        }
    }
    public void RetryConnect(GameObject obj)
    {
        // Application.Quit does nothing in the Unity editor, so there the log line is the only
        // visible effect.
        Application.Quit();
        Debug.Log("QUIT APP");
    }
}
