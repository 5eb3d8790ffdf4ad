using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The Home scene's manager. It holds the current selection and the local totals, builds the
/// course map (units, lessons, parts) from the server's lists, starts a part's games, sends the
/// part's points, and opens Home's panels and popups.
/// </summary>
public class HomeManager : MonoBehaviour
{
    public static HomeManager instance;

    // The current selection: idLevel is the server's level id, level its one-based number.
    public static int idLevel;
    public static int idUnit;
    public static int idLesson;
    public static int idPart;
    public static int level;
    public static int vipDay;
    public static int firstCheckPermission;
    public static int indexMoveBackPart;
    public static bool checkParentGate;
    public static bool checkParentGateDone;

    public GameObject PanelHome;
    public GameObject PanelLevel;
    public GameObject PanelUnit;
    public GameObject PanelPart;
    public GameObject PanelSticker;
    public GameObject Loadding1;
    public GameObject Loadding2;
    public GameObject BGRepeat;
    public GameObject Bird;
    public GameObject canvas2;
    public Transform PointCheckBot;
    public Transform PointCheckRight;
    public Text NameLesson;
    public Text TextLevel;

    // The map: unit blocks with their lessons go into ContentUnit, part buttons into ContentPart.
    public Transform ContentUnit;
    public Transform ContentPart;
    public GameObject UnitPrefab;
    public GameObject LessonPrefab;
    public GameObject PartPrefab;

    public GameObject PanelPopUpPanelThongBao;
    public GameObject PanelPopUpUserFree;
    public GameObject popupQuyenTruyCapMicro;
    // The gameplay panel (tagged "PanelGamePlay", with PrepareSource), the lesson report, the
    // parent gate, the parent area, the full-screen offer, the package link, a part's star
    // rating, the won sticker, the intro and the rating panel.
    public GameObject GamePlayPrefab;
    public GameObject LessonReportPrefab;
    public GameObject ParentGatePrefab;
    public GameObject InfoParentPrefab;
    public GameObject PopUpFullPrefab;
    public GameObject GoiCuocPrefab;
    public GameObject StarRatingPartPrefab;
    public GameObject AddStickerPrefab;
    public GameObject IntroPrefab;
    public GameObject RateAppPrefab;

    // Addresses opened from the parent area and the report.
    public string linkGiaoVien = "https://kid.example/giao-vien";
    public string linkCauHoiThuongGap = "https://kid.example/cau-hoi-thuong-gap";
    public string hotline = "19000000";

    public List<GameObject> listLesson = new List<GameObject>();
    // Totals of this session's plays and of the server's profile, keyed by the ids run together
    // (level+unit+lesson[+part]).
    public Dictionary<string, string> dicTotalLesson = new Dictionary<string, string>();
    public Dictionary<string, string> dicTotalPart = new Dictionary<string, string>();
    public Dictionary<string, bool> keyLoadVideo = new Dictionary<string, bool>();
    public string urlSticker = "";
    public string part_Code = "";
    public string textUnLockUnitHocTrongTuan = "";
    public int indexStickerFake;
    public int indexPart;
    public int numberStarPartReport;
    public int totalWordLearned;
    public int totalSentenceLearned;
    public int lessonFinished;
    public float pointAvg;
    public float pointListen;
    public float pointSpeak;
    public float pointReads;
    public float pointWrite;
    public bool checkVipDay;
    public bool BuildTestGame;
    public bool boolTestGame;
    public bool isTestQuayManHinh;
    public bool isClickPart;
    public bool isClickPartReport;
    public bool isStartPartNew;
    public bool isStartParUnlockNew;
    public List<int> lessonFinishedInSession = new List<int>();

    private void Awake()
    {
        instance = this;
    }

    void Start()
    {
        TextLevel.text = PlayerPrefs.GetString("TextLevel", "1");
        level = int.Parse(TextLevel.text);

        // The weekly limit: from the first tap on a lesson at position 7 or later
        // (TimeStartUnlock), new lessons stay shut until 5 days have passed (GioiHanViecHoc).
        string timeStartUnlock = PlayerPrefs.GetString("TimeStartUnlock", "");
        if (timeStartUnlock != "")
        {
            int days = (DateTime.Now.Date - Convert.ToDateTime(timeStartUnlock)).Days;
            PlayerPrefs.SetInt("TongSoNgayUnLock", days);
            textUnLockUnitHocTrongTuan = "Con đã học hết bài của tuần này. Bài mới sẽ mở sau " + Math.Max(5 - days, 1) + " ngày nữa nhé!";
        }
    }

    /// <summary>
    /// Home needs the account that the splash screen's token check stored: without it the user
    /// goes back to FirstScene to sign in. With it, the VIP days are taken from the account and
    /// the map of the level Loadding has just chosen is requested.
    /// </summary>
    public void CheckUserInfomationExist()
    {
        if (APIRequest.instance.userInfo == null || APIRequest.instance.userInfo.info == null || APIRequest.instance.userInfo.info.id == 0)
        {
            SceneManager.LoadScene("FirstScene");
            return;
        }
        vipDay = APIRequest.instance.userInfo.info.days_vip;
        checkVipDay = vipDay > 0;
        CallApiListUnitAndLesson(idLevel, CallbackListUnitAndLesson);
        // The level list (dataHome): the lesson report reads the level's vocabulary from it.
        StartCoroutine(APIRequest.instance.ApiGetListLevel(PlayerPrefs.GetString("Gender", "0"), PlayerPrefs.GetString("Sub_UnSub", "0"), Application.platform.ToString(), isDone => { }));
    }

    /// <summary>
    /// The promo banner's "Tìm hiểu thêm" asks for the package offer once Home is up; it goes
    /// through the parent gate.
    /// </summary>
    public void ActionNotify()
    {
        if (APIRequest.instance.isShowPanelThanhToan)
        {
            APIRequest.instance.isShowPanelThanhToan = false;
            OnClickButtonKhuyenMai(true);
        }
    }

    #region Map

    public void CallApiListUnitAndLesson(int id, Action<bool, int> callback)
    {
        StartCoroutine(APIRequest.instance.ApiGetListUnitAndLesson(id, PlayerPrefs.GetString("Gender", "0"), PlayerPrefs.GetString("Sub_UnSub", "0"), Application.platform.ToString(), callback));
    }

    /// <summary>
    /// Builds the level's map: a unit block per unit with its lessons inside, numbered across the
    /// level (indexLesson) as the limit checks count them. A reply for a level no longer chosen
    /// is dropped.
    /// </summary>
    public void CallbackListUnitAndLesson(bool isDone, int id)
    {
        if (id != idLevel) return;
        Loadding2.SetActive(false);
        if (!isDone)
        {
            ShowLostConnection();
            return;
        }
        // A level the server doesn't know comes without data: nothing to build.
        if (APIRequest.instance.dataUnit.data == null) return;
        Clear(ContentUnit);
        listLesson.Clear();
        int indexLesson = 0;
        foreach (UnitInfo unit in APIRequest.instance.dataUnit.data)
        {
            GameObject unitBlock = Instantiate(UnitPrefab, ContentUnit);
            Home_Unit homeUnit = unitBlock.GetComponent<Home_Unit>();
            homeUnit.Name.text = unit.name;
            homeUnit.Des.text = unit.description;
            homeUnit.idUnit = unit.id.ToString();
            foreach (LessonInfo lesson in unit.lessons)
            {
                Home_Lesson homeLesson = Instantiate(LessonPrefab, unitBlock.transform).GetComponent<Home_Lesson>();
                homeLesson.nameLesson.text = lesson.name;
                homeLesson.DesLesson.text = lesson.description;
                homeLesson.idLesson = lesson.id;
                homeLesson.idLevel = id;
                homeLesson.idUnit = unit.id;
                homeLesson.lesson_code = lesson.lesson_code;
                homeLesson.Sticker.GetComponent<StickerDetail>().urlImg = lesson.sticker;
                homeLesson.indexLesson = indexLesson++;
                homeLesson.FillStar();
                listLesson.Add(homeLesson.gameObject);
            }
        }
        StartCoroutine(FillTotalsFromProfile());
    }

    /// <summary>
    /// Fills what earlier sessions left on the server's profile for the level: each finished
    /// lesson without a total has its part list asked for, so that its parts' points become part
    /// totals and their mean the lesson's total (its stars; it opens past the weekly limit).
    /// pointAvg is the sum of the totals of these lessons and of those the lesson report counted
    /// in this session: its readers divide it by their number.
    /// </summary>
    public IEnumerator FillTotalsFromProfile()
    {
        pointAvg = 0;
        LevelInfo info = ProfileLevelInfo();
        if (info == null) yield break;
        foreach (GameObject item in listLesson.ToArray())
        {
            Home_Lesson lesson = item.GetComponent<Home_Lesson>();
            string keyLesson = lesson.idLevel.ToString() + lesson.idUnit.ToString() + lesson.idLesson.ToString();
            if (!info.lessonFinished.Contains(lesson.idLesson) && !lessonFinishedInSession.Contains(lesson.idLesson)) continue;
            if (!dicTotalLesson.ContainsKey(keyLesson))
            {
                // The part list the user opened stays APIRequest's.
                DataPart open = APIRequest.instance.dataPart;
                yield return StartCoroutine(APIRequest.instance.ApiGetListPart(lesson.idLesson, PlayerPrefs.GetString("Gender", "0"), PlayerPrefs.GetString("Sub_UnSub", "0"), Application.platform.ToString(), isDone =>
                {
                    if (isDone) dicTotalLesson[keyLesson] = LessonTotal(keyLesson, APIRequest.instance.dataPart.data).ToString();
                    APIRequest.instance.dataPart = open;
                }));
                lesson.FillStar();
            }
            if (dicTotalLesson.ContainsKey(keyLesson)) pointAvg += float.Parse(dicTotalLesson[keyLesson]);
        }
    }

    /// <summary>
    /// The mean of the lesson's part totals; a part this session hasn't played takes its points
    /// from the server's profile.
    /// </summary>
    float LessonTotal(string keyLesson, List<PartInfo> parts)
    {
        LevelInfo info = ProfileLevelInfo();
        float sum = 0;
        int count = 0;
        foreach (PartInfo part in parts)
        {
            string keyPart = keyLesson + part.id.ToString();
            if (!dicTotalPart.ContainsKey(keyPart) && info != null && info.partPoints.ContainsKey(part.id.ToString()))
            {
                dicTotalPart[keyPart] = info.partPoints[part.id.ToString()].ToString();
            }
            if (dicTotalPart.ContainsKey(keyPart))
            {
                sum += float.Parse(dicTotalPart[keyPart]);
                count++;
            }
        }
        return sum / count;
    }

    LevelInfo ProfileLevelInfo()
    {
        ProfileUserData data = APIRequest.instance.profileUser == null ? null : APIRequest.instance.profileUser.data;
        return data != null && data.levelInfos != null && data.levelInfos.ContainsKey(idLevel.ToString()) ? data.levelInfos[idLevel.ToString()] : null;
    }

    public void CallApiListPart(int id, Action<bool> callback)
    {
        StartCoroutine(APIRequest.instance.ApiGetListPart(id, PlayerPrefs.GetString("Gender", "0"), PlayerPrefs.GetString("Sub_UnSub", "0"), Application.platform.ToString(), callback));
    }

    /// <summary>
    /// Opens the lesson's part list. The first part, and each one after a completed part, can be
    /// played; the others keep their lock (PartVisible). Home_Part marks the completed ones.
    /// </summary>
    public void CallbackListPart(bool isDone)
    {
        Loadding1.SetActive(false);
        if (!isDone)
        {
            ShowLostConnection();
            return;
        }
        foreach (GameObject lesson in listLesson)
        {
            if (lesson.GetComponent<Home_Lesson>().idLesson == idLesson)
            {
                NameLesson.text = lesson.GetComponent<Home_Lesson>().nameLesson.text;
            }
        }
        Clear(ContentPart);
        bool open = true;
        List<PartInfo> parts = APIRequest.instance.dataPart.data;
        for (int i = 0; i < parts.Count; i++)
        {
            Home_Part homePart = Instantiate(PartPrefab, ContentPart).GetComponent<Home_Part>();
            homePart.idPart = parts[i].id;
            homePart.partCode = parts[i].part_code;
            homePart.Name.text = parts[i].name;
            homePart.textNumber.text = (i + 1).ToString();
            homePart.PartVisible.SetActive(!open);
            open = IsPartDone(parts[i].id);
        }
        PanelUnit.SetActive(false);
        PanelPart.SetActive(true);
    }

    public void CallApiListGame(int id, Action<bool> callback)
    {
        StartCoroutine(APIRequest.instance.ApiGetListGame(id, callback));
    }

    /// <summary>
    /// Starts the part: one uppoint step per game (the video game, 7, has no rounds and counts
    /// 100, as in LoadSingleGame), then the gameplay panel in place of Home, loading each game.
    /// </summary>
    public void CallbackListGame(bool isDone)
    {
        Loadding1.SetActive(false);
        if (!isDone)
        {
            ShowLostConnection();
            return;
        }
        List<GameItem> games = APIRequest.instance.dataListGame.games;
        APIRequest.instance.upPoint = new UpPoint();
        APIRequest.instance.upPoint.steps = new Dictionary<string, StepInfo>();
        foreach (GameItem game in games)
        {
            StepInfo step = new StepInfo();
            step.point = game.platformId == 7 ? 100 : 0;
            step.result = new Dictionary<string, InfoPerRound>();
            APIRequest.instance.upPoint.steps[game.id.ToString()] = step;
        }
        PanelHome.SetActive(false);
        PrepareSource prepareSource = Instantiate(GamePlayPrefab, transform).GetComponent<PrepareSource>();
        foreach (GameItem game in games)
        {
            prepareSource.InstantGame(game.id);
        }
    }

    /// <summary>
    /// After the part's last game: sends the steps and their average to uppoint, keeps the
    /// average as the part's total and the mean of the lesson's part totals as the lesson's, then
    /// closes the gameplay panel and shows the part list with the next part open. A new part
    /// finished by a free user counts towards today's limit (TimeUnlockPart, IndexPartMax), and
    /// the last part of the fourth lesson ends the trial unit (CompleteUnitTrial,
    /// TimeUnlockUnitTraial, read for the lesson at position 4).
    /// </summary>
    public IEnumerator UpPointToServer()
    {
        Dictionary<string, StepInfo> steps = APIRequest.instance.upPoint.steps;
        float point = 0;
        foreach (StepInfo step in steps.Values)
        {
            point += step.point;
        }
        point = steps.Count > 0 ? point / steps.Count : 0;
        yield return StartCoroutine(APIRequest.instance.ApiUpPoint(PlayerPrefs.GetInt(DataInfo.KEY_PROFILE_ID, -1).ToString(), PlayerPrefs.GetString(DataInfo.KEY_TOKEN, ""),
            idLevel.ToString(), idUnit.ToString(), idLesson.ToString(), idPart.ToString(), Mathf.RoundToInt(point).ToString(),
            JsonConvert.SerializeObject(steps), PlayerPrefs.GetInt(DataInfo.KEY_USER_ID, -1).ToString(),
            (isDone, message) => Debug.Log("UpPoint " + isDone + " " + message)));

        string keyLesson = idLevel.ToString() + idUnit.ToString() + idLesson.ToString();
        dicTotalPart[keyLesson + idPart.ToString()] = point.ToString();
        List<PartInfo> parts = APIRequest.instance.dataPart.data;
        dicTotalLesson[keyLesson] = LessonTotal(keyLesson, parts).ToString();
        yield return StartCoroutine(FillTotalsFromProfile());

        string today = DateTime.Now.Date.ToString();
        if (vipDay <= 0 && isStartPartNew)
        {
            if (PlayerPrefs.GetString("TimeUnlockPart", "") != today)
            {
                PlayerPrefs.SetString("TimeUnlockPart", today);
                PlayerPrefs.SetInt("IndexPartMax", 0);
            }
            PlayerPrefs.SetInt("IndexPartMax", PlayerPrefs.GetInt("IndexPartMax", 0) + 1);
        }
        if (indexMoveBackPart == 3 && indexPart == parts.Count - 1 && PlayerPrefs.GetInt("CompleteUnitTrial", 0) != 1)
        {
            PlayerPrefs.SetInt("CompleteUnitTrial", 1);
            PlayerPrefs.SetString("TimeUnlockUnitTraial", today);
        }

        foreach (GameObject lesson in listLesson)
        {
            lesson.GetComponent<Home_Lesson>().FillStar();
        }
        if (indexPart + 1 < ContentPart.childCount)
        {
            ContentPart.GetChild(indexPart + 1).GetComponent<Home_Part>().PartVisible.SetActive(false);
        }
        PanelHome.SetActive(true);
        ShowStarRatingPart(point);
        // Last: this coroutine runs on the gameplay panel's PrepareSource.
        Destroy(GameObject.FindGameObjectWithTag("PanelGamePlay"));
    }

    bool IsPartDone(int id)
    {
        if (dicTotalPart.ContainsKey(idLevel.ToString() + idUnit.ToString() + idLesson.ToString() + id.ToString())) return true;
        LevelInfo info = ProfileLevelInfo();
        return info != null && info.partPoints.ContainsKey(id.ToString());
    }

    void Clear(Transform content)
    {
        foreach (Transform child in content)
        {
            Destroy(child.gameObject);
        }
    }

    void ShowLostConnection()
    {
        PanelPopUpThongBaoUnLock popup = Instantiate(PanelPopUpPanelThongBao, canvas2.transform).GetComponent<PanelPopUpThongBaoUnLock>();
        popup.popUp1.SetActive(true);
        popup.textPopUp1.text = "Mất kết nối mạng, vui lòng kiểm tra lại!";
    }

    #endregion

    #region Panels

    /// <summary>
    /// Back from the level list to the map of the current level.
    /// </summary>
    public void OnClickBackLevel()
    {
        PanelLevel.SetActive(false);
        PanelUnit.SetActive(true);
    }

    /// <summary>
    /// A row of the level detail opens the lesson at that position, with the lesson's own checks.
    /// </summary>
    public void OnClickLessonInLevelDetail(int index)
    {
        PanelLevel.SetActive(false);
        PanelUnit.SetActive(true);
        listLesson[index].GetComponent<Home_Lesson>().OnClickLesson();
    }

    /// <summary>
    /// Opens the current lesson's report once the server has sent it.
    /// </summary>
    public void OnClickLessonReport()
    {
        Loadding1.SetActive(true);
        StartCoroutine(APIRequest.instance.ApiLessonReport(PlayerPrefs.GetInt(DataInfo.KEY_PROFILE_ID, -1).ToString(), PlayerPrefs.GetString(DataInfo.KEY_TOKEN, ""), idLesson.ToString(), isDone =>
        {
            Loadding1.SetActive(false);
            if (isDone)
            {
                Instantiate(LessonReportPrefab, canvas2.transform);
            }
            else
            {
                ShowLostConnection();
            }
        }));
    }

    public void OnClickBackLessonReport(GameObject report)
    {
        isClickPartReport = false;
        Destroy(report);
    }

    /// <summary>
    /// Opens the parent gate; once passed, index 10 shows the full-screen offer and any other
    /// index goes on to delayOnClickInfoParent.
    /// </summary>
    public void OnClickInfoParent(int index)
    {
        Instantiate(ParentGatePrefab, canvas2.transform).GetComponent<PanelBoMe>().indexChild = index;
    }

    /// <summary>
    /// After the passed gate's 0.3 s close, opens index 1's package link (tagged with
    /// APIRequest.source_banner) or, for any other index, the parent area; the gate goes.
    /// </summary>
    public IEnumerator delayOnClickInfoParent(int index)
    {
        PanelBoMe gate = FindObjectOfType<PanelBoMe>();
        yield return new WaitForSeconds(0.3f);
        Instantiate(index == 1 ? GoiCuocPrefab : InfoParentPrefab, canvas2.transform);
        if (gate != null)
        {
            Destroy(gate.gameObject);
        }
    }

    public void OnClickBackInfoParent()
    {
        Destroy(PanelAccountDetail.instance.gameObject);
    }

    public void ShowPopUpFull()
    {
        Instantiate(PopUpFullPrefab, canvas2.transform);
    }

    /// <summary>
    /// The part's stars over the part list, in the bands Home_Part uses.
    /// </summary>
    public void ShowStarRatingPart(float point)
    {
        Instantiate(StarRatingPartPrefab, canvas2.transform).GetComponent<AnimtionStarRatingPart>().NumberStar = point <= 30 ? 1 : point < 80 ? 2 : 3;
    }

    /// <summary>
    /// Leaves the star rating; a lesson whose last part was new wins the sticker of its position
    /// on the map.
    /// </summary>
    public void OnClickBackStarRating()
    {
        Destroy(AnimtionStarRatingPart.instance.gameObject);
        if (isStartPartNew && indexPart == APIRequest.instance.dataPart.data.Count - 1)
        {
            indexStickerFake = indexMoveBackPart;
            Instantiate(AddStickerPrefab, canvas2.transform);
        }
    }

    public void OnClickRateApp()
    {
        Instantiate(RateAppPrefab, canvas2.transform);
    }

    /// <summary>
    /// The package offer: through the parent gate first, or straight to the package link.
    /// </summary>
    public void OnClickButtonKhuyenMai(bool viaParentGate)
    {
        if (viaParentGate)
        {
            OnClickInfoParent(1);
        }
        else
        {
            StartCoroutine(delayOnClickInfoParent(1));
        }
    }

    public void OnClickButtonSticker()
    {
        PanelSticker.SetActive(true);
    }

    public void KetNoiGiaoVien()
    {
        Application.OpenURL(linkGiaoVien);
    }

    public void CauHoiThuongGap()
    {
        Application.OpenURL(linkCauHoiThuongGap);
    }

    public void PhoneCall()
    {
        Application.OpenURL("tel:" + hotline);
    }

    public void RateApp()
    {
        Application.OpenURL("market://details?id=" + Application.identifier);
    }

    #endregion
}
