/*
 * Loads one exercise's media and then shows its game prefab behind a loading panel.
 * GetJsonGameData asks the API for the exercise. Its callback stores the exercise id, and
 * FillResoucreGame reads the platform code, counts the expected files into totalFileLoad and
 * starts coroutines that download images, audio and video into per-platform dictionaries and data
 * objects, raising fileLoaded as downloads finish. Update turns the two counters into a ratio,
 * runs an animated progress bar in normal builds, and watches for a lost connection or a bar stuck
 * at 99. When the ratio reaches 1, doneLoading ends the animation, instantiates the prefab at the
 * platform code's index in GameType, hands it the exercise id and hides the panel, after which
 * NextStep walks through the instantiated games and finally destroys this loader.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.Networking;
using DG.Tweening;
using Game_1_Demo;
using Game_2;
using Game_4;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using KKSpeech;
using Newtonsoft.Json;
using Spine.Unity;

/// <summary>
/// Counters, flags and listGame are reset only in Start, and guards such as isLoadding1Lan are
/// never cleared, so each exercise load expects its own instance of this component.
/// </summary>
public class LoadSingleGame : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the most recently awakened loader; a later instance replaces the reference.
    /// </summary>
    public static LoadSingleGame instance;

    /// <summary>
    /// Exercise id received from the API callback; doneLoading reads it to look up the platform
    /// code again and to hand it to the instantiated game's component.
    /// </summary>
    private int ID;

    /// <summary>
    /// Prefabs indexed directly by platform code, so element 7 is the prefab instantiated for code
    /// 7. The list has to reach the highest code the API sends, or the indexer in doneLoading
    /// throws ArgumentOutOfRangeException.
    /// </summary>
    public List<GameObject> GameType;

    /// <summary>
    /// Number of files CountingTotalFiles expects for this exercise; it is the denominator of the
    /// progress ratio computed in Update.
    /// </summary>
    private int totalFileLoad;

    /// <summary>
    /// Raised by download callbacks and coroutines as each file becomes ready; the numerator of the
    /// progress ratio.
    /// </summary>
    public int fileLoaded;

    /// <summary>
    /// Real progress from 0 to 1. Once it reaches 1 Update stops recomputing it and starts
    /// doneLoading.
    /// </summary>
    private float percent;

    /// <summary>
    /// Loading panel. While it is active the offline timer in Update counts, and doneLoading hides
    /// it once the game has been instantiated.
    /// </summary>
    public GameObject Loadding;

    /// <summary>
    /// Pause button that NextStep hides when the game at the new step is tagged Video and shows for
    /// any other tag.
    /// </summary>
    public GameObject buttonPause;

    /// <summary>
    /// True from FillResoucreGame until loading completes or the 99 percent timeout fires; Update
    /// tracks progress only while it is set.
    /// </summary>
    private bool isStartGame;

    /// <summary>
    /// Index into listGame of the game shown now; NextStep increments it before switching.
    /// </summary>
    private int step;

    /// <summary>
    /// Parent transform under which doneLoading instantiates the game prefab.
    /// </summary>
    public Transform gameRoot;

    // Data

    public Dictionary<string, GameVietChu> listGameVietChu;
    /// <summary>
    /// Each of these dictionaries is recreated by its filler method and then holds a single entry
    /// keyed by the exercise id string; the data object inside has arrays that the download
    /// coroutines fill in later.
    /// </summary>
    public Dictionary<string, Game2New> listGame2New;
    public Dictionary<string, GameKeoTha> listGameKeoTha;
    public Dictionary<string, GameKeoThaNew> listGameKeoThaNew;
    public Dictionary<string, GameSpeech> listGameSpeech;
    public Dictionary<string, GameVideo> listGameVideo;
    public Dictionary<string, GameSpeechLoai2> listGameSpeechLoai2;
    /// <summary>
    /// Game 1 resources keyed by exercise id plus a suffix: "bg", "video", "audio", "step" plus an
    /// answer id, or "select" plus a selection id. For exercise 42 and answer 7 the answer sprites
    /// sit under "42step7".
    /// </summary>
    [Header("Game 1")] public Dictionary<string, List<Sprite>> allSprite;
    public Dictionary<string, List<AudioClip>> allAudioClip;
    public Dictionary<string, List<string>> clip_PLA1;

    /// <summary>
    /// Same key scheme as the Game 1 dictionaries, filled by AddKey_2.
    /// </summary>
    [Header("Game 2")] public Dictionary<string, List<Sprite>> allSprite_2;
    public Dictionary<string, List<AudioClip>> allAudioClip_2;
    public Dictionary<string, List<string>> clip_PLA2;

    /// <summary>
    /// Game 4 adds a "question" sprite list and splits each answer into "step" and "touch" sprite
    /// lists; AddKey_4 shows how.
    /// </summary>
    [Header("Game 4")] public Dictionary<string, List<Sprite>> allSprite_4;
    public Dictionary<string, List<AudioClip>> allAudioClip_4;
    public Dictionary<string, List<string>> clip_PLA4;
    
    /// <summary>
    /// Same key scheme as the Game 1 dictionaries, filled by AddKey_12.
    /// </summary>
    [Header("Game 12")] public Dictionary<string, List<Sprite>> allSprite_12;
    public Dictionary<string, List<AudioClip>> allAudioClip_12;
    public Dictionary<string, List<string>> clip_PLA12;


    /// <summary>
    /// Keeps Update from starting FakeLoading more than once during one load.
    /// </summary>
    private bool checkIsPlayingTweenOwl;

    /// <summary>
    /// Handle to the running FakeLoading coroutine so doneLoading can stop it. It stays null in
    /// test builds, where that coroutine is never started, and doneLoading then skips the closing
    /// animation.
    /// </summary>
    private Coroutine cortinFakeLoading;
    /// <summary>
    /// Set by doneLoading while the slider tweens to 1, so Update keeps rewriting the percentage
    /// text until the tween ends.
    /// </summary>
    private bool boolSliderDone;
    /// <summary>
    /// Seconds of one unbroken offline stretch while the loading panel is shown.
    /// </summary>
    private float timer;

    /// <summary>
    /// Ensures doneLoading is started only once per instance.
    /// </summary>
    private bool isLoadding1Lan;
    /// <summary>
    /// Seconds the animated bar has shown exactly 99 percent; at 60 the error dialog appears.
    /// </summary>
    private float timerLoad99;
    /// <summary>
    /// Which end the owl was last sent to: true after it flies to PointTo, false after it returns
    /// to PointFrom. FakeLoading flips it every round.
    /// </summary>
    private bool OwlVotLen;

    /// <summary>
    /// Easing for any move toward PointTo, whether of the owl or of the ship.
    /// </summary>
    public AnimationCurve curveLen;
    /// <summary>
    /// Easing for any move toward PointFrom, whether of the owl or of the ship.
    /// </summary>
    public AnimationCurve curveLui;

    
    /// <summary>
    /// Publishes this loader in Awake, which Unity runs before any Start, so other objects can
    /// reach it through instance from their own Start.
    /// </summary>
    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Resets the counters and step, then asks the API for the exercise; downloads begin only from
    /// the API callback, not here.
    /// </summary>
    void Start()
    {
        isStartGame = false;
        totalFileLoad = 0;
        fileLoaded = 0;
        percent = 0;
        step = 0;

        GetJsonGameData();
    }

    private void Update()
    {
        // Runs only while the loading panel is visible and the device reports no connection. The
        // timer adds up one unbroken stretch offline; it starts again when the connection is back.
        if (!CheckInternetConnection.CheckConnectionNow() &&Loadding.activeSelf)
        {
            timer += Time.deltaTime;
            // After 30 seconds offline, the partly written video folder is deleted so a broken mp4
            // is not reused later. The player is then sent home with a popup, once per 30 seconds.
            if (timer >= 30)
            {
                timer = 0;
                // LoadVideoPlayer writes videos for ordinary exercises into this folder; the
                // separate VideoGame1 folder is not touched here.
                DirectoryInfo directory = new DirectoryInfo(Application.persistentDataPath + "/VideoGame");
                if (directory.Exists)
                {
                    directory.Delete(true);
                }
                // Removes the game panel tagged PanelGamePlay before the home panel is shown
                // again.
                Destroy(GameObject.FindGameObjectWithTag("PanelGamePlay"));
                HomeManager.instance.PanelHome.SetActive(true);
                // The popup is parented to this loader's transform.
                GameObject panelp = Instantiate(HomeManager.instance.PanelPopUpPanelThongBao, transform);
                panelp.GetComponent<PanelPopUpThongBaoUnLock>().popUp1.SetActive(true);
                panelp.GetComponent<PanelPopUpThongBaoUnLock>().textPopUp1.text = "Mất kết nối mạng, vui lòng kiểm tra lại!";
            }
        }
        else
        {
            // Any frame with a connection, or with the panel hidden, restarts the 30 second count,
            // so short drops never trigger the reset.
            timer = 0;
        }

        if (isStartGame)
        {
            // Progress is only recomputed while below 1; on the frame after it reaches 1 the else
            // branch below runs instead.
            if (percent < 1)
            {
                // Example: 3 of 12 files loaded gives 0.25. The cast to float keeps integer
                // division from rounding this down to 0. With no file counted (codes 5 and 9, or
                // an exercise without files) loading is done at once.
                percent = totalFileLoad == 0 ? 1 : (float) fileLoaded / totalFileLoad;
                Debug.Log(fileLoaded + "/" + totalFileLoad);

                // Test builds show the real ratio directly on the panel's first child image
                // instead of the animated bar.
                if (HomeManager.instance.BuildTestGame)
                {
                    Loadding.transform.GetChild(0).GetComponent<Image>().fillAmount = percent;
                }
                else
                {
                // In normal builds the visible bar follows FakeLoading's timed animation, not the
                // real ratio, so it may run ahead of or behind the actual downloads.
                if (!checkIsPlayingTweenOwl)
                {

                    checkIsPlayingTweenOwl = true;
                    cortinFakeLoading = StartCoroutine(FakeLoading());
                }

                    // The text follows the animated slider, truncated by the int cast: a slider
                    // value of 0.734 shows "Loading...73%".
                    PanelLoading.instance.textLoading.text = "Loading..." + (int)(PanelLoading.instance._slider.value * 100) + "%";

                // FakeLoading's final target always falls between 0.99 and 1, so a load that
                // outlasts the animation rests at 99. Only then does this timer count, and it
                // stops counting at 60 seconds.
                if ((int)(PanelLoading.instance._slider.value * 100) == 99 && timerLoad99 <= 60)
                {
                    timerLoad99 += Time.deltaTime;
                    print(timerLoad99);
                    if (timerLoad99 >= 60)
                    {
                       // Clearing isStartGame stops all progress tracking, so the dialog is raised
                       // only once.
                       isStartGame = false;
                       PopupManager.PopUpDialog("Thông báo", "Có lỗi xảy ra. vui lòng xem lại kết nối mạng và thử lại",
                           "", "Đóng", "Thử lại", PopupManager.DialogType.YesNoDialog,
                           () =>
                           {
                               // First dialog callback: reload the Home scene.
                               SceneManager.LoadScene("Home");
                           },
                           () =>
                           {
                               // Second dialog callback: remove the game panel, show the home
                               // loading view, request the exercise list of HomeManager.idPart
                               // again and destroy this loader.
                               Destroy(GameObject.FindGameObjectWithTag("PanelGamePlay"));
                               Debug.Log("idPart" + HomeManager.idPart);
                               HomeManager.instance.Loadding1.SetActive(true);
                               HomeManager.instance.CallApiListGame(HomeManager.idPart,HomeManager.instance.CallbackListGame);
                               Destroy(gameObject);
                           });
                    }
                }
                }
            }

            else
            {
                // Reached on the frame after percent hits 1. Clearing isStartGame and checking
                // isLoadding1Lan make this branch start doneLoading only once.
                checkIsPlayingTweenOwl = false;
                isStartGame = false;
                if (!isLoadding1Lan)
                {
                    isLoadding1Lan = true;
                    StartCoroutine(doneLoading());
                }
            }
        }

        // While doneLoading's final slider tween is running, the percentage text keeps following
        // the slider; the flag clears once the text shows the full slider.
        if (boolSliderDone)
        {
            PanelLoading.instance.textLoading.text = "Loading..." + (int)(PanelLoading.instance._slider.value * 100) + "%";
            // Stays true until the slider reaches 1, so the last frame it runs writes
            // "Loading...100%".
            boolSliderDone = PanelLoading.instance._slider.value < 1;
        }
    }

    /// <summary>
    /// Requests game info for the chosen game type with the stored user id and the current lesson
    /// id. A type id of -1 means no request and nothing is loaded. With no stored user, the id
    /// falls back to -1 and is sent as the string "-1".
    /// </summary>
    public void GetJsonGameData()
    {
        int gameid = UsingFirebaseAuth.instance.mTypeGameID;
        if (gameid != -1)
        {
            int userId = PlayerPrefs.GetInt(DataInfo.KEY_USER_ID, -1);
            StartCoroutine(APIRequest.instance.ApiGetGameInfo(gameid, userId.ToString(), HomeManager.idLesson.ToString(),
                CallbackApiGetGameInfo));
        }
    }

    /// <summary>
    /// Starts a fresh score record on APIRequest with one step keyed by the exercise id and an
    /// empty per-round result dictionary; any earlier record is replaced.
    /// </summary>
    private void CreateJsonUpPoint(int idGame, int platformCode)
    {
        APIRequest.instance.upPoint = new UpPoint();
        APIRequest.instance.upPoint.steps = new Dictionary<string, StepInfo>();
        StepInfo stepinfo = new StepInfo();
        // Code 7 starts its step at 100 points; every other code keeps StepInfo's default point.
        if (platformCode == 7)
        {
            stepinfo.point = 100;
        }

        APIRequest.instance.upPoint.steps.Add(idGame.ToString(), stepinfo);
        APIRequest.instance.upPoint.steps[idGame.ToString()].result = new Dictionary<string, InfoPerRound>();
    }

    #region APPI REQUEST

    /// <summary>
    /// API callback: on success it remembers the exercise id and starts loading; on failure it only
    /// logs, and nothing is downloaded.
    /// </summary>
    private void CallbackApiGetGameInfo(int exerciseid, bool isDone)
    {
        if (isDone)
        {
            ID = exerciseid;
            FillResoucreGame(exerciseid);
        }
        else
        {
            Debug.Log("Loi~ API");
        }
    }

    #endregion


    #region FillResourceGame

    /// <summary>
    /// Reads the exercise data cached by APIRequest under the id string, creates the score record,
    /// then per platform code counts the expected files and starts that code's filler. A null data
    /// object returns before isStartGame is set, and a non-numeric platform_code makes int.Parse
    /// throw.
    /// </summary>
    public void FillResoucreGame(int exerciseid)
    {
        Data data = APIRequest.instance.dicData[exerciseid.ToString()].data;
        if (data == null) return;
        int platform_code = int.Parse(data.platform_code);
        CreateJsonUpPoint(exerciseid, platform_code);
        // Set before downloads start so Update begins tracking progress. The files are counted
        // below, in this same call, before Update runs again.
        isStartGame = true;
        // Codes without a case here, 5 and 9 included, count nothing, so Update sees zero files
        // and finishes at once; doneLoading still instantiates GameType at that code's index.
        switch (platform_code)
        {
            case 5:
            case 9:
            {
                break;
            }
            case 6:
            {
                // Counting runs first in every case, and since each case counts and starts its
                // filler within this call, Update never sees a partial total.
                CountingTotalFiles(exerciseid.ToString(), 6);
                Debug.Log("FILL TYPE GAME 6");
                GetDataGameVietChu(exerciseid.ToString());
                break;
            }
            //IPeak Loại 2
            case 11:
            {
                CountingTotalFiles(exerciseid.ToString(), 11);
                Debug.Log("FILL TYPE GAME ISpeak Loai 2");
                GetDataGameSpeechLoai2(exerciseid.ToString());
                break;
            }
            // Kéo thả
            case 3:
            {
                CountingTotalFiles(exerciseid.ToString(), 3);
                Debug.Log("FILL TYPE GAME 3");
                GetDataGameKeoTha(exerciseid.ToString());
                break;
            }
            //GAME 1
            case 1:
            {
                CountingTotalFiles(exerciseid.ToString(), 1);
                Debug.Log("FILL TYPE GAME 1");
                // Codes 1, 2, 4 and 12 keep their resources in dictionaries of lists rather than
                // in a single data object.
                AddKey(exerciseid.ToString());



                break;
            }
            //GAME2
            case 2:
            {
                CountingTotalFiles(exerciseid.ToString(), 2);
                Debug.Log("FILL TYPE GAME 2");
                AddKey_2(exerciseid.ToString());
                break;
            }
            //GAME 8
            case 8:
            {
                CountingTotalFiles(exerciseid.ToString(), 8);
                Debug.Log("FILL TYPE GAME 8");
                GetDataGameSpeech(exerciseid.ToString());
                break;
            }
            //GAME 4
            case 4:
            {
                CountingTotalFiles(exerciseid.ToString(), 4);
                Debug.Log("FILL TYPE GAME 4");
                AddKey_4(exerciseid.ToString());
                break;
            }
            //GAME VIDEO
            case 7:
            {
                CountingTotalFiles(exerciseid.ToString(), 7);
                Debug.Log("FILL TYPE GAME VIDEO");
                GetDataGameVideo(exerciseid.ToString());
                break;
            }
            //GAME KEO THA NEW
            case 10:
            {
                CountingTotalFiles(exerciseid.ToString(), 10);
                Debug.Log("FILL TYPE GAME KEO THA NEW");
                GetDataGameKeoThaNew(exerciseid.ToString());
                break;
            }
            //GAME CONFUSE
            case 13:
            {
                CountingTotalFiles(exerciseid.ToString(), 13);
                Debug.Log("FILL TYPE GAME KEO THA NEW");
                GetDataGame2New(exerciseid.ToString());
                break;
            }
            //GAME 12
            case 12:
            {
                CountingTotalFiles(exerciseid.ToString(), 12);
                Debug.Log("FILL TYPE GAME 1");
                AddKey_12(exerciseid.ToString());
                break;
            }
        }
    }

    /// <summary>
    /// Drives the visible bar without regard to real progress. Each round raises the target by a
    /// random 0.05 to 0.1 while below 0.6, and by 0.01 after that, tweening the slider and the fill
    /// image to it over 2.5 seconds. From 0 it takes six to twelve rounds to pass 0.6 and then
    /// roughly thirty to forty more to reach 0.99, where the loop ends.
    /// </summary>
    IEnumerator FakeLoading()
    {
        float totalPhanTram = 0;
        // The last step adds 0.01 to a value below 0.99, so the final target lies in [0.99, 1) and
        // the slider stays just short of full.
        while (totalPhanTram < 0.99f)
        {
            if (totalPhanTram < 0.6f)
                totalPhanTram += UnityEngine.Random.Range(0.05f, 0.1f);
            else
                totalPhanTram += 0.01f;

            PanelLoading.instance._slider.DOValue(totalPhanTram, 2.5f);
            PanelLoading.instance.FillFake.GetComponent<Image>().DOFillAmount(totalPhanTram, 2.5f);
            // The first round and every second one after it send the owl out to PointTo and the
            // ship back to PointFrom; the rounds in between reverse both moves.
            if (!OwlVotLen)
            {
                OwlVotLen = true;
                PanelLoading.instance.Owl.transform
                    .DOLocalMove(PanelLoading.instance.PointTo.localPosition, 2.5f).SetEase(curveLen);
                PanelLoading.instance.PhiThuyen.transform.DOLocalMove(PanelLoading.instance.PointFrom.localPosition, 2.5f).SetEase(curveLui);
                yield return new WaitForSeconds(0.85f);
                // fly_2 plays once on track 0, and the coroutine waits for it to complete before
                // setting fly_1 to loop.
                var trackEntry =PanelLoading.instance.Owl.transform.GetChild(0).GetComponent<SkeletonAnimation>().AnimationState.SetAnimation(0,"fly_2", false);
                yield return new WaitForSpineAnimationComplete(trackEntry);
                PanelLoading.instance.Owl.transform.GetChild(0).GetComponent<SkeletonAnimation>().AnimationState.SetAnimation(0, "fly_1", true);

            }
            else
            {
                // On a return round the owl's fly_2 starts at once, without the 0.85 second delay
                // of an outward round.
                OwlVotLen = false;
                PanelLoading.instance.Owl.transform
                    .DOLocalMove(PanelLoading.instance.PointFrom.localPosition, 2.5f).SetEase(curveLui);
                PanelLoading.instance.PhiThuyen.transform.DOLocalMove(PanelLoading.instance.PointTo.localPosition, 2.5f).SetEase(curveLen);
                var trackEntry =PanelLoading.instance.Owl.transform.GetChild(0).GetComponent<SkeletonAnimation>().AnimationState.SetAnimation(0,"fly_2", false);
                yield return new WaitForSpineAnimationComplete(trackEntry);
                PanelLoading.instance.Owl.transform.GetChild(0).GetComponent<SkeletonAnimation>().AnimationState.SetAnimation(0, "fly_1", true);
            }

            // Pause before the next round: 0.85 seconds after an outward round, 2.7 after a
            // return.
            if(OwlVotLen)
                yield return new WaitForSeconds(0.85f);
            else 
                yield return new WaitForSeconds(2.7f);
        }
    }

    /// <summary>
    /// Finishes the load. After 0.3 seconds it stops the animation and tweens the bar to 1 over one
    /// second, waits 1.3 seconds so that tween has ended, then instantiates the game, passes it the
    /// exercise id and hides the loading panel.
    /// </summary>
    IEnumerator doneLoading()
    {

        Debug.Log("Done Loading");

        yield return new WaitForSeconds(0.3f);
        if (cortinFakeLoading != null)
        {
            // Lets Update keep the percentage text following the closing tween.
            boolSliderDone = true;
            // The running 2.5 second tweens are killed first so they do not compete with the
            // one-second tweens started below.
            PanelLoading.instance.Owl.transform.DOKill();
            PanelLoading.instance.PhiThuyen.transform.DOKill();
            PanelLoading.instance._slider.DOKill();
            PanelLoading.instance.FillFake.GetComponent<Image>().DOKill();

            // Stopping the coroutine ends its loop before it can issue another round of tweens.
            StopCoroutine(cortinFakeLoading);
            PanelLoading.instance._slider.DOValue(1, 1);
            PanelLoading.instance.FillFake.GetComponent<Image>().DOFillAmount(1, 1);
            // Compares how far each sprite is from x = 0, whatever its side. With the owl at x =
            // -120 and the ship at 80, the owl is farther out, so it returns to PointFrom while
            // the ship goes to PointTo.
            float phiThuyenPos = PanelLoading.instance.PhiThuyen.transform.localPosition.x;
            if (phiThuyenPos < 0) phiThuyenPos *= -1;
            float OwlPos = PanelLoading.instance.Owl.transform.localPosition.x;
            if (OwlPos < 0) OwlPos *= -1;
            if (OwlPos > phiThuyenPos)
            {
                PanelLoading.instance.Owl.transform
                    .DOLocalMove(PanelLoading.instance.PointFrom.localPosition, 1f).SetEase(curveLui);
                PanelLoading.instance.PhiThuyen.transform.DOLocalMove(PanelLoading.instance.PointTo.localPosition, 1f).SetEase(curveLen);
            }
            else
            {
                PanelLoading.instance.Owl.transform
                    .DOLocalMove(PanelLoading.instance.PointTo.localPosition, 1f).SetEase(curveLen);
                PanelLoading.instance.PhiThuyen.transform.DOLocalMove(PanelLoading.instance.PointFrom.localPosition, 1f).SetEase(curveLui);
            }
        }

        // 1.3 seconds outlasts the one-second closing tweens, so the bar is full before the game
        // appears.
        yield return new WaitForSeconds(1.3f);

        // Reads the platform code again from the cached data, using the ID stored by the API
        // callback.
        int platform_code = int.Parse(APIRequest.instance.dicData[ID.ToString()].data.platform_code);
        // The prefab index is the platform code itself.
        GameObject itemGameType = Instantiate(GameType[platform_code], gameRoot);
        // Each case hands the exercise id to the component its prefab carries; codes without a
        // case, such as 5 and 9, get no id from here.
        switch (platform_code)
        {
            //GAME 1
            case 1:
            {
                itemGameType.GetComponent<BindingDatasGame1>().gameID = ID;
                break;
            }

            //GAME 2
            case 2:
            {
                itemGameType.GetComponent<BindingDatasGame2>().gameID = ID;
                break;
            }

            //GAME 4
            case 4:
            {
                itemGameType.GetComponent<BindingDatasGame4>().gameID = ID;
                break;
            }
            //Kéo Thả
            case 3:
            {
                itemGameType.GetComponent<GameKeoThaController>().gameId = ID;
                break;
            }
            //GAME Speech Loại 1
            case 8:
            {
                // Codes 8 and 11 both use GameSpeechController; the ISpeakLoai1 flag is the only
                // difference set here.
                itemGameType.GetComponent<GameSpeechController>().gameId = ID;
                itemGameType.GetComponent<GameSpeechController>().ISpeakLoai1 = true;
                break;
            }
            //IPeak Loại 2
            case 11:
            {
                itemGameType.GetComponent<GameSpeechController>().gameId = ID;
                itemGameType.GetComponent<GameSpeechController>().ISpeakLoai1 = false;
                break;
            }
            //Kéo THả New
            case 10:
            {
                itemGameType.GetComponent<GameKeoThaNewController>().gameId = ID;
                break;
            }
            case 7:
            {
                itemGameType.GetComponent<VideoGame>().gameId = ID;
                break;
            }
            case 6:
            {
                itemGameType.GetComponent<NumberController>().gameId = ID;
                break;
            }
            case 13:
            {
                itemGameType.GetComponent<Game2NewController>().gameId = ID;
                break;
            }
            case 12:
            {
                itemGameType.GetComponent<BindingDatasGame12>().gameID = ID;
                break;
            }
        }

        // listGame starts empty and doneLoading runs once, so this game becomes element 0, the one
        // shown first.
        listGame.Add(itemGameType);
        listGame[0].SetActive(true);

        // Hiding the panel also stops the offline timer in Update, which only counts while the
        // panel is active.
        Loadding.SetActive(false);
    }

    /// <summary>
    /// Advances to the next game in listGame, stopping any speech recording first. Only the game at
    /// the new step stays active, and the pause button is hidden when that game is tagged Video.
    /// Once step passes the last game, Unity's Caching cache is cleared and this loader is
    /// destroyed; with the single game doneLoading adds, the first call already does that.
    /// </summary>
    public void NextStep()
    {
        step++;
        // Stopped before switching so a recording from the previous game cannot carry over.
        SpeechRecognizer.StopIfRecording();
        for (int i = 0; i < listGame.Count; i++)
        {
            // The bound is checked inside the loop, so with an empty listGame nothing happens at
            // all.
            if (step < listGame.Count)
            {
                if (i == step)
                {
                    listGame[i].SetActive(true);
                    if (listGame[i].tag == "Video")
                    {
                        buttonPause.SetActive(false);
                    }
                    else
                    {
                        buttonPause.SetActive(true);
                    }
                }
                else
                {
                    listGame[i].SetActive(false);
                }
            }
            else
            {
                // Runs once per element once the steps are used up; Destroy takes effect at the
                // end of the frame, so the loop still completes.
                Caching.ClearCache();
                Destroy(gameObject);
            }
        }
    }

    /// <summary>
    /// Builds Game 1's dictionaries from the cached exercise data: background sprite, video path,
    /// per-answer sprite and voice lists, per-selection sprite lists and one list of question
    /// voices. Each list is stored in its dictionary before its downloads start and is filled as
    /// they complete, so its order is completion order. Sprites and answer clips are named by
    /// resource index, question clips by question id.
    /// </summary>
    private void AddKey(string exerciseid)
    {
        allSprite = new Dictionary<string, List<Sprite>>();
        allAudioClip = new Dictionary<string, List<AudioClip>>();
        clip_PLA1 = new Dictionary<string, List<string>>();

        Data data = APIRequest.instance.dicData[exerciseid].data;


        // The background callback ignores the success flag; that overload only calls back after a
        // successful download.
        if (!string.IsNullOrEmpty(data.image))
        {
            StartCoroutine(DownloadAssetsFromURL(LocalPathUtils.GetURLString(data.image),
                (sprite, success) =>
                {
                    List<Sprite> list = new List<Sprite>();
                    list.Add(sprite);

                    // Stored under "<id>bg" as a list holding one sprite.
                    allSprite.Add(exerciseid + "bg", list);
                    fileLoaded++;
                })
            );
        }

        if (!string.IsNullOrEmpty(data.video))
        {
            // LoadVideoPlayer downloads or reuses the file; only the path from
            // LocalPathUtils.GetVideoInGame is stored here, under "<id>video".
            StartCoroutine(LoadVideoPlayer(exerciseid, true));
            var pathVideo = LocalPathUtils.GetVideoInGame(exerciseid);
            List<string> list = new List<string> { pathVideo};
            clip_PLA1.Add(exerciseid + "video", list);
        }

        // Every answer gets its "step" entry even when it has no images, so the key exists for
        // each answer id; two answers with the same id make Dictionary.Add throw.
        List<Answer> answers = data.answers;
        foreach (Answer item in answers)
        {
            List<Node> node = item.resource;

            List<Sprite> spriteList = new List<Sprite>();
            allSprite.Add(exerciseid + "step" + item.id, spriteList);
            for (int i = 0; i < node.Count; i++)
            {
                int index = i;
                if (!string.IsNullOrEmpty(node[i].file_path))
                {
                    StartCoroutine(DownloadAssetsFromURL(LocalPathUtils.GetURLString(node[i].file_path),
                            index.ToString(),
                            (sprite, success) =>
                            {
                                if (success)
                                {
                                    spriteList.Add(sprite);
                                    fileLoaded++;
                                }
                            })
                    );
                }
            }
        }

        ///resourceSelect

        List<AdditionalItems> additional = data.selections;
        if (additional.Count > 0)
        {
            foreach (AdditionalItems item in additional)
            {
                List<MappingInfo> mappingInfo = item.resource;

                List<Sprite> addSpriteList = new List<Sprite>();
                // Keyed "<id>select<selection id>"; selection images are loaded from each
                // MappingInfo's image field.
                allSprite.Add(exerciseid + "select" + item.id, addSpriteList);
                for (int i = 0; i < mappingInfo.Count; i++)
                {
                    int index = i;
                    if (!string.IsNullOrEmpty(mappingInfo[i].image))
                    {
                        StartCoroutine(DownloadAssetsFromURL(LocalPathUtils.GetURLString(mappingInfo[i].image),
                                index.ToString(),
                                (sprite, success) =>
                                {
                                    if (success)
                                    {
                                        addSpriteList.Add(sprite);
                                        fileLoaded++;
                                    }
                                })
                        );
                    }
                }
            }
        }

        //audio
        foreach (Answer item in answers)
        {
            List<Node> node = item.resource;
            //audio
            List<AudioClip> audioClipList = new List<AudioClip>();
            allAudioClip.Add(exerciseid + "step" + item.id, audioClipList);
            for (int i = 0; i < node.Count; i++)
            {
                int index = i;
                if (!string.IsNullOrEmpty(node[i].voice_path))
                {
                    StartCoroutine(DownloadAudioClipFromURL(LocalPathUtils.GetURLString(node[i].voice_path),
                            index.ToString(),
                            (clip, success) =>
                            {
                                if (success)
                                {
                                    audioClipList.Add(clip);
                                    fileLoaded++;
                                }
                            })
                    );
                }
            }
        }

        List<Question> question = data.questions;
        List<AudioClip> audioClipListquest = new List<AudioClip>();
        // Question voices share one list under "<id>audio", each clip named by its question id.
        allAudioClip.Add(exerciseid + "audio", audioClipListquest);
        for (int i = 0; i < question.Count; i++)
        {
            int index = i;
            if (!string.IsNullOrEmpty(question[i].voice))
            {
                StartCoroutine(DownloadAudioClipFromURL(LocalPathUtils.GetURLString(question[i].voice),
                        question[i].id.ToString(),
                        (clip, success) =>
                        {
                            if (success)
                            {
                                audioClipListquest.Add(clip);
                                fileLoaded++;
                            }
                        })
                );
            }
        }
    }

    /// <summary>
    /// Same steps and keys as AddKey, writing into the Game 2 dictionaries instead.
    /// </summary>
    private void AddKey_2(string exerciseid)
    {
        allSprite_2 = new Dictionary<string, List<Sprite>>();
        allAudioClip_2 = new Dictionary<string, List<AudioClip>>();
        clip_PLA2 = new Dictionary<string, List<string>>();

        Data data = APIRequest.instance.dicData[exerciseid].data;


        if (!string.IsNullOrEmpty(data.image))
        {
            StartCoroutine(DownloadAssetsFromURL(LocalPathUtils.GetURLString(data.image),
                (sprite, success) =>
                {
                    List<Sprite> list = new List<Sprite>();
                    list.Add(sprite);

                    allSprite_2.Add(exerciseid + "bg", list);
                    fileLoaded++;
                })
            );
        }

        if (!string.IsNullOrEmpty(data.video))
        {
            StartCoroutine(LoadVideoPlayer(exerciseid, true));
            var pathVideo = LocalPathUtils.GetVideoInGame(exerciseid);
            List<string> list = new List<string> { pathVideo};

            clip_PLA2.Add(exerciseid + "video", list);
           
        }

        List<Answer> answers = data.answers;
        foreach (Answer item in answers)
        {
            List<Node> node = item.resource;

            List<Sprite> spriteList = new List<Sprite>();
            allSprite_2.Add(exerciseid + "step" + item.id, spriteList);
            for (int i = 0; i < node.Count; i++)
            {
                int index = i;

                if (!string.IsNullOrEmpty(node[i].file_path))
                {
                    StartCoroutine(DownloadAssetsFromURL(LocalPathUtils.GetURLString(node[i].file_path),
                            index.ToString(),
                            (sprite, success) =>
                            {
                                if (success)
                                {
                                    spriteList.Add(sprite);
                                    fileLoaded++;
                                }
                            })
                    );
                }
            }
        }

        ///resourceSelect

        List<AdditionalItems> additional = data.selections;
        if (additional.Count > 0)
        {
            foreach (AdditionalItems item in additional)
            {
                List<MappingInfo> mappingInfo = item.resource;

                List<Sprite> addSpriteList = new List<Sprite>();
                allSprite_2.Add(exerciseid + "select" + item.id, addSpriteList);
                for (int i = 0; i < mappingInfo.Count; i++)
                {
                    int index = i;
                    if (!string.IsNullOrEmpty(mappingInfo[i].image))
                    {
                        StartCoroutine(DownloadAssetsFromURL(LocalPathUtils.GetURLString(mappingInfo[i].image),
                                index.ToString(),
                                (sprite, success) =>
                                {
                                    if (success)
                                    {
                                        addSpriteList.Add(sprite);
                                        fileLoaded++;
                                    }
                                })
                        );
                    }
                }
            }
        }

        //audio
        foreach (Answer item in answers)
        {
            List<Node> node = item.resource;
            //audio
            List<AudioClip> audioClipList = new List<AudioClip>();
            allAudioClip_2.Add(exerciseid + "step" + item.id, audioClipList);
            for (int i = 0; i < node.Count; i++)
            {
                int index = i;
                if (!string.IsNullOrEmpty(node[i].voice_path))
                {
                    StartCoroutine(DownloadAudioClipFromURL(LocalPathUtils.GetURLString(node[i].voice_path),
                            index.ToString(),
                            (clip, success) =>
                            {
                                if (success)
                                {
                                    audioClipList.Add(clip);
                                    fileLoaded++;
                                }
                            })
                    );
                }
            }
        }

        List<Question> question = data.questions;

        List<AudioClip> audioClipListquest = new List<AudioClip>();
        allAudioClip_2.Add(exerciseid + "audio", audioClipListquest);
        for (int i = 0; i < question.Count; i++)
        {
            int index = i;
            if (!string.IsNullOrEmpty(question[i].voice))
            {
                StartCoroutine(DownloadAudioClipFromURL(LocalPathUtils.GetURLString(question[i].voice),
                        question[i].id.ToString(),
                        (clip, success) =>
                        {
                            if (success)
                            {
                                audioClipListquest.Add(clip);
                                fileLoaded++;
                            }
                        })
                );
            }
        }
    }

    /// <summary>
    /// Builds Game 4's dictionaries. Besides background and video, question images go under
    /// "&lt;id&gt;question" named by question id, and each answer's resources are split by their
    /// value flag: true into "&lt;id&gt;step&lt;answer&gt;", false into
    /// "&lt;id&gt;touch&lt;answer&gt;". Voices are loaded only for value-true resources, and
    /// question voices reuse the questions list read near the start.
    /// </summary>
    private void AddKey_4(string exerciseid)
    {
        allSprite_4 = new Dictionary<string, List<Sprite>>();
        allAudioClip_4 = new Dictionary<string, List<AudioClip>>();
        clip_PLA4 = new Dictionary<string, List<string>>();

        Data data = APIRequest.instance.dicData[exerciseid].data;


        if (!string.IsNullOrEmpty(data.image))
        {
            StartCoroutine(DownloadAssetsFromURL(LocalPathUtils.GetURLString(data.image),
                (sprite, success) =>
                {
                    List<Sprite> list = new List<Sprite>();
                    list.Add(sprite);

                    allSprite_4.Add(exerciseid + "bg", list);
                    fileLoaded++;
                })
            );
        }

        if (!string.IsNullOrEmpty(data.video))
        {
            StartCoroutine(LoadVideoPlayer(exerciseid, true));
         
            var pathVideo = LocalPathUtils.GetVideoInGame(exerciseid);
            List<string> list = new List<string> { pathVideo};

            clip_PLA4.Add(exerciseid + "video", list);
           
        }

        //Question
        List<Question> question = data.questions;
        // Stored before the downloads so the key exists even when no question has an image.
        List<Sprite> _listQues = new List<Sprite>();
        allSprite_4.Add(exerciseid + "question", _listQues);
        for (int i = 0; i < question.Count; i++)
        {
            int index = i;
            if (!string.IsNullOrEmpty(question[i].image))
            {
                StartCoroutine(DownloadAssetsFromURL(LocalPathUtils.GetURLString(question[i].image),
                        question[i].id.ToString(),
                        (sprite, success) =>
                        {
                            if (success)
                            {
                                _listQues.Add(sprite);
                                fileLoaded++;
                            }
                        })
                );
            }
        }

        //SPrite
        List<Answer> answers = data.answers;


        foreach (Answer item in answers)
        {
            // Split example: resources valued [true, false, true] put resources 0 and 2 into the
            // step list as sprites named "0" and "1", and resource 1 into the touch list as "0".
            List<Node> nodeNotSorted = item.resource;
            List<Node> nodes = new List<Node>();
            for (int i = 0; i < nodeNotSorted.Count; i++)
            {
                if (nodeNotSorted[i].value)
                {
                    nodes.Add(nodeNotSorted[i]);
                }
            }

            List<Sprite> _list = new List<Sprite>();
            allSprite_4.Add(exerciseid + "step" + item.id, _list);
            for (int i = 0; i < nodes.Count; i++)
            {
                int index = i;
                if (!string.IsNullOrEmpty(nodes[i].file_path))
                {
                    StartCoroutine(DownloadAssetsFromURL(LocalPathUtils.GetURLString(nodes[i].file_path),
                            index.ToString(),
                            (sprite, success) =>
                            {
                                if (success)
                                {
                                    _list.Add(sprite);
                                    fileLoaded++;
                                }
                            })
                    );
                }
            }


            // Same resource list read again, this time keeping the value-false entries for the
            // touch list.
            List<Node> nodeTouchNotSorted = item.resource;
            List<Node> nodesTouch = new List<Node>();
            for (int i = 0; i < nodeTouchNotSorted.Count; i++)
            {
                if (!nodeTouchNotSorted[i].value)
                {
                    nodesTouch.Add(nodeTouchNotSorted[i]);
                }
            }

            List<Sprite> _listTouch = new List<Sprite>();
            allSprite_4.Add(exerciseid + "touch" + item.id, _listTouch);
            for (int i = 0; i < nodesTouch.Count; i++)
            {
                int index = i;
                if (!string.IsNullOrEmpty(nodesTouch[i].file_path))
                {
                    StartCoroutine(DownloadAssetsFromURL(LocalPathUtils.GetURLString(nodesTouch[i].file_path),
                            index.ToString(),
                            (sprite, success) =>
                            {
                                if (success)
                                {
                                    _listTouch.Add(sprite);
                                    fileLoaded++;
                                }
                            })
                    );
                }
            }
        }

        ///resourceSelect

        List<AdditionalItems> additional = data.selections;
        if (additional.Count > 0)
        {
            foreach (AdditionalItems item in additional)
            {
                List<MappingInfo> mappingInfo = item.resource;

                List<Sprite> addSpriteList = new List<Sprite>();
                allSprite_4.Add(exerciseid + "select" + item.id, addSpriteList);
                for (int i = 0; i < mappingInfo.Count; i++)
                {
                    int index = i;
                    if (!string.IsNullOrEmpty(mappingInfo[i].image))
                    {
                        StartCoroutine(DownloadAssetsFromURL(LocalPathUtils.GetURLString(mappingInfo[i].image),
                                index.ToString(),
                                (sprite, success) =>
                                {
                                    if (success)
                                    {
                                        addSpriteList.Add(sprite);
                                        fileLoaded++;
                                    }
                                })
                        );
                    }
                }
            }
        }

        //Question
        List<AudioClip> _listAudio = new List<AudioClip>();
        allAudioClip_4.Add(exerciseid + "audio", _listAudio);
        for (int i = 0; i < question.Count; i++)
        {
            int index = i;
            if (!string.IsNullOrEmpty(question[i].voice))
            {
                StartCoroutine(DownloadAudioClipFromURL(LocalPathUtils.GetURLString(question[i].voice),
                        question[i].id.ToString(),
                        (clip, success) =>
                        {
                            if (success)
                            {
                                _listAudio.Add(clip);
                                fileLoaded++;
                            }
                        })
                );
            }
        }

        //audio

        foreach (Answer item in answers)
        {
            List<Node> node = item.resource;
            //audio
            List<AudioClip> audioClipList = new List<AudioClip>();
            // The audio list shares the "step" key with the sprite list, but lives in
            // allAudioClip_4.
            allAudioClip_4.Add(exerciseid + "step" + item.id, audioClipList);
            for (int i = 0; i < node.Count; i++)
            {
                int index = i;
                // The name keeps the position in the unfiltered list: for values [false, true] the
                // single voice is named "1", while its sprite in the step list is named "0".
                if (!string.IsNullOrEmpty(node[i].voice_path) && node[i].value)
                {
                    StartCoroutine(DownloadAudioClipFromURL(LocalPathUtils.GetURLString(node[i].voice_path),
                            index.ToString(),
                            (clip, success) =>
                            {
                                if (success)
                                {
                                    audioClipList.Add(clip);
                                    fileLoaded++;
                                }
                            })
                    );
                }
            }
        }
    }
    
    /// <summary>
    /// Same steps and keys as AddKey, writing into the Game 12 dictionaries instead.
    /// </summary>
    private void AddKey_12(string exerciseid)
    {
        allSprite_12 = new Dictionary<string, List<Sprite>>();
        allAudioClip_12 = new Dictionary<string, List<AudioClip>>();
        clip_PLA12 = new Dictionary<string, List<string>>();

        Data data = APIRequest.instance.dicData[exerciseid].data;


        if (!string.IsNullOrEmpty(data.image))
        {
            StartCoroutine(DownloadAssetsFromURL(LocalPathUtils.GetURLString(data.image),
                (sprite, success) =>
                {
                    List<Sprite> list = new List<Sprite>();
                    list.Add(sprite);

                    allSprite_12.Add(exerciseid + "bg", list);
                    fileLoaded++;
                })
            );
        }

        if (!string.IsNullOrEmpty(data.video))
        {
            StartCoroutine(LoadVideoPlayer(exerciseid, true));
            var pathVideo = LocalPathUtils.GetVideoInGame(exerciseid);
            List<string> list = new List<string> { pathVideo};
            clip_PLA12.Add(exerciseid + "video", list);
           
        }

        List<Answer> answers = data.answers;
        foreach (Answer item in answers)
        {
            List<Node> node = item.resource;

            List<Sprite> spriteList = new List<Sprite>();
            allSprite_12.Add(exerciseid + "step" + item.id, spriteList);
            for (int i = 0; i < node.Count; i++)
            {
                int index = i;
                if (!string.IsNullOrEmpty(node[i].file_path))
                {
                    StartCoroutine(DownloadAssetsFromURL(LocalPathUtils.GetURLString(node[i].file_path),
                            index.ToString(),
                            (sprite, success) =>
                            {
                                if (success)
                                {
                                    spriteList.Add(sprite);
                                    fileLoaded++;
                                }
                            })
                    );
                }
            }
        }

        ///resourceSelect

        List<AdditionalItems> additional = data.selections;
        if (additional.Count > 0)
        {
            foreach (AdditionalItems item in additional)
            {
                List<MappingInfo> mappingInfo = item.resource;

                List<Sprite> addSpriteList = new List<Sprite>();
                allSprite_12.Add(exerciseid + "select" + item.id, addSpriteList);
                for (int i = 0; i < mappingInfo.Count; i++)
                {
                    int index = i;
                    if (!string.IsNullOrEmpty(mappingInfo[i].image))
                    {
                        StartCoroutine(DownloadAssetsFromURL(LocalPathUtils.GetURLString(mappingInfo[i].image),
                                index.ToString(),
                                (sprite, success) =>
                                {
                                    if (success)
                                    {
                                        addSpriteList.Add(sprite);
                                        fileLoaded++;
                                    }
                                })
                        );
                    }
                }
            }
        }

        //audio
        foreach (Answer item in answers)
        {
            List<Node> node = item.resource;
            //audio
            List<AudioClip> audioClipList = new List<AudioClip>();
            allAudioClip_12.Add(exerciseid + "step" + item.id, audioClipList);
            for (int i = 0; i < node.Count; i++)
            {
                int index = i;
                if (!string.IsNullOrEmpty(node[i].voice_path))
                {
                    StartCoroutine(DownloadAudioClipFromURL(LocalPathUtils.GetURLString(node[i].voice_path),
                            index.ToString(),
                            (clip, success) =>
                            {
                                if (success)
                                {
                                    audioClipList.Add(clip);
                                    fileLoaded++;
                                }
                            })
                    );
                }
            }
        }

        List<Question> question = data.questions;
        List<AudioClip> audioClipListquest = new List<AudioClip>();
        allAudioClip_12.Add(exerciseid + "audio", audioClipListquest);
        for (int i = 0; i < question.Count; i++)
        {
            int index = i;
            if (!string.IsNullOrEmpty(question[i].voice))
            {
                StartCoroutine(DownloadAudioClipFromURL(LocalPathUtils.GetURLString(question[i].voice),
                        question[i].id.ToString(),
                        (clip, success) =>
                        {
                            if (success)
                            {
                                audioClipListquest.Add(clip);
                                fileLoaded++;
                            }
                        })
                );
            }
        }
    }


    /// <summary>
    /// Fills one Game2New object and stores it under the exercise id. With no background image the
    /// exercise video is loaded and its path set; otherwise the image is downloaded as a texture.
    /// Each download writes a fixed array slot, so the data keeps API order whatever order
    /// downloads complete in, and the parallel lists built per answer and per character hold one
    /// entry per resource.
    /// </summary>
    private void GetDataGame2New(string exerciseid)
    {
        // Recreated first, so the dictionary holds only this exercise and the Add at the end
        // cannot meet a duplicate key.
        listGame2New = new Dictionary<string, Game2New>();
        Data data = APIRequest.instance.dicData[exerciseid].data;
        Game2New item_Game2New = new Game2New();
        if (string.IsNullOrEmpty(data.image))
        {
            StartCoroutine(LoadVideoPlayer(exerciseid, true));
            // The path is built here rather than taken from LoadVideoPlayer, and points into the
            // VideoGame folder.
            item_Game2New.pathVideo =
                (Application.persistentDataPath + "/" + "VideoGame" + "/" + exerciseid + "." + "mp4");
        }
        else
        {
            StartCoroutine(DownloadBgTexture(LocalPathUtils.domain + data.image,
                (success, texture) =>
                {
                    item_Game2New.BG = texture;
                    fileLoaded++;
                }));
        }

        // Slot i receives question i's voice when its download completes.
        item_Game2New.voiceQues = new AudioClip[data.questions.Count];

        for (int i = 0; i < data.questions.Count; i++)
        {
            StartCoroutine(LoadAudioClip(item_Game2New.voiceQues, LocalPathUtils.domain + data.questions[i].voice,
                i));
        }

        for (int i = 0; i < data.answers.Count; i++)
        {
            // One sprite and one voice slot per resource, filled by index j.
            Sprite[] listSprAns = new Sprite[data.answers[i].resource.Count];
            AudioClip[] listVoiceAns = new AudioClip[data.answers[i].resource.Count];
            List<Vector3> listLocalPost = new List<Vector3>();
            List<string> listAlive = new List<string>();
            List<string> listTextAns = new List<string>();
            List<int> listMapaction = new List<int>();
            for (int j = 0; j < data.answers[i].resource.Count; j++)
            {
                StartCoroutine(LoadImage(listSprAns, LocalPathUtils.domain + data.answers[i].resource[j].file_path,
                    j));
                if (!string.IsNullOrEmpty(data.answers[i].resource[j].voice_path))
                {
                    StartCoroutine(LoadAudioClip(listVoiceAns,
                        LocalPathUtils.domain + data.answers[i].resource[j].voice_path, j));
                }
                else
                {
                    // A resource without a voice keeps a null slot.
                    listVoiceAns[j] = null;
                }

                if (!string.IsNullOrEmpty(data.answers[i].resource[j].text))
                {
                    listTextAns.Add(data.answers[i].resource[j].text);
                }
                else
                {
                    // Missing text becomes a single space so the text list stays aligned with the
                    // sprite and voice arrays.
                    listTextAns.Add(" ");
                }

                // Only the first entry of each resource's localPos list is used.
                listLocalPost.Add(data.answers[i].resource[j].localPos[0]);
                // The value flag is stored in its string form, "True" or "False".
                listAlive.Add(data.answers[i].resource[j].value.ToString());
                listMapaction.Add(data.answers[i].resource[j].map_action);
            }

            item_Game2New.item.Add(listSprAns);
            item_Game2New.voiceItem.Add(listVoiceAns);
            item_Game2New.localPosItem.Add(listLocalPost);
            item_Game2New.valueItem.Add(listAlive);
            item_Game2New.textItem.Add(listTextAns);
            item_Game2New.mapItem.Add(listMapaction);
        }

        // Characters contribute id, code and first position, plus per-resource lists of status,
        // action, scale, map action, alpha and target.
        for (int i = 0; i < data.characters.Count; i++)
        {
            item_Game2New.idCharacter.Add(data.characters[i].id);
            item_Game2New.nameCharacter.Add(data.characters[i].code);
            item_Game2New.localPosCharacter.Add(data.characters[i].localPos[0]);

            List<string> idStatus = new List<string>();
            List<string> idAction = new List<string>();
            List<float> idScale = new List<float>();
            List<Vector3> targetPos = new List<Vector3>();
            List<int> mapCharacter = new List<int>();
            List<float> anpha = new List<float>();
            for (int j = 0; j < data.characters[i].resource.Count; j++)
            {
                idStatus.Add(data.characters[i].resource[j].status);
                idAction.Add(data.characters[i].resource[j].action);
                idScale.Add(data.characters[i].resource[j].scale);
                mapCharacter.Add(data.characters[i].resource[j].map_action);
                // Alpha is divided by 100 as it is stored.
                anpha.Add(data.characters[i].resource[j].alpha / 100);
                if (data.characters[i].resource[j].targetPos != null &&
                    data.characters[i].resource[j].targetPos.Count > 0)
                {
                    targetPos.Add(new Vector3(data.characters[i].resource[j].targetPos[0].x,
                        data.characters[i].resource[j].targetPos[0].y, data.characters[i].resource[j].targetPos[0].z));
                }
                else
                {
                    // A resource with no target position gets (9999, 9999, 9999), so the list
                    // still has one entry per resource.
                    targetPos.Add(new Vector3(9999, 9999, 9999));
                }
            }

            item_Game2New.nameStatus.Add(idStatus);
            item_Game2New.nameAction.Add(idAction);
            item_Game2New.scale.Add(idScale);
            item_Game2New.targetPos.Add(targetPos);
            item_Game2New.mapCharacter.Add(mapCharacter);
            item_Game2New.anpha.Add(anpha);
        }

        // Each selection's images fill an array by index; positions are appended in the same
        // order.
        for (int i = 0; i < data.selections.Count; i++)
        {
            item_Game2New.idSelection.Add(data.selections[i].id);
            Sprite[] listSprAns = new Sprite[data.selections[i].resource.Count];
            List<Vector3> imageVectorList = new List<Vector3>();
            for (int j = 0; j < data.selections[i].resource.Count; j++)
            {
                StartCoroutine(LoadImage(listSprAns, LocalPathUtils.domain + data.selections[i].resource[j].image, j));

                imageVectorList.Add(data.selections[i].resource[j].localPos);
            }

            item_Game2New.imageSelection.Add(listSprAns);
            item_Game2New.localPosSelection.Add(imageVectorList);
        }

        // listIndex always gets three entries in this order: the index of the first answer, of the
        // first character and of the first selection, each 0 when its list is empty or the index
        // is null. An index whose text is "3" gives 3; text that is not a number makes int.Parse
        // throw.
        if (data.answers.Count > 0)
        {
            if (data.answers[0].index != null)
            {
                item_Game2New.listIndex.Add(int.Parse(data.answers[0].index.ToString()));
            }
            else
            {
                item_Game2New.listIndex.Add(0);
            }
        }
        else
        {
            item_Game2New.listIndex.Add(0);
        }

        if (data.characters.Count > 0)
        {
            if (data.characters[0].index != null)
            {
                item_Game2New.listIndex.Add(int.Parse(data.characters[0].index.ToString()));
            }
            else
            {
                item_Game2New.listIndex.Add(0);
            }
        }
        else
        {
            item_Game2New.listIndex.Add(0);
        }

        if (data.selections.Count > 0)
        {
            if (data.selections[0].index != null)
            {
                item_Game2New.listIndex.Add(int.Parse(data.selections[0].index.ToString()));
            }
            else
            {
                item_Game2New.listIndex.Add(0);
            }
        }
        else
        {
            item_Game2New.listIndex.Add(0);
        }


        listGame2New.Add(exerciseid, item_Game2New);
    }

    /// <summary>
    /// Fills one GameKeoThaNew object: background or video as in the other fillers, then per
    /// question a voice, image and position in slot i, and per answer arrays of position, text and
    /// image aligned by resource index.
    /// </summary>
    private void GetDataGameKeoThaNew(string exerciseid)
    {
        listGameKeoThaNew = new Dictionary<string, GameKeoThaNew>();
        Data data = APIRequest.instance.dicData[exerciseid].data;
        GameKeoThaNew item_GameKeoThaNew = new GameKeoThaNew();
        if (string.IsNullOrEmpty(data.image))
        {
            StartCoroutine(LoadVideoPlayer(exerciseid, true));

            item_GameKeoThaNew.pathVideo =
                (Application.persistentDataPath + "/" + "VideoGame" + "/" + exerciseid + "." + "mp4");
        }
        else
        {
            StartCoroutine(DownloadBgTexture(LocalPathUtils.domain + data.image,
                (success, texture) =>
                {
                    item_GameKeoThaNew.BG = texture;
                    fileLoaded++;
                }));
        }

        // Three arrays sized by question count so slot i of each refers to the same question.
        item_GameKeoThaNew.voiceQues = new AudioClip[data.questions.Count];
        item_GameKeoThaNew.spriteQues = new Sprite[data.questions.Count];
        item_GameKeoThaNew.localPosQues = new Vector3[data.questions.Count];
        for (int i = 0; i < data.questions.Count; i++)
        {
            StartCoroutine(LoadAudioClip(item_GameKeoThaNew.voiceQues, LocalPathUtils.domain + data.questions[i].voice,
                i));
            StartCoroutine(LoadImage(item_GameKeoThaNew.spriteQues, LocalPathUtils.domain + data.questions[i].image, i));
            item_GameKeoThaNew.localPosQues[i] = data.questions[i].localPos;
        }

        // Answers add no voices here, which is why CountingTotalFiles counts only their images for
        // code 10.
        for (int i = 0; i < data.answers.Count; i++)
        {
            Vector3[] localPosGameKeoTha = new Vector3[data.answers[i].resource.Count];
            string[] textItem = new string[data.answers[i].resource.Count];
            Sprite[] listSpr = new Sprite[data.answers[i].resource.Count];

            for (int j = 0; j < data.answers[i].resource.Count; j++)
            {
                localPosGameKeoTha[j] = data.answers[i].resource[j].localPos[0];
                if (!string.IsNullOrEmpty(data.answers[i].resource[j].text))
                {
                    textItem[j] = data.answers[i].resource[j].text;
                }
                else
                {
                    // Empty text becomes a single space, keeping one entry per resource.
                    textItem[j] = " ";
                }

                StartCoroutine(LoadImage(listSpr, LocalPathUtils.domain + data.answers[i].resource[j].file_path, j));
            }

            item_GameKeoThaNew.localPosItem.Add(localPosGameKeoTha);
            item_GameKeoThaNew.textItem.Add(textItem);
            item_GameKeoThaNew.spriteItem.Add(listSpr);
        }

        listGameKeoThaNew.Add(exerciseid, item_GameKeoThaNew);
    }

    /// <summary>
    /// Fills one GameSpeech object. Question voices are written to files through LoadAudioSpeech
    /// rather than into audioQuesGameSpeech, and each answer contributes only its first resource's
    /// image, position, text and timeout.
    /// </summary>
    private void GetDataGameSpeech(string exerciseid)
    {
        listGameSpeech = new Dictionary<string, GameSpeech>();
        Data data = APIRequest.instance.dicData[exerciseid].data;
        GameSpeech item_Getdata = new GameSpeech();
        if (string.IsNullOrEmpty(data.image))
        {
            StartCoroutine(LoadVideoPlayer(exerciseid, true));
            item_Getdata.pathVideo =
        (Application.persistentDataPath + "/" + "VideoGame" + "/" + exerciseid + "." + "mp4");
        }
        else
        {
            StartCoroutine(DownloadBgTexture(LocalPathUtils.domain + data.image,
                (success, texture) =>
                {
                    item_Getdata.BgGameSpeech = texture;
                    fileLoaded++;
                }));
        }

        // Image slots are sized by answer count, one per answer, filled from each answer's first
        // resource.
        item_Getdata.itemGameSpeech = new Sprite[data.answers.Count];
        item_Getdata.audioQuesGameSpeech = new AudioClip[data.questions.Count];

        for (int i = 0; i < data.questions.Count; i++)
        {
            // File name is the exercise id followed by the question index: for exercise 42,
            // question 0 is saved as AudioClip/420.mp3 under persistentDataPath.
            StartCoroutine(LoadAudioSpeech(LocalPathUtils.domain + data.questions[i].voice, exerciseid + i.ToString()));
        }

        for (int i = 0; i < data.answers.Count; i++)
        {
            item_Getdata.idCauHoi.Add((int) data.answers[i].id);
            // Reads resource[0], so an answer with no resources throws ArgumentOutOfRangeException
            // here.
            item_Getdata.localPosItem.Add(data.answers[i].resource[0].localPos[0]);
            StartCoroutine(LoadImage(item_Getdata.itemGameSpeech, LocalPathUtils.domain + data.answers[i].resource[0].file_path, i));

            item_Getdata.listStringDapAnGameSpeech.Add(data.answers[i].resource[0].text);

            // A missing timeout becomes 4; a present one is parsed from its text form.
            if (data.answers[i].resource[0].timeout != null)
            {
                item_Getdata.listTimeOut.Add(int.Parse(data.answers[i].resource[0].timeout.ToString()));
            }
            else
            {
                item_Getdata.listTimeOut.Add(4);
            }
        }

        // Characters get id, code, first position and per-resource status, action, scale and
        // target, without map actions or alpha.
        for (int i = 0; i < data.characters.Count; i++)
        {
            item_Getdata.idCharacter.Add(data.characters[i].id);
            item_Getdata.nameCharacter.Add(data.characters[i].code);
            item_Getdata.localPosCharacter.Add(data.characters[i].localPos[0]);

            List<string> idStatus = new List<string>();
            List<string> idAction = new List<string>();
            List<float> idScale = new List<float>();
            List<Vector3> targetPos = new List<Vector3>();
            for (int j = 0; j < data.characters[i].resource.Count; j++)
            {
                idStatus.Add(data.characters[i].resource[j].status);
                idAction.Add(data.characters[i].resource[j].action);
                idScale.Add(data.characters[i].resource[j].scale);
                if (data.characters[i].resource[j].targetPos != null &&
                    data.characters[i].resource[j].targetPos.Count > 0)
                {
                    targetPos.Add(new Vector3(data.characters[i].resource[j].targetPos[0].x,
                        data.characters[i].resource[j].targetPos[0].y, data.characters[i].resource[j].targetPos[0].z));
                }
                else
                {
                    targetPos.Add(new Vector3(9999, 9999, 9999));
                }
            }

            item_Getdata.nameStatus.Add(idStatus);
            item_Getdata.nameAction.Add(idAction);
            item_Getdata.scale.Add(idScale);
            item_Getdata.targetPos.Add(targetPos);
        }

        listGameSpeech.Add(exerciseid, item_Getdata);
    }

    /// <summary>
    /// Fills one GameKeoTha object: all answer resources flattened into one sprite array and one
    /// voice array, question images and voices per question, character animation data, selection
    /// images and the listIndex triple.
    /// </summary>
    private void GetDataGameKeoTha(string exerciseid)
    {
        listGameKeoTha = new Dictionary<string, GameKeoTha>();
        Data data = APIRequest.instance.dicData[exerciseid].data;
        GameKeoTha item_GameKeoTha = new GameKeoTha();
        Debug.Log(APIRequest.instance.dicData[exerciseid]);
        if (string.IsNullOrEmpty(data.image))
        {
            StartCoroutine(LoadVideoPlayer(exerciseid, true));
            item_GameKeoTha.pathVideo =
                (Application.persistentDataPath + "/" + "VideoGame" + "/" + exerciseid + "." + "mp4");
        }
        else
        {
            StartCoroutine(DownloadBgTexture(LocalPathUtils.domain + data.image,
                (success, texture) =>
                {
                    item_GameKeoTha.BGGameKeoTha = texture;
                    fileLoaded++;
                }));
        }

        // for so thiet bi keo tha
        int totalSoThietBiKeoTha = 0;
        // The first pass only counts resources so the flat arrays can be sized: answers with 2 and
        // 3 resources give 5 slots.
        for (int i = 0; i < data.answers.Count; i++)
        {
            for (int j = 0; j < data.answers[i].resource.Count; j++)
            {
                totalSoThietBiKeoTha++;
            }
        }

        item_GameKeoTha.spriteGameKeoTha = new Sprite[totalSoThietBiKeoTha];
        item_GameKeoTha.audioAnswerGameKeoTha = new AudioClip[totalSoThietBiKeoTha];
        item_GameKeoTha.spriteVungChon = new Sprite[data.questions.Count];
        item_GameKeoTha.audioQuesGameKeoTha = new AudioClip[data.questions.Count];
        // Reset so the second pass can reuse the counter as the running slot number.
        totalSoThietBiKeoTha = 0;

        for (int i = 0; i < data.answers.Count; i++)
        {
            for (int j = 0; j < data.answers[i].resource.Count; j++)
            {
                // Incremented before use, so the slot is the counter minus one: the first resource
                // of the second answer above goes to slot 2.
                totalSoThietBiKeoTha++;
                StartCoroutine(LoadImage(item_GameKeoTha.spriteGameKeoTha,
                    LocalPathUtils.domain + data.answers[i].resource[j].file_path, totalSoThietBiKeoTha - 1));
                // An empty voice_path leaves that voice slot null.
                if (data.answers[i].resource[j].voice_path != "")
                {
                    StartCoroutine(LoadAudioClip(item_GameKeoTha.audioAnswerGameKeoTha,
                        LocalPathUtils.domain + data.answers[i].resource[j].voice_path,
                        totalSoThietBiKeoTha - 1));
                }
                else
                {
                    item_GameKeoTha.audioAnswerGameKeoTha[totalSoThietBiKeoTha - 1] = null;
                }

                Debug.Log(data.answers[i].resource[j].file_path);
                Vector3 vectorKeoTha = new Vector3(data.answers[i].resource[j].localPos[0].x,
                    data.answers[i].resource[j].localPos[0].y, data.answers[i].resource[j].localPos[0].z);
                // Positions and values are appended in the same flat order as the sprite slots.
                item_GameKeoTha.localPosGameKeoTha.Add(vectorKeoTha);
                item_GameKeoTha.valueGameKeoTha.Add(data.answers[i].resource[j].value);
                // Only a right answer's text is added: it labels its question's round.
                if (data.answers[i].resource[j].value && !string.IsNullOrEmpty(data.answers[i].resource[j].text))
                {
                    item_GameKeoTha.content.Add(data.answers[i].resource[j].text);
                }
            }
        }

        // Question i's position, image and voice all use index i.
        for (int i = 0; i < data.questions.Count; i++)
        {
            item_GameKeoTha.localPosVungChon.Add(data.questions[i].localPos);

            StartCoroutine(LoadImage(item_GameKeoTha.spriteVungChon, LocalPathUtils.domain + data.questions[i].image,
                i));
            StartCoroutine(LoadAudioClip(item_GameKeoTha.audioQuesGameKeoTha, LocalPathUtils.domain + data.questions[i].voice,
                i));
        }

        for (int i = 0; i < data.characters.Count; i++)
        {
            item_GameKeoTha.idCharacter.Add(data.characters[i].id);
            item_GameKeoTha.nameCharacter.Add(data.characters[i].code);
            item_GameKeoTha.localPosCharacter.Add(data.characters[i].localPos[0]);

            List<string> idStatus = new List<string>();
            List<string> idAction = new List<string>();
            List<float> idScale = new List<float>();
            List<Vector3> targetPos = new List<Vector3>();
            List<float> anpha = new List<float>();
            for (int j = 0; j < data.characters[i].resource.Count; j++)
            {
                idStatus.Add(data.characters[i].resource[j].status);
                idAction.Add(data.characters[i].resource[j].action);
                idScale.Add(data.characters[i].resource[j].scale);
                anpha.Add(data.characters[i].resource[j].alpha / 100);
                if (data.characters[i].resource[j].targetPos != null &&
                    data.characters[i].resource[j].targetPos.Count > 0)
                {
                    targetPos.Add(new Vector3(data.characters[i].resource[j].targetPos[0].x,
                        data.characters[i].resource[j].targetPos[0].y, data.characters[i].resource[j].targetPos[0].z));
                }
                else
                {
                    targetPos.Add(new Vector3(9999, 9999, 9999));
                }
            }

            item_GameKeoTha.nameStatus.Add(idStatus);
            item_GameKeoTha.nameAction.Add(idAction);
            item_GameKeoTha.scale.Add(idScale);
            item_GameKeoTha.targetPos.Add(targetPos);
            item_GameKeoTha.anpha.Add(anpha);
        }

        for (int i = 0; i < data.selections.Count; i++)
        {
            item_GameKeoTha.idSelection.Add(data.selections[i].id);
            Sprite[] listSprAns = new Sprite[data.selections[i].resource.Count];
            List<Vector3> imageVectorList = new List<Vector3>();
            for (int j = 0; j < data.selections[i].resource.Count; j++)
            {
                StartCoroutine(LoadImage(listSprAns, LocalPathUtils.domain + data.selections[i].resource[j].image, j));
                imageVectorList.Add(data.selections[i].resource[j].localPos);
            }

            item_GameKeoTha.imageSelection.Add(listSprAns);
            item_GameKeoTha.localPosSelection.Add(imageVectorList);
        }

        if (data.answers.Count > 0)
        {
            if (data.answers[0].index != null)
            {
                item_GameKeoTha.listIndex.Add(int.Parse(data.answers[0].index.ToString()));
            }
            else
            {
                item_GameKeoTha.listIndex.Add(0);
            }
        }
        else
        {
            item_GameKeoTha.listIndex.Add(0);
        }

        if (data.characters.Count > 0)
        {
            if (data.characters[0].index != null)
            {
                item_GameKeoTha.listIndex.Add(int.Parse(data.characters[0].index.ToString()));
            }
            else
            {
                item_GameKeoTha.listIndex.Add(0);
            }
        }
        else
        {
            item_GameKeoTha.listIndex.Add(0);
        }

        if (data.selections.Count > 0)
        {
            if (data.selections[0].index != null)
            {
                item_GameKeoTha.listIndex.Add(int.Parse(data.selections[0].index.ToString()));
            }
            else
            {
                item_GameKeoTha.listIndex.Add(0);
            }
        }
        else
        {
            item_GameKeoTha.listIndex.Add(0);
        }

        listGameKeoTha.Add(exerciseid, item_GameKeoTha);
    }

    /// <summary>
    /// Fills one GameSpeechLoai2 object: each question gives a voice file, an image in slot i and a
    /// position; each answer gives its id, the texts of all its resources and the timeout of its
    /// first resource.
    /// </summary>
    private void GetDataGameSpeechLoai2(string exerciseid)
    {
        listGameSpeechLoai2 = new Dictionary<string, GameSpeechLoai2>();
        Data data = APIRequest.instance.dicData[exerciseid].data;
        GameSpeechLoai2 item_Getdata = new GameSpeechLoai2();
        if (string.IsNullOrEmpty(data.image))
        {
            StartCoroutine(LoadVideoPlayer(exerciseid, true));
            item_Getdata.pathVideo =
                (Application.persistentDataPath + "/" + "VideoGame" + "/" + exerciseid + "." + "mp4");
        }
        else
        {
            StartCoroutine(DownloadBgTexture(LocalPathUtils.domain + data.image,
                (success, texture) =>
                {
                    item_Getdata.BgGameSpeech = texture;
                    fileLoaded++;
                }));
        }

        Debug.Log("count cau hoi: " + data.questions.Count);
        // Images are sized by question count here, unlike GameSpeech, which sizes them by answers.
        item_Getdata.itemGameSpeech = new Sprite[data.questions.Count];
        item_Getdata.audioQuesGameSpeech = new AudioClip[data.questions.Count];
        for (int i = 0; i < data.questions.Count; i++)
        {
            StartCoroutine(LoadAudioSpeech(LocalPathUtils.domain + data.questions[i].voice, exerciseid + i.ToString()));
            StartCoroutine(
                LoadImage(item_Getdata.itemGameSpeech, LocalPathUtils.domain + data.questions[i].image, i));
            item_Getdata.localPosItem.Add(data.questions[i].localPos);
        }

        for (int i = 0; i < data.answers.Count; i++)
        {
            item_Getdata.idCauHoi.Add((int) data.answers[i].id);

            // Texts of every resource in the answer are kept together as one list per answer.
            List<string> texts = new List<string>();
            for (int j = 0; j < data.answers[i].resource.Count; j++)
            {
                texts.Add(data.answers[i].resource[j].text);
            }

            item_Getdata.listStringDapAnGameSpeech.Add(texts);

            // A missing timeout becomes 4; an answer with no resources throws at resource[0].
            if (data.answers[i].resource[0].timeout != null)
            {
                item_Getdata.listTimeOut.Add(int.Parse(data.answers[i].resource[0].timeout.ToString()));
            }
            else
            {
                item_Getdata.listTimeOut.Add(4);
            }
        }

        listGameSpeechLoai2.Add(exerciseid, item_Getdata);
    }

    /// <summary>
    /// Fills one GameVietChu object: question voices by question index, and per answer the text,
    /// image and voice of its first resource, each in slot i of an array sized by answer count.
    /// </summary>
    private void GetDataGameVietChu(string exerciseid)
    {
        listGameVietChu = new Dictionary<string, GameVietChu>();
        Data data = APIRequest.instance.dicData[exerciseid].data;
        GameVietChu item_GameVietChu = new GameVietChu();

        if (string.IsNullOrEmpty(data.image))
        {
            StartCoroutine(LoadVideoPlayer(exerciseid, true));

            item_GameVietChu.pathVideo =
                (Application.persistentDataPath + "/" + "VideoGame" + "/" + exerciseid + "." + "mp4");
        }
        else
        {
            StartCoroutine(DownloadBgTexture(LocalPathUtils.domain + data.image,
                (success, texture) =>
                {
                    item_GameVietChu.BGGameVietChu = texture;
                    fileLoaded++;
                }));
        }

        // Image, answer voice and text arrays all use the answer index, so slot i of each belongs
        // to the same answer.
        item_GameVietChu.itemGameVietChu = new Sprite[data.answers.Count];
        item_GameVietChu.audioQuestGameVietChu = new AudioClip[data.questions.Count];
        item_GameVietChu.audioAnswerGameVietChu = new AudioClip[data.answers.Count];
        item_GameVietChu.textAns = new string[data.answers.Count];
        for (int i = 0; i < data.questions.Count; i++)
        {
            StartCoroutine(LoadAudioClip(item_GameVietChu.audioQuestGameVietChu, LocalPathUtils.domain + data.questions[i].voice,
                i));
        }

        for (int i = 0; i < data.answers.Count; i++)
        {
            // Only the first resource of each answer is read.
            item_GameVietChu.textAns[i] = data.answers[i].resource[0].text;
            StartCoroutine(LoadImage(item_GameVietChu.itemGameVietChu,
                LocalPathUtils.domain + data.answers[i].resource[0].file_path, i));
            StartCoroutine(LoadAudioClip(item_GameVietChu.audioAnswerGameVietChu,
                LocalPathUtils.domain + data.answers[i].resource[0].voice_path, i));

            Debug.Log("viet chu:");
        }

        for (int i = 0; i < data.characters.Count; i++)
        {
            item_GameVietChu.idCharacter.Add(data.characters[i].id);
            item_GameVietChu.nameCharacter.Add(data.characters[i].code);
            item_GameVietChu.localPosCharacter.Add(data.characters[i].localPos[0]);

            List<string> idStatus = new List<string>();
            List<string> idAction = new List<string>();
            List<float> idScale = new List<float>();
            List<Vector3> targetPos = new List<Vector3>();
            for (int j = 0; j < data.characters[i].resource.Count; j++)
            {
                idStatus.Add(data.characters[i].resource[j].status);
                idAction.Add(data.characters[i].resource[j].action);
                idScale.Add(data.characters[i].resource[j].scale);
                if (data.characters[i].resource[j].targetPos != null &&
                    data.characters[i].resource[j].targetPos.Count > 0)
                {
                    targetPos.Add(new Vector3(data.characters[i].resource[j].targetPos[0].x,
                        data.characters[i].resource[j].targetPos[0].y, data.characters[i].resource[j].targetPos[0].z));
                }
                else
                {
                    targetPos.Add(new Vector3(9999, 9999, 9999));
                }
            }

            item_GameVietChu.nameStatus.Add(idStatus);
            item_GameVietChu.nameAction.Add(idAction);
            item_GameVietChu.scale.Add(idScale);
            item_GameVietChu.targetPos.Add(targetPos);
        }

        listGameVietChu.Add(exerciseid, item_GameVietChu);
    }

    /// <summary>
    /// The video exercise needs only its video; it passes false as LoadVideoPlayer's second
    /// argument, where every other filler passes true.
    /// </summary>
    private void GetDataGameVideo(string exerciseid)
    {
        StartCoroutine(LoadVideoPlayer(exerciseid, false));
    }

    /// <summary>
    /// Adds to totalFileLoad the files one platform will download. It adds rather than resets, so
    /// it should run once per exercise. The checks for each code should match what that code's
    /// filler loads, or the ratio in Update will not land on 1. Codes 3, 6, 8, 10, 11 and 13 load
    /// the video only in place of a missing background image.
    /// </summary>
    private void CountingTotalFiles(string exerciseid, int mPlatformId)
    {
        Data data = APIRequest.instance.dicData[exerciseid].data;
        switch (mPlatformId)
        {
            #region GAME VIET CHU

            case 6:
            {
                if (!string.IsNullOrEmpty(data.image))
                {
                    totalFileLoad += 1;
                }

                if (!string.IsNullOrEmpty(data.video) && string.IsNullOrEmpty(data.image))
                {
                    totalFileLoad += 1;
                }

                // Code 6 counts question voices, then each answer's first image and voice.
                for (int i = 0; i < data.questions.Count; i++)
                {
                    if (!string.IsNullOrEmpty(data.questions[i].voice))
                    {
                        totalFileLoad += 1;
                    }
                }


                // The letter game shows each answer's first resource only.
                for (int i = 0; i < data.answers.Count; i++)
                {
                    for (int j = 0; j < Math.Min(1, data.answers[i].resource.Count); j++)
                    {
                        if (!string.IsNullOrEmpty(data.answers[i].resource[j].file_path))
                        {
                            totalFileLoad += 1;
                        }

                        if (!string.IsNullOrEmpty(data.answers[i].resource[j].voice_path))
                        {
                            totalFileLoad += 1;
                        }
                    }
                }

                break;
            }

            #endregion

            #region GAME KEO THA

            // Code 3 counts question voices and images, every answer image and voice, and every
            // selection image.
            case 3:
            {
                if (!string.IsNullOrEmpty(data.image))
                {
                    totalFileLoad += 1;
                }

                if (!string.IsNullOrEmpty(data.video) && string.IsNullOrEmpty(data.image))
                {
                    totalFileLoad += 1;
                }

                for (int i = 0; i < data.questions.Count; i++)
                {
                    if (!string.IsNullOrEmpty(data.questions[i].voice))
                    {
                        totalFileLoad += 1;
                    }

                    if (!string.IsNullOrEmpty(data.questions[i].image))
                    {
                        totalFileLoad += 1;
                    }
                }


                for (int i = 0; i < data.answers.Count; i++)
                {
                    for (int j = 0; j < data.answers[i].resource.Count; j++)
                    {
                        if (!string.IsNullOrEmpty(data.answers[i].resource[j].file_path))
                        {
                            totalFileLoad += 1;
                        }

                        if (!string.IsNullOrEmpty(data.answers[i].resource[j].voice_path))
                        {
                            totalFileLoad += 1;
                        }
                    }
                }

                for (int i = 0; i < data.selections.Count; i++)
                {
                    for (int j = 0; j < data.selections[i].resource.Count; j++)
                    {
                        if (!string.IsNullOrEmpty(data.selections[i].resource[j].image))
                        {
                            totalFileLoad += 1;
                        }
                    }
                }

                break;
            }

            #endregion

            #region GAME 1

            // Codes 1, 2 and 12 count the video whenever it is set, because their fillers start
            // the video download alongside the background.
            case 1:
            {
                if (!string.IsNullOrEmpty(data.image))
                {
                    totalFileLoad += 1;
                }

                if (!string.IsNullOrEmpty(data.video))
                {
                    totalFileLoad += 1;
                }

                for (int i = 0; i < data.questions.Count; i++)
                {
                    if (!string.IsNullOrEmpty(data.questions[i].voice))
                    {
                        totalFileLoad += 1;
                    }
                }

                for (int i = 0; i < data.answers.Count; i++)
                {
                    for (int j = 0; j < data.answers[i].resource.Count; j++)
                    {
                        if (!string.IsNullOrEmpty(data.answers[i].resource[j].file_path))
                        {
                            totalFileLoad += 1;
                        }

                        if (!string.IsNullOrEmpty(data.answers[i].resource[j].voice_path))
                        {
                            totalFileLoad += 1;
                        }
                    }
                }


                if (data.selections.Count > 0)
                {
                    for (int i = 0; i < data.selections.Count; i++)
                    {
                        for (int j = 0; j < data.selections[i].resource.Count; j++)
                        {
                            if (!string.IsNullOrEmpty(data.selections[i].resource[j].image))
                            {
                                totalFileLoad += 1;
                            }
                        }
                    }
                }

                break;
            }

            #endregion

            #region GAME 2

            // Same counting rules as code 1.
            case 2:
            {
                if (!string.IsNullOrEmpty(data.image))
                {
                    totalFileLoad += 1;
                }

                if (!string.IsNullOrEmpty(data.video))
                {
                    totalFileLoad += 1;
                }

                for (int i = 0; i < data.questions.Count; i++)
                {
                    if (!string.IsNullOrEmpty(data.questions[i].voice))
                    {
                        totalFileLoad += 1;
                    }
                }

                for (int i = 0; i < data.answers.Count; i++)
                {
                    for (int j = 0; j < data.answers[i].resource.Count; j++)
                    {
                        if (!string.IsNullOrEmpty(data.answers[i].resource[j].file_path))
                        {
                            totalFileLoad += 1;
                        }

                        if (!string.IsNullOrEmpty(data.answers[i].resource[j].voice_path))
                        {
                            totalFileLoad += 1;
                        }
                    }
                }

                if (data.selections.Count > 0)
                {
                    for (int i = 0; i < data.selections.Count; i++)
                    {
                        for (int j = 0; j < data.selections[i].resource.Count; j++)
                        {
                            if (!string.IsNullOrEmpty(data.selections[i].resource[j].image))
                            {
                                totalFileLoad += 1;
                            }
                        }
                    }
                }

                break;
            }

            #endregion

            #region GAME SPEECH LOAI 1

            // Question voices for code 8 are counted, though they are fetched through
            // LoadAudioSpeech.
            case 8:
            {
                if (!string.IsNullOrEmpty(data.image))
                {
                    totalFileLoad += 1;
                }

                if (!string.IsNullOrEmpty(data.video) && string.IsNullOrEmpty(data.image))
                {
                    totalFileLoad += 1;
                }

                for (int i = 0; i < data.questions.Count; i++)
                {
                    if (!string.IsNullOrEmpty(data.questions[i].voice))
                    {
                        totalFileLoad += 1;
                    }
                }

                // Speech type 1 counts each answer's first image, the one it shows, but no voices.
                for (int i = 0; i < data.answers.Count; i++)
                {
                    for (int j = 0; j < Math.Min(1, data.answers[i].resource.Count); j++)
                    {
                        if (!string.IsNullOrEmpty(data.answers[i].resource[j].file_path))
                        {
                            totalFileLoad += 1;
                        }
                    }
                }

                break;
            }

            #endregion

            #region GAME 4

            // Code 4 also counts question images, and answer voices only for value-true resources,
            // as AddKey_4 loads them.
            case 4:
            {
                if (!string.IsNullOrEmpty(data.image))
                {
                    totalFileLoad += 1;
                }

                if (!string.IsNullOrEmpty(data.video))
                {
                    totalFileLoad += 1;
                }

                for (int i = 0; i < data.questions.Count; i++)
                {
                    if (!string.IsNullOrEmpty(data.questions[i].voice))
                    {
                        totalFileLoad += 1;
                    }

                    if (!string.IsNullOrEmpty(data.questions[i].image))
                    {
                        totalFileLoad += 1;
                    }
                }

                for (int i = 0; i < data.answers.Count; i++)
                {
                    for (int j = 0; j < data.answers[i].resource.Count; j++)
                    {
                        if (!string.IsNullOrEmpty(data.answers[i].resource[j].file_path))
                        {
                            totalFileLoad += 1;
                        }

                        if (!string.IsNullOrEmpty(data.answers[i].resource[j].voice_path) && data.answers[i].resource[j].value)
                        {
                            totalFileLoad += 1;
                        }
                    }
                }

                if (data.selections.Count > 0)
                {
                    for (int i = 0; i < data.selections.Count; i++)
                    {
                        for (int j = 0; j < data.selections[i].resource.Count; j++)
                        {
                            if (!string.IsNullOrEmpty(data.selections[i].resource[j].image))
                            {
                                totalFileLoad += 1;
                            }
                        }
                    }
                }

                break;
            }

            #endregion

            #region GAME VIDEO

            // The video exercise plays its video alone, so only the video is counted.
            case 7:
            {
                if (!string.IsNullOrEmpty(data.video))
                {
                    totalFileLoad += 1;
                }

                break;
            }

            #endregion

            #region GAME SPEECH LOAI 2

            // Code 11 answers carry only text, so nothing from them is counted.
            case 11:
            {
                if (!string.IsNullOrEmpty(data.image))
                {
                    totalFileLoad += 1;
                }

                if (!string.IsNullOrEmpty(data.video) && string.IsNullOrEmpty(data.image))
                {
                    totalFileLoad += 1;
                }

                for (int i = 0; i < data.questions.Count; i++)
                {
                    if (!string.IsNullOrEmpty(data.questions[i].voice))
                    {
                        totalFileLoad += 1;
                    }

                    if (!string.IsNullOrEmpty(data.questions[i].image))
                    {
                        totalFileLoad += 1;
                    }
                }

                break;
            }

            #endregion

            #region GAME KEO THA NEW

            // Code 10 counts answer images but no answer voices.
            case 10:
            {
                if (!string.IsNullOrEmpty(data.image))
                {
                    totalFileLoad += 1;
                }

                if (!string.IsNullOrEmpty(data.video) && string.IsNullOrEmpty(data.image))
                {
                    totalFileLoad += 1;
                }

                for (int i = 0; i < data.questions.Count; i++)
                {
                    if (!string.IsNullOrEmpty(data.questions[i].voice))
                    {
                        totalFileLoad += 1;
                    }

                    if (!string.IsNullOrEmpty(data.questions[i].image))
                    {
                        totalFileLoad += 1;
                    }
                }

                for (int i = 0; i < data.answers.Count; i++)
                {
                    for (int j = 0; j < data.answers[i].resource.Count; j++)
                    {
                        if (!string.IsNullOrEmpty(data.answers[i].resource[j].file_path))
                        {
                            totalFileLoad += 1;
                        }
                    }
                }

                break;
            }

            #endregion

            #region GAME NEW CONFUSE

            // Code 13 counts question voices, answer images and voices, and selection images.
            case 13:
            {
                if (!string.IsNullOrEmpty(data.image))
                {
                    totalFileLoad += 1;
                }

                if (!string.IsNullOrEmpty(data.video) && string.IsNullOrEmpty(data.image))
                {
                    totalFileLoad += 1;
                }

                for (int i = 0; i < data.questions.Count; i++)
                {
                    if (!string.IsNullOrEmpty(data.questions[i].voice))
                    {
                        totalFileLoad += 1;
                    }
                }

                for (int i = 0; i < data.answers.Count; i++)
                {
                    for (int j = 0; j < data.answers[i].resource.Count; j++)
                    {
                        if (!string.IsNullOrEmpty(data.answers[i].resource[j].file_path))
                        {
                            totalFileLoad += 1;
                        }

                        if (!string.IsNullOrEmpty(data.answers[i].resource[j].voice_path))
                        {
                            totalFileLoad += 1;
                        }
                    }
                }

                for (int i = 0; i < data.selections.Count; i++)
                {
                    for (int j = 0; j < data.selections[i].resource.Count; j++)
                    {
                        if (!string.IsNullOrEmpty(data.selections[i].resource[j].image))
                        {
                            totalFileLoad += 1;
                        }
                    }
                }

                break;
            }

            #endregion
            #region GAME 12

            // Same counting rules as code 1.
            case 12:
            {
                if (!string.IsNullOrEmpty(data.image))
                {
                    totalFileLoad += 1;
                }

                if (!string.IsNullOrEmpty(data.video))
                {
                    totalFileLoad += 1;
                }

                for (int i = 0; i < data.questions.Count; i++)
                {
                    if (!string.IsNullOrEmpty(data.questions[i].voice))
                    {
                        totalFileLoad += 1;
                    }
                }

                for (int i = 0; i < data.answers.Count; i++)
                {
                    for (int j = 0; j < data.answers[i].resource.Count; j++)
                    {
                        if (!string.IsNullOrEmpty(data.answers[i].resource[j].file_path))
                        {
                            totalFileLoad += 1;
                        }

                        if (!string.IsNullOrEmpty(data.answers[i].resource[j].voice_path))
                        {
                            totalFileLoad += 1;
                        }
                    }
                }

                if (data.selections.Count > 0)
                {
                    for (int i = 0; i < data.selections.Count; i++)
                    {
                        for (int j = 0; j < data.selections[i].resource.Count; j++)
                        {
                            if (!string.IsNullOrEmpty(data.selections[i].resource[j].image))
                            {
                                totalFileLoad += 1;
                            }
                        }
                    }
                }

                break;
            }

            #endregion
        }

        Debug.Log("TotalFileLoad: " + totalFileLoad);
    }

    #endregion

    #region DownloadAsset

    /// <summary>
    /// Downloads an MP3 with the WWW class, polling once per frame until done, then decodes the
    /// bytes with NAudioPlayer.FromMp3Data and names the clip by id. It has no error branch and
    /// always reports true; counting the file is left to the callback.
    /// </summary>
    IEnumerator DownloadAudioClipFromURL(string url, string id,
        Action<AudioClip, bool> callback)
    {
        var timeStart = Utils.instance.UnixTimeNow();

        WWW www = new WWW(url);

        while (!www.isDone)
        {
            // yield return 0 resumes on the next frame.
            yield return 0;
        }
    
        // The whole response is held in memory before decoding.
        AudioClip aud = NAudioPlayer.FromMp3Data(www.bytes);
        aud.name = id;
        callback.Invoke(aud, true);
    }

    /// <summary>
    /// Texture download for the background. It retries 5 seconds after a network or HTTP error, so
    /// the callback runs only on success.
    /// </summary>
    IEnumerator DownloadAssetsFromURL(string url, Action<Sprite, bool> callback)
    {
        // Texture download that retries 5 seconds after any network or HTTP error, so its callback
        // only ever receives a successful sprite.
        var timeStart = Utils.instance.UnixTimeNow();

        UnityWebRequest uwr = new UnityWebRequest(url);
        // The texture handler is created readable, so the texture's pixels stay accessible from
        // script.
        DownloadHandlerTexture texD = new DownloadHandlerTexture(true);
        uwr.downloadHandler = texD;
        yield return uwr.SendWebRequest();
        if (uwr.isNetworkError || uwr.isHttpError)
        {
            Debug.Log(uwr.error);
            yield return new WaitForSeconds(5);
            // The retry is a fresh coroutine and this one ends; attempts repeat every 5 seconds
            // with no limit.
            StartCoroutine(DownloadAssetsFromURL(url, callback));
        }
        else
        {
            var diff = Utils.instance.UnixTimeNow() - timeStart;
            Debug.Log("Loaddone Image: " + url + "Time: " + diff);

            Texture2D texture = texD.texture;

            // The sprite covers the whole texture, with its pivot at the centre, (0.5, 0.5).
            Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height),
                Vector2.one / 2);
            callback.Invoke(sprite, true);
        }
    }

    /// <summary>
    /// Same download, retry and sprite creation as the overload above, and it also names the
    /// sprite.
    /// </summary>
    IEnumerator DownloadAssetsFromURL(string url, string index, Action<Sprite, bool> callback)
    {
        var timeStart = Utils.instance.UnixTimeNow();

        UnityWebRequest uwr = new UnityWebRequest(url);
        DownloadHandlerTexture texD = new DownloadHandlerTexture(true);
        uwr.downloadHandler = texD;
        yield return uwr.SendWebRequest();
        if (uwr.isNetworkError || uwr.isHttpError)
        {
            Debug.Log(uwr.error);
            yield return new WaitForSeconds(5);
            StartCoroutine(DownloadAssetsFromURL(url, index, callback));
        }
        else
        {
            var diff = Utils.instance.UnixTimeNow() - timeStart;
            Debug.Log("Loaddone Image: " + url + "Time: " + diff);

            Texture2D texture = texD.texture;

            Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height),
                Vector2.one / 2);
            // The name is the string passed in: a resource index or a question id, depending on
            // the caller.
            sprite.name = index;
            callback.Invoke(sprite, true);
        }
    }

    /// <summary>
    /// Downloads a background texture and passes it to action. The request is disposed when the
    /// using block ends. On a network or HTTP error only the error is logged and action never runs,
    /// so no file is counted for it.
    /// </summary>
    IEnumerator DownloadBgTexture(string url, Action<bool, Texture2D> action)
    {
        using (var www = UnityWebRequestTexture.GetTexture(url))
        {
            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error);
            }
            else
            {
                Texture2D itemTexture = new Texture2D(1, 1);
                // The texture comes from the request's texture download handler.
                itemTexture = DownloadHandlerTexture.GetContent(www);
                action.Invoke(true, itemTexture);
                itemTexture = null;
            }
        }
    }

    /// <summary>
    /// Fills listSpr[index] directly, so arrays keep their order no matter when downloads finish.
    /// On error it starts a fresh attempt for the same slot 5 seconds later, so fileLoaded rises
    /// once per successful file.
    /// </summary>
    IEnumerator LoadImage(Sprite[] listSpr, string urlImg, int index)
    {
        // Unlike the sprite downloads above, this coroutine counts the file itself rather than
        // leaving it to a callback.
        var timeStart = Utils.instance.UnixTimeNow();

        using (var request = new UnityWebRequest(urlImg))
        {
            var texD = new DownloadHandlerTexture(true);
            request.downloadHandler = texD;
            yield return request.SendWebRequest();
            if (request.isNetworkError || request.isHttpError)
            {
                yield return new WaitForSeconds(5);
                // The failed request is disposed when this coroutine leaves the using block; the
                // retry creates its own.
                StartCoroutine(LoadImage(listSpr, urlImg, index));
            }
            else
            {
                Texture2D texture = texD.texture;
                Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height),
                    Vector2.one / 2);
                // Writing by index keeps the array in API order even when downloads complete out
                // of order.
                listSpr[index] = sprite;
                sprite = null;
                texture = null;
                fileLoaded += 1;
                var diff = Utils.instance.UnixTimeNow() - timeStart;
            }
        }
    }

    /// <summary>
    /// Streams one speech question's voice straight to
    /// persistentDataPath/AudioClip/&lt;nameFile&gt;.mp3 through ToFileDownloadHandler, creating
    /// the folder first. It returns nothing to its caller and has no error branch.
    /// </summary>
    IEnumerator LoadAudioSpeech(string urlClip, string nameFile)
    {
        string path = string.Format("{0}/{1}/{2}.{3}", Application.persistentDataPath, "AudioClip",  nameFile, "mp3");
        var www = UnityWebRequest.Get(urlClip);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        // The handler gets a 65536-byte receive buffer, the target path and the file name.
        ToFileDownloadHandler download = new ToFileDownloadHandler(new byte[65536], path, nameFile, false, true);
        www.downloadHandler = download;
        yield return www.SendWebRequest();

    }
    /// <summary>
    /// Same WWW download and MP3 decoding as DownloadAudioClipFromURL, but writes the clip into
    /// listClip[index] and counts it itself, so slots follow request order.
    /// </summary>
    IEnumerator LoadAudioClip(AudioClip[] listClip, string urlClip, int index)
    {
        var timeStart = Utils.instance.UnixTimeNow();

        WWW www = new WWW(urlClip);

        while (!www.isDone)
        {
            yield return 0;
        }

        AudioClip aud = NAudioPlayer.FromMp3Data(www.bytes);
        // Slot writes let callers hand in the array before any clip has arrived.
        listClip[index] = aud;
        fileLoaded += 1;
    }


    /// <summary>
    /// Gets the exercise video either from disk or by streaming it to a file. Ids 516, 517, 518 and
    /// 519 use the VideoGame1 folder and a PlayerPrefs flag named "Video" plus the id; any other id
    /// uses the VideoGame folder and HomeManager.keyLoadVideo. When the file is already on disk its
    /// path goes into listGameVideo and fileLoaded is raised here; otherwise the file is handed to
    /// ToFileDownloadHandler, and on an error the download is cancelled and restarted after 5
    /// seconds.
    /// </summary>
    IEnumerator LoadVideoPlayer(string exerciseid, bool isVideoInGame)
    {
        // Recreated on every call, so listGameVideo holds at most the last exercise whose video
        // was found on disk.
        listGameVideo = new Dictionary<string, GameVideo>();
        GameVideo item_Getdata = new GameVideo();
        Data data = APIRequest.instance.dicData[exerciseid].data;

        // The id is compared as a string, so only these exact four texts take this branch.
        if (exerciseid == "516" || exerciseid == "517" || exerciseid == "518" || exerciseid == "519")
        {
            var localPathVideoGame1 = Application.persistentDataPath + "/" + "VideoGame1" + "/" + exerciseid + "." + "mp4";
            var videoKey = PlayerPrefs.GetInt("Video" + exerciseid , 0);
            // Any flag value other than 1 deletes a leftover file and downloads again.
            if (videoKey != 1)
            {
                if (File.Exists(localPathVideoGame1))
                {
                    File.Delete(localPathVideoGame1);
                }
                string path = string.Format("{0}/{1}/{2}.{3}", Application.persistentDataPath, "VideoGame1", exerciseid, "mp4");
                var www = UnityWebRequest.Get(LocalPathUtils.domain + data.video);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                // These ids pass true as the handler's fourth argument, ordinary ids pass false;
                // the fifth argument forwards isVideoInGame.
                ToFileDownloadHandler download = new ToFileDownloadHandler(new byte[65536], path, exerciseid, true, isVideoInGame);

                www.downloadHandler = download;
                // On success nothing more happens here: no path is stored and fileLoaded is not
                // raised in this coroutine.
                yield return www.SendWebRequest();
                if (www.isNetworkError || www.isHttpError)
                {
                    yield return new WaitForSeconds(5);
                    download.Cancel();
                    StartCoroutine(LoadVideoPlayer(exerciseid, isVideoInGame));
                }
            }
            else
            {
                item_Getdata.pathVideoLocal = localPathVideoGame1;
                // A reused file counts as loaded at once, without any download.
                fileLoaded += 1;

                listGameVideo.Add(exerciseid, item_Getdata);
            }
        }
        else
        {
            var localPath = Application.persistentDataPath + "/" + "VideoGame" + "/" + exerciseid + "." + "mp4";
            // A missing key and a false value both lead to a download; only a true value reuses
            // the file on disk.
            if (HomeManager.instance.keyLoadVideo.ContainsKey(exerciseid))
            {
                if (HomeManager.instance.keyLoadVideo[exerciseid])
                {
                    item_Getdata.pathVideoLocal = localPath;
                    fileLoaded += 1;

                    listGameVideo.Add(exerciseid, item_Getdata);
                }
                else
                {
                    string path = string.Format("{0}/{1}/{2}.{3}", Application.persistentDataPath, "VideoGame", exerciseid, "mp4");
                    var www = UnityWebRequest.Get(LocalPathUtils.domain + data.video);
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    ToFileDownloadHandler download =
                        new ToFileDownloadHandler(new byte[65536], path, exerciseid, false, isVideoInGame);

                    www.downloadHandler = download;
                    yield return www.SendWebRequest();
                    if (www.isNetworkError || www.isHttpError)
                    {
                        yield return new WaitForSeconds(5);
                        // Cancelling the handler before restarting the coroutine keeps two
                        // attempts from writing the same file at once.
                        download.Cancel();
                        StartCoroutine(LoadVideoPlayer(exerciseid, isVideoInGame));
                    }
                }
            }
            else
            {
                string path = string.Format("{0}/{1}/{2}.{3}", Application.persistentDataPath, "VideoGame", exerciseid, "mp4");
                var www = UnityWebRequest.Get(LocalPathUtils.domain + data.video);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                ToFileDownloadHandler download =
                    new ToFileDownloadHandler(new byte[65536], path, exerciseid, false, isVideoInGame);

                www.downloadHandler = download;
                yield return www.SendWebRequest();
                if (www.isNetworkError || www.isHttpError)
                {
                    yield return new WaitForSeconds(5);
                    download.Cancel();
                    StartCoroutine(LoadVideoPlayer(exerciseid, isVideoInGame));
                }
            }
        }
    }

    #endregion

    /// <summary>
    /// Games instantiated by doneLoading, in the order NextStep walks through them.
    /// </summary>
    private List<GameObject> listGame = new List<GameObject>();

    public List<GameObject> listCharacter = new List<GameObject>();
}
