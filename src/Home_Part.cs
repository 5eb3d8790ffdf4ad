/*
 * Drives one part node inside a lesson. On Start and OnEnable it looks up the part's score, first
 * in the user profile's levelInfos and then in HomeManager.dicTotalPart, marks the node complete,
 * makes its button interactable and lights one to three stars. A click goes through OnclickPart,
 * which checks speech recognition permission before LoadBaiHoc. LoadBaiHoc applies the daily
 * free-user limit kept in PlayerPrefs, and VaoHoc starts the part: it clears cached videos when
 * the part changes, records the start time and analytics, and requests the part's games. The
 * level, unit and lesson ids come from HomeManager statics, so those must be current before nodes
 * are enabled.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using KKSpeech;
using System.IO;

public class Home_Part : MonoBehaviour
{
    public Text Name;
    public Text textNumber;
    public Image imgPart;
    public Image BgPart;

    public Image imgLevel;
    public int idPart;
    public GameObject PanelPopUpPanelThongBao;
    public GameObject GachNgang;
    /// <summary>
    /// Child 1 is the star group, and its three children are lit by score tier.
    /// </summary>
    public GameObject Star;
    /// <summary>
    /// Hidden only when the profile shows this part as scored.
    /// </summary>
    public GameObject PartVisible;
    /// <summary>
    /// Set only from dicTotalPart; profile points do not change it.
    /// </summary>
    public float scorePart;
    /// <summary>
    /// Concatenated decimal ids, e.g. level 1, unit 2, lesson 3, part 4 gives "1234".
    /// </summary>
    string keyPart;
    /// <summary>
    /// Its active state is what LoadBaiHoc reads to treat the part as already done.
    /// </summary>
    public GameObject ImgComplete;
    /// <summary>
    /// Destroyed once the part starts.
    /// </summary>
    public GameObject banTayHuongDan;
    /// <summary>
    /// Compared with HomeManager.part_Code to detect a switch to a different part.
    /// </summary>
    public string partCode;
    public GameObject MuiTen;
    public Button btnPart;
    // Start is called before the first frame update
    void Start()
    {
 
        // The profile pass only turns stars on, and the dictionary pass below sets all three
        // explicitly, so when both hold a score the dictionary's tier is what shows. Tiers match
        // the lesson node: up to 30 gives one star, above 30 and below 80 gives two, 80 or more
        // gives three.
        if (APIRequest.instance.profileUser.data != null)
        {
            if (APIRequest.instance.profileUser.data.levelInfos.ContainsKey(HomeManager.idLevel.ToString()))
            {
                if (APIRequest.instance.profileUser.data.levelInfos[HomeManager.idLevel.ToString()].partPoints.ContainsKey(idPart.ToString()))
                {
                    ImgComplete.SetActive(true);
                    Star.transform.GetChild(1).gameObject.SetActive(true);
                    PartVisible.SetActive(false);
                    // Child 2 of this node holds the part button, which becomes interactable once
                    // a score is found.
                    base.gameObject.transform.GetChild(2).GetComponent<Button>().interactable = true;
                    if (APIRequest.instance.profileUser.data.levelInfos[HomeManager.idLevel.ToString()].partPoints[idPart.ToString()] <= 30)
                    {
                        Star.transform.GetChild(1).GetChild(0).gameObject.SetActive(true);
                    }
                    else if (APIRequest.instance.profileUser.data.levelInfos[HomeManager.idLevel.ToString()].partPoints[idPart.ToString()] > 30 && APIRequest.instance.profileUser.data.levelInfos[HomeManager.idLevel.ToString()].partPoints[idPart.ToString()] < 80)
                    {

                        Star.transform.GetChild(1).GetChild(0).gameObject.SetActive(true);
                        Star.transform.GetChild(1).GetChild(1).gameObject.SetActive(true);
                    }
                    else
                    {
                        Star.transform.GetChild(1).GetChild(0).gameObject.SetActive(true);
                        Star.transform.GetChild(1).GetChild(1).gameObject.SetActive(true);
                        Star.transform.GetChild(1).GetChild(2).gameObject.SetActive(true);

                    }
                }
            }
        }
        // Same key form as in OnEnable; it reads the HomeManager statics as they are at this
        // moment.
        keyPart = HomeManager.idLevel.ToString() + HomeManager.idUnit.ToString() + HomeManager.idLesson.ToString() + idPart.ToString();
        if (HomeManager.instance.dicTotalPart.ContainsKey(keyPart))
        {
            ImgComplete.SetActive(true);
            Star.transform.GetChild(1).gameObject.SetActive(true);

            base.gameObject.transform.GetChild(2).GetComponent<Button>().interactable = true;
            if (float.Parse(HomeManager.instance.dicTotalPart[keyPart]) <= 30)
            {
                Star.transform.GetChild(1).GetChild(0).gameObject.SetActive(true);
                Star.transform.GetChild(1).GetChild(1).gameObject.SetActive(false);
                Star.transform.GetChild(1).GetChild(2).gameObject.SetActive(false);
            }
            else if (float.Parse(HomeManager.instance.dicTotalPart[keyPart]) > 30 && float.Parse(HomeManager.instance.dicTotalPart[keyPart]) < 80)
            {

                Star.transform.GetChild(1).GetChild(0).gameObject.SetActive(true);
                Star.transform.GetChild(1).GetChild(1).gameObject.SetActive(true);
                Star.transform.GetChild(1).GetChild(2).gameObject.SetActive(false);
            }
            else
            {
                Star.transform.GetChild(1).GetChild(0).gameObject.SetActive(true);
                Star.transform.GetChild(1).GetChild(1).gameObject.SetActive(true);
                Star.transform.GetChild(1).GetChild(2).gameObject.SetActive(true);


            }
            scorePart = float.Parse(HomeManager.instance.dicTotalPart[keyPart]);
        }

    
    }
    /// <summary>
    /// On first activation Unity runs this before Start, which then repeats the lookup. Each later
    /// re-enable refreshes the stars, so a score added to dicTotalPart while the panel was hidden
    /// shows on return.
    /// </summary>
    private void OnEnable()
    {
        keyPart = HomeManager.idLevel.ToString() + HomeManager.idUnit.ToString() + HomeManager.idLesson.ToString() + idPart.ToString();
      
        if (HomeManager.instance.dicTotalPart.ContainsKey(keyPart))
        {
            ImgComplete.SetActive(true);
            Star.transform.GetChild(1).gameObject.SetActive(true);
            base.gameObject.transform.GetChild(2).GetComponent<Button>().interactable = true;
            if (float.Parse(HomeManager.instance.dicTotalPart[keyPart]) <= 30)
            {
                Star.transform.GetChild(1).GetChild(0).gameObject.SetActive(true);
                Star.transform.GetChild(1).GetChild(1).gameObject.SetActive(false);
                Star.transform.GetChild(1).GetChild(2).gameObject.SetActive(false);
            }
            else if (float.Parse(HomeManager.instance.dicTotalPart[keyPart]) > 30 && float.Parse(HomeManager.instance.dicTotalPart[keyPart]) < 80)
            {

                Star.transform.GetChild(1).GetChild(0).gameObject.SetActive(true);
                Star.transform.GetChild(1).GetChild(1).gameObject.SetActive(true);
                Star.transform.GetChild(1).GetChild(2).gameObject.SetActive(false);
            }
            else
            {
                Star.transform.GetChild(1).GetChild(0).gameObject.SetActive(true);
                Star.transform.GetChild(1).GetChild(1).gameObject.SetActive(true);
                Star.transform.GetChild(1).GetChild(2).gameObject.SetActive(true);

            }
            scorePart = float.Parse(HomeManager.instance.dicTotalPart[keyPart]);
            Debug.Log("ScorePart" + scorePart);
        }
    }
    // Update is called once per frame
    void Update()
    {
      
    }

    /// <summary>
    /// Registered by OnclickPart. On Denied it opens the microphone permission popup under
    /// PanelPart, and the buttons at children 2 and 3 of its first child both only destroy it.
    /// Other statuses do nothing here, so the part is not started from this callback.
    /// </summary>
    public void OnAuthorizationStatusFetched(AuthorizationStatus status)
    {
        if (status == AuthorizationStatus.Denied)
        {
            Debug.Log("nguoi dung tu choi quyen truy cap");
            //NGUOI DUNG DA TUNG TU CHOI TRUOC DO 
            GameObject popupQuyen = Instantiate(HomeManager.instance.popupQuyenTruyCapMicro, HomeManager.instance.PanelPart.transform);
            // Listeners the prefab carried are removed before the close handlers are added.
            popupQuyen.transform.GetChild(0).GetChild(2).gameObject.GetComponent<Button>().onClick.RemoveAllListeners();
            popupQuyen.transform.GetChild(0).GetChild(3).gameObject.GetComponent<Button>().onClick.RemoveAllListeners();

            popupQuyen.transform.GetChild(0).GetChild(2).gameObject.GetComponent<Button>().onClick.AddListener(() =>
            {
                Destroy(popupQuyen);
            });
            popupQuyen.transform.GetChild(0).GetChild(3).gameObject.GetComponent<Button>().onClick.AddListener(() =>
            {
                Destroy(popupQuyen);
            });

        }
    }

    /// <summary>
    /// Builds an Android intent for this app's application details settings screen, using the
    /// package name from Unity's current activity, and starts it. The using blocks release the Java
    /// references, and the code only runs on Android.
    /// </summary>
    void OpenAPPLICATION_DETAILS_SETTINGS()
    {
        using (AndroidJavaClass unityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        using (AndroidJavaObject currentActivity = unityClass.GetStatic<AndroidJavaObject>("currentActivity"))
        {
            string PackageName = currentActivity.Call<string>("getPackageName");
            using (AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri"))
            using (AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("fromParts", "package", PackageName, null))
            using (AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent", "android.settings.APPLICATION_DETAILS_SETTINGS", uriObject))
            {
                intentObject.Call<AndroidJavaObject>("addCategory", "android.intent.category.DEFAULT");
                intentObject.Call<AndroidJavaObject>("setFlags", 0x10000000);
                currentActivity.Call("startActivity", intentObject);
            }

        }
    }
    /// <summary>
    /// CheckQuyen is read into firstCheckPermission. Any status other than Denied loads the part.
    /// Denied with the flag at 0 loads it anyway. Otherwise, if a recognizer exists, access is
    /// requested again and nothing loads; with no recognizer on the device nothing happens.
    /// </summary>
    public void OnclickPart()
    {
        #region ______________KIEM TRA QUYEN_________________________________
        HomeManager.firstCheckPermission = PlayerPrefs.GetInt("CheckQuyen");
        AuthorizationStatus Status = SpeechRecognizer.GetAuthorizationStatus();
        Debug.Log("_Status: " + Status);
        if (Status == AuthorizationStatus.Denied)
        {
            Debug.Log("da vao trong SpeechRecognizer");
            if (HomeManager.firstCheckPermission == 0)
            {
                LoadBaiHoc();
            }
            else
            {
                if (SpeechRecognizer.ExistsOnDevice())
                {
                    SpeechRecognizerListener listener = FindObjectOfType<SpeechRecognizerListener>();
                    // Clearing first keeps repeated clicks from stacking duplicate callbacks.
                    listener.onAuthorizationStatusFetched.RemoveAllListeners();
                    listener.onAuthorizationStatusFetched.AddListener(OnAuthorizationStatusFetched);
                    SpeechRecognizer.RequestAccess();
                }
            }
        }
        else
        {
            LoadBaiHoc();
        }
        #endregion
    }
    /// <summary>
    /// Vip users always go straight to VaoHoc. For free users, a completed part replays with no
    /// limit through the same steps VaoHoc takes. A new part is checked against TimeUnlockPart and
    /// IndexPartMax: on the same day, a count below 2 starts it and otherwise PanelPopUpUserFree
    /// opens; a day or more later both keys are reset and it starts; an empty date starts it.
    /// </summary>
    void LoadBaiHoc()
    {
        // A new last part finishes the lesson and unlocks the next one: the lesson report counts it.
        HomeManager.instance.isStartParUnlockNew = !ImgComplete.activeSelf && transform.GetSiblingIndex() == APIRequest.instance.dataPart.data.Count - 1;

        if (HomeManager.vipDay > 0)
        {
            if (ImgComplete.activeSelf == true)
            {
                HomeManager.instance.isStartPartNew = false;
            }
            else
            {
                HomeManager.instance.isStartPartNew = true;
            }
            VaoHoc();

        }
        else 
        {
            // Completed parts skip the daily limit.
            if (ImgComplete.activeSelf == true)
            {
                HomeManager.instance.isStartPartNew = false;
                if (partCode != HomeManager.instance.part_Code)
                {
                    DirectoryInfo direInfo = new DirectoryInfo(Application.persistentDataPath + "/VideoGame");
                    if (direInfo.Exists)
                    {
                        direInfo.Delete(true);
                    }

                    HomeManager.instance.keyLoadVideo.Clear();
                }
                System.DateTime epochStart = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
                double curTime = (System.DateTime.UtcNow - epochStart).TotalMilliseconds;
                AgeCalculator.begin = curTime;
                SoundManager.instance.PlayFxSound("roadmap_onclick");
                HomeManager.idPart = idPart;
                HomeManager.instance.part_Code = partCode;
                Resources.UnloadUnusedAssets();
                Caching.ClearCache();
                UsingFirebaseAnalytic.instance.PartStart(HomeManager.instance.part_Code);
                HomeManager.instance.isClickPart = true;
                HomeManager.instance.indexPart = gameObject.transform.GetSiblingIndex();
                HomeManager.instance.Loadding1.SetActive(true);
                HomeManager.instance.CallApiListGame(idPart, HomeManager.instance.CallbackListGame);
                if (banTayHuongDan != null)
                {
                    Destroy(banTayHuongDan);
                }
            }
            else
            {
                HomeManager.instance.isStartPartNew = true;
                // Nothing in this class sets TimeUnlockPart or raises IndexPartMax; they are only
                // read and reset here.
                if (PlayerPrefs.GetString("TimeUnlockPart", "") != "")
                {
                    DateTime dateTime = Convert.ToDateTime(PlayerPrefs.GetString("TimeUnlockPart", ""));
                    DateTime dateNow = System.DateTime.Now.Date;
                    TimeSpan ts = dateNow - dateTime;
                    int days = ts.Days;
                    Debug.Log(days);
                    if (days < 1)
                    {
                        // E.g. IndexPartMax 1 today starts the part, and 2 opens the free-user
                        // popup.
                        if (PlayerPrefs.GetInt("IndexPartMax", 0) < 2)
                        {
                            VaoHoc();
                        }
                        else
                        {
                            Instantiate(HomeManager.instance.PanelPopUpUserFree, HomeManager.instance.canvas2.transform);
                        }
                  
                    }
                    else
                    {
                        PlayerPrefs.SetString("TimeUnlockPart", "");
                        PlayerPrefs.SetInt("IndexPartMax", 0);
                        VaoHoc();
                    }
                }
                else
                {
                    VaoHoc();
                }
            }
        }
     
    }
    /// <summary>
    /// Applies the same daily limit as LoadBaiHoc without the permission check and without touching
    /// isStartPartNew or isStartParUnlockNew. Here the popup opens only when IndexPartMax is
    /// exactly 2.
    /// </summary>
    public void AutoNextPart()
    {
        if (HomeManager.vipDay > 0)
        {
            VaoHoc();
        }
        else
        {
            if (PlayerPrefs.GetString("TimeUnlockPart", "") != "")
            {
                DateTime dateTime = Convert.ToDateTime(PlayerPrefs.GetString("TimeUnlockPart", ""));
                DateTime dateNow = System.DateTime.Now.Date;
                TimeSpan ts = dateNow - dateTime;
                int days = ts.Days;
                Debug.Log(days);
                if (days < 1)
                {
                    if (PlayerPrefs.GetInt("IndexPartMax", 0) == 2)
                    {
                        Instantiate(HomeManager.instance.PanelPopUpUserFree, HomeManager.instance.canvas2.transform);
                    }
                    else
                    {
                        VaoHoc();
                    }
                }
                else
                {
                    PlayerPrefs.SetString("TimeUnlockPart", "");
                    PlayerPrefs.SetInt("IndexPartMax", 0);
                    VaoHoc();
                }
            }
            else
            {
                VaoHoc();
            }
        }
       
    }
    /// <summary>
    /// Starts the part with no checks; every gated path ends here.
    /// </summary>
    public void VaoHoc()
    {
        // Switching to a different part deletes the VideoGame folder under persistentDataPath and
        // clears keyLoadVideo. Replaying the same part keeps the cached videos.
        if (partCode != HomeManager.instance.part_Code)
        {
            DirectoryInfo direInfo = new DirectoryInfo(Application.persistentDataPath + "/VideoGame");
            if (direInfo.Exists)
            {
                direInfo.Delete(true);
            }
            HomeManager.instance.keyLoadVideo.Clear();

        }
        // AgeCalculator.begin gets the current UTC time in milliseconds since the Unix epoch.
        System.DateTime epochStart = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
        double curTime = (System.DateTime.UtcNow - epochStart).TotalMilliseconds;
        AgeCalculator.begin = curTime;
        SoundManager.instance.PlayFxSound("roadmap_onclick");
        HomeManager.idPart = idPart;
        HomeManager.instance.part_Code = partCode;
        // Unused assets are unloaded and Unity's asset bundle cache is cleared before the new
        // part's data loads.
        Resources.UnloadUnusedAssets();
        Caching.ClearCache();
        // part_Code is assigned just before this call, so PartStart receives this node's partCode.
        UsingFirebaseAnalytic.instance.PartStart(HomeManager.instance.part_Code);
        HomeManager.instance.isClickPart = true;
        // The sibling index records this node's position among the part nodes.
        HomeManager.instance.indexPart = gameObject.transform.GetSiblingIndex();
        HomeManager.instance.Loadding1.SetActive(true);
        HomeManager.instance.CallApiListGame(idPart, HomeManager.instance.CallbackListGame);
        if (banTayHuongDan != null)
        {
            Destroy(banTayHuongDan);
        }
    }
    /// <summary>
    /// Shows the notice popup under HomeManager, stops the effect music and plays a sound; no state
    /// changes.
    /// </summary>
    public void OnClickBtnPartVisible()
    {
        Instantiate(PanelPopUpPanelThongBao, HomeManager.instance.transform);
        SoundManager.instance.StopfxMusic();
        SoundManager.instance.PlayFxSound("ConChiHocDuocBaiNay");
    }
   
}
