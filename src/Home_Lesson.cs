/*
 * Drives one lesson node on the roadmap screen: FillStar looks up this lesson's stored score in
 * HomeManager.dicTotalLesson, marks the node as played, shows one to three stars and caches the
 * score in scoreLesson. OnClickLesson then uses that cached score, HomeManager's static vipDay and
 * checkParentGate flags, and PlayerPrefs dates to decide between requesting the lesson's parts
 * through CallApiListPart and showing a popup. GioiHanViecHoc handles lessons without a score and
 * is gated on a PlayerPrefs count. scoreLesson stays 0 until FillStar finds a score, and a zero
 * score always sends clicks down the unscored paths.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class Home_Lesson : MonoBehaviour
{
    public Image imgLesson;
    public Text nameLesson;
    public Text DesLesson;
    public int idLesson;
    public int idLevel;
    public int idUnit;
    /// <summary>
    /// Prefab instantiated for every popup shown here; its PanelPopUpThongBaoUnLock component
    /// exposes popUp1 and popUp2, and each branch activates one of them.
    /// </summary>
    public GameObject PanelPopUpPanelThongBao;
    /// <summary>
    /// FillStar shows child 0 and hides child 1 once a score exists.
    /// </summary>
    public GameObject LockAndStar;
    /// <summary>
    /// The first three children are the stars; FillStar turns on one, two or three of them.
    /// </summary>
    public GameObject StarEnable;
    /// <summary>
    /// Built from the level, unit and lesson ids as concatenated decimal strings, e.g. level 2,
    /// unit 5, lesson 13 gives "2513".
    /// </summary>
    public string keyLesson;
    /// <summary>
    /// Optional; when set, its StickerDetail.urlImg is copied to HomeManager.urlSticker before
    /// parts load, and an empty string is copied when it is null.
    /// </summary>
    public GameObject Sticker;
    public float scoreLesson;
    /// <summary>
    /// Optional; hidden once the lesson has a score or is opened.
    /// </summary>
    public GameObject banTayHuongDan;
    public string lesson_code;

    /// <summary>
    /// Position on the roadmap: 7 or more starts the TimeStartUnlock date, and exactly 4 triggers
    /// the TimeUnlockUnitTraial wait for unscored lessons.
    /// </summary>
    public int indexLesson;
    // Start is called before the first frame update
    void Start()
    {
        // The container's first child (its path line) is hidden only when this lesson's container
        // is the last sibling. For example, the 3rd of 3 containers hides it and the 1st shows it.
        if (gameObject.transform.parent.GetSiblingIndex() + 1 == gameObject.transform.parent.parent.childCount)
        {
            gameObject.transform.parent.GetChild(0).gameObject.SetActive(false);
        }
        else
        {
            gameObject.transform.parent.GetChild(0).gameObject.SetActive(true);
        }


    }
    /// <summary>
    /// When dicTotalLesson has no entry for the key nothing changes, so the node keeps its prefab
    /// look and scoreLesson keeps its previous value.
    /// </summary>
    public void FillStar()
    {
        // Rebuilt on every call so the key matches whatever ids were assigned before FillStar
        // runs.
        keyLesson = idLevel.ToString() + idUnit.ToString() + idLesson.ToString();
        if (HomeManager.instance.dicTotalLesson.ContainsKey(keyLesson))
        {
            if (banTayHuongDan != null)
            {
                banTayHuongDan.SetActive(false);
            }
   
            LockAndStar.SetActive(true);
            LockAndStar.transform.GetChild(0).gameObject.SetActive(true);
            LockAndStar.transform.GetChild(1).gameObject.SetActive(false);
            // Both texts switch to the same fixed dark color for played lessons.
            nameLesson.color = new Color32(53, 74, 84, 255);
            DesLesson.color = new Color32(53, 74, 84, 255);
            if (Sticker != null)
            {
                Sticker.transform.GetChild(0).gameObject.SetActive(false);
            }

            // Score tiers: up to 30 gives one star, above 30 and below 80 gives two, 80 or more
            // gives three; e.g. "30" gives one, "30.5" two, "80" three. Each star is set on or off
            // explicitly so the count is right even if the node showed another tier before.
            if (float.Parse(HomeManager.instance.dicTotalLesson[keyLesson]) <= 30)
            {
                StarEnable.transform.GetChild(0).gameObject.SetActive(true);
                StarEnable.transform.GetChild(1).gameObject.SetActive(false);
                StarEnable.transform.GetChild(2).gameObject.SetActive(false);
            }
            else if (float.Parse(HomeManager.instance.dicTotalLesson[keyLesson]) > 30 && float.Parse(HomeManager.instance.dicTotalLesson[keyLesson]) < 80)
            {
                StarEnable.transform.GetChild(0).gameObject.SetActive(true);
                StarEnable.transform.GetChild(1).gameObject.SetActive(true);
                StarEnable.transform.GetChild(2).gameObject.SetActive(false);
            }
            else
            {
                StarEnable.transform.GetChild(0).gameObject.SetActive(true);
                StarEnable.transform.GetChild(1).gameObject.SetActive(true);
                StarEnable.transform.GetChild(2).gameObject.SetActive(true);
            }
            // This cached score is what OnClickLesson branches on.
            scoreLesson = float.Parse(HomeManager.instance.dicTotalLesson[keyLesson]);
        }
     
    }
    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// With vipDay above 0 or checkParentGate set, a nonzero score loads parts; a zero score goes
    /// to GioiHanViecHoc under vip and to OnClickInfoParent(10) under the gate. Without either,
    /// lesson index 4 with a zero score first waits a day after TimeUnlockUnitTraial.
    /// </summary>
    public void OnClickLesson()
    {
        // Only the calendar date is kept, so the stored string carries midnight.
        DateTime timeNow = DateTime.Now.Date;
        if (indexLesson >= 7)
        {
            // Written once: the first click on a lesson at index 7 or later records today, and
            // later clicks leave it as long as it is non-empty.
            if (PlayerPrefs.GetString("TimeStartUnlock", "") == "")
            {
                PlayerPrefs.SetString("TimeStartUnlock", timeNow.ToString());
            }
        }
        // The statics are written before any branch, so even the popup paths leave HomeManager
        // pointing at this lesson.
        HomeManager.indexMoveBackPart = indexLesson;
        HomeManager.idLevel = idLevel;
        HomeManager.idLesson = idLesson;
        HomeManager.idUnit = idUnit;

        SoundManager.instance.PlayFxSound("roadmap_onclick");
        if (HomeManager.vipDay > 0)
        {
            if (scoreLesson != 0)
            {
                // The loading overlay is shown before the request, and CallbackListPart is passed
                // as the handler for its result.
                HomeManager.instance.Loadding1.SetActive(true);
                if (banTayHuongDan != null) banTayHuongDan.SetActive(false);


                if (Sticker != null)
                {
                    HomeManager.instance.urlSticker = Sticker.GetComponent<StickerDetail>().urlImg;
                }
                else
                {
                    HomeManager.instance.urlSticker = "";
                }
                HomeManager.instance.CallApiListPart(idLesson, HomeManager.instance.CallbackListPart);

            }
            else
            {
                GioiHanViecHoc();
            }

        }
        else 
        {
            if (HomeManager.checkParentGate)
            {
                if (scoreLesson == 0)
                {
                    HomeManager.instance.OnClickInfoParent(10);
                }
                else
                {
                    if (scoreLesson != 0)
                    {
                        HomeManager.instance.Loadding1.SetActive(true);
                        if (banTayHuongDan != null) banTayHuongDan.SetActive(false);
                        if (Sticker != null)
                        {
                            HomeManager.instance.urlSticker = Sticker.GetComponent<StickerDetail>().urlImg;
                        }
                        else
                        {
                            HomeManager.instance.urlSticker = "";
                        }
                        HomeManager.instance.CallApiListPart(idLesson, HomeManager.instance.CallbackListPart);

                    }
                    else
                    {
                        GioiHanViecHoc();
                    }

                }

            }
            else
            {
                // Day gap counts whole days between dates: a value stored today gives 0 and shows
                // popUp2; one stored yesterday gives 1, clears the key and falls through to the
                // normal score check.
                if (indexLesson == 4 && scoreLesson == 0 && PlayerPrefs.GetString("TimeUnlockUnitTraial") != "")
                {
                    DateTime timeNow2 = DateTime.Now.Date;
                    DateTime timeUnlockUnittTraial = Convert.ToDateTime(PlayerPrefs.GetString("TimeUnlockUnitTraial"));

                    TimeSpan ts = timeNow2 - timeUnlockUnittTraial;
                    int days = ts.Days;
                    if (days < 1)
                    {
                        // Parented to canvas2 so the popup sits on that canvas.
                        GameObject panelPopUpPanelThongBao = Instantiate(PanelPopUpPanelThongBao, HomeManager.instance.canvas2.transform);
                        panelPopUpPanelThongBao.GetComponent<PanelPopUpThongBaoUnLock>().popUp2.SetActive(true);
                        SoundManager.instance.StopfxMusic();
                        SoundManager.instance.PlayFxSound("BoMeCungConMoKhoaBaiHoc");
                    }
                    else
                    {
                        // With the key cleared, later clicks skip this wait entirely.
                        PlayerPrefs.SetString("TimeUnlockUnitTraial", "");
                        if (scoreLesson != 0)
                        {
                            HomeManager.instance.Loadding1.SetActive(true);
                            if (banTayHuongDan != null) banTayHuongDan.SetActive(false);
                            if (Sticker != null)
                            {
                                HomeManager.instance.urlSticker = Sticker.GetComponent<StickerDetail>().urlImg;
                            }
                            else
                            {
                                HomeManager.instance.urlSticker = "";
                            }
                            HomeManager.instance.CallApiListPart(idLesson, HomeManager.instance.CallbackListPart);

                        }
                        else
                        {
                            GioiHanViecHoc();
                        }
                    }



                }
                else
                {

                    if (scoreLesson != 0)
                    {
                        HomeManager.instance.Loadding1.SetActive(true);
                        if (banTayHuongDan != null) banTayHuongDan.SetActive(false);
                        if (Sticker != null)
                        {
                            HomeManager.instance.urlSticker = Sticker.GetComponent<StickerDetail>().urlImg;
                        }
                        else
                        {
                            HomeManager.instance.urlSticker = "";
                        }
                        HomeManager.instance.CallApiListPart(idLesson, HomeManager.instance.CallbackListPart);

                    }
                    else
                    {
                        GioiHanViecHoc();
                    }
                }
            }
       
            
        }
    }
    /// <summary>
    /// When TongSoNgayUnLock is below 5 it shows popUp1 with HomeManager's
    /// textUnLockUnitHocTrongTuan and may schedule a reminder; otherwise the lesson loads. A
    /// missing key reads as the default 100, so the lesson loads.
    /// </summary>
    public void GioiHanViecHoc()
    {
        if (PlayerPrefs.GetInt("TongSoNgayUnLock", 100) < 5)
        {
            GameObject panelPopUpPanelThongBao = Instantiate(PanelPopUpPanelThongBao, HomeManager.instance.transform);
            panelPopUpPanelThongBao.GetComponent<PanelPopUpThongBaoUnLock>().popUp1.SetActive(true);
            panelPopUpPanelThongBao.GetComponent<PanelPopUpThongBaoUnLock>().textPopUp1.text = HomeManager.instance.textUnLockUnitHocTrongTuan;
            SoundManager.instance.StopfxMusic();
            SoundManager.instance.PlayFxSound("ConHocNhanhQuaRoi");
            // The reminder is only requested when a DemoSendNotify instance exists.
            if (DemoSendNotify.instance != null)
            {
                SendNotifyStudyUnlock();
            }
        }
        else
        {
            SoundManager.instance.PlayFxSound("roadmap_onclick");
            // The ids are written again so this load path is complete even when the method is
            // called on its own.
            HomeManager.idLevel = idLevel;
            HomeManager.idLesson = idLesson;
            HomeManager.idUnit = idUnit;
            HomeManager.instance.Loadding1.SetActive(true);
            if (Sticker != null)
            {
                HomeManager.instance.urlSticker = Sticker.GetComponent<StickerDetail>().urlImg;
            }
            else
            {
                HomeManager.instance.urlSticker = "";
            }
            HomeManager.instance.CallApiListPart(idLesson, HomeManager.instance.CallbackListPart);

        }
      

    }

    /// <summary>
    /// Shows a popup chosen by checkVipDay, popUp1 with one sound when true and popUp2 with another
    /// otherwise; nothing is loaded.
    /// </summary>
    public void OnClickLessonUnLock()
    {
        if (HomeManager.instance.checkVipDay == true)
        {
            GameObject panelPopUpPanelThongBao = Instantiate(PanelPopUpPanelThongBao, HomeManager.instance.canvas2.transform);
            panelPopUpPanelThongBao.GetComponent<PanelPopUpThongBaoUnLock>().popUp1.SetActive(true);
            SoundManager.instance.StopfxMusic();
            SoundManager.instance.PlayFxSound("ConChiHocDuocBaiNay");
        }
        else
        {
            GameObject panelPopUpPanelThongBao = Instantiate(PanelPopUpPanelThongBao, HomeManager.instance.canvas2.transform);
            panelPopUpPanelThongBao.GetComponent<PanelPopUpThongBaoUnLock>().popUp2.SetActive(true);
            SoundManager.instance.StopfxMusic();
            SoundManager.instance.PlayFxSound("BoMeCungConMoKhoaBaiHoc");
        }

    }

    /// <summary>
    /// Sends only while SendNotiStudyUnlock is not 1; an unset key reads as 0, so it sends. Nothing
    /// in this class writes that flag.
    /// </summary>
    void SendNotifyStudyUnlock()
    {
        if (PlayerPrefs.GetInt("SendNotiStudyUnlock", default(int)) != 1)
        {
            DemoSendNotify.instance.SendStudyReminderAfterLock();
        }
    }
}
