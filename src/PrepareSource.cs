/*
 * Prepares a lesson's exercises for play. For each exercise id it reads the data already held in
 * APIRequest.instance.dicData, adds the number of files it expects to totalFileLoad, and starts
 * coroutines that download the background, video, images and MP3 voices into per-platform
 * containers keyed by the exercise id as a string. Each successful download raises fileLoaded, and
 * Update turns fileLoaded / totalFileLoad into loading progress, with a simulated slider animation
 * outside test builds. When the ratio reaches 1, doneLoading instantiates one prefab per game from
 * GameType, indexed by platform id, gives each its exercise id and shows the first; NextStep then
 * steps through listGame and starts the score upload after the last. The call order is
 * InstantGame, the API callback, FillResoucreGame, then the counting and the loader chosen by
 * platform code; the component also handles a long offline stretch or a stall at 99% while
 * loading, the pause button, and application pause and resume.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using NAudio;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using Object = UnityEngine.Object;


/// <summary>
/// A scene singleton: other scripts read the loaded resources through PrepareSource.instance and
/// the public dictionaries, using the exercise id string as the key. The id alone, or the id with a
/// suffix such as "bg", "step", "select", "touch", "question", "audio" or "video".
/// </summary>
public class PrepareSource : MonoBehaviour
{
    /// <summary>
    /// Parent transform for every game prefab that doneLoading instantiates.
    /// </summary>
    public Transform Canvas;
    /// <summary>
    /// Assigned in Awake, so it refers to the most recently awakened PrepareSource.
    /// </summary>
    public static PrepareSource instance;
    /// <summary>
    /// Instantiated game objects in creation order; listGame[step] is the game on screen, so the
    /// order here is the order the player goes through.
    /// </summary>
    public List<GameObject> listGame = new List<GameObject>();
    public List<GameObject> listVideo = new List<GameObject>();
    /// <summary>
    /// Prefabs indexed directly by platform id, not by position in the lesson: platform 13 uses
    /// GameType[13]. The list must therefore reach the highest platform id the lesson uses.
    /// </summary>
    public List<GameObject> GameType;
    /// <summary>
    /// Platform ids used when HomeManager.boolTestGame is set; in a BuildTestGame build
    /// FillResoucreGame overwrites slot 0 with the code it has just read.
    /// </summary>
    public static int[] listPlatformDemo = {1};
    /// <summary>
    /// Parallel to listPlatformDemo: entry i is the exercise id handed to the game built from
    /// listPlatformDemo[i].
    /// </summary>
    public static int[] excerciseIdTestGame = {364};

    /// <summary>
    /// Each of these per-type containers gets one entry per exercise, added by its loader with
    /// Dictionary.Add, which throws if the same exercise id is loaded twice without the dictionary
    /// being recreated.
    /// </summary>
    public Dictionary<string, GameVietChu> listGameVietChu = new Dictionary<string, GameVietChu>();
    public Dictionary<string, Game2New> listGame2New = new Dictionary<string, Game2New>();
    public Dictionary<string, GameKeoTha> listGameKeoTha = new Dictionary<string, GameKeoTha>();
    public Dictionary<string, GameKeoThaNew> listGameKeoThaNew = new Dictionary<string, GameKeoThaNew>();
    public Dictionary<string, GameSpeech> listGameSpeech = new Dictionary<string, GameSpeech>();

    /// <summary>
    /// Filled by LoadVideoPlayer only when the video is already on disk; the entry holds the local
    /// file path.
    /// </summary>
    public Dictionary<string, GameVideo> listGameVideo = new Dictionary<string, GameVideo>();
    public Dictionary<string, GameSpeechLoai2> listGameSpeechLoai2 = new Dictionary<string, GameSpeechLoai2>();
    /// <summary>
    /// Running sum of the files CountingTotalFiles expects across every exercise loaded in this
    /// scene; the progress ratio divides by it.
    /// </summary>
    public int totalFileLoad = 0;
    /// <summary>
    /// Raised once for each finished download, by the loaders or by their callbacks; loading is
    /// treated as complete when it reaches totalFileLoad.
    /// </summary>
    public int fileLoaded = 0;
    /// <summary>
    /// fileLoaded / totalFileLoad, recomputed each frame while it is below 1. For example, 7 of 20
    /// files gives 0.35.
    /// </summary>
    public float percent = 0;
    /// <summary>
    /// The loading panel. While it is active, Update counts offline time, and OnApplicationPause
    /// skips its pause branch.
    /// </summary>
    public GameObject Loadding;
    /// <summary>
    /// Set by FillResoucreGame before any download starts, and cleared when loading finishes or the
    /// 99% stall dialog opens. Update tracks progress only while it is true.
    /// </summary>
    public bool isStartGame = false;

    /// <summary>
    /// Platform 1 resources, filled by AddKey: the background under id + "bg", answer sprites under
    /// id + "step" + answer id, and selection sprites under id + "select" + selection id.
    /// </summary>
    [Header("Game 1")] public Dictionary<string, List<Sprite>> allSprite = new Dictionary<string, List<Sprite>>();
    /// <summary>
    /// Platform 1 clips: answer voices under id + "step" + answer id, and question voices under id
    /// + "audio".
    /// </summary>
    public Dictionary<string, List<AudioClip>> allAudioClip = new Dictionary<string, List<AudioClip>>();
    /// <summary>
    /// Platform 1 video path, stored under id + "video" as a one-element list.
    /// </summary>
    public Dictionary<string, List<string>> clip_PLA1 = new Dictionary<string, List<string>>();
    //file mp4
    [Header("Game 2")] public Dictionary<string, List<Sprite>> allSprite_2 = new Dictionary<string, List<Sprite>>();
    /// <summary>
    /// Platform 2 clips, filled by AddKey_2 with the same key scheme as the platform 1
    /// dictionaries.
    /// </summary>
    public Dictionary<string, List<AudioClip>> allAudioClip_2 = new Dictionary<string, List<AudioClip>>();
    public Dictionary<string, List<string>> clip_PLA2 = new Dictionary<string, List<string>>();
    
    /// <summary>
    /// Platform 4 sprites, filled by AddKey_4. Besides "bg" and "select" keys it stores question
    /// images under id + "question", correct answer images under id + "step" + answer id, and the
    /// other answer images under id + "touch" + answer id.
    /// </summary>
    [Header("Game 4")] public Dictionary<string, List<Sprite>> allSprite_4 = new Dictionary<string, List<Sprite>>();
    public Dictionary<string, List<AudioClip>> allAudioClip_4 = new Dictionary<string, List<AudioClip>>();
    public Dictionary<string, List<string>> clip_PLA4 = new Dictionary<string, List<string>>();

    /// <summary>
    /// Platform 12 sprites, filled by AddKey_12 with the same key scheme as platform 1.
    /// </summary>
    [Header("Game 12")] public Dictionary<string, List<Sprite>> allSprite_12 = new Dictionary<string, List<Sprite>>();
    public Dictionary<string, List<AudioClip>> allAudioClip_12 = new Dictionary<string, List<AudioClip>>();
    public Dictionary<string, List<string>> clip_PLA12 = new Dictionary<string, List<string>>();

    /// <summary>
    /// Shown for every game except those tagged "Video"; NextStep toggles it each time the step
    /// changes.
    /// </summary>
    public GameObject buttonPause;
    /// <summary>
    /// Pause menu instantiated by OnClickPause.
    /// </summary>
    public GameObject PanelQuitPrefab;

    int countLoadVideo = 0;

    /// <summary>
    /// These current-game indexes are reset to -1 in Start; no code in this class changes them
    /// otherwise.
    /// </summary>
    public int indexCurrentGameKeoTha = -1;
    public int indexCurrentGameSpeech = -1;

    public int indexCurrentGameVietChu = -1;

    public int indexCureentGameVideo = -1;

    /// <summary>
    /// Makes sure doneLoading starts only once for this instance. It is never cleared here, so a
    /// later load on the same instance finishes its progress without building games again.
    /// </summary>
    bool isLoadding1Lan = false;

    /// <summary>
    /// Seconds the simulated slider has shown 99%; at 60 the retry dialog opens.
    /// </summary>
    public float timerLoad99 = 0;
    /// <summary>
    /// Seconds of one unbroken offline stretch while the loading panel is up.
    /// </summary>
    float timer = 0;
    /// <summary>
    /// Seconds since progress tracking began; sent to analytics when loading completes.
    /// </summary>
    float timerLoading = 0;
    /// <summary>
    /// Alternates on each FakeLoading pass and decides which way the owl and the ship swap places.
    /// </summary>
    bool OwlVotLen = false;

    private void Awake()
    {
        // Set in Awake so that other components can reach instance from their own Start.
        instance = this;
    }

    /// <summary>
    /// Resets the loading state and recreates the resource dictionaries, so a reloaded scene starts
    /// with empty containers and zero progress.
    /// </summary>
    void Start()
    {
        isStartGame = false;
        percent = 0;
        fileLoaded = 0;
        indexCurrentGameKeoTha = -1;
        indexCurrentGameSpeech = -1;
        indexCurrentGameVietChu = -1;
        indexCureentGameVideo = -1;

        allSprite = new Dictionary<string, List<Sprite>>();
        allAudioClip = new Dictionary<string, List<AudioClip>>();
        clip_PLA1 = new Dictionary<string, List<string>>();
        allSprite_2 = new Dictionary<string, List<Sprite>>();
        allAudioClip_2 = new Dictionary<string, List<AudioClip>>();
        clip_PLA2 = new Dictionary<string, List<string>>();
        allSprite_4 = new Dictionary<string, List<Sprite>>();
        allAudioClip_4 = new Dictionary<string, List<AudioClip>>();
        clip_PLA4 = new Dictionary<string, List<string>>();
        allSprite_12 = new Dictionary<string, List<Sprite>>();
        allAudioClip_12 = new Dictionary<string, List<AudioClip>>();
        clip_PLA12 = new Dictionary<string, List<string>>();


        // Removes the folder that LoadAudioSpeech writes question voices into, so files from an
        // earlier session are not picked up again.
        DirectoryInfo audioClipDirectory = new DirectoryInfo(Application.persistentDataPath + "/AudioClip");
        if (audioClipDirectory.Exists)
        {
            audioClipDirectory.Delete(true);
        }
    }


    /// <summary>
    /// Runs three independent checks each frame: the offline timeout, progress tracking with the
    /// 99% stall check, and keeping the percentage text in step with the final slider tween.
    /// </summary>
    private void Update()
    {
        // The offline check applies only while the loading panel is visible; once a game is
        // playing, losing the network does not trigger it.
        if (Application.internetReachability == NetworkReachability.NotReachable &&
            Loadding.activeSelf)
        {
            timer += Time.deltaTime;
            // The 30 seconds are one unbroken offline stretch: timer starts again when the
            // connection is back.
            if (timer >= 30)
            {
                // After 30 offline seconds, deletes the downloaded videos, returns to the home
                // panel, opens a message popup over it and destroys the gameplay panel.
                DirectoryInfo VideoInGame = new DirectoryInfo(Application.persistentDataPath + "/VideoGame");
                if (VideoInGame.Exists)
                {
                    VideoInGame.Delete(true);
                }

                HomeManager.instance.PanelHome.SetActive(true);
                var _PopupThongBaoLock =
                    Instantiate(HomeManager.instance.PanelPopUpPanelThongBao,
                        HomeManager.instance.PanelHome.transform);
                _PopupThongBaoLock.GetComponent<PanelPopUpThongBaoUnLock>().popUp1.SetActive(true);
                _PopupThongBaoLock.GetComponent<PanelPopUpThongBaoUnLock>().textPopUp1.text =
                    "Mất kết nối mạng, vui lòng kiểm tra lại!";
                Destroy(GameObject.FindGameObjectWithTag("PanelGamePlay"));
            }
        }
        else
        {
            // Any frame with a connection, or without the loading panel, starts the offline count
            // from zero again.
            timer = 0;
        }

        if (isStartGame)
        {
            // Guards the division below: with no files counted there is no progress to track and
            // loading never completes from here.
            if (totalFileLoad != 0)
            {
                timerLoading += Time.deltaTime;
                // Below 1 the load is still running; at or above 1 the else branch ends it. For
                // example, 20 of 20 gives exactly 1.
                if (percent < 1f)
                {
                    percent = (float) fileLoaded / totalFileLoad;
                    Debug.Log(fileLoaded + "/" + totalFileLoad);
                    // In a test build the fill image shows the real ratio directly; otherwise the
                    // real ratio only decides when to finish, and the bar is driven by
                    // FakeLoading.
                    if (HomeManager.instance.BuildTestGame)
                    {
                        Loadding.transform.GetChild(0).GetComponent<Image>().fillAmount = percent;
                    }
                    else
                    {
                        // Starts the simulated progress once per load; the flag is cleared when
                        // loading completes.
                        if (!checkIsPlayingTweenOwl)
                        {
                            checkIsPlayingTweenOwl = true;
                            cortinFakeLoading = StartCoroutine(FakeLoading());
                        }
                        // The label follows the simulated slider, not percent. For example, a
                        // slider value of 0.734 shows as 73%.
                        PanelLoading.instance.textLoading.text =
                            "Loading..." + (int) (PanelLoading.instance._slider.value * 100) + "%";
                        // FakeLoading stops near 0.99, so a slider at 99% means the simulation is
                        // done and the real download has not caught up. After 60 such seconds the
                        // user is asked to retry.
                        if ((int) (PanelLoading.instance._slider.value * 100) == 99 &&
                            timerLoad99 <= 60)
                        {
                            timerLoad99 += Time.deltaTime;
                            Debug.Log(timerLoad99);
                            if (timerLoad99 >= 60)
                            {
                                // Stops progress tracking before opening the dialog. One callback
                                // reloads the Home scene; the other shows HomeManager's Loadding1,
                                // requests the lesson's game list again and destroys the current
                                // gameplay panel.
                                isStartGame = false;
                                PopupManager.PopUpDialog("Thông báo",
                                    "Có lỗi xảy ra. vui lòng xem lại kết nối mạng và thử lại", "", "Đóng", "Thử lại",
                                    PopupManager.DialogType.YesNoDialog, () =>
                                    {
                                        SceneManager.LoadScene("Home");
                                    }, () =>
                                    {
                                        Debug.Log("idPart" + HomeManager.idPart);
                                        HomeManager.instance.Loadding1.SetActive(true);
                                        HomeManager.instance.CallApiListGame(HomeManager.idPart,
                                            HomeManager.instance.CallbackListGame);
                                        Destroy(GameObject.FindGameObjectWithTag("PanelGamePlay"));
                                    });
                            }
                        }
                    }
                }
                else
                {
                    // All counted files are in: report the elapsed time, stop tracking, and build
                    // the games once through doneLoading.
                    UsingFirebaseAnalytic.instance.PartLoadDone(HomeManager.instance.part_Code,timerLoading.ToString());
                    checkIsPlayingTweenOwl = false;
                    isStartGame = false;
                    if (!isLoadding1Lan)
                    {
                        isLoadding1Lan = true;
                        StartCoroutine(doneLoading());
                    }
                }
            }
        }

        // While doneLoading's final slider tween is running, the percentage text keeps following
        // the slider; the flag clears once the text shows the full slider.
        if (boolSliderDone)
        {
            // Keeps the label in step with the slider during doneLoading's final one-second tween.
            PanelLoading.instance.textLoading.text =
                "Loading..." + (int) (PanelLoading.instance._slider.value * 100) + "%";
            boolSliderDone = PanelLoading.instance._slider.value < 1;
        }
    }

    /// <summary>
    /// True while a FakeLoading run belongs to the current load; it stops a new coroutine from
    /// starting every frame.
    /// </summary>
    bool checkIsPlayingTweenOwl = false;

    //Gia lap load ! 
    Coroutine cortinFakeLoading = null;

    /// <summary>
    /// Simulates progress: each pass raises the total by a random 0.05 to 0.1 while it is below
    /// 0.6, then by 0.01 until it reaches 0.99, and tweens the slider and fill to the new total
    /// over 2.5 s. For example, a run that passes 0.6 at 0.63 needs 36 more passes of 0.01. Each
    /// pass also swaps the owl and the ship between PointTo and PointFrom and plays "fly_2" once
    /// before looping "fly_1".
    /// </summary>
    IEnumerator FakeLoading()
    {
        float totalPhanTram = 0;
        while (totalPhanTram < 0.99f)
        {
            if (totalPhanTram < 0.6f)
            {
                // UnityEngine.Random.Range with float arguments can return either bound, so each
                // early step adds between 0.05 and 0.1.
                totalPhanTram += UnityEngine.Random.Range(0.05f, 0.1f);
            }
            else
            {
                totalPhanTram += 0.01f;
            }

            // Each pass starts a new tween toward the new total; doneLoading later kills these
            // tweens by target.
            PanelLoading.instance._slider.DOValue(totalPhanTram, 2.5f);
            PanelLoading.instance.FillFake.GetComponent<Image>().DOFillAmount(totalPhanTram, 2.5f);
            // On a pass where the owl moves to PointTo, it waits 0.85 s into the 2.5 s move before
            // playing the "fly_2" animation.
            if (OwlVotLen == false)
            {
                OwlVotLen = true;
                PanelLoading.instance.Owl.transform.DOLocalMove(PanelLoading.instance.PointTo.localPosition, 2.5f)
                    .SetEase(curveLen);
                PanelLoading.instance.PhiThuyen.transform.DOLocalMove(PanelLoading.instance.PointFrom.localPosition, 2.5f)
                    .SetEase(curveLui);
                yield return new WaitForSeconds(0.85f);
                Spine.TrackEntry trackEntry;
                trackEntry = PanelLoading.instance.Owl.transform.GetChild(0).GetComponent<Spine.Unity.SkeletonAnimation>()
                    .AnimationState.SetAnimation(0, "fly_2", false);
                // Waits until the one-shot "fly_2" track ends, then switches back to the looping
                // "fly_1".
                yield return new Spine.Unity.WaitForSpineAnimationComplete(trackEntry);

                PanelLoading.instance.Owl.transform.GetChild(0).GetComponent<Spine.Unity.SkeletonAnimation>()
                    .AnimationState.SetAnimation(0, "fly_1", true);
            }
            else
            {
                // The opposite pass: the owl returns to PointFrom and the ship goes to PointTo,
                // and "fly_2" starts at once.
                OwlVotLen = false;
                PanelLoading.instance.Owl.transform.DOLocalMove(PanelLoading.instance.PointFrom.localPosition, 2.5f)
                    .SetEase(curveLui);
                PanelLoading.instance.PhiThuyen.transform.DOLocalMove(PanelLoading.instance.PointTo.localPosition, 2.5f)
                    .SetEase(curveLen);
                Spine.TrackEntry trackEntry;
                trackEntry = PanelLoading.instance.Owl.transform.GetChild(0).GetComponent<Spine.Unity.SkeletonAnimation>()
                    .AnimationState.SetAnimation(0, "fly_2", false);
                yield return new Spine.Unity.WaitForSpineAnimationComplete(trackEntry);

                PanelLoading.instance.Owl.transform.GetChild(0).GetComponent<Spine.Unity.SkeletonAnimation>()
                    .AnimationState.SetAnimation(0, "fly_1", true);
            }


            // After a pass that ended with OwlVotLen true, the next pass starts after 0.85 s;
            // after the opposite pass, it waits 2.7 s so the 2.5 s moves can finish.
            if (OwlVotLen)
            {
                yield return new WaitForSeconds(0.85f);
            }
            else
            {
                yield return new WaitForSeconds(2.7f);
            }
        }
    }

    /// <summary>
    /// Inspector-set easing for moves toward PointTo.
    /// </summary>
    public AnimationCurve curveLen;

    /// <summary>
    /// Inspector-set easing for moves toward PointFrom.
    /// </summary>
    public AnimationCurve curveLui;

    /// <summary>
    /// Index in listGame of the game on screen. It starts at 0 with the first game, and NextStep
    /// raises it before choosing what to show.
    /// </summary>
    public int step;
    /// <summary>
    /// Set by doneLoading when the final slider tween starts; Update clears it once the slider
    /// reaches 1.
    /// </summary>
    bool boolSliderDone = false;

    /// <summary>
    /// Finishes loading: after 0.3 s it replaces the simulated progress with one-second tweens to
    /// full, waits 1.3 s so they can end, then builds every game of the lesson and hides the
    /// loading panel.
    /// </summary>
    IEnumerator doneLoading()
    {
        Debug.Log("Done Loading");
        yield return new WaitForSeconds(0.3f);
        // Only when FakeLoading ran, that is outside BuildTestGame, are there tweens to stop and
        // animate to the end.
        if (cortinFakeLoading != null)
        {
            boolSliderDone = true;
            // Kills the tweens FakeLoading left on these targets so they do not fight the final
            // one-second tweens started next.
            DOTween.Kill(PanelLoading.instance.Owl.transform);
            DOTween.Kill(PanelLoading.instance.PhiThuyen.transform);
            DOTween.Kill(PanelLoading.instance._slider);

            DOTween.Kill(PanelLoading.instance.FillFake.GetComponent<Image>());
            // Stops the loop so it cannot start new slider or movement tweens after the final
            // ones.
            StopCoroutine(cortinFakeLoading);
            PanelLoading.instance._slider.DOValue(1, 1);
            PanelLoading.instance.FillFake.GetComponent<Image>().DOFillAmount(1, 1);
            // Compares how far the ship and the owl each sit from x = 0, taking the absolute
            // value. For example, an owl at x = -120 and a ship at x = 80 give 120 against 80.
            float doDaiSlimeChanh = PanelLoading.instance.PhiThuyen.transform.localPosition.x;
            if (doDaiSlimeChanh < 0)
            {
                doDaiSlimeChanh *= -1;
            }

            float doDaiSlimOwl = PanelLoading.instance.Owl.transform.localPosition.x;
            if (doDaiSlimOwl < 0)
            {
                doDaiSlimOwl *= -1;
            }

            // The one further from the centre goes to PointFrom with the PointFrom easing, and the
            // other goes to PointTo. In the example the owl goes to PointFrom and the ship to
            // PointTo.
            if (doDaiSlimOwl > doDaiSlimeChanh)
            {
                PanelLoading.instance.Owl.transform.DOLocalMove(PanelLoading.instance.PointFrom.localPosition, 1).SetEase(curveLui);
                PanelLoading.instance.PhiThuyen.transform.DOLocalMove(PanelLoading.instance.PointTo.localPosition, 1).SetEase(curveLen);
            }
            else
            {
                PanelLoading.instance.Owl.transform.DOLocalMove(PanelLoading.instance.PointTo.localPosition, 1).SetEase(curveLen);
                PanelLoading.instance.PhiThuyen.transform.DOLocalMove(PanelLoading.instance.PointFrom.localPosition, 1).SetEase(curveLui);
            }
        }

        // Waits 1.3 s, long enough for the one-second final tweens to finish before the games
        // appear.
        yield return new WaitForSeconds(1.3f);
        if (HomeManager.instance.BuildTestGame)
        {
            TestGame.instance.Panel.SetActive(false);
        }

        // In test mode the games come from the static demo arrays instead of the API's game list.
        if (HomeManager.instance.boolTestGame)
        {
            for (int i = 0; i < listPlatformDemo.Length; i++)
            {
                // The platform id selects the prefab; each prefab's component receives its
                // exercise id below.
                GameObject GameScene = Instantiate(GameType[listPlatformDemo[i]], Canvas);
                // Platforms 8 and 11 share GameSpeechController and differ only in ISpeakLoai1,
                // true for 8 and false for 11. A platform id with no case still gets its prefab
                // instantiated and added, but receives no exercise id.
                switch (listPlatformDemo[i])
                {
                    case 1:
                        Debug.Log("AAA" + excerciseIdTestGame[i]);
                        GameScene.GetComponent<Game_1_Demo.BindingDatasGame1>().gameID = excerciseIdTestGame[i];
                        break;
                    case 2:
                        GameScene.GetComponent<Game_2.BindingDatasGame2>().gameID = excerciseIdTestGame[i];
                        break;
                    case 4:
                        GameScene.GetComponent<Game_4.BindingDatasGame4>().gameID = excerciseIdTestGame[i];
                        break;
                    case 3:
                        GameScene.GetComponent<GameKeoThaController>().gameId = excerciseIdTestGame[i];
                        break;
                    case 10:
                        GameScene.GetComponent<GameKeoThaNewController>().gameId = excerciseIdTestGame[i];
                        break;
                    case 8:
                        GameScene.GetComponent<GameSpeechController>().gameId = excerciseIdTestGame[i];
                        GameScene.GetComponent<GameSpeechController>().ISpeakLoai1 = true;
                        break;
                    case 11:
                        GameScene.GetComponent<GameSpeechController>().gameId = excerciseIdTestGame[i];
                        GameScene.GetComponent<GameSpeechController>().ISpeakLoai1 = false;

                        break;
                    case 7:
                        GameScene.GetComponent<VideoGame>().gameId = excerciseIdTestGame[i];
                        break;
                    case 6:
                        GameScene.GetComponent<NumberController>().gameId = excerciseIdTestGame[i];
                        break;
                    case 13:
                        GameScene.GetComponent<Game2NewController>().gameId = excerciseIdTestGame[i];
                        break;
                    case 12:
                        GameScene.GetComponent<BindingDatasGame12>().gameID = excerciseIdTestGame[i];
                        break;
                }

                listGame.Add(GameScene);
            }

            // Only the first game is activated here; NextStep activates each later one. listGame
            // must hold at least one entry at this point.
            listGame[0].SetActive(true);
        }
        else
        {
            Debug.Log("LISTGAME" + APIRequest.instance.dataListGame.games.Count);

            // Builds one game per entry of the API's game list, in list order, with the same
            // platform-to-component mapping as the test branch.
            for (int i = 0; i < APIRequest.instance.dataListGame.games.Count; i++)
            {
                GameObject GameScene =
                    Instantiate(GameType[APIRequest.instance.dataListGame.games[i].platformId], Canvas);
                switch (APIRequest.instance.dataListGame.games[i].platformId)
                {
                    case 1:
                        GameScene.GetComponent<Game_1_Demo.BindingDatasGame1>().gameID =
                            APIRequest.instance.dataListGame.games[i].id;
                        break;
                    case 2:
                        GameScene.GetComponent<Game_2.BindingDatasGame2>().gameID =
                            APIRequest.instance.dataListGame.games[i].id;
                        break;
                    case 4:
                        GameScene.GetComponent<Game_4.BindingDatasGame4>().gameID =
                            APIRequest.instance.dataListGame.games[i].id;
                        break;
                    case 3:
                        GameScene.GetComponent<GameKeoThaController>().gameId =
                            APIRequest.instance.dataListGame.games[i].id;
                        break;
                    case 8:
                        GameScene.GetComponent<GameSpeechController>().gameId =
                            APIRequest.instance.dataListGame.games[i].id;
                        GameScene.GetComponent<GameSpeechController>().ISpeakLoai1 = true;
                        break;
                    case 11:
                        GameScene.GetComponent<GameSpeechController>().gameId =
                            APIRequest.instance.dataListGame.games[i].id;
                        GameScene.GetComponent<GameSpeechController>().ISpeakLoai1 = false;

                        break;
                    case 10:
                        GameScene.GetComponent<GameKeoThaNewController>().gameId =
                            APIRequest.instance.dataListGame.games[i].id;
                        break;
                    case 7:
                        GameScene.GetComponent<VideoGame>().gameId = APIRequest.instance.dataListGame.games[i].id;
                        break;
                    case 6:
                        GameScene.GetComponent<NumberController>().gameId = APIRequest.instance.dataListGame.games[i].id;
                        break;
                    case 13:
                        GameScene.GetComponent<Game2NewController>().gameId = APIRequest.instance.dataListGame.games[i].id;
                        break;

                    case 12:
                        GameScene.GetComponent<BindingDatasGame12>().gameID =
                            APIRequest.instance.dataListGame.games[i].id;
                        break;
                }

                listGame.Add(GameScene);
            }

            listGame[0].SetActive(true);
        }

        // Hiding the panel ends the offline check in Update and lets OnApplicationPause pause
        // gameplay again.
        Loadding.SetActive(false);
    }

    /// <summary>
    /// Reloading the GamePlay scene recreates this component, and its Start clears all loaded
    /// state.
    /// </summary>
    public void ExitGame()
    {
        SceneManager.LoadScene("GamePlay");
    }

    /// <summary>
    /// Reads the stored user id, or -1 when none is stored, and asks APIRequest for the exercise's
    /// info; the callback receives the exercise id back.
    /// </summary>
    public void InstantGame(int exerciseid)
    {
        int uID = PlayerPrefs.GetInt(DataInfo.KEY_USER_ID, -1);

        StartCoroutine(APIRequest.instance.ApiGetGameInfo(exerciseid, uID.ToString(), HomeManager.idLesson.ToString(),
            CallbackApiGetGameInfo));
    }

    // callback api Getgameinfo
    public void CallbackApiGetGameInfo(int exerciseid, bool isDone)
    {
        // On success the exercise's data is in dicData, so its files can be counted and loaded. A
        // failure is only logged: nothing is added to totalFileLoad for this exercise.
        if (isDone)
        {
            FillResoucreGame(exerciseid);
        }
        else
        {
            Debug.Log("Loi~ API");
        }
    }

    /// <summary>
    /// Advances to the next game: it shows listGame[step], hides every other game and sets the
    /// pause button for the new game. With 3 games, calls raise step to 1 and 2, showing games 1
    /// and 2; the call that reaches 3 ends the lesson instead.
    /// </summary>
    public void NextStep()
    {
        step++;
        // Stops any speech recognition still recording from the game being left.
        KKSpeech.SpeechRecognizer.StopIfRecording();
        for (var i = 0; i < listGame.Count; i++)
        {
            // Step is checked inside the loop, so when the lesson is over the else branch runs on
            // the first pass and breaks.
            if (step < listGame.Count)
            {
                if (i == step)
                {
                    listGame[i].SetActive(true);
                    // Video games hide the pause button.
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
                // End of the lesson: clears Unity's download cache and starts the score upload in
                // HomeManager.
                Caching.ClearCache();
                StartCoroutine(HomeManager.instance.UpPointToServer());
                break;
            }
        }
    }

    /// <summary>
    /// The pause button: the pause menu over the game, which is frozen and muted until the menu
    /// lets it go.
    /// </summary>
    public void OnClickPause()
    {
        // The menu is created under this object; a time scale of 0 freezes time-scaled updates,
        // coroutine waits and tweens until something sets it back.
        Instantiate(PanelQuitPrefab, transform);
        SoundManager.instance.PauseFxAndMusic();
        Time.timeScale = 0;
    }

    public void ReloadGame(GameObject ObjGame)
    {
        // Only destroys the object passed in; it does not remove it from listGame.
        Destroy(ObjGame);
    }

    /// <summary>
    /// Dispatches on the exercise's platform code: first CountingTotalFiles adds the files this
    /// exercise will load, then the matching loader starts. The dicData indexer throws if the id
    /// has no entry, and int.Parse throws if platform_code is not a number.
    /// </summary>
    public void FillResoucreGame(int exerciseid)
    {
        if (APIRequest.instance.dicData[exerciseid.ToString()] != null)
        {
            var platform_code = int.Parse(APIRequest.instance.dicData[exerciseid.ToString()].data.platform_code);
            Debug.Log("PLATFORM" + platform_code + "exerciseid" + exerciseid);
            if (HomeManager.instance.BuildTestGame)
            {
                // A test build always replays the exercise just fetched, so slot 0 of the demo
                // arrays is overwritten with it.
                listPlatformDemo[0] = platform_code;
                excerciseIdTestGame[0] = exerciseid;
            }

            // Set before the loaders start so Update begins tracking. A platform code with no case
            // still sets it but adds no files.
            isStartGame = true;
            switch (platform_code)
            {
                case 6:
                    // Counting comes first so the total is already in place when downloads begin;
                    // for a video already on disk, LoadVideoPlayer raises fileLoaded at once.
                    CountingTotalFiles(exerciseid.ToString(), 6);
                    Debug.Log("FILL TYPE GAME 6");
                    StartCoroutine(_getDataGameVietChu(exerciseid.ToString()));
                    break;
                case 11:
                    CountingTotalFiles(exerciseid.ToString(), 11);
                    Debug.Log("FILL TYPE GAME ISpeak Loai 2");
                    StartCoroutine(getDataGameSpeechLoai2(exerciseid.ToString()));
                    break;
                case 3:
                    CountingTotalFiles(exerciseid.ToString(), 3);
                    Debug.Log("FILL TYPE GAME 3");
                    StartCoroutine(GetDataGameKeoTha(exerciseid.ToString()));
                    break;
                case 1:
                    CountingTotalFiles(exerciseid.ToString(), 1);
                    Debug.Log("FILL TYPE GAME 1");
                    AddKey(exerciseid.ToString());
                    break;
                case 2:
                    CountingTotalFiles(exerciseid.ToString(), 2);
                    Debug.Log("FILL TYPE GAME 2");
                    AddKey_2(exerciseid.ToString());
                    break;
                case 8:
                    CountingTotalFiles(exerciseid.ToString(), 8);
                    Debug.Log("FILL TYPE GAME 8");
                    StartCoroutine(GetDataGameSpeech(exerciseid.ToString()));

                    break;
                case 4:
                    CountingTotalFiles(exerciseid.ToString(), 4);
                    Debug.Log("FILL TYPE GAME 4");
                    AddKey_4(exerciseid.ToString());
                    break;
                case 7:
                    CountingTotalFiles(exerciseid.ToString(), 7);
                    Debug.Log("FILL TYPE GAME VIDEO");
                    StartCoroutine(LoadVideoPlayer(exerciseid.ToString(), false));
                    break;
                case 10:
                    CountingTotalFiles(exerciseid.ToString(), 10);
                    Debug.Log("FILL TYPE GAME KEO THA NEW");
                    StartCoroutine(getDataGameKeoThaNew(exerciseid.ToString()));
                    break;
                case 13:
                    CountingTotalFiles(exerciseid.ToString(), 13);
                    Debug.Log("FILL TYPE GAME KEO THA NEW");
                    StartCoroutine(getDataGame2New(exerciseid.ToString()));
                    break;
                case 12:
                    CountingTotalFiles(exerciseid.ToString(), 12);
                    Debug.Log("FILL TYPE GAME 1");
                    AddKey_12(exerciseid.ToString());
                    break;
            }
        }
    }

    /// <summary>
    /// Builds a Game2New for a platform 13 exercise. The background comes first: a video when there
    /// is no image, otherwise an image the coroutine waits for. Then it starts downloads for
    /// question voices and answer and selection images, and copies layout data for answers,
    /// characters and selections. Downloads finish after the entry is added, filling arrays by
    /// index as they arrive.
    /// </summary>
    IEnumerator getDataGame2New(string exerciseid)
    {
        Data data = APIRequest.instance.dicData[exerciseid].data;
        Game2New newGame2 = new Game2New();

        // With no background image, the background is the exercise video, downloaded by
        // LoadVideoPlayer to the path stored next.
        if (string.IsNullOrEmpty(data.image))
        {
            StartCoroutine(LoadVideoPlayer(exerciseid, true));
            newGame2.pathVideo = $"{Application.persistentDataPath}/VideoGame/{exerciseid}.mp4";
        }
        else
        {
            long timeStart = Utils.instance.UnixTimeNow();

            using (UnityWebRequest www = UnityWebRequestTexture.GetTexture(LocalPathUtils.domain + data.image))
            {
                yield return www.SendWebRequest();

                if (www.isNetworkError || www.isHttpError)
                {
                    // A failed background image is only logged and not counted, so fileLoaded
                    // cannot reach the total and loading ends in the 99% retry dialog.
                    Debug.Log(www.error);
                }
                else
                {
                    var texture = new Texture2D(1, 1);
                    // The placeholder 1x1 texture is replaced at once by the downloaded texture.
                    texture = DownloadHandlerTexture.GetContent(www);
                    newGame2.BG = texture;

                    long timeFinish = Utils.instance.UnixTimeNow() - timeStart;
                    Debug.Log("Loaddone Image: " + LocalPathUtils.domain + data.image + "Time: " + timeFinish);
                    texture = null;
                    fileLoaded++;
                }
            }
        }

        // One slot per question; LoadAudioClip writes slot i when it finishes, and a failed clip
        // leaves it null.
        newGame2.voiceQues = new AudioClip[data.questions.Count];
        for (int i = 0; i < data.questions.Count; i++)
        {
            StartCoroutine(LoadAudioClip(newGame2.voiceQues, LocalPathUtils.domain + data.questions[i].voice, i));
        }

        for (int i = 0; i < data.answers.Count; i++)
        {
            // Per answer group, each array slot j matches resource j, so the sprite, voice,
            // position, value, text and map lists stay aligned by index.
            Sprite[] cachedLazySprites = new Sprite[data.answers[i].resource.Count];
            AudioClip[] cacheVoiceAns = new AudioClip[data.answers[i].resource.Count];

            List<Vector3> cacheLocalPos = new List<Vector3>();
            List<string> cacheValue = new List<string>();
            List<string> cachetext = new List<string>();
            List<int> cacheMap = new List<int>();
            for (int j = 0; j < data.answers[i].resource.Count; j++)
            {
                StartCoroutine(LoadImage(cachedLazySprites,
                    LocalPathUtils.domain + data.answers[i].resource[j].file_path, j));
                if (!string.IsNullOrEmpty(data.answers[i].resource[j].voice_path))
                {
                    StartCoroutine(LoadAudioClip(cacheVoiceAns,
                        LocalPathUtils.domain + data.answers[i].resource[j].voice_path, j));
                }
                else
                {
                    // Resources without a voice get an explicit null slot, and no request is made
                    // or counted.
                    cacheVoiceAns[j] = null;
                }

                if (!string.IsNullOrEmpty(data.answers[i].resource[j].text))
                {
                    cachetext.Add(data.answers[i].resource[j].text);
                }
                else
                {
                    // A single space is stored for an empty text so textItem keeps one entry per
                    // resource.
                    cachetext.Add(" ");
                }

                // Only the first element of localPos is used; each resource must carry at least
                // one.
                cacheLocalPos.Add(data.answers[i].resource[j].localPos[0]);
                cacheValue.Add(data.answers[i].resource[j].value.ToString());
                cacheMap.Add(data.answers[i].resource[j].map_action);
            }

            newGame2.item.Add(cachedLazySprites);
            newGame2.voiceItem.Add(cacheVoiceAns);
            newGame2.localPosItem.Add(cacheLocalPos);
            newGame2.valueItem.Add(cacheValue);
            newGame2.textItem.Add(cachetext);
            newGame2.mapItem.Add(cacheMap);
        }

        for (int i = 0; i < data.characters.Count; i++)
        {
            newGame2.idCharacter.Add(data.characters[i].id);
            newGame2.nameCharacter.Add(data.characters[i].code);
            newGame2.localPosCharacter.Add(data.characters[i].localPos[0]);
            List<string> cacheNameStatus = new List<string>();
            List<string> cacheNameAction = new List<string>();
            List<float> cacheScale = new List<float>();
            List<Vector3> cachePos = new List<Vector3>();
            List<int> cacheMap = new List<int>();
            List<float> cacheAlpha = new List<float>();

            for (int j = 0; j < data.characters[i].resource.Count; j++)
            {
                cacheNameStatus.Add(data.characters[i].resource[j].status);
                cacheNameAction.Add(data.characters[i].resource[j].action);
                cacheScale.Add(data.characters[i].resource[j].scale);
                cacheMap.Add(data.characters[i].resource[j].map_action);
                // Alpha arrives as a percentage and is stored as a fraction. For example, 50
                // becomes 0.5.
                cacheAlpha.Add(data.characters[i].resource[j].alpha / 100f);

                if (data.characters[i].resource[j].targetPos != null && data.characters[i].resource[j].targetPos.Count > 0)
                {
                    cachePos.Add(data.characters[i].resource[j].targetPos[0]);
                }
                else
                {
                    // (9999, 9999, 9999) is stored when a resource has no target position, so
                    // cachePos keeps one entry per resource like the other lists.
                    cachePos.Add(new Vector3(9999, 9999, 9999));
                }
            }

            newGame2.nameStatus.Add(cacheNameStatus);
            newGame2.nameAction.Add(cacheNameAction);
            newGame2.scale.Add(cacheScale);
            newGame2.targetPos.Add(cachePos);
            newGame2.mapCharacter.Add(cacheMap);
            newGame2.anpha.Add(cacheAlpha);
        }

        for (int i = 0; i < data.selections.Count; i++)
        {
            newGame2.idSelection.Add(data.selections[i].id);
            Sprite[] cacheLazySprites = new Sprite[data.selections[i].resource.Count];
            List<Vector3> cacheLocalPos = new List<Vector3>();
            for (int j = 0; j < data.selections[i].resource.Count; j++)
            {
                StartCoroutine(LoadImage(cacheLazySprites,
                    LocalPathUtils.domain + data.selections[i].resource[j].image, j));
                cacheLocalPos.Add(data.selections[i].resource[j].localPos);
            }

            newGame2.imageSelection.Add(cacheLazySprites);
            newGame2.localPosSelection.Add(cacheLocalPos);
        }

        // listIndex always gets three entries, in this order: the first answer's index, the first
        // character's index and the first selection's index, each 0 when it is absent or null. For
        // example, an index value of 2 is read back through ToString and int.Parse as 2.
        if (data.answers.Count > 0)
        {
            if (data.answers[0].index != null)
            {
                newGame2.listIndex.Add(int.Parse(data.answers[0].index.ToString()));
            }
            else
            {
                newGame2.listIndex.Add(0);
            }
        }
        else
        {
            newGame2.listIndex.Add(0);
        }

        if (data.characters.Count > 0)
        {
            if (data.characters[0].index != null)
            {
                newGame2.listIndex.Add(int.Parse(data.characters[0].index.ToString()));
            }
            else
            {
                newGame2.listIndex.Add(0);
            }
        }
        else
        {
            newGame2.listIndex.Add(0);
        }

        if (data.selections.Count > 0)
        {
            if (data.selections[0].index != null)
            {
                newGame2.listIndex.Add(int.Parse(data.selections[0].index.ToString()));
            }
            else
            {
                newGame2.listIndex.Add(0);
            }
        }
        else
        {
            newGame2.listIndex.Add(0);
        }

        // The entry is added while image and clip downloads may still be running; its arrays fill
        // in as they complete, which is why games are built only after fileLoaded reaches the
        // total.
        listGame2New.Add(exerciseid, newGame2);
    }

    /// <summary>
    /// Builds a GameKeoTha for a platform 3 exercise. All answer resources are flattened into
    /// single sprite and voice arrays, and questions provide drop-zone images, voices and
    /// positions. Character, selection and listIndex data are copied as in the other loaders.
    /// </summary>
    IEnumerator GetDataGameKeoTha(string exerciseid)
    {
        Data data = APIRequest.instance.dicData[exerciseid].data;
        GameKeoTha gameKeoTha = new GameKeoTha();
        Debug.Log(data);
        if (string.IsNullOrEmpty(data.image))
        {
            StartCoroutine(LoadVideoPlayer(exerciseid, true));
            gameKeoTha.pathVideo = $"{Application.persistentDataPath}/VideoGame/{exerciseid}.mp4";
        }
        else
        {
            long timeStart = Utils.instance.UnixTimeNow();

            using (UnityWebRequest www = UnityWebRequestTexture.GetTexture(LocalPathUtils.domain + data.image))
            {
                yield return www.SendWebRequest();

                if (www.isNetworkError || www.isHttpError)
                {
                    Debug.Log(www.error);
                }
                else
                {
                    var texture = new Texture2D(1, 1);
                    texture = DownloadHandlerTexture.GetContent(www);
                    gameKeoTha.BGGameKeoTha = texture;

                    fileLoaded++;
                    long timeFinish = Utils.instance.UnixTimeNow() - timeStart;
                    Debug.Log("Loaddone Image: " + LocalPathUtils.domain + data.image + "Time: " + timeFinish);
                    texture = null;
                }
            }
        }

        // The first pass only counts resources to size the flat arrays. For example, answers with
        // 2 and 3 resources give 5 slots.
        int totalAnsGame = 0;
        for (int i = 0; i < data.answers.Count; i++)
        {
            for (int j = 0; j < data.answers[i].resource.Count; j++)
            {
                totalAnsGame++;
            }
        }

        gameKeoTha.spriteGameKeoTha = new Sprite[totalAnsGame];
        gameKeoTha.audioAnswerGameKeoTha = new AudioClip[totalAnsGame];

        gameKeoTha.spriteVungChon = new Sprite[data.questions.Count];
        gameKeoTha.audioQuesGameKeoTha = new AudioClip[data.questions.Count];

        totalAnsGame = 0;
        for (int i = 0; i < data.answers.Count; i++)
        {
            for (int j = 0; j < data.answers[i].resource.Count; j++)
            {
                // totalAnsGame - 1 is the flat index of the current resource. In the 2-and-3
                // example, the first resource of the second answer goes to slot 2.
                totalAnsGame++;
                StartCoroutine(LoadImage(gameKeoTha.spriteGameKeoTha,
                    LocalPathUtils.domain + data.answers[i].resource[j].file_path, totalAnsGame - 1));
                if (data.answers[i].resource[j].voice_path != "")
                {
                    StartCoroutine(LoadAudioClip(gameKeoTha.audioAnswerGameKeoTha,
                        LocalPathUtils.domain + data.answers[i].resource[j].voice_path, totalAnsGame - 1));
                }
                else
                {
                    // No voice for this resource: the slot is set to null and nothing is
                    // downloaded.
                    gameKeoTha.audioAnswerGameKeoTha[totalAnsGame - 1] = null;
                }

                Debug.Log(data.answers[i].resource[j].file_path);
                var vectorKeoTha = new Vector3(data.answers[i].resource[j].localPos[0].x,
                    data.answers[i].resource[j].localPos[0].y, data.answers[i].resource[j].localPos[0].z);
                gameKeoTha.localPosGameKeoTha.Add(vectorKeoTha);
                // valueGameKeoTha, localPosGameKeoTha and the flat sprite and voice arrays all
                // share the same flat index.
                gameKeoTha.valueGameKeoTha.Add(data.answers[i].resource[j].value);
                // Only a right answer's text is added: it labels its question's round.
                if (data.answers[i].resource[j].value && !string.IsNullOrEmpty(data.answers[i].resource[j].text))
                {
                    gameKeoTha.content.Add(data.answers[i].resource[j].text);
                }
            }
        }

        for (int i = 0; i < data.questions.Count; i++)
        {
            // Question i supplies drop-zone position, image and voice at index i of their
            // collections.
            gameKeoTha.localPosVungChon.Add(data.questions[i].localPos);
            StartCoroutine(
                LoadImage(gameKeoTha.spriteVungChon, LocalPathUtils.domain + data.questions[i].image, i));
            StartCoroutine(
                LoadAudioClip(gameKeoTha.audioQuesGameKeoTha, LocalPathUtils.domain + data.questions[i].voice, i));
        }

        for (int i = 0; i < data.characters.Count; i++)
        {
            gameKeoTha.idCharacter.Add(data.characters[i].id);
            gameKeoTha.nameCharacter.Add(data.characters[i].code);
            gameKeoTha.localPosCharacter.Add(data.characters[i].localPos[0]);
            var cacheNameStatus = new List<string>();
            var cacheNameAction = new List<string>();
            var cacheScale = new List<float>();
            var cachePos = new List<Vector3>();
            var cacheAlpha = new List<float>();
            for (int j = 0; j < data.characters[i].resource.Count; j++)
            {
                cacheNameStatus.Add(data.characters[i].resource[j].status);
                cacheNameAction.Add(data.characters[i].resource[j].action);
                cacheScale.Add(data.characters[i].resource[j].scale);
                // Alpha as a fraction, for example 100 becomes 1.
                cacheAlpha.Add(data.characters[i].resource[j].alpha / 100f);
                if (data.characters[i].resource[j].targetPos != null &&
                    data.characters[i].resource[j].targetPos.Count > 0)
                {
                    cachePos.Add(data.characters[i].resource[j].targetPos[0]);
                }
                else
                {
                    // Keeps cachePos aligned with the other per-resource lists when there is no
                    // target position.
                    cachePos.Add(new Vector3(9999, 9999, 9999));
                }
            }

            gameKeoTha.nameStatus.Add(cacheNameStatus);
            gameKeoTha.nameAction.Add(cacheNameAction);
            gameKeoTha.scale.Add(cacheScale);
            gameKeoTha.targetPos.Add(cachePos);
            gameKeoTha.anpha.Add(cacheAlpha);
        }

        for (int i = 0; i < data.selections.Count; i++)
        {
            gameKeoTha.idSelection.Add(data.selections[i].id);
            Sprite[] cacheLazySprites = new Sprite[data.selections[i].resource.Count];
            List<Vector3> cacheLocalPos = new List<Vector3>();
            for (int j = 0; j < data.selections[i].resource.Count; j++)
            {
                StartCoroutine(LoadImage(cacheLazySprites,
                    LocalPathUtils.domain + data.selections[i].resource[j].image, j));
                cacheLocalPos.Add(data.selections[i].resource[j].localPos);
            }

            gameKeoTha.imageSelection.Add(cacheLazySprites);
            gameKeoTha.localPosSelection.Add(cacheLocalPos);
        }

        // Same three listIndex entries as in getDataGame2New: answers, characters, selections,
        // each 0 by default.
        if (data.answers.Count > 0)
        {
            if (data.answers[0].index != null)
            {
                gameKeoTha.listIndex.Add(int.Parse(data.answers[0].index.ToString()));
            }
            else
            {
                gameKeoTha.listIndex.Add(0);
            }
        }
        else
        {
            gameKeoTha.listIndex.Add(0);
        }

        if (data.characters.Count > 0)
        {
            if (data.characters[0].index != null)
            {
                gameKeoTha.listIndex.Add(int.Parse(data.characters[0].index.ToString()));
            }
            else
            {
                gameKeoTha.listIndex.Add(0);
            }
        }
        else
        {
            gameKeoTha.listIndex.Add(0);
        }

        if (data.selections.Count > 0)
        {
            if (data.selections[0].index != null)
            {
                gameKeoTha.listIndex.Add(int.Parse(data.selections[0].index.ToString()));
            }
            else
            {
                gameKeoTha.listIndex.Add(0);
            }
        }
        else
        {
            gameKeoTha.listIndex.Add(0);
        }

        listGameKeoTha.Add(exerciseid, gameKeoTha);
    }

    /// <summary>
    /// Builds a GameKeoThaNew for a platform 10 exercise. Unlike the other loaders, it downloads
    /// the background video itself with WWW and writes it to disk instead of going through
    /// LoadVideoPlayer. Then come question voices, images and positions, and per-answer arrays of
    /// positions, texts and images.
    /// </summary>
    IEnumerator getDataGameKeoThaNew(string exerciseid)
    {
        Data data = APIRequest.instance.dicData[exerciseid].data;
        GameKeoThaNew gameKeoThaNew = new GameKeoThaNew();

        if (string.IsNullOrEmpty(data.image))
        {
            gameKeoThaNew.pathVideo = $"{Application.persistentDataPath}/VideoGame/{exerciseid}.mp4";

            using WWW www =
                new WWW(LocalPathUtils.domain + data.video);

            // Waits for the whole video to download into memory before it is written to disk.
            yield return www;

            // A failed request is only logged: nothing is written or counted, so the load ends
            // with the retry dialog.
            if (!string.IsNullOrEmpty(www.error))
            {
                // Logs the error and moves on to the question and answer downloads.
                Debug.Log(www.error);
            }
            else
            {
                // Creates the VideoGame folder if it does not exist, so WriteAllBytes does not
                // fail on a fresh install.
                Directory.CreateDirectory(Path.GetDirectoryName(gameKeoThaNew.pathVideo)!);
                File.WriteAllBytes(gameKeoThaNew.pathVideo, www.bytes);
                // The video is counted once its bytes are written.
                fileLoaded++;
                Debug.Log("PATH VIDEO GAME NEN GAME KEO THA: " + gameKeoThaNew.pathVideo);
            }
        }
        else
        {
            long timeStart = Utils.instance.UnixTimeNow();

            using (WWW www =
                new WWW(LocalPathUtils.domain + data.image))
            {
                yield return www;

                if (!string.IsNullOrEmpty(www.error))
                {
                    Debug.Log(www.error);
                }
                else
                {
                    var texture = new Texture2D(1, 1);
                    // LoadImageIntoTexture resizes the 1x1 texture to the downloaded image.
                    www.LoadImageIntoTexture(texture);
                    gameKeoThaNew.BG = texture;

                    long timeFinish = Utils.instance.UnixTimeNow() - timeStart;
                    Debug.Log("Loaddone Image: " + LocalPathUtils.domain + data.image + "Time: " + timeFinish);
                    texture = null;
                    // The background counts as one file, matching the one CountingTotalFiles adds
                    // for a non-empty image.
                    fileLoaded++;
                }
            }
        }

        // Three arrays, one slot per question, filled by index i: voice and image by their
        // coroutines, position at once.
        gameKeoThaNew.voiceQues = new AudioClip[data.questions.Count];
        gameKeoThaNew.spriteQues = new Sprite[data.questions.Count];
        gameKeoThaNew.localPosQues = new Vector3[data.questions.Count];
        for (int i = 0; i < data.questions.Count; i++)
        {
            StartCoroutine(LoadAudioClip(gameKeoThaNew.voiceQues, LocalPathUtils.domain + data.questions[i].voice, i));
            StartCoroutine(LoadImage(gameKeoThaNew.spriteQues, LocalPathUtils.domain + data.questions[i].image, i));
            gameKeoThaNew.localPosQues[i] = data.questions[i].localPos;
        }

        for (int i = 0; i < data.answers.Count; i++)
        {
            // Per answer, slot j of each array belongs to resource j; texts default to a single
            // space so every slot has a value.
            Vector3[] localPosItem = new Vector3[data.answers[i].resource.Count];
            string[] valueItem = new string[data.answers[i].resource.Count];
            Sprite[] spriteItem = new Sprite[data.answers[i].resource.Count];
            for (int j = 0; j < data.answers[i].resource.Count; j++)
            {
                localPosItem[j] = data.answers[i].resource[j].localPos[0];
                if (!string.IsNullOrEmpty(data.answers[i].resource[j].text))
                {
                    valueItem[j] = data.answers[i].resource[j].text;
                }
                else
                {
                    valueItem[j] = " ";
                }

                StartCoroutine(LoadImage(spriteItem,
                    LocalPathUtils.domain + data.answers[i].resource[j].file_path, j));
            }

            gameKeoThaNew.localPosItem.Add(localPosItem);
            gameKeoThaNew.textItem.Add(valueItem);
            gameKeoThaNew.spriteItem.Add(spriteItem);
        }

        listGameKeoThaNew.Add(exerciseid, gameKeoThaNew);
    }

    /// <summary>
    /// Builds a GameSpeech for a platform 8 exercise. Question voices are saved to files under
    /// AudioClip instead of being decoded here. Each answer supplies one image, a target text and a
    /// timeout, all taken from its first resource; characters are copied as in the other loaders.
    /// </summary>
    IEnumerator GetDataGameSpeech(string exerciseid)
    {
        Data data = APIRequest.instance.dicData[exerciseid].data;
        GameSpeech newGameSpeech = new GameSpeech();

        if (string.IsNullOrEmpty(data.image))
        {
            StartCoroutine(LoadVideoPlayer(exerciseid, true));
            newGameSpeech.pathVideo = $"{Application.persistentDataPath}/VideoGame/{exerciseid}.mp4";
        }
        else
        {
            long timeStart = Utils.instance.UnixTimeNow();
            using (UnityWebRequest www = UnityWebRequestTexture.GetTexture(LocalPathUtils.domain + data.image))
            {
                yield return www.SendWebRequest();

                if (www.isNetworkError || www.isHttpError)
                {
                    Debug.Log(www.error);
                }
                else
                {
                    var texture = new Texture2D(1, 1);
                    texture = DownloadHandlerTexture.GetContent(www);
                    newGameSpeech.BgGameSpeech = texture;

                    long timeFinish = Utils.instance.UnixTimeNow() - timeStart;
                    Debug.Log("Loaddone Image: " + LocalPathUtils.domain + data.image + "Time: " + timeFinish);
                    texture = null;
                    fileLoaded++;
                }
            }
        }

        // One item sprite per answer, written at index i by LoadImage.
        newGameSpeech.itemGameSpeech = new Sprite[data.answers.Count];
        newGameSpeech.audioQuesGameSpeech = new AudioClip[data.questions.Count];

        for (int i = 0; i < data.questions.Count; i++)
        {
            // Each question voice is saved as AudioClip/<exercise id><question index>.mp3. For
            // example, exercise "364" and question 2 give "3642.mp3".
            StartCoroutine(LoadAudioSpeech(LocalPathUtils.domain + data.questions[i].voice, exerciseid + i.ToString()));
        }


        for (int i = 0; i < data.answers.Count; i++)
        {
            // The answer id, cast to int, is kept in the same order as localPosItem,
            // itemGameSpeech and the text and timeout lists.
            newGameSpeech.idCauHoi.Add((int) data.answers[i].id);
            newGameSpeech.localPosItem.Add(data.answers[i].resource[0].localPos[0]);
            StartCoroutine(LoadImage(newGameSpeech.itemGameSpeech,
                LocalPathUtils.domain + data.answers[i].resource[0].file_path, i));
            newGameSpeech.listStringDapAnGameSpeech.Add(data.answers[i].resource[0].text);
            // The timeout comes from the first resource. For example, a timeout of 6 is stored as
            // 6, and an empty one becomes 4.
            if (data.answers[i].resource[0].timeout != null)
            {
                newGameSpeech.listTimeOut.Add(int.Parse(data.answers[i].resource[0].timeout.ToString()));
            }
            else
            {
                newGameSpeech.listTimeOut.Add(4);
            }
        }

        for (int i = 0; i < data.characters.Count; i++)
        {
            newGameSpeech.idCharacter.Add(data.characters[i].id);
            newGameSpeech.nameCharacter.Add(data.characters[i].code);
            newGameSpeech.localPosCharacter.Add(data.characters[i].localPos[0]);
            var cacheNameStatus = new List<string>();
            var cacheNameAction = new List<string>();
            var cacheScale = new List<float>();
            var cachePos = new List<Vector3>();
            for (int j = 0; j < data.characters[i].resource.Count; j++)
            {
                cacheNameStatus.Add(data.characters[i].resource[j].status);
                cacheNameAction.Add(data.characters[i].resource[j].action);
                cacheScale.Add(data.characters[i].resource[j].scale);
                if (data.characters[i].resource[j].targetPos != null &&
                    data.characters[i].resource[j].targetPos.Count > 0)
                {
                    cachePos.Add(data.characters[i].resource[j].targetPos[0]);
                }
                else
                {
                    // Keeps cachePos aligned with the status, action and scale lists when there is
                    // no target position.
                    cachePos.Add(new Vector3(9999, 9999, 9999));
                }
            }

            newGameSpeech.nameStatus.Add(cacheNameStatus);
            newGameSpeech.nameAction.Add(cacheNameAction);
            newGameSpeech.scale.Add(cacheScale);
            newGameSpeech.targetPos.Add(cachePos);
        }

        listGameSpeech.Add(exerciseid, newGameSpeech);
    }

    /// <summary>
    /// Builds a GameSpeechLoai2 for a platform 11 exercise. Each question supplies an item image, a
    /// position and a voice saved to the AudioClip folder. Each answer supplies its id, all of its
    /// resource texts and a timeout from its first resource.
    /// </summary>
    IEnumerator getDataGameSpeechLoai2(string exerciseid)
    {
        Data data = APIRequest.instance.dicData[exerciseid].data;
        GameSpeechLoai2 newGameSpeech = new GameSpeechLoai2();

        if (string.IsNullOrEmpty(data.image))
        {
            StartCoroutine(LoadVideoPlayer(exerciseid, true));
            newGameSpeech.pathVideo = $"{Application.persistentDataPath}/VideoGame/{exerciseid}.mp4";
        }
        else
        {
            long timeStart = Utils.instance.UnixTimeNow();
            using (UnityWebRequest www = UnityWebRequestTexture.GetTexture(LocalPathUtils.domain + data.image))
            {
                yield return www.SendWebRequest();

                if (www.isNetworkError || www.isHttpError)
                {
                    Debug.Log(www.error);
                }
                else
                {
                    var texture = new Texture2D(1, 1);
                    texture = DownloadHandlerTexture.GetContent(www);
                    newGameSpeech.BgGameSpeech = texture;

                    long timeFinish = Utils.instance.UnixTimeNow() - timeStart;
                    Debug.Log("Loaddone Image: " + LocalPathUtils.domain + data.image + "Time: " + timeFinish);
                    texture = null;
                    fileLoaded++;
                }
            }
        }

        Debug.Log("count cau hoi: " + data.questions.Count);
        // Sized by questions, not answers: in this type the items shown are the question images.
        newGameSpeech.itemGameSpeech = new Sprite[data.questions.Count];
        newGameSpeech.audioQuesGameSpeech = new AudioClip[data.questions.Count];

        for (int i = 0; i < data.questions.Count; i++)
        {
            // Same file naming as GetDataGameSpeech: the exercise id followed by the question
            // index.
            StartCoroutine(LoadAudioSpeech(LocalPathUtils.domain + data.questions[i].voice,
                exerciseid + i.ToString()));
            StartCoroutine(LoadImage(newGameSpeech.itemGameSpeech, LocalPathUtils.domain + data.questions[i].image, i));
            // The question's picture is the item the game shows, at the question's place.
            newGameSpeech.localPosItem.Add(data.questions[i].localPos);
        }

        for (int i = 0; i < data.answers.Count; i++)
        {
            newGameSpeech.idCauHoi.Add((int) data.answers[i].id);
            // Every resource text of the answer is kept, in resource order.
            List<string> cacheText = new List<string>();
            for (int j = 0; j < data.answers[i].resource.Count; j++)
            {
                cacheText.Add(data.answers[i].resource[j].text);
            }

            newGameSpeech.listStringDapAnGameSpeech.Add(cacheText);
            // Reads resource[0], so each answer must have at least one resource; an empty timeout
            // defaults to 4.
            if (data.answers[i].resource[0].timeout != null)
            {
                newGameSpeech.listTimeOut.Add(int.Parse(data.answers[i].resource[0].timeout.ToString()));
            }
            else
            {
                newGameSpeech.listTimeOut.Add(4);
            }
        }

        listGameSpeechLoai2.Add(exerciseid, newGameSpeech);
    }

    /// <summary>
    /// Starts every download for a platform 1 exercise and returns at once, since it does not
    /// yield. Each list is registered in the dictionary before its downloads start, so it exists,
    /// empty, even if nothing arrives. Sprites and clips are appended in the order downloads
    /// finish, not resource order; each sprite's name holds its resource index and each question
    /// clip's name holds its question id.
    /// </summary>
    private void AddKey(string exerciseid)
    {
        var data = APIRequest.instance.dicData[exerciseid].data;
        if (!string.IsNullOrEmpty(data.image))
        {
            // The callback is only invoked on success, because DownloadAssetsFromURL retries
            // failures itself; the background is then stored as a one-sprite list.
            StartCoroutine(DownloadAssetsFromURL(LocalPathUtils.GetURLString(data.image), // bg
                (sprite, success) =>
                {
                    var list = new List<Sprite>();
                    list.Add(sprite);
                    allSprite.Add(exerciseid + "bg", list);
                    fileLoaded++;
                }));
        }

        if (!string.IsNullOrEmpty(data.video))
        {
            // The video file is downloaded by LoadVideoPlayer; only its expected local path is
            // stored here.
            StartCoroutine(LoadVideoPlayer(exerciseid, true));

            var pathVideo = LocalPathUtils.GetVideoInGame(exerciseid);
            var list = new List<string> {pathVideo};
            clip_PLA1.Add(exerciseid + "video", list);
        }

        var answers = data.answers;
        foreach (var answer in answers)
        {
            var resource = answer.resource;
            var spriteList = new List<Sprite>();

            // Keyed by answer id, so two answers with the same id would make Dictionary.Add throw.
            allSprite.Add(exerciseid + "step" + answer.id, spriteList);

            for (int i = 0; i < resource.Count; i++)
            {
                if (!string.IsNullOrEmpty(resource[i].file_path))
                {
                    // The resource index i becomes the sprite's name, which tells resources apart
                    // once they have arrived out of order.
                    StartCoroutine(DownloadAssetsFromURL(LocalPathUtils.GetURLString(resource[i].file_path), i.ToString(),
                        (sprite, success) =>
                        {
                            if (success)
                            {
                                spriteList.Add(sprite);
                                fileLoaded++;
                            }
                        }));
                }
            }
        }

        var selections = data.selections;

        // Selections are optional; with none, no "select" keys exist for this exercise.
        if (selections.Count > 0)
        {
            foreach (var item in selections)
            {
                var resource = item.resource;
                var addSpriteList = new List<Sprite>();

                allSprite.Add(exerciseid + "select" + item.id, addSpriteList);

                for (int i = 0; i < resource.Count; i++)
                {
                    if (!string.IsNullOrEmpty(resource[i].image))
                    {
                        StartCoroutine(DownloadAssetsFromURL(LocalPathUtils.GetURLString(resource[i].image), i.ToString(),
                            (sprite, success) =>
                            {
                                if (success)
                                {
                                    addSpriteList.Add(sprite);
                                    fileLoaded++;
                                }
                            }));
                    }
                }
            }
        }

        // Answer voices are handled in a second pass over the answers, under the same "step" keys
        // but in allAudioClip.
        foreach (var answer in answers)
        {
            var resource = answer.resource;
            var audioClipList = new List<AudioClip>();

            allAudioClip.Add(exerciseid + "step" + answer.id, audioClipList);

            for (int i = 0; i < resource.Count; i++)
            {
                if (!string.IsNullOrEmpty(resource[i].voice_path))
                {
                    StartCoroutine(DownloadAudioClipFromURL(LocalPathUtils.GetURLString(resource[i].voice_path),
                        i.ToString(),
                        (clip, success) =>
                        {
                            if (success)
                            {
                                audioClipList.Add(clip);
                                fileLoaded++;
                            }
                        }));
                }
            }
        }

        // All question voices share one list under id + "audio"; each clip's name is its question
        // id.
        var questions = data.questions;
        var audioClipListquest = new List<AudioClip>();

        allAudioClip.Add(exerciseid + "audio", audioClipListquest);
        for (int i = 0; i < questions.Count; i++)
        {
            if (!string.IsNullOrEmpty(questions[i].voice))
            {
                StartCoroutine(DownloadAudioClipFromURL(LocalPathUtils.GetURLString(questions[i].voice),
                    questions[i].id.ToString(),
                    (clip, success) =>
                    {
                        if (success)
                        {
                            audioClipListquest.Add(clip);
                            fileLoaded++;
                        }
                    }));
            }
        }
    }

    /// <summary>
    /// Same sequence as AddKey, writing to the platform 2 dictionaries: allSprite_2, allAudioClip_2
    /// and clip_PLA2.
    /// </summary>
    private void AddKey_2(string exerciseid)
    {
        var data = APIRequest.instance.dicData[exerciseid].data;
        if (!string.IsNullOrEmpty(data.image))
        {
            StartCoroutine(DownloadAssetsFromURL(LocalPathUtils.GetURLString(data.image), // bg
                (sprite, success) =>
                {
                    var list = new List<Sprite>();
                    list.Add(sprite);
                    allSprite_2.Add(exerciseid + "bg", list);
                    fileLoaded++;
                }));
        }

        if (!string.IsNullOrEmpty(data.video))
        {
            // As in AddKey, the video is downloaded by LoadVideoPlayer and only its expected path
            // is stored.
            StartCoroutine(LoadVideoPlayer(exerciseid, true));

            var pathVideo = LocalPathUtils.GetVideoInGame(exerciseid);
            var list = new List<string> {pathVideo};
            clip_PLA2.Add(exerciseid + "video", list);
        }

        var answers = data.answers;
        foreach (var answer in answers)
        {
            var resource = answer.resource;
            var spriteList = new List<Sprite>();

            // One sprite list per answer id; a repeated answer id would make Dictionary.Add throw.
            allSprite_2.Add(exerciseid + "step" + answer.id, spriteList);
            for (int i = 0; i < resource.Count; i++)
            {
                if (!string.IsNullOrEmpty(resource[i].file_path))
                {
                    StartCoroutine(DownloadAssetsFromURL(LocalPathUtils.GetURLString(resource[i].file_path), i.ToString(),
                        (sprite, success) =>
                        {
                            if (success)
                            {
                                spriteList.Add(sprite);
                                fileLoaded++;
                            }
                        }));
                }
            }
        }

        var selections = data.selections;

        if (selections.Count > 0)
        {
            foreach (var item in selections)
            {
                var resource = item.resource;
                var addSpriteList = new List<Sprite>();

                allSprite_2.Add(exerciseid + "select" + item.id, addSpriteList);

                for (int i = 0; i < resource.Count; i++)
                {
                    if (!string.IsNullOrEmpty(resource[i].image))
                    {
                        StartCoroutine(DownloadAssetsFromURL(LocalPathUtils.GetURLString(resource[i].image), i.ToString(),
                            (sprite, success) =>
                            {
                                if (success)
                                {
                                    addSpriteList.Add(sprite);
                                    fileLoaded++;
                                }
                            }));
                    }
                }
            }
        }

        foreach (var answer in answers)
        {
            var resource = answer.resource;
            var audioClipList = new List<AudioClip>();

            // Answer voices for platform 2, appended as they finish and named by resource index.
            allAudioClip_2.Add(exerciseid + "step" + answer.id, audioClipList);

            for (int i = 0; i < resource.Count; i++)
            {
                if (!string.IsNullOrEmpty(resource[i].voice_path))
                {
                    StartCoroutine(DownloadAudioClipFromURL(LocalPathUtils.GetURLString(resource[i].voice_path),
                        i.ToString(),
                        (clip, success) =>
                        {
                            if (success)
                            {
                                audioClipList.Add(clip);
                                fileLoaded++;
                            }
                        }));
                }
            }
        }

        var questions = data.questions;
        var audioClipListquest = new List<AudioClip>();

        // Question voices for platform 2, named by question id.
        allAudioClip_2.Add(exerciseid + "audio", audioClipListquest);
        for (int i = 0; i < questions.Count; i++)
        {
            if (!string.IsNullOrEmpty(questions[i].voice))
            {
                StartCoroutine(DownloadAudioClipFromURL(LocalPathUtils.GetURLString(questions[i].voice),
                    questions[i].id.ToString(),
                    (clip, success) =>
                    {
                        if (success)
                        {
                            audioClipListquest.Add(clip);
                            fileLoaded++;
                        }
                    }));
            }
        }
    }

    /// <summary>
    /// Platform 4 variant of AddKey. It also loads question images under id + "question", and
    /// splits each answer's resources by value: correct ones go under "step" and the others under
    /// "touch". Answer voices are loaded only for correct resources.
    /// </summary>
    private void AddKey_4(string exerciseid)
    {
        var data = APIRequest.instance.dicData[exerciseid].data;
        if (!string.IsNullOrEmpty(data.image))
        {
            StartCoroutine(DownloadAssetsFromURL(LocalPathUtils.GetURLString(data.image), // bg
                (sprite, success) =>
                {
                    var list = new List<Sprite>();
                    list.Add(sprite);
                    allSprite_4.Add(exerciseid + "bg", list);
                    fileLoaded++;
                }));
        }

        if (!string.IsNullOrEmpty(data.video))
        {
            StartCoroutine(LoadVideoPlayer(exerciseid, true));

            var pathVideo = LocalPathUtils.GetVideoInGame(exerciseid);
            var list = new List<string> {pathVideo};
            clip_PLA4.Add(exerciseid + "video", list);
        }

        var questions = data.questions;
        var keyQuestion = new List<Sprite>();
        // Question sprites are named by question id and appended as they finish.
        allSprite_4.Add(exerciseid + "question", keyQuestion);

        for (int j = 0; j < questions.Count; j++)
        {
            if (!string.IsNullOrEmpty(questions[j].image))
            {
                StartCoroutine(DownloadAssetsFromURL(LocalPathUtils.GetURLString(questions[j].image),
                    questions[j].id.ToString(),
                    (sprite, success) =>
                    {
                        if (success)
                        {
                            keyQuestion.Add(sprite);
                            fileLoaded++;
                        }
                    }));
            }
        }

        var answers = data.answers;
        foreach (var answer in answers)
        {
            var resource = answer.resource;
            // Resources whose value is true. For example, resources [true, false, true] put
            // resources 0 and 2 here, as indices 0 and 1.
            var nodes = new List<Node>();
            for (int i = 0; i < resource.Count; i++)
            {
                if (resource[i].value == true)
                {
                    nodes.Add(resource[i]);
                }
            }

            var spriteList = new List<Sprite>();

            allSprite_4.Add(exerciseid + "step" + answer.id, spriteList);

            for (int i = 0; i < nodes.Count; i++)
            {
                if (!string.IsNullOrEmpty(nodes[i].file_path))
                {
                    // The name is the index inside the filtered list, not inside the original
                    // resource list.
                    StartCoroutine(DownloadAssetsFromURL(LocalPathUtils.GetURLString(nodes[i].file_path),
                        i.ToString(),
                        (sprite, success) =>
                        {
                            if (success)
                            {
                                spriteList.Add(sprite);
                                fileLoaded++;
                            }
                        }));
                }
            }

            // The remaining resources, whose value is false, go under the "touch" key; in the
            // example, resource 1 becomes touch index 0.
            var nodesTouch = new List<Node>();
            for (int i = 0; i < resource.Count; i++)
            {
                if (resource[i].value == false)
                {
                    nodesTouch.Add(resource[i]);
                }
            }

            var touchSpriteList = new List<Sprite>();

            allSprite_4.Add(exerciseid + "touch" + answer.id, touchSpriteList);

            for (int i = 0; i < nodesTouch.Count; i++)
            {
                if (!string.IsNullOrEmpty(nodesTouch[i].file_path))
                {
                    StartCoroutine(DownloadAssetsFromURL(LocalPathUtils.GetURLString(nodesTouch[i].file_path),
                        i.ToString(),
                        (sprite, success) =>
                        {
                            if (success)
                            {
                                touchSpriteList.Add(sprite);
                                fileLoaded++;
                            }
                        }));
                }
            }
        }

        var selections = data.selections;

        if (selections.Count > 0)
        {
            foreach (var item in selections)
            {
                var resource = item.resource;
                var addSpriteList = new List<Sprite>();

                allSprite_4.Add(exerciseid + "select" + item.id, addSpriteList);

                for (int i = 0; i < resource.Count; i++)
                {
                    if (!string.IsNullOrEmpty(resource[i].image))
                    {
                        StartCoroutine(DownloadAssetsFromURL(LocalPathUtils.GetURLString(resource[i].image), i.ToString(),
                            (sprite, success) =>
                            {
                                if (success)
                                {
                                    addSpriteList.Add(sprite);
                                    fileLoaded++;
                                }
                            }));
                    }
                }
            }
        }

        // Question voices under id + "audio", named by question id.
        var audioClipListquest = new List<AudioClip>();
        allAudioClip_4.Add(exerciseid + "audio", audioClipListquest);
        for (int j = 0; j < questions.Count; j++)
        {
            if (!string.IsNullOrEmpty(questions[j].voice))
            {
                StartCoroutine(DownloadAudioClipFromURL(LocalPathUtils.GetURLString(questions[j].voice),
                    questions[j].id.ToString(),
                    (clip, success) =>
                    {
                        if (success)
                        {
                            audioClipListquest.Add(clip);
                            fileLoaded++;
                        }
                    }));
            }
        }

        foreach (var answer in answers)
        {
            var resource = answer.resource;
            var audioClipList = new List<AudioClip>();

            allAudioClip_4.Add(exerciseid + "step" + answer.id, audioClipList);

            for (int i = 0; i < resource.Count; i++)
            {
                // Voice files are fetched, and counted, only for correct resources.
                if (!string.IsNullOrEmpty(resource[i].voice_path) && resource[i].value)
                {
                    StartCoroutine(DownloadAudioClipFromURL(LocalPathUtils.GetURLString(resource[i].voice_path),
                        i.ToString(),
                        (clip, success) =>
                        {
                            if (success)
                            {
                                audioClipList.Add(clip);
                                fileLoaded++;
                            }
                        }));
                }
            }
        }
    }

    /// <summary>
    /// Same sequence as AddKey, writing to the platform 12 dictionaries: allSprite_12,
    /// allAudioClip_12 and clip_PLA12.
    /// </summary>
    private void AddKey_12(string exerciseid)
    {
        var data = APIRequest.instance.dicData[exerciseid].data;
        if (!string.IsNullOrEmpty(data.image))
        {
            StartCoroutine(DownloadAssetsFromURL(LocalPathUtils.GetURLString(data.image), // bg
                (sprite, success) =>
                {
                    var list = new List<Sprite>();
                    list.Add(sprite);
                    allSprite_12.Add(exerciseid + "bg", list);
                    fileLoaded++;
                }));
        }

        if (!string.IsNullOrEmpty(data.video))
        {
            // The video download is left to LoadVideoPlayer; only its expected path is stored.
            StartCoroutine(LoadVideoPlayer(exerciseid, true));

            var pathVideo = LocalPathUtils.GetVideoInGame(exerciseid);
            var list = new List<string> {pathVideo};
            clip_PLA12.Add(exerciseid + "video", list);
        }

        var answers = data.answers;
        foreach (var answer in answers)
        {
            var resource = answer.resource;
            var spriteList = new List<Sprite>();

            // One list per answer id, filled in completion order with sprites named by resource
            // index.
            allSprite_12.Add(exerciseid + "step" + answer.id, spriteList);

            for (int i = 0; i < resource.Count; i++)
            {
                if (!string.IsNullOrEmpty(resource[i].file_path))
                {
                    StartCoroutine(DownloadAssetsFromURL(LocalPathUtils.GetURLString(resource[i].file_path), i.ToString(),
                        (sprite, success) =>
                        {
                            if (success)
                            {
                                spriteList.Add(sprite);
                                fileLoaded++;
                            }
                        }));
                }
            }
        }

        var selections = data.selections;

        if (selections.Count > 0)
        {
            foreach (var item in selections)
            {
                var resource = item.resource;
                var addSpriteList = new List<Sprite>();

                allSprite_12.Add(exerciseid + "select" + item.id, addSpriteList);

                for (int i = 0; i < resource.Count; i++)
                {
                    if (!string.IsNullOrEmpty(resource[i].image))
                    {
                        StartCoroutine(DownloadAssetsFromURL(LocalPathUtils.GetURLString(resource[i].image), i.ToString(),
                            (sprite, success) =>
                            {
                                if (success)
                                {
                                    addSpriteList.Add(sprite);
                                    fileLoaded++;
                                }
                            }));
                    }
                }
            }
        }

        foreach (var answer in answers)
        {
            var resource = answer.resource;
            var audioClipList = new List<AudioClip>();

            // Answer voices for platform 12, one list per answer id.
            allAudioClip_12.Add(exerciseid + "step" + answer.id, audioClipList);

            for (int i = 0; i < resource.Count; i++)
            {
                if (!string.IsNullOrEmpty(resource[i].voice_path))
                {
                    StartCoroutine(DownloadAudioClipFromURL(LocalPathUtils.GetURLString(resource[i].voice_path),
                        i.ToString(),
                        (clip, success) =>
                        {
                            if (success)
                            {
                                audioClipList.Add(clip);
                                fileLoaded++;
                            }
                        }));
                }
            }
        }

        var questions = data.questions;
        var audioClipListquest = new List<AudioClip>();

        // Question voices for platform 12, named by question id.
        allAudioClip_12.Add(exerciseid + "audio", audioClipListquest);
        for (int i = 0; i < questions.Count; i++)
        {
            if (!string.IsNullOrEmpty(questions[i].voice))
            {
                StartCoroutine(DownloadAudioClipFromURL(LocalPathUtils.GetURLString(questions[i].voice),
                    questions[i].id.ToString(),
                    (clip, success) =>
                    {
                        if (success)
                        {
                            audioClipListquest.Add(clip);
                            fileLoaded++;
                        }
                    }));
            }
        }
    }

    /// <summary>
    /// Builds a GameVietChu for a platform 6 exercise. The background is a video or an image, then
    /// question voices, and for each answer only its first resource's text, image and voice.
    /// Characters are copied as in the other loaders.
    /// </summary>
    IEnumerator _getDataGameVietChu(string exerciseid)
    {
        Data data = APIRequest.instance.dicData[exerciseid].data;
        GameVietChu newGameVietChu = new GameVietChu();

        if (string.IsNullOrEmpty(data.image))
        {
            StartCoroutine(LoadVideoPlayer(exerciseid, true));
            newGameVietChu.pathVideo = $"{Application.persistentDataPath}/VideoGame/{exerciseid}.mp4";
        }
        else
        {
            long timeStart = Utils.instance.UnixTimeNow();
            using (UnityWebRequest www = UnityWebRequestTexture.GetTexture(LocalPathUtils.domain + data.image))
            {
                yield return www.SendWebRequest();

                if (www.isNetworkError || www.isHttpError)
                {
                    Debug.Log(www.error);
                }
                else
                {
                    var texture = new Texture2D(1, 1);
                    texture = DownloadHandlerTexture.GetContent(www);
                    fileLoaded++;
                    newGameVietChu.BGGameVietChu = texture;

                    long timeFinish = Utils.instance.UnixTimeNow() - timeStart;
                    Debug.Log("Loaddone Image: " + LocalPathUtils.domain + data.image + "Time: " + timeFinish);
                    texture = null;
                }
            }
        }

        // The answer arrays are sized by answers.Count and filled at index i, so answer i always
        // maps to slot i however downloads finish.
        newGameVietChu.itemGameVietChu = new Sprite[data.answers.Count];
        newGameVietChu.audioQuestGameVietChu = new AudioClip[data.questions.Count];
        newGameVietChu.audioAnswerGameVietChu = new AudioClip[data.answers.Count];
        newGameVietChu.textAns = new string[data.answers.Count];

        for (int i = 0; i < data.questions.Count; i++)
        {
            StartCoroutine(
                LoadAudioClip(newGameVietChu.audioQuestGameVietChu, LocalPathUtils.domain + data.questions[i].voice, i));
        }

        for (int i = 0; i < data.answers.Count; i++)
        {
            // Only resource[0] of each answer is used; every answer must have at least one
            // resource.
            newGameVietChu.textAns[i] = data.answers[i].resource[0].text;
            StartCoroutine(LoadImage(newGameVietChu.itemGameVietChu,
                LocalPathUtils.domain + data.answers[i].resource[0].file_path, i));
            StartCoroutine(LoadAudioClip(newGameVietChu.audioAnswerGameVietChu,
                LocalPathUtils.domain + data.answers[i].resource[0].voice_path, i));
            Debug.Log("viet chu:");
        }

        for (int i = 0; i < data.characters.Count; i++)
        {
            newGameVietChu.idCharacter.Add(data.characters[i].id);
            newGameVietChu.nameCharacter.Add(data.characters[i].code);
            newGameVietChu.localPosCharacter.Add(data.characters[i].localPos[0]);
            var cacheNameStatus = new List<string>();
            var cacheNameAction = new List<string>();
            var cacheScale = new List<float>();
            var cachePos = new List<Vector3>();
            for (int j = 0; j < data.characters[i].resource.Count; j++)
            {
                cacheNameStatus.Add(data.characters[i].resource[j].status);
                cacheNameAction.Add(data.characters[i].resource[j].action);
                cacheScale.Add(data.characters[i].resource[j].scale);
                if (data.characters[i].resource[j].targetPos != null &&
                    data.characters[i].resource[j].targetPos.Count > 0)
                {
                    cachePos.Add(data.characters[i].resource[j].targetPos[0]);
                }
                else
                {
                    cachePos.Add(new Vector3(9999, 9999, 9999));
                }
            }

            newGameVietChu.nameStatus.Add(cacheNameStatus);
            newGameVietChu.nameAction.Add(cacheNameAction);
            newGameVietChu.scale.Add(cacheScale);
            newGameVietChu.targetPos.Add(cachePos);
        }

        listGameVietChu.Add(exerciseid, newGameVietChu);
    }

    /// <summary>
    /// Downloads one image into listSpr[index] as a sprite with a centred pivot, and raises
    /// fileLoaded. On a network or HTTP error it starts a fresh copy of itself immediately, with no
    /// delay or limit, so the slot stays empty until a later attempt succeeds.
    /// </summary>
    IEnumerator LoadImage(Sprite[] listSpr, string urlImg, int index)
    {
        long timeStart = Utils.instance.UnixTimeNow();

        // The request is disposed when this coroutine ends; a retry creates its own request.
        using var www = new UnityWebRequest(urlImg);
        var texD = new DownloadHandlerTexture(true);
        www.downloadHandler = texD;
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log("Download fail image...");
            StartCoroutine(LoadImage(listSpr, urlImg, index));
        }
        else
        {
            Texture2D texture = texD.texture;
            Sprite sprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), Vector2.one / 2);
            listSpr[index] = sprite;

            // Clearing these locals does not affect the sprite, which is still referenced from
            // listSpr.
            sprite = null;
            texture = null;
            fileLoaded++;
            long timeFinish = Utils.instance.UnixTimeNow() - timeStart;
            Debug.Log("Loaddone Image: " + urlImg + "Time: " + timeFinish);
        }
    }

    /// <summary>
    /// Streams the MP3 at urlClip to AudioClip/&lt;nameFile&gt;.mp3 through ToFileDownloadHandler
    /// with a 64 KiB buffer. This method neither raises fileLoaded nor handles errors itself.
    /// </summary>
    IEnumerator LoadAudioSpeech(string urlClip, string nameFile)
    {
        string FilePath = $"{Application.persistentDataPath}/AudioClip/{nameFile}.mp3";
        using UnityWebRequest audioClipRequest = UnityWebRequest.Get(urlClip);
        // Creates the AudioClip folder, which Start deletes on each scene start.
        Directory.CreateDirectory(Path.GetDirectoryName(FilePath)!);
        ToFileDownloadHandler toFile = new ToFileDownloadHandler(new byte[65536], FilePath, nameFile, false, true);
        audioClipRequest.downloadHandler = toFile;

        yield return audioClipRequest.SendWebRequest();
    }

    /// <summary>
    /// Polls each frame until the request finishes, then decodes the bytes as MP3 with NAudio.
    /// A failed download is only logged, and not counted.
    /// </summary>
    IEnumerator LoadAudioClip(AudioClip[] listClip, string urlClip, int index)
    {
        long timeStart = Utils.instance.UnixTimeNow();
        using var www = new WWW(urlClip);
        while (!www.isDone)
        {
            // Yields one frame at a time until the download completes.
            yield return 0;
        }
        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log(www.error);
            yield break;
        }
        // Only reached on success: the clip lands in its own index slot, so question order is kept
        // whatever order downloads finish in.
        AudioClip myAudioClip = NAudioPlayer.FromMp3Data(www.bytes);
        listClip[index] = myAudioClip;
        fileLoaded++;
    }

    /// <summary>
    /// Background-image variant with no name: on success it builds a sprite with a centred pivot
    /// and passes it to the callback with true. On failure it logs and starts itself again
    /// immediately with the same callback, so the callback runs only once, after some attempt
    /// succeeds.
    /// </summary>
    IEnumerator DownloadAssetsFromURL(string url, Action<Sprite, bool> callback)
    {
        long timeStart = Utils.instance.UnixTimeNow();
        var uwr = new UnityWebRequest(url);
        var texD = new DownloadHandlerTexture(true);
        uwr.downloadHandler = texD;

        yield return uwr.SendWebRequest();
        if (!uwr.isNetworkError && !uwr.isHttpError)
        {
            long timeFinish = Utils.instance.UnixTimeNow() - timeStart;
            Debug.Log("Loaddone Image: " + url + "Time: " + timeFinish);
            Texture2D texture = texD.texture;
            Sprite sprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), Vector2.one / 2);

            callback?.Invoke(sprite, true);
        }
        else
        {
            Debug.Log(uwr.error);
            // The retry is a new coroutine; this one ends here.
            StartCoroutine(DownloadAssetsFromURL(url, callback));
        }
    }

    /// <summary>
    /// Same as the overload above, except that the sprite's name is set to the given index so
    /// callers can identify it after out-of-order arrival.
    /// </summary>
    IEnumerator DownloadAssetsFromURL(string url, string index, Action<Sprite, bool> callback)
    {
        long timeStart = Utils.instance.UnixTimeNow();
        var uwr = new UnityWebRequest(url);
        var texD = new DownloadHandlerTexture(true);
        uwr.downloadHandler = texD;

        yield return uwr.SendWebRequest();
        if (!uwr.isNetworkError && !uwr.isHttpError)
        {
            long timeFinish = Utils.instance.UnixTimeNow() - timeStart;
            Debug.Log("Loaddone Image: " + url + "Time: " + timeFinish);
            Texture2D texture = texD.texture;
            Sprite sprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), Vector2.one / 2);
            sprite.name = index;
            callback?.Invoke(sprite, true);
        }
        else
        {
            Debug.Log(uwr.error);
            // Retries with the same index and callback.
            StartCoroutine(DownloadAssetsFromURL(url, index, callback));
        }
    }

    /// <summary>
    /// Downloads and decodes an MP3 and names the clip by id. The callback always receives true; a
    /// failed download is only logged, with no callback. It is the callbacks that raise
    /// fileLoaded, not this method.
    /// </summary>
    IEnumerator DownloadAudioClipFromURL(string url, string id, Action<AudioClip, bool> callback)
    {
        long timeStart = Utils.instance.UnixTimeNow();
        using var www = new WWW(url);
        while (!www.isDone)
        {
            // Waits frame by frame until the request is done.
            yield return 0;
        }
        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log(www.error);
            yield break;
        }
        AudioClip myAudioClip = NAudioPlayer.FromMp3Data(www.bytes);
        // The id becomes the clip's name, either a resource index or a question id depending on
        // the caller.
        myAudioClip.name = id;
        callback?.Invoke(myAudioClip, true);
    }

    /// <summary>
    /// Adds this exercise's expected file count to totalFileLoad, one for each non-empty path. The
    /// total builds up across exercises and is never reset. For example, one image, two question
    /// voices and three answer images add 6. Codes 3, 6, 8, 10, 11 and 13 load the video only in
    /// place of a missing background image, and code 7 loads its video alone.
    /// </summary>
    private void CountingTotalFiles(string exerciseid, int mPlatformId)
    {
        var data = APIRequest.instance.dicData[exerciseid].data;
        switch (mPlatformId)
        {
            // Platform 6 counts the first resource of each answer, the only one its loader fetches,
            // and no question image.
            case 6:
                if (!string.IsNullOrEmpty(data.image))
                {
                    // One file for a non-empty background image.
                    totalFileLoad += 1;
                }

                // The video is counted only when there is no image, matching the loader, which
                // downloads the video only in that case.
                if (!string.IsNullOrEmpty(data.video) && string.IsNullOrEmpty(data.image))
                {
                    totalFileLoad += 1;
                }

                for (int j = 0; j < data.questions.Count; j++)
                {
                    if (!string.IsNullOrEmpty(data.questions[j].voice))
                    {
                        totalFileLoad += 1;
                    }
                }

                for (int i = 0; i < data.answers.Count; i++)
                {
                    // Math.Min(1, count) limits the inner loop to the first resource, and skips
                    // answers that have none.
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
            // Platform 3 counts question voices and images, every answer image and voice, and
            // every selection image. For example, an image, 2 questions with voice and image, 1
            // answer with 3 resources each with file and voice, and 1 selection with 2 images give
            // 1 + 4 + 6 + 2 = 13.
            case 3:
                if (!string.IsNullOrEmpty(data.image))
                {
                    totalFileLoad += 1;
                }

                if (!string.IsNullOrEmpty(data.video) && string.IsNullOrEmpty(data.image))
                {
                    totalFileLoad += 1;
                }

                for (int j = 0; j < data.questions.Count; j++)
                {
                    if (!string.IsNullOrEmpty(data.questions[j].voice))
                    {
                        totalFileLoad += 1;
                    }

                    if (!string.IsNullOrEmpty(data.questions[j].image))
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
            // Platforms 1, 2 and 12 count the video whenever one is given, since their loaders
            // download it alongside the image. Question images are not counted because AddKey does
            // not fetch them.
            case 1:
                if (!string.IsNullOrEmpty(data.image))
                {
                    totalFileLoad += 1;
                }

                if (!string.IsNullOrEmpty(data.video))
                {
                    totalFileLoad += 1;
                }

                for (int j = 0; j < data.questions.Count; j++)
                {
                    if (!string.IsNullOrEmpty(data.questions[j].voice))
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

                // Each selection image with a path adds one.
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
            // Platform 2 counts exactly as platform 1, matching AddKey_2's downloads.
            case 2:
                if (!string.IsNullOrEmpty(data.image))
                {
                    totalFileLoad += 1;
                }

                if (!string.IsNullOrEmpty(data.video))
                {
                    totalFileLoad += 1;
                }

                for (int j = 0; j < data.questions.Count; j++)
                {
                    if (!string.IsNullOrEmpty(data.questions[j].voice))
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
            // Platform 8 counts question voices and the first image of each answer, as its loader
            // fetches them, but no question image or answer voice.
            case 8:
                if (!string.IsNullOrEmpty(data.image))
                {
                    totalFileLoad += 1;
                }

                if (!string.IsNullOrEmpty(data.video) && string.IsNullOrEmpty(data.image))
                {
                    totalFileLoad += 1;
                }

                for (int j = 0; j < data.questions.Count; j++)
                {
                    if (!string.IsNullOrEmpty(data.questions[j].voice))
                    {
                        totalFileLoad += 1;
                    }
                }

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
            // Platform 4 also counts question images. Every answer image is counted, because
            // correct and incorrect images are both fetched, but an answer voice counts only when
            // the resource's value is true.
            case 4:
                if (!string.IsNullOrEmpty(data.image))
                {
                    totalFileLoad += 1;
                }

                if (!string.IsNullOrEmpty(data.video))
                {
                    totalFileLoad += 1;
                }

                for (int j = 0; j < data.questions.Count; j++)
                {
                    if (!string.IsNullOrEmpty(data.questions[j].voice))
                    {
                        totalFileLoad += 1;
                    }

                    if (!string.IsNullOrEmpty(data.questions[j].image))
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

                        // Both conditions must hold, as in AddKey_4: a voice on an incorrect
                        // resource is neither downloaded nor counted.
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
            // The video exercise plays its video alone, so only the video is counted.
            case 7:
                if (!string.IsNullOrEmpty(data.video))
                {
                    totalFileLoad += 1;
                }

                break;
            // Platform 11 counts only question voices and images; its loader fetches no answer
            // files.
            case 11:
                if (!string.IsNullOrEmpty(data.image))
                {
                    totalFileLoad += 1;
                }

                if (!string.IsNullOrEmpty(data.video) && string.IsNullOrEmpty(data.image))
                {
                    totalFileLoad += 1;
                }

                for (int j = 0; j < data.questions.Count; j++)
                {
                    if (!string.IsNullOrEmpty(data.questions[j].voice))
                    {
                        totalFileLoad += 1;
                    }

                    if (!string.IsNullOrEmpty(data.questions[j].image))
                    {
                        totalFileLoad += 1;
                    }
                }

                break;
            // Platform 10 counts question voices and images and answer images, but no answer
            // voices or selections.
            case 10:
                if (!string.IsNullOrEmpty(data.image))
                {
                    totalFileLoad += 1;
                }

                if (!string.IsNullOrEmpty(data.video) && string.IsNullOrEmpty(data.image))
                {
                    totalFileLoad += 1;
                }

                for (int j = 0; j < data.questions.Count; j++)
                {
                    if (!string.IsNullOrEmpty(data.questions[j].voice))
                    {
                        totalFileLoad += 1;
                    }

                    if (!string.IsNullOrEmpty(data.questions[j].image))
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
            // Platform 13 counts like platform 3 but without question images, matching
            // getDataGame2New.
            case 13:
                if (!string.IsNullOrEmpty(data.image))
                {
                    totalFileLoad += 1;
                }

                if (!string.IsNullOrEmpty(data.video) && string.IsNullOrEmpty(data.image))
                {
                    totalFileLoad += 1;
                }

                for (int j = 0; j < data.questions.Count; j++)
                {
                    if (!string.IsNullOrEmpty(data.questions[j].voice))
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
            // Platform 12 counts exactly as platform 1, matching AddKey_12.
            case 12:
                if (!string.IsNullOrEmpty(data.image))
                {
                    totalFileLoad += 1;
                }

                if (!string.IsNullOrEmpty(data.video))
                {
                    totalFileLoad += 1;
                }

                for (int j = 0; j < data.questions.Count; j++)
                {
                    if (!string.IsNullOrEmpty(data.questions[j].voice))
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

        Debug.Log("TotalFileLoad: " + totalFileLoad);
    }

    /// <summary>
    /// Only writes the given path and time to the log.
    /// </summary>
    public void ShowDebugLoadVideo(string filepath, long time)
    {
        Debug.Log("VideoLoadDone: " + filepath + "  TIME:  " + time);
    }

    /// <summary>
    /// Ensures the exercise video is on disk. If it is already there, it records a GameVideo with
    /// the local path in listGameVideo and raises fileLoaded at once; otherwise it downloads to the
    /// video folder through ToFileDownloadHandler. After a failed request it waits 5 s, cancels the
    /// handler and starts over.
    /// </summary>
    IEnumerator LoadVideoPlayer(string exerciseid, bool isVideoInGame)
    {
        Data data = APIRequest.instance.dicData[exerciseid].data;

        // Exercise ids 516 to 519 take a separate path: the VideoGame1 folder and a PlayerPrefs
        // flag named "Video" plus the id.
        if (exerciseid == "516" || exerciseid == "517" || exerciseid == "518" || exerciseid == "519")
        {
            var oldVideoFileDir1 = Application.persistentDataPath + "/VideoGame1/" + exerciseid + ".mp4";
            // Any value other than 1 for the flag means the file must be downloaded again; an
            // earlier file at that path is deleted first.
            if (PlayerPrefs.GetInt("Video" + exerciseid, 0) != 1)
            {
                if (File.Exists(oldVideoFileDir1))
                {
                    File.Delete(oldVideoFileDir1);
                }

                var VideoPath1 =
                    $"{Application.persistentDataPath}/VideoGame1/{exerciseid}.mp4";
                using UnityWebRequest www = UnityWebRequest.Get(LocalPathUtils.domain + data.video);
                // Creates VideoGame1 if it does not exist before the handler writes into it.
                Directory.CreateDirectory(Path.GetDirectoryName(VideoPath1)!);
                var toFile = new ToFileDownloadHandler(new byte[65536], VideoPath1, exerciseid, false, isVideoInGame);
                www.downloadHandler = toFile;
                yield return www.SendWebRequest();

                if (www.isNetworkError || www.isHttpError)
                {
                    // The 5 s wait before retrying runs in scaled time, so it is held while
                    // Time.timeScale is 0.
                    yield return new WaitForSeconds(5);
                    toFile.Cancel();
                    StartCoroutine(LoadVideoPlayer(exerciseid, isVideoInGame));
                    Debug.Log(www.error);
                    Debug.Log("ERROROROOROROR");
                }
            }
            else
            {
                // The flag is 1: the file on disk is used and counted without any request.
                var gameVideo = new GameVideo();
                gameVideo.pathVideoLocal = oldVideoFileDir1;
                fileLoaded++;
                listGameVideo.Add(exerciseid, gameVideo);
            }
        }
        else
        {
            var oldVideoFileDir = Application.persistentDataPath + "/VideoGame/" + exerciseid + ".mp4";
            // For other ids, HomeManager.keyLoadVideo decides: true uses the file on disk, false
            // or no entry downloads it again.
            if (HomeManager.instance.keyLoadVideo.ContainsKey(exerciseid))
            {
                if (HomeManager.instance.keyLoadVideo[exerciseid])
                {
                    // Counted immediately; this happens synchronously when the coroutine starts,
                    // so it can count before any other file of the exercise.
                    var gameVideo = new GameVideo();
                    gameVideo.pathVideoLocal = oldVideoFileDir;
                    fileLoaded++;
                    listGameVideo.Add(exerciseid, gameVideo);
                }
                else
                {
                    var VideoPath =
                        $"{Application.persistentDataPath}/VideoGame/{exerciseid}.mp4";
                    using UnityWebRequest www = UnityWebRequest.Get(LocalPathUtils.domain + data.video);
                    // Creates the VideoGame folder, which Update's offline handler may have
                    // deleted.
                    Directory.CreateDirectory(Path.GetDirectoryName(VideoPath)!);
                    var toFile = new ToFileDownloadHandler(new byte[65536], VideoPath, exerciseid, false, isVideoInGame);
                    www.downloadHandler = toFile;
                    yield return www.SendWebRequest();

                    if (www.isNetworkError || www.isHttpError)
                    {
                        yield return new WaitForSeconds(5);
                        toFile.Cancel();
                        StartCoroutine(LoadVideoPlayer(exerciseid, isVideoInGame));
                        Debug.Log(www.error);
                        Debug.Log("ERROROROOROROR");
                    }
                }
            }
            else
            {
                var VideoPath =
                    $"{Application.persistentDataPath}/VideoGame/{exerciseid}.mp4";
                using UnityWebRequest www = UnityWebRequest.Get(LocalPathUtils.domain + data.video);
                // Same download and retry as the branch above, for ids with no keyLoadVideo entry.
                Directory.CreateDirectory(Path.GetDirectoryName(VideoPath)!);
                var toFile = new ToFileDownloadHandler(new byte[65536], VideoPath, exerciseid, false, isVideoInGame);
                www.downloadHandler = toFile;
                yield return www.SendWebRequest();

                if (www.isNetworkError || www.isHttpError)
                {
                    yield return new WaitForSeconds(5);
                    toFile.Cancel();
                    StartCoroutine(LoadVideoPlayer(exerciseid, isVideoInGame));
                    Debug.Log(www.error);
                    Debug.Log("ERROROROOROROR");
                }
            }
        }
    }

    /// <summary>
    /// Maps a character code from the exercise data to a prefab in listCharacter, returning null
    /// for an unknown code. For example, "alligator_2" returns listCharacter[13]. The codes "ant",
    /// "ant_1", "ant_2" and "ant_3" all return entry 4, no code uses entry 11, and "character_a"
    /// needs at least 23 entries.
    /// </summary>
    public GameObject SwitchCharacter(string nameCharacter)
    {
        GameObject character = null;
        switch (nameCharacter)
        {
            case "girl":
                character = listCharacter[0];
                break;

            case "apple_1":
                character = listCharacter[1];
                break;

            case "apple_2":
                character = listCharacter[2];
                break;

            case "apple_3":
                character = listCharacter[3];
                break;

            case "ant":
                character = listCharacter[4];
                break;

            case "boy":
                character = listCharacter[5];
                break;

            case "alligator":
                character = listCharacter[6];
                break;

            case "hippo":
                character = listCharacter[7];
                break;

            case "monkey":
                character = listCharacter[8];
                break;

            case "mother":
                character = listCharacter[9];
                break;

            case "rabbit":
                character = listCharacter[10];
                break;

            case "alligator_1":
                character = listCharacter[12];
                break;

            case "alligator_2":
                character = listCharacter[13];
                break;

            case "alligator_3":
                character = listCharacter[14];
                break;
            case "a_1":
                character = listCharacter[15];
                break;

            case "a_2":
                character = listCharacter[16];
                break;

            case "banana_1":
                character = listCharacter[17];
                break;

            case "banana_2":
                character = listCharacter[18];
                break;

            case "ant_1":
                character = listCharacter[4];
                break;

            case "ant_2":
                character = listCharacter[4];
                break;

            case "ant_3":
                character = listCharacter[4];
                break;

            case "owl":
                character = listCharacter[19];
                break;

            case "word_a":
                character = listCharacter[20];
                break;

            case "grandma":
                character = listCharacter[21];
                break;
            case "character_a":
                character = listCharacter[22];
                break;
        }

        return character;
    }

    /// <summary>
    /// On pause outside loading, it pauses the active video, the sounds and time. On resume it
    /// keeps everything paused if the pause menu is open; otherwise it resumes video, sounds and
    /// time. A pause that arrives while Loadding is active falls into the else branch too, so it
    /// resumes rather than pauses.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (pause == true &&
            !Loadding.activeSelf)
        {
            if (GameObject.FindGameObjectWithTag("Video") != null)
            {
                if (GameObject.FindGameObjectWithTag("Video").activeSelf == true)
                {
                    // The VideoPlayer is expected on the first child of the object tagged "Video".
                    GameObject.FindGameObjectWithTag("Video").gameObject.transform.GetChild(0).GetComponent<VideoPlayer>()
                        .Pause();
                }
            }

            SoundManager.instance.PauseFxAndMusic();
            Time.timeScale = 0;
        }
        else
        {
            // A pause menu still on screen keeps the game frozen and muted after the application
            // comes back.
            if (GameObject.FindGameObjectWithTag("PanelQuit") != null)
            {
                if (GameObject.FindGameObjectWithTag("Video") != null)
                {
                    if (GameObject.FindGameObjectWithTag("Video").activeSelf == true)
                    {
                        GameObject.FindGameObjectWithTag("Video").gameObject.transform.GetChild(0)
                            .GetComponent<VideoPlayer>()
                            .Pause();
                    }
                }

                Time.timeScale = 0;
                SoundManager.instance.PauseFxAndMusic();
            }
            else
            {
                // With no pause menu, playback and time scale 1 are restored.
                if (GameObject.FindGameObjectWithTag("Video") != null)
                {
                    if (GameObject.FindGameObjectWithTag("Video").activeSelf == true)
                    {
                        GameObject.FindGameObjectWithTag("Video").gameObject.transform.GetChild(0)
                            .GetComponent<VideoPlayer>()
                            .Play();
                    }
                }

                SoundManager.instance.PlayFxAndMusic();
                Time.timeScale = 1;
            }
        }
    }

    /// <summary>
    /// Character prefabs in the order SwitchCharacter's indexes expect.
    /// </summary>
    [Header("List Character")] public List<GameObject> listCharacter = new List<GameObject>();
}
