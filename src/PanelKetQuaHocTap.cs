/*
 * Fills the learning-results screen from profile statistics held by APIRequest plus counters kept
 * in HomeManager. Start runs once. With server data, it shows last week's counts and, for the
 * current level, sums local and server lesson counts, computes the average score and fills the
 * four skill sliders. Without server data, the week shows zeros and every total uses only
 * HomeManager's counters. TrinhDo turns a slider value into one of four labels, and LoadImage
 * downloads the avatar alongside. Update closes the panel on Escape and scrolls with the mouse
 * wheel.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PanelKetQuaHocTap : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the latest panel, so other code can reach it.
    /// </summary>
    public static PanelKetQuaHocTap instance;
    public TMP_Text textDiemTuanBaiHoc;
    public TMP_Text textDiemTuanTuVung;
    public TMP_Text textDiemTuanMauCau;

    public TMP_Text textDiemTongBaiHoc;
    public TMP_Text textDiemTongTuVung;
    public TMP_Text textDiemTongMauCau;
    public Text textBaiHocHoanThanh;
    public Text textDiemTrungBinh;
    public GameObject FillListen;
    public GameObject FillSpeak;
    public GameObject FillRead;
    public GameObject FillWrite;
    public TMP_Text textTrinhDoListen;
    public TMP_Text textTrinhDoSpeak;
    public TMP_Text textTrinhDoRead;
    public TMP_Text textTrinhDoWrite;
    public GameObject imgAvarta;
    public TMP_Text textName;

    public GameObject PanelShare;

    public TMP_Text LevelHienTai;
    public ScrollRect scrRect;
    private void Awake()
    {
        instance = this;
    }
    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(LoadImage(APIRequest.instance.userInfo.users[0].avatar, imgAvarta));
        textName.text = APIRequest.instance.userInfo.users[0].profile_name;
        LevelHienTai.text = "Level " + HomeManager.level;
        if (APIRequest.instance.profileUser.data != null)
        {
            #region tinh tuan
            textDiemTuanBaiHoc.text = APIRequest.instance.profileUser.data.lastweekStatistical.lessonFinished.Count.ToString();
            textDiemTuanTuVung.text = APIRequest.instance.profileUser.data.lastweekStatistical.totalWordLearned.ToString();
            textDiemTuanMauCau.text = APIRequest.instance.profileUser.data.lastweekStatistical.totalSentenceLearned.ToString();
            #endregion

            // Level statistics are keyed by the level id as a string. This check keeps the
            // indexers below, which use the same string, from throwing. When the level has no
            // entry, only the weekly figures are filled.
            if (APIRequest.instance.profileUser.data.levelInfos.ContainsKey($"{HomeManager.idLevel}"))
            {
                # region diem tich luy
                // Completed lessons are HomeManager's local count plus the length of the server's
                // list for this level. For example, 2 local and 3 on the server shows 5.
                textDiemTongBaiHoc.text = "<b>" + (HomeManager.instance.lessonFinished + APIRequest.instance.profileUser.data.levelInfos[HomeManager.idLevel.ToString()].lessonFinished.Count).ToString() + "</b> " + "Bài học";
                textDiemTongTuVung.text = "<b>" + HomeManager.instance.totalWordLearned + "</b>" + " Từ vựng";
                textDiemTongMauCau.text = "<b>" + HomeManager.instance.totalSentenceLearned + "</b>" + " Mẫu câu";
                #endregion
                #region diem trung binh
                textBaiHocHoanThanh.text = (HomeManager.instance.lessonFinished + APIRequest.instance.profileUser.data.levelInfos[HomeManager.idLevel.ToString()].lessonFinished.Count).ToString();
                float baiHoc = (HomeManager.instance.lessonFinished + APIRequest.instance.profileUser.data.levelInfos[HomeManager.idLevel.ToString()].lessonFinished.Count);
                Debug.Log(baiHoc);
                Debug.Log(HomeManager.instance.pointAvg);
                // The average is HomeManager's pointAvg divided by that lesson count, and stays 0
                // when there are no lessons, which avoids a division by zero. Rounded to one
                // decimal, 170 over 5 lessons shows 34 and 17 over 3 shows 5.7.
                float pointAvg = 0;
                if (baiHoc != 0)
                {
                    pointAvg = (HomeManager.instance.pointAvg) / baiHoc;
                }

                textDiemTrungBinh.text = System.Math.Round(pointAvg, 1).ToString();
                #endregion
                #region diem listen
                Debug.Log(float.Parse(APIRequest.instance.profileUser.data.levelInfos[HomeManager.idLevel.ToString()].listen.ToString()));
                // Skill scores are read as percentages. A zero score leaves the slider, its child
                // 1 and its label untouched. Otherwise the slider gets the score divided by 100
                // (72 becomes 0.72) and TrinhDo labels it.
                if (float.Parse(APIRequest.instance.profileUser.data.levelInfos[HomeManager.idLevel.ToString()].listen.ToString()) != 0)
                {
                    FillListen.transform.GetChild(1).gameObject.SetActive(true);
                    FillListen.GetComponent<Slider>().value = float.Parse(APIRequest.instance.profileUser.data.levelInfos[HomeManager.idLevel.ToString()].listen.ToString()) / 100f;
                    TrinhDo(FillListen.GetComponent<Slider>().value, textTrinhDoListen);
                }
                #endregion
                #region diem speak
                if (float.Parse(APIRequest.instance.profileUser.data.levelInfos[HomeManager.idLevel.ToString()].speak.ToString()) != 0)
                {
                    FillSpeak.transform.GetChild(1).gameObject.SetActive(true);
                    FillSpeak.GetComponent<Slider>().value = float.Parse(APIRequest.instance.profileUser.data.levelInfos[HomeManager.idLevel.ToString()].speak.ToString()) / 100f;
                    TrinhDo(FillSpeak.GetComponent<Slider>().value, textTrinhDoSpeak);
                }
                #endregion
                #region diem read
                if (float.Parse(APIRequest.instance.profileUser.data.levelInfos[HomeManager.idLevel.ToString()].read.ToString()) != 0)
                {
                    FillRead.transform.GetChild(1).gameObject.SetActive(true);
                    FillRead.GetComponent<Slider>().value = float.Parse(APIRequest.instance.profileUser.data.levelInfos[HomeManager.idLevel.ToString()].read.ToString()) / 100f;
                    TrinhDo(FillRead.GetComponent<Slider>().value, textTrinhDoRead);
                }
                #endregion
                #region diem write
                if (float.Parse(APIRequest.instance.profileUser.data.levelInfos[HomeManager.idLevel.ToString()].write.ToString()) != 0)
                {
                    FillWrite.transform.GetChild(1).gameObject.SetActive(true);
                    FillWrite.GetComponent<Slider>().value = float.Parse(APIRequest.instance.profileUser.data.levelInfos[HomeManager.idLevel.ToString()].write.ToString()) / 100f;
                    TrinhDo(FillWrite.GetComponent<Slider>().value, textTrinhDoWrite);
                }
                #endregion
            }
            else
            {
                Debug.Log("DIREC KEY KHONG HOP LE");
            }
        }
        else
        {
            #region tinh tuanr khi bị null
            textDiemTuanBaiHoc.text = "0";
            textDiemTuanTuVung.text = "0";
            textDiemTuanMauCau.text = "0";
            #endregion
            #region diem tich luy khi bị null
            // Same layout as the server branch, but every total uses HomeManager's counters alone.
            textDiemTongBaiHoc.text = "<b>" + HomeManager.instance.lessonFinished.ToString() + "</b> " + "Bài học";
            textDiemTongTuVung.text = "<b>" + HomeManager.instance.totalWordLearned + "</b>" + " Từ vựng";
            textDiemTongMauCau.text = "<b>" + HomeManager.instance.totalSentenceLearned + "</b>" + " Mẫu câu";
            #endregion
            #region diem trung binh khi bị null
            textBaiHocHoanThanh.text = HomeManager.instance.lessonFinished.ToString();
            float baiHoc = (HomeManager.instance.lessonFinished);
            float pointAvg = 0;
            if (baiHoc != 0)
            {
                pointAvg = (HomeManager.instance.pointAvg) / baiHoc;
                Debug.Log(pointAvg);
            }
            textDiemTrungBinh.text = System.Math.Round(pointAvg, 1).ToString();
            #endregion
            #region diem listen khi bị null
            // Skill bars use HomeManager's pointListen, pointSpeak, pointReads and pointWrite. As
            // above, each is shown only when non-zero and scaled from percent to 0..1.
            if (HomeManager.instance.pointListen != 0)
            {
                FillListen.transform.GetChild(1).gameObject.SetActive(true);
                FillListen.GetComponent<Slider>().value = float.Parse($"{HomeManager.instance.pointListen}") / 100f;
                TrinhDo(FillListen.GetComponent<Slider>().value, textTrinhDoListen);
            }
            #endregion
            #region diem speak
            if (HomeManager.instance.pointSpeak != 0)
            {
                FillSpeak.transform.GetChild(1).gameObject.SetActive(true);
                FillSpeak.GetComponent<Slider>().value = float.Parse($"{HomeManager.instance.pointSpeak}") / 100f;
                TrinhDo(FillSpeak.GetComponent<Slider>().value, textTrinhDoSpeak);
            }
            #endregion
            #region diem read
            if (HomeManager.instance.pointReads != 0)
            {
                FillRead.transform.GetChild(1).gameObject.SetActive(true);
                FillRead.GetComponent<Slider>().value = float.Parse($"{HomeManager.instance.pointReads}") / 100f;
                TrinhDo(FillRead.GetComponent<Slider>().value, textTrinhDoRead);
            }
            #endregion  
            #region diem write
            if (HomeManager.instance.pointWrite != 0)
            {
                FillWrite.transform.GetChild(1).gameObject.SetActive(true);
                FillWrite.GetComponent<Slider>().value = float.Parse($"{HomeManager.instance.pointWrite}") / 100f;
                TrinhDo(FillWrite.GetComponent<Slider>().value, textTrinhDoWrite);
            }
            #endregion
        }
    }
    public void OnClickShareTrinhDo()
    {
        PanelShare.SetActive(true);
    }
    /// <summary>
    /// Maps a 0..1 score to four labels by half-open bands: below 0.4, 0.4 up to 0.6, 0.6 up to
    /// 0.85, and 0.85 or more. For example, 0.72 falls in the third band and exactly 0.85 in the
    /// last. The method also activates the label object, which the zero-score case never does.
    /// </summary>
    public void TrinhDo(float score, TMP_Text textTrinhDo)
    {
        Debug.Log("FILLSCORE" + score);
        textTrinhDo.gameObject.SetActive(true);
        if (score < 0.4f)
        {
            textTrinhDo.text = "Cần cải thiện";
        }
        else if (0.4f <= score && score < 0.6f)
        {
            textTrinhDo.text = "Tốt";
        }
        else if (0.6f <= score && score < 0.85f)
        {
            textTrinhDo.text = "Rất tốt";
        }
        else
        {
            textTrinhDo.text = "Xuất sắc";
        }
    }
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Destroy(gameObject);
        }
        // Each frame with wheel movement shifts the scroll position by a fixed 0.02 in that
        // direction, however large the wheel delta is.
        if (Input.mouseScrollDelta.y > 0)
        {
            scrRect.verticalNormalizedPosition += 0.02f;
        }
        if (Input.mouseScrollDelta.y < 0)
        {
            scrRect.verticalNormalizedPosition -= 0.02f;
        }
    }
    public void OnClickKetNoiGiaVien()
    {
        HomeManager.instance.KetNoiGiaoVien();
    }
    public void OnClickBack()
    {
        Destroy(gameObject);

    }
    IEnumerator LoadImage(string urlImg, GameObject imgTarget)
    {
        if (!urlImg.Contains("https://"))
        {
            urlImg = LocalPathUtils.domain + urlImg;
        }
        using (WWW www = new WWW(urlImg))
        {
            yield return www;
            // LoadImageIntoTexture resizes the 1x1 texture to the downloaded image. The sprite
            // covers the whole texture with its pivot at the centre.
            Texture2D texture = new Texture2D(1, 1);
            www.LoadImageIntoTexture(texture);
            Debug.Log(urlImg);
            Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.one / 2);
            imgTarget.GetComponent<Image>().sprite = sprite;
            sprite = null;
            texture = null;
        }
    }
}
