/*
 * Builds a lesson report screen once in Start from APIRequest.instance.lessonReport and the user
 * info. It fills in the avatar, the days since signup, the lesson stars with a praise line, word
 * and sentence counts, and overall level progress, then one section each for listening, speaking,
 * reading and writing. Each section groups attempts by their content text and averages each group
 * to a whole-number score shown as one row. The rows are averaged into a section score that is
 * added to a HomeManager total and mapped to up to five stars. HomeManager's running totals grow
 * only while its isStartParUnlockNew flag is set, and Start clears that flag. Update and
 * ControllerBtnKhoeNgay handle scrolling and the share button.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PanelLessonReport : MonoBehaviour
{

    /// <summary>
    /// Section roots are switched on only when their list has entries. ListenParent, ReadParent and
    /// WriteParent receive the rows, while speaking rows go straight under Speaking.
    /// </summary>
    public GameObject Listen, Speaking, Writing, Reading, ListenParent, WriteParent, ReadParent;
    /// <summary>
    /// The three lesson stars, set from HomeManager.numberStarPartReport.
    /// </summary>
    public GameObject[] listStar;
    public Text textTitleLesson;
    public Text textKhen;
    public Text textNumberTuVung;
    public Text textNumberMauCau;
    public Text textNumberSoSanh;
    public Text textDaHoc;
    public Text textLevel;
    public Text textNgayHoc;

    public GameObject LineListenReport;
    public GameObject LineSpeakReport;
    public GameObject sliderHoc;

    /// <summary>
    /// Five stars per skill, indexed 0 to 4. Start only ever switches stars on, lighting the first
    /// one to five according to the section score band.
    /// </summary>
    public GameObject[] listStarListen;
    public GameObject[] listStarSpeak;
    public GameObject[] listStarWrite;
    public GameObject[] listStarRead;

    /// <summary>
    /// Its Image sprite is replaced by the avatar once LoadImage finishes downloading.
    /// </summary>
    public GameObject imgAvarta;

    /// <summary>
    /// Moved by the mouse wheel in Update and read by ControllerBtnKhoeNgay to decide whether the
    /// share button shows.
    /// </summary>
    public ScrollRect scrRect;

    public Button btnKhoeNgay;

    // Start is called before the first frame update
    void Start()
    {
        // The avatar download runs as a coroutine, so the rest of the report fills in without
        // waiting for it.
        StartCoroutine(LoadImage(APIRequest.instance.userInfo.users[0].avatar, imgAvarta));
        DateTime createdAt = Convert.ToDateTime(APIRequest.instance.userInfo.users[0].created_at);
        // ts.Days counts whole elapsed days, and one is added so the signup day counts as day 1:
        // created at 23:00 yesterday and opened at 10:00 today is 11 hours, Days 0, shown as 1.
        TimeSpan ts = DateTime.Now - createdAt;
        int days = ts.Days;
        textNgayHoc.text = "Ngày học: " + (days + 1).ToString();
        textTitleLesson.text = HomeManager.instance.NameLesson.text;

        // With no report data, only the avatar, day count and title are filled, and every section
        // stays as the scene left it.
        if(APIRequest.instance.lessonReport.data != null)
        {
            // A part without stars (0) shows none, with the one-star words; 3 stars take the
            // last branch.
            if (HomeManager.instance.numberStarPartReport <= 1)
            {
                listStar[0].SetActive(HomeManager.instance.numberStarPartReport == 1);
                listStar[1].SetActive(false);
                listStar[2].SetActive(false);
                // The same rank value goes into each of the three messages and into
                // textNumberSoSanh below, where a percent sign is appended.
                textKhen.text = "Con có thể làm tốt hơn nữa. Kết quả học của con tốt hơn "+ APIRequest.instance.lessonReport.data.rank.ToString()+"% các bạn khác.";
            }
            else if(HomeManager.instance.numberStarPartReport == 2)
            {
                listStar[0].SetActive(true);
                listStar[1].SetActive(true);
                listStar[2].SetActive(false);
                textKhen.text = "Con học tốt lắm! Hãy tiếp tục phát huy nhé. Kết quả học của con tốt hơn " + APIRequest.instance.lessonReport.data.rank.ToString() + "% các bạn khác.";

            }
            else
            {
                listStar[0].SetActive(true);
                listStar[1].SetActive(true);
                listStar[2].SetActive(true);
                textKhen.text = "Excellent! Con có thành tích nổi bật. Kết quả học của con xuất sắc vượt qua " + APIRequest.instance.lessonReport.data.rank.ToString() + "% các bạn khác.";
            }

            // The lesson's own counts, shown as received, separate from the running totals updated
            // below.
            textNumberTuVung.text = APIRequest.instance.lessonReport.data.totalWord.ToString();
            textNumberMauCau.text = APIRequest.instance.lessonReport.data.totalSentence.ToString();
            textNumberSoSanh.text = APIRequest.instance.lessonReport.data.rank.ToString()+"%";

            // The stored level is 1-based text, so subtracting one gives the index into
            // dataHome.data: the default "1" reads entry 0. int.Parse throws if the stored text is
            // not a whole number.
            int levelHome = int.Parse(PlayerPrefs.GetString("TextLevel", "1")) - 1;

            // Totals only grow when this flag is set, and it is cleared once they have, so reopening
            // the same report does not count its words, sentences and lesson twice.
            if (HomeManager.instance.isStartParUnlockNew)
            {
                HomeManager.instance.isStartParUnlockNew = false;
                HomeManager.instance.totalWordLearned += APIRequest.instance.lessonReport.data.totalWord;
                HomeManager.instance.totalSentenceLearned += APIRequest.instance.lessonReport.data.totalSentence;
                HomeManager.instance.lessonFinished += 1;
                HomeManager.instance.lessonFinishedInSession.Add(HomeManager.idLesson);
                // Started on HomeManager rather than on this panel, so the coroutine keeps running
                // if this panel's object is disabled or destroyed.
                HomeManager.instance.StartCoroutine(HomeManager.instance.FillTotalsFromProfile());
            }
            
            // Reads the total after any addition above, so a newly finished lesson's words are
            // already included.
            textDaHoc.text = "Đã học: "+ HomeManager.instance.totalWordLearned.ToString() +"/" + APIRequest.instance.dataHome.data[levelHome].vocabulary;

            // Fraction of the level's vocabulary learned, used as the bar's fill: 120 words
            // learned out of 600 gives 0.2.
            float progress = HomeManager.instance.totalWordLearned / float.Parse(APIRequest.instance.dataHome.data[levelHome].vocabulary);
            Debug.Log(progress);
            // The bar is the first child of sliderHoc and must carry a ProceduralImage component.
            sliderHoc.transform.GetChild(0).GetComponent<UnityEngine.UI.ProceduralImage.ProceduralImage>().fillAmount = progress;

            textLevel.text = "Level "+HomeManager.instance.TextLevel.text;

            // Listening section.
            if(APIRequest.instance.lessonReport.data.listens.Count > 0)
            {
                Listen.SetActive(true);
                float point = 0;
                // listen

                Dictionary<string, List<float>> DicReportStudy = new Dictionary<string, List<float>>();

                // Attempts are bucketed by content text, so repeated tries at the same item make
                // one row: tries at "cat" scoring 70 and 85 end up in one list [70, 85].
                for (int i = 0; i < APIRequest.instance.lessonReport.data.listens.Count; i++)
                {
                    List<float> alreadyIndex = new List<float>();
                    if (DicReportStudy.ContainsKey(APIRequest.instance.lessonReport.data.listens[i].content))
                    {
                        // The stored list is the same object, so adding to it already updates the
                        // entry, and writing it back changes nothing.
                        alreadyIndex = DicReportStudy[APIRequest.instance.lessonReport.data.listens[i].content];
                        alreadyIndex.Add(APIRequest.instance.lessonReport.data.listens[i].point);
                        DicReportStudy[APIRequest.instance.lessonReport.data.listens[i].content] = alreadyIndex;
                    }
                    else
                    {
                        alreadyIndex = new List<float>();
                        alreadyIndex.Add(APIRequest.instance.lessonReport.data.listens[i].point);
                        DicReportStudy.Add(APIRequest.instance.lessonReport.data.listens[i].content, alreadyIndex);
                    }
                }

                Dictionary<string, float> DicReport = new Dictionary<string, float>();

                foreach (KeyValuePair<string, List<float>> entry in DicReportStudy)
                {
                    float pointMerge = 0;
                    int pointAverage = 0;
                    for(int j = 0; j < entry.Value.Count; j++)
                    {
                        pointMerge += entry.Value[j];
                    }
                    // The mean is truncated to a whole number before storing: (70 + 85) / 2 = 77.5
                    // becomes 77. That integer is what the row shows and what the section score
                    // sums.
                    pointAverage = (int)(pointMerge / entry.Value.Count);
                    DicReport.Add(entry.Key, pointAverage);
                }

                // Rows appear in the order each content was first seen, and point accumulates the
                // per-content scores.
                foreach (KeyValuePair<string, float> entry in DicReport)
                {
                    GameObject objLine = Instantiate(LineListenReport, ListenParent.transform);
                    Debug.Log("AA" + point);
                    point += entry.Value;
                    // The line prefab needs a Text on child 0 for the content and on child 1 for
                    // the score.
                    objLine.transform.GetChild(0).GetComponent<Text>().text = entry.Key;
                    objLine.transform.GetChild(1).GetComponent<Text>().text = entry.Value.ToString();
                }


                // Forces the container's layout now, so its size reflects the new rows in this
                // frame rather than after the next layout pass.
                LayoutRebuilder.ForceRebuildLayoutImmediate(ListenParent.GetComponent<RectTransform>());

                // DicReport has at least one entry here because listens is non-empty, so this is
                // the mean of the row scores: rows of 77 and 40 give 58.5.
                float aveReport = point / DicReport.Count;
                // Adds to HomeManager's listening total every time a report with listening items
                // is opened.
                HomeManager.instance.pointListen += aveReport;

                Debug.Log("Point listen :" + aveReport);
                // Bands are 20 points wide: under 20 lights one star, 20 to under 40 lights two,
                // and so on up to five stars at 80 and above. A score of 58.5 lights three.
                if (aveReport < 20)
                {
                    listStarListen[0].SetActive(true);
                }else if(aveReport >= 20 && aveReport < 40)
                {
                    listStarListen[0].SetActive(true);
                    listStarListen[1].SetActive(true);
                }
                else if (aveReport >= 40 && aveReport < 60)
                {
                    listStarListen[0].SetActive(true);
                    listStarListen[1].SetActive(true);
                    listStarListen[2].SetActive(true);
                }
                else if (aveReport >= 60 && aveReport < 80)
                {
                    listStarListen[0].SetActive(true);
                    listStarListen[1].SetActive(true);
                    listStarListen[2].SetActive(true);
                    listStarListen[3].SetActive(true);
                }
                else
                {
                    listStarListen[0].SetActive(true);
                    listStarListen[1].SetActive(true);
                    listStarListen[2].SetActive(true);
                    listStarListen[3].SetActive(true);
                    listStarListen[4].SetActive(true);
                }
            }

            // Speaking section, with the same grouping and scoring as listening plus one reference
            // audio link per content.
            if (APIRequest.instance.lessonReport.data.speaks.Count > 0)
            {
                Speaking.SetActive(true);
                float point = 0;
                // speak

                Dictionary<string, List<float>> DicReportStudy = new Dictionary<string, List<float>>();
                List<string> listAudio = new List<string>();

                for (int i = 0; i < APIRequest.instance.lessonReport.data.speaks.Count; i++)
                {
                    List<float> alreadyIndex = new List<float>();
                    if (DicReportStudy.ContainsKey(APIRequest.instance.lessonReport.data.speaks[i].content))
                    {
                        alreadyIndex = DicReportStudy[APIRequest.instance.lessonReport.data.speaks[i].content];
                        alreadyIndex.Add(APIRequest.instance.lessonReport.data.speaks[i].point);
                        DicReportStudy[APIRequest.instance.lessonReport.data.speaks[i].content] = alreadyIndex;
                    }
                    else
                    {
                        alreadyIndex = new List<float>();
                        alreadyIndex.Add(APIRequest.instance.lessonReport.data.speaks[i].point);
                        DicReportStudy.Add(APIRequest.instance.lessonReport.data.speaks[i].content, alreadyIndex);
                        // Only the first attempt at each content contributes its mp3OfSystem,
                        // which keeps listAudio at one entry per dictionary key.
                        listAudio.Add(APIRequest.instance.lessonReport.data.speaks[i].mp3OfSystem);
                    }
                }

                Dictionary<string, float> DicReport = new Dictionary<string, float>();

                foreach (KeyValuePair<string, List<float>> entry in DicReportStudy)
                {
                    float pointMerge = 0;
                    int pointAverage = 0;
                    for (int j = 0; j < entry.Value.Count; j++)
                    {
                        pointMerge += entry.Value[j];
                    }
                    pointAverage = (int)(pointMerge / entry.Value.Count);
                    DicReport.Add(entry.Key, pointAverage);
                }

                int indexAudio = 0;
                foreach (KeyValuePair<string, float> entry in DicReport)
                {
                    // Rows are parented to the Speaking root itself, which is why that
                    // RectTransform is the one rebuilt below.
                    GameObject objLine = Instantiate(LineSpeakReport, Speaking.transform);
                    Debug.Log("AA" + point);
                    point += entry.Value;
                    objLine.transform.GetChild(0).GetComponent<Text>().text = entry.Key;
                    objLine.transform.GetChild(1).GetComponent<Text>().text = entry.Value.ToString();
                    // Content scoring above 60 is tinted green; a score of exactly 60 keeps the
                    // prefab's color.
                    if(entry.Value > 60)
                    {
                        objLine.transform.GetChild(0).GetComponent<Text>().color = new Color32(63, 212, 63, 255);
                    }
                    // indexAudio walks listAudio in step with the dictionary enumeration. This
                    // relies on both collections keeping insertion order with no removals.
                    objLine.transform.GetChild(3).GetComponent<ButtonPhatAmChuan>().urlAudio = listAudio[indexAudio];
                    indexAudio += 1;
                }

                LayoutRebuilder.ForceRebuildLayoutImmediate(Speaking.GetComponent<RectTransform>());

                // Same five-band star mapping as listening, applied to listStarSpeak.
                float aveReport = point / DicReport.Count;
                HomeManager.instance.pointSpeak += aveReport;

                Debug.Log("Point Speak :" + aveReport);
                if (aveReport < 20)
                {
                    listStarSpeak[0].SetActive(true);
                }
                else if (aveReport >= 20 && aveReport < 40)
                {
                    listStarSpeak[0].SetActive(true);
                    listStarSpeak[1].SetActive(true);
                }
                else if (aveReport >= 40 && aveReport < 60)
                {
                    listStarSpeak[0].SetActive(true);
                    listStarSpeak[1].SetActive(true);
                    listStarSpeak[2].SetActive(true);
                }
                else if (aveReport >= 60 && aveReport < 80)
                {
                    listStarSpeak[0].SetActive(true);
                    listStarSpeak[1].SetActive(true);
                    listStarSpeak[2].SetActive(true);
                    listStarSpeak[3].SetActive(true);
                }
                else
                {
                    listStarSpeak[0].SetActive(true);
                    listStarSpeak[1].SetActive(true);
                    listStarSpeak[2].SetActive(true);
                    listStarSpeak[3].SetActive(true);
                    listStarSpeak[4].SetActive(true);
                }
            }

            // Reading section, built with the listening line prefab under ReadParent and scored
            // the same way.
            if (APIRequest.instance.lessonReport.data.reads.Count > 0)
            {
                Reading.SetActive(true);
                float point = 0;
                // reads

                Dictionary<string, List<float>> DicReportStudy = new Dictionary<string, List<float>>();

                for (int i = 0; i < APIRequest.instance.lessonReport.data.reads.Count; i++)
                {
                    List<float> alreadyIndex = new List<float>();
                    if (DicReportStudy.ContainsKey(APIRequest.instance.lessonReport.data.reads[i].content))
                    {
                        alreadyIndex = DicReportStudy[APIRequest.instance.lessonReport.data.reads[i].content];
                        alreadyIndex.Add(APIRequest.instance.lessonReport.data.reads[i].point);
                        DicReportStudy[APIRequest.instance.lessonReport.data.reads[i].content] = alreadyIndex;
                    }
                    else
                    {
                        alreadyIndex = new List<float>();
                        alreadyIndex.Add(APIRequest.instance.lessonReport.data.reads[i].point);
                        DicReportStudy.Add(APIRequest.instance.lessonReport.data.reads[i].content, alreadyIndex);
                    }
                }

                Dictionary<string, float> DicReport = new Dictionary<string, float>();

                foreach (KeyValuePair<string, List<float>> entry in DicReportStudy)
                {
                    float pointMerge = 0;
                    int pointAverage = 0;
                    for (int j = 0; j < entry.Value.Count; j++)
                    {
                        pointMerge += entry.Value[j];
                    }
                    pointAverage = (int)(pointMerge / entry.Value.Count);
                    DicReport.Add(entry.Key, pointAverage);
                }

                foreach (KeyValuePair<string, float> entry in DicReport)
                {
                    GameObject objLine = Instantiate(LineListenReport, ReadParent.transform);
                    Debug.Log("AA" + point);
                    point += entry.Value;
                    objLine.transform.GetChild(0).GetComponent<Text>().text = entry.Key;
                    objLine.transform.GetChild(1).GetComponent<Text>().text = entry.Value.ToString();
                }


                LayoutRebuilder.ForceRebuildLayoutImmediate(ReadParent.GetComponent<RectTransform>());

                float aveReport = point / DicReport.Count;
                // Each opened report with reading items adds its section score to HomeManager's
                // reading total.
                HomeManager.instance.pointReads += aveReport;

                Debug.Log("Point Read :" + aveReport);
                if (aveReport < 20)
                {
                    listStarRead[0].SetActive(true);
                }
                else if (aveReport >= 20 && aveReport < 40)
                {
                    listStarRead[0].SetActive(true);
                    listStarRead[1].SetActive(true);
                }
                else if (aveReport >= 40 && aveReport < 60)
                {
                    listStarRead[0].SetActive(true);
                    listStarRead[1].SetActive(true);
                    listStarRead[2].SetActive(true);
                }
                else if (aveReport >= 60 && aveReport < 80)
                {
                    listStarRead[0].SetActive(true);
                    listStarRead[1].SetActive(true);
                    listStarRead[2].SetActive(true);
                    listStarRead[3].SetActive(true);
                }
                else
                {
                    listStarRead[0].SetActive(true);
                    listStarRead[1].SetActive(true);
                    listStarRead[2].SetActive(true);
                    listStarRead[3].SetActive(true);
                    listStarRead[4].SetActive(true);
                }
            }

            // Writing section, also built with the listening line prefab, under WriteParent, with
            // the same scoring and star bands.
            if (APIRequest.instance.lessonReport.data.writes.Count > 0)
            {
                Writing.SetActive(true);
                float point = 0;
                // writes

                Dictionary<string, List<float>> DicReportStudy = new Dictionary<string, List<float>>();

                for (int i = 0; i < APIRequest.instance.lessonReport.data.writes.Count; i++)
                {
                    List<float> alreadyIndex = new List<float>();
                    if (DicReportStudy.ContainsKey(APIRequest.instance.lessonReport.data.writes[i].content))
                    {
                        alreadyIndex = DicReportStudy[APIRequest.instance.lessonReport.data.writes[i].content];
                        alreadyIndex.Add(APIRequest.instance.lessonReport.data.writes[i].point);
                        DicReportStudy[APIRequest.instance.lessonReport.data.writes[i].content] = alreadyIndex;
                    }
                    else
                    {
                        alreadyIndex = new List<float>();
                        alreadyIndex.Add(APIRequest.instance.lessonReport.data.writes[i].point);
                        DicReportStudy.Add(APIRequest.instance.lessonReport.data.writes[i].content, alreadyIndex);
                    }
                }

                Dictionary<string, float> DicReport = new Dictionary<string, float>();

                foreach (KeyValuePair<string, List<float>> entry in DicReportStudy)
                {
                    float pointMerge = 0;
                    int pointAverage = 0;
                    for (int j = 0; j < entry.Value.Count; j++)
                    {
                        pointMerge += entry.Value[j];
                    }
                    pointAverage = (int)(pointMerge / entry.Value.Count);
                    DicReport.Add(entry.Key, pointAverage);
                }

                foreach (KeyValuePair<string, float> entry in DicReport)
                {
                    GameObject objLine = Instantiate(LineListenReport, WriteParent.transform);
                    Debug.Log("AA" + point);
                    point += entry.Value;
                    objLine.transform.GetChild(0).GetComponent<Text>().text = entry.Key;
                    objLine.transform.GetChild(1).GetComponent<Text>().text = entry.Value.ToString();

                }


                LayoutRebuilder.ForceRebuildLayoutImmediate(WriteParent.GetComponent<RectTransform>());

                float aveReport = point / DicReport.Count;
                // Each opened report with writing items adds its section score to HomeManager's
                // writing total.
                HomeManager.instance.pointWrite += aveReport;

                Debug.Log("Point Wirite :" + aveReport);
                if (aveReport < 20)
                {
                    listStarWrite[0].SetActive(true);
                }
                else if (aveReport >= 20 && aveReport < 40)
                {
                    listStarWrite[0].SetActive(true);
                    listStarWrite[1].SetActive(true);
                }
                else if (aveReport >= 40 && aveReport < 60)
                {
                    listStarWrite[0].SetActive(true);
                    listStarWrite[1].SetActive(true);
                    listStarWrite[2].SetActive(true);
                }
                else if (aveReport >= 60 && aveReport < 80)
                {
                    listStarWrite[0].SetActive(true);
                    listStarWrite[1].SetActive(true);
                    listStarWrite[2].SetActive(true);
                    listStarWrite[3].SetActive(true);
                }
                else
                {
                    listStarWrite[0].SetActive(true);
                    listStarWrite[1].SetActive(true);
                    listStarWrite[2].SetActive(true);
                    listStarWrite[3].SetActive(true);
                    listStarWrite[4].SetActive(true);
                }
            }
        }
        
    }


    /// <summary>
    /// Passes this panel's object to HomeManager, which handles leaving the report.
    /// </summary>
    public void OnBackLessonReport()
    {
        HomeManager.instance.OnClickBackLessonReport(gameObject);
    }

    public void OnClickKetNoiGiaoVien()
    {
        HomeManager.instance.KetNoiGiaoVien();
    }

    /// <summary>
    /// Logs a share event, then opens the lesson report page in the system browser, identified by
    /// profile and lesson ids.
    /// </summary>
    public void OnClickKhoeNgay()
    {
        // Falls back to -1 when no profile id has been saved.
        string idProfile = PlayerPrefs.GetInt(DataInfo.KEY_PROFILE_ID, -1).ToString();
        string idLesson = HomeManager.idLesson.ToString();
        // The event label joins the level, unit and lesson ids: level 2, unit 3, lesson 15 gives
        // "L2U3B15".
        UsingFirebaseAnalytic.instance.LessonReportShare("L" + HomeManager.level + "U" + HomeManager.idUnit + "B" + idLesson);
        Application.OpenURL("https://app.lessonshare.example/lessonReport.html?profileid="+ idProfile + "&lessonid="+ idLesson);
    }

    // Update is called once per frame
    void Update()
    {
        // On each frame with wheel movement, the view shifts by 0.02 of its normalized range: up
        // for a positive delta, down for a negative one.
        if (Input.mouseScrollDelta.y > 0)
        {
            scrRect.verticalNormalizedPosition += 0.02f;
        }
        if (Input.mouseScrollDelta.y < 0)
        {
            scrRect.verticalNormalizedPosition -= 0.02f;
        }
    }

    /// <summary>
    /// Uppercases the first character: "hello" becomes "Hello". A single character or an empty
    /// string goes through ToUpper whole, and null returns null.
    /// </summary>
    public string FirstLetterToUpper(string str)
    {
        if (str == null)
            return null;

        if (str.Length > 1)
            return char.ToUpper(str[0]) + str.Substring(1);

        return str.ToUpper();
    }

    /// <summary>
    /// Downloads an image and sets it as the sprite of imgTarget's Image.
    /// </summary>
    private IEnumerator LoadImage(string urlImg, GameObject imgTarget)
    {
        if (!urlImg.Contains("https://"))
        {
            urlImg = LocalPathUtils.domain + urlImg;
        }
        using (WWW www = new WWW(urlImg))
        {
            yield return www;
            // A failed download keeps the avatar's own image.
            if (!string.IsNullOrEmpty(www.error)) yield break;
            // The 1x1 size is only a start; LoadImageIntoTexture resizes the texture to the
            // downloaded image.
            Texture2D texture = new Texture2D(1, 1);
            www.LoadImageIntoTexture(texture);
            Debug.Log(urlImg);
            // The sprite covers the whole texture, with its pivot at the center.
            Sprite addImg = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), Vector2.one / 2f);
            imgTarget.GetComponent<Image>().sprite = addImg;
            addImg = null;
            texture = null;
        }
    }

    /// <summary>
    /// Shows the share button when the view is near the bottom, where verticalNormalizedPosition is
    /// 0; at 0.15 or above the button is hidden.
    /// </summary>
    public void ControllerBtnKhoeNgay()
    {
        if(scrRect.verticalNormalizedPosition < 0.15)
        {
            btnKhoeNgay.gameObject.SetActive(true);
            btnKhoeNgay.interactable = true;
            btnKhoeNgay.gameObject.transform.GetChild(0).gameObject.SetActive(true);
            // Fades in over 0.5 seconds. The hide branch sets alpha to 0 at once, so the next show
            // fades in from transparent.
            btnKhoeNgay.GetComponent<UnityEngine.UI.ProceduralImage.ProceduralImage>().DOFade(1, 0.5f);
        }
        else
        {
            btnKhoeNgay.gameObject.SetActive(false);
            btnKhoeNgay.interactable = false;
            btnKhoeNgay.gameObject.transform.GetChild(0).gameObject.SetActive(false);
            btnKhoeNgay.GetComponent<UnityEngine.UI.ProceduralImage.ProceduralImage>().DOFade(0, 0);
        }
    }
}
