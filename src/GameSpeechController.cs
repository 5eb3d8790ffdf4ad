/*
 * Runs a speaking quiz: for each question it shows a picture and animated characters, plays the
 * question audio, listens through a WebGL speech-detection plugin, scores the transcript against
 * the expected answer and moves to the next question. Start reads the game's data from whichever
 * loader exists, builds the character list and calls PlayGame, which loads the question mp3 in
 * LoadAudioClip and then starts recordAudio. Scoring starts in one of three ways: the recording
 * time runs out, the button is tapped, or an interim transcript matches exactly (ChamDiemLuon).
 * The tinhDiem methods turn text into a 0–100 score, and tangDiem adjusts it, stores it in
 * APIRequest.instance.upPoint and advances indexCauHoi. aniParticleStar then plays stars and a
 * sound before starting the next question or calling NextStep. The speech callbacks write
 * finalresultttt, and every scoring pass reads it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DG.Tweening;
using KKSpeech;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.Video;

public class GameSpeechController : MonoBehaviour {

    /// <summary>
    /// True selects type 1, where each question has a single expected answer read through Loaded;
    /// false selects type 2, where each question has a list of accepted answers read through
    /// LoadedLoai2. Almost every method branches on this flag, so both data sets must hold the same
    /// parallel arrays.
    /// </summary>
    public bool ISpeakLoai1;
    /// <summary>
    /// Shown when recordAudio opens the listening window and hidden again as soon as scoring
    /// begins, on either the timeout path or the early path.
    /// </summary>
    public GameObject LopPhu;
    public RenderTexture videoRenderTexture;
    public GameObject Voice;
     public Button btnVoice;
    public Text resultText;
    public RawImage BG;
    public GameObject Video;
    public Image item;
    /// <summary>
    /// The character objects spawned for the current question, in the same order as their matching
    /// entries in listDataCharacterGameSpeech; playAniWaiting pairs the two lists by that position.
    /// </summary>
    public List<GameObject> listCharacter = new List<GameObject>();
    /// <summary>
    /// Filled once in Start, one entry per character across all questions; each entry's id is the
    /// 1-based question number it belongs to.
    /// </summary>
    public List<DataCharacter> listDataCharacterGameSpeech = new List<DataCharacter>();
    public Text Diem;
    public GameObject ConHayDocTo; 

    /// <summary>
    /// Expected answer for the current type 1 question, set in PlayGame and lowercased by the
    /// callers of the scoring methods.
    /// </summary>
    private string strCauHoi;
    /// <summary>
    /// Score of the latest scoring pass. tangDiem takes a score parameter but also records and
    /// re-checks this field, so callers set both to the same value.
    /// </summary>
    private int diem;
    public AudioClip ConHayManhDanDocToVaRoRangHonNhe;
    public AudioClip AudioRight;
    /// <summary>
    /// Latest transcript from the speech callbacks. It is cleared in PlayGame and recordAudio; an
    /// empty value scores 0, and a button tap scores only when it is non-empty.
    /// </summary>
    public string finalresultttt;
    private int diemListTu;
    private int diemListCau;
    public Text Round;
    /// <summary>
    /// Accepted answers for the current type 2 question; for type 1 it is reset to an empty list in
    /// every PlayGame.
    /// </summary>
    private List<string> LisDA = new List<string>();
    /// <summary>
    /// Counts consecutive scores of 30 or less. The first such score replays the same question; the
    /// second moves on and resets the count, as does any higher score.
    /// </summary>
    private int checkDiemDuoi30 = 0;
    /// <summary>
    /// Letter-based scores and their highlighted transcripts; tinhDiemListTu clears both and fills
    /// them with one entry per accepted answer.
    /// </summary>
    private List<int> listDiemTu = new List<int>();
    private List<string> listResultTu = new List<string>();
    /// <summary>
    /// Word-based counterparts of listDiemTu and listResultTu, cleared and refilled by
    /// tinhDiemListCau.
    /// </summary>
    private List<int> listDiemCau = new List<int>();
    private List<string> listResultCau = new List<string>();
    /// <summary>
    /// Zero-based index of the current question; only tangDiem advances it, and playAniWaiting and
    /// the data lookups all read it.
    /// </summary>
    private int indexCauHoi = 0;
    /// <summary>
    /// True when the expected answer has no space, which selects letter-based scoring (tinhDiemTu)
    /// over word-based scoring (tinhDiemCau).
    /// </summary>
    private bool CheckTu;
    /// <summary>
    /// The 7-second countdown on the button fill; ChamDiemLuon kills it when scoring starts early.
    /// </summary>
    private Tween tweenFillAmount;
    /// <summary>
    /// Handles to the recordAudio and animationThu coroutines, kept so ChamDiemLuon can stop them
    /// and the timeout path cannot score a second time.
    /// </summary>
    private Coroutine corRecord;
    private Coroutine corThu;
    public int gameId;
    /// <summary>
    /// Number of questions, taken from the length of audioQuesGameSpeech; it is also the divisor of
    /// the final average.
    /// </summary>
    private int tongCauHoi;
    /// <summary>
    /// While true, Update adds frame time to floatCountTimeTinhDiemLuon; recordAudio sets it and
    /// ChamDiemLuon and PlayGame clear it.
    /// </summary>
    private bool countTimeTinhDiemLuon = false;
    private float floatCountTimeTinhDiemLuon = 0;
    /// <summary>
    /// Running sum of every score recorded by tangDiem; on the last question it is divided by
    /// tongCauHoi with integer division.
    /// </summary>
    private int diemTrungBinh = 0;
    private Coroutine cortinWaiting;
    /// <summary>
    /// Gate for HandleDetectionResult: true from PlayGame until the first final transcript arrives,
    /// so later results cannot overwrite that answer.
    /// </summary>
    private bool isPlaying = false;
    public float _TrimCutoff = 0.01f;
    /// <summary>
    /// Set when the transcript matched a sound-alike word, which skips letter matching; PlayGame
    /// clears it for each question.
    /// </summary>
    private bool checkTuDongAm = false;

    // EFFECT VA AM THANH
    public AudioClip audioGood;
    public AudioClip audioPerfect;
    public AudioClip audioExcellent;
    public AudioClip audioNotBad;
    public GameObject Panel100Diem;
    public Transform Obj100d;
    public Transform ObjOwl;
    public Transform pointMoveToOwl;
    public GameObject ParticleStarPrefab;
    public GameObject ParticlePhaoGiay;
    public Transform PointPhaoHoaGiay;
    /// <summary>
    /// Star particle spawned for the last result; PlayGame destroys it before showing the next
    /// question.
    /// </summary>
    private GameObject _particle;
    /// <summary>
    /// Root object created in CreatPointParticleStar that holds the particle anchors, so effects
    /// are spawned under it and not under the panel.
    /// </summary>
    private GameObject _pointStarObj;
    /// <summary>
    /// Owl position captured at start, restored in PlayGame after each result moves the owl to
    /// pointMoveToOwl.
    /// </summary>
    private Vector3 localPosOwlStart;
    /// <summary>
    /// Set by onPartialResults before it starts ChamDiemLuon, so further matching interim results
    /// do not start a second scoring pass; aniParticleStar clears it.
    /// </summary>
    public bool isChamDiemLuon = false;

    /// <summary>
    /// The data comes from the loader that prepared the game: PrepareSource in Home,
    /// LoadSingleGame in GamePlay.
    /// </summary>
    private static bool FromHome { get { return PrepareSource.instance != null; } }
    /// <summary>
    /// Both dictionaries are keyed by gameId as a string, so gameId 12 reads the entry "12".
    /// </summary>
    private static Dictionary<string, GameSpeech> Loaded { get { return FromHome ? PrepareSource.instance.listGameSpeech : LoadSingleGame.instance.listGameSpeech; } }
    private static Dictionary<string, GameSpeechLoai2> LoadedLoai2 { get { return FromHome ? PrepareSource.instance.listGameSpeechLoai2 : LoadSingleGame.instance.listGameSpeechLoai2; } }

    /// <summary>
    /// Created lazily in InitSpeech; the detection handler is registered on it once it reports that
    /// it is available.
    /// </summary>
    private UnityWebGLSpeechDetection.ISpeechDetectionPlugin _mSpeechDetectionPlugin;
    /// <summary>
    /// Render target created in Awake for the background video and released in OnDestroy.
    /// </summary>
    private RenderTexture rt;

    /// <summary>
    /// Win32 entry points from user32.dll, used by delayChorme to find a window by its title and
    /// change how it is shown; they can be called only on Windows.
    /// </summary>
    [DllImport("user32.dll", EntryPoint = "ShowWindow")]
    private static extern bool ShowWindow(System.IntPtr hWnd, int nCmdShow);

    [DllImport("user32.dll", EntryPoint = "GetActiveWindow")]
    private static extern System.IntPtr GetActiveWindow();

    [DllImport("user32.dll", EntryPoint = "FindWindow")]
    public static extern System.IntPtr FindWindow(string className, string windowName);

    /// <summary>
    /// Creates a 1334×750 RGBA render texture and binds it both to the RawImage and to the
    /// VideoPlayer on Video's first child, so the video draws into the image whether or not Start
    /// later activates Video.
    /// </summary>
    void Awake()
    {
        rt = new RenderTexture(1334, 750, 0, UnityEngine.Experimental.Rendering.GraphicsFormat.R8G8B8A8_UNorm);
        rt.Create();
        Video.transform.GetChild(0).GetComponent<RawImage>().texture = rt;
        Video.transform.GetChild(0).GetComponent<VideoPlayer>().targetTexture = rt;
    }

    /// <summary>
    /// Each time the game is enabled under the Home loader, the loader's game counter moves forward
    /// by one; the GamePlay loader has no such counter here.
    /// </summary>
    void OnEnable()
    {
        if (FromHome) PrepareSource.instance.indexCurrentGameSpeech++;
    }

    /// <summary>
    /// Prepares the whole game from the loader's data and starts the first question. Speech
    /// initialisation runs as a coroutine beside it, so early transcripts can be missed if the
    /// plugin becomes available late.
    /// </summary>
    void Start()
    {
        // Stores the flag under the "CheckQuyen" key in PlayerPrefs; nothing in this class reads
        // it back.
        PlayerPrefs.SetInt("CheckQuyen", 1);
        StartCoroutine(InitSpeech());
        // Must run before any result effect, because aniParticleStar spawns under _pointStarObj
        // and PlayGame restores the owl to localPosOwlStart.
        CreatPointParticleStar();

        // Questions start at index 0, so the round label shows 1 of tongCauHoi.
        indexCauHoi = 0;
        if (ISpeakLoai1)
        {
            tongCauHoi = Loaded[gameId.ToString()].audioQuesGameSpeech.Length;
            Round.text = 1 + "/" + tongCauHoi;

            // The first question's picture is shown here as well as in PlayGame; its position
            // comes from the data, and SetNativeSize then sizes the image to its sprite.
            item.sprite = Loaded[gameId.ToString()].itemGameSpeech[indexCauHoi];
            item.transform.localPosition = Loaded[gameId.ToString()].localPosItem[indexCauHoi];
            item.SetNativeSize();

            // A background texture takes priority; only when it is null does the game switch to
            // the video and play it from pathVideo.
            if (Loaded[gameId.ToString()].BgGameSpeech != null)
            {
                BG.texture = Loaded[gameId.ToString()].BgGameSpeech;
            }
            else
            {
                Video.SetActive(true);
                Video.transform.GetChild(0).GetComponent<VideoPlayer>().url = Loaded[gameId.ToString()].pathVideo;
                Video.transform.GetChild(0).GetComponent<VideoPlayer>().Play();
            }

            // idCharacter, nameCharacter and localPosCharacter are parallel lists indexed by i,
            // and nameStatus, nameAction, scale and targetPos are parallel per character, indexed
            // by [i][j]; they must agree in length or the loop reads past an end.
            for (int i = 0; i < Loaded[gameId.ToString()].idCharacter.Count; i++)
            {
                DataCharacter dataCharacter = new DataCharacter();
                dataCharacter.id = Loaded[gameId.ToString()].idCharacter[i];
                dataCharacter.name = Loaded[gameId.ToString()].nameCharacter[i];
                dataCharacter.localPos = Loaded[gameId.ToString()].localPosCharacter[i];

                for (int j = 0; j < Loaded[gameId.ToString()].nameStatus[i].Count; j++)
                {
                    animationCharacter animation = new animationCharacter();

                    animation.status = Loaded[gameId.ToString()].nameStatus[i][j];
                    animation.action = Loaded[gameId.ToString()].nameAction[i][j];
                    animation.scale = Loaded[gameId.ToString()].scale[i][j];
                    animation.targetPos = Loaded[gameId.ToString()].targetPos[i][j];

                    dataCharacter.listAnimation.Add(animation);
                }

                listDataCharacterGameSpeech.Add(dataCharacter);
            }
        }
        else
        {
            // Same setup as the type 1 branch, read from the type 2 data set, whose answers are
            // lists.
            tongCauHoi = LoadedLoai2[gameId.ToString()].audioQuesGameSpeech.Length;
            Round.text = 1 + "/" + tongCauHoi;

            item.sprite = LoadedLoai2[gameId.ToString()].itemGameSpeech[indexCauHoi];
            item.transform.localPosition = LoadedLoai2[gameId.ToString()].localPosItem[indexCauHoi];
            item.SetNativeSize();

            if (LoadedLoai2[gameId.ToString()].BgGameSpeech != null)
            {
                BG.texture = LoadedLoai2[gameId.ToString()].BgGameSpeech;
            }
            else
            {
                Video.SetActive(true);
                Video.transform.GetChild(0).GetComponent<VideoPlayer>().url = LoadedLoai2[gameId.ToString()].pathVideo;
                Video.transform.GetChild(0).GetComponent<VideoPlayer>().Play();
            }

            for (int i = 0; i < LoadedLoai2[gameId.ToString()].idCharacter.Count; i++)
            {
                DataCharacter dataCharacter = new DataCharacter();
                dataCharacter.id = LoadedLoai2[gameId.ToString()].idCharacter[i];
                dataCharacter.name = LoadedLoai2[gameId.ToString()].nameCharacter[i];
                dataCharacter.localPos = LoadedLoai2[gameId.ToString()].localPosCharacter[i];

                for (int j = 0; j < LoadedLoai2[gameId.ToString()].nameStatus[i].Count; j++)
                {
                    animationCharacter animation = new animationCharacter();

                    animation.status = LoadedLoai2[gameId.ToString()].nameStatus[i][j];
                    animation.action = LoadedLoai2[gameId.ToString()].nameAction[i][j];
                    animation.scale = LoadedLoai2[gameId.ToString()].scale[i][j];
                    animation.targetPos = LoadedLoai2[gameId.ToString()].targetPos[i][j];

                    dataCharacter.listAnimation.Add(animation);
                }

                listDataCharacterGameSpeech.Add(dataCharacter);
            }
        }


        // Joins the type 1 answers with commas and no trailing comma, so ["cat", "dog", "sun"]
        // becomes "cat,dog,sun". APIRequest fetches the sound-alike words for them, and tinhDiemTu
        // looks these up later.
        var TuTim = "";
        if (ISpeakLoai1)
        {
            for (int i = 0; i < Loaded[gameId.ToString()].listStringDapAnGameSpeech.Count; i++)
            {
                if (i < Loaded[gameId.ToString()].listStringDapAnGameSpeech.Count - 1)
                {
                    TuTim = TuTim + Loaded[gameId.ToString()].listStringDapAnGameSpeech[i] + ",";
                }
                else
                {
                    TuTim += Loaded[gameId.ToString()].listStringDapAnGameSpeech[i];
                }
            }

            // Only type 1 requests sound-alikes, which matches tinhDiemTu, the only reader of
            // them, checking ISpeakLoai1 before using the result.
            StartCoroutine(APIRequest.instance.ApiGetTuDongAm(TuTim));
        }

        // Both animations loop forever once started and only need starting once; they animate
        // children of Voice that are shown or hidden while scoring.
        StartCoroutine(AnimationWave());
        StartCoroutine(AnimationDot());

        // A tap scores right away with the current transcript; with nothing heard it does nothing,
        // and the countdown carries on to recordAudio's own scoring.
        btnVoice.onClick.AddListener(() => { if (finalresultttt != "")StartCoroutine(ChamDiemLuon()); });

        // Passing index 0 skips PlayGame's two-second pause, so the first question starts at once.
        StartCoroutine(PlayGame(indexCauHoi, false));
    }

    #region EFFECT VAT AM THANH

    /// <summary>
    /// Moves the star anchor (Panel100Diem's first child) and the paper-burst anchor out under a
    /// new root, so spawned effects do not sit under the panel that PlayGame hides.
    /// </summary>
    private void CreatPointParticleStar()
    {
        _pointStarObj = new GameObject("pointStar");
        Panel100Diem.transform.GetChild(0).SetParent(_pointStarObj.transform);
        PointPhaoHoaGiay.SetParent(_pointStarObj.transform);
        // The first child was moved out on the line above, so index 1 here counts the remaining
        // children and points at what was the panel's third child.
        localPosOwlStart = Panel100Diem.transform.GetChild(1).localPosition;
    }

    /// <summary>
    /// Stops any recording still running and destroys the anchor root, which is not a child of this
    /// object and would otherwise outlive it.
    /// </summary>
    void OnDisable()
    {
        SpeechRecognizer.StopIfRecording();
        Destroy(_pointStarObj);
    }

    /// <summary>
    /// Releases the render texture made in Awake; it is not owned by any scene asset, so it has to
    /// be destroyed explicitly.
    /// </summary>
    void OnDestroy()
    {
        Destroy(_pointStarObj);
        SpeechRecognizer.StopIfRecording();
        Destroy(rt);
    }

    /// <summary>
    /// star picks the effect: 0 gives no particles, 1–3 set the star count. gameOver picks NextStep
    /// over the next question, and excielient adds the 100-point badge for 3 stars.
    /// </summary>
    private void effectStar(int star, bool gameOver, bool excielient)
    {
        StartCoroutine(aniParticleStar(star, gameOver,excielient));
    }

    /// <summary>
    /// Every branch moves the owl, plays one sound and then either starts PlayGame for the next
    /// question (which pauses two seconds itself) or starts delayGameOver. For stars 1–3 the sound
    /// and next step wait until the star particle reports isEnd, plus another half second.
    /// </summary>
    IEnumerator aniParticleStar(int star, bool gameOver, bool excielient)
    {
        Panel100Diem.SetActive(true);
        // Clears the early-scoring guard set by onPartialResults so the next question can score
        // early again.
        isChamDiemLuon = false;
        // Star 0 follows a second consecutive score of 0: no particles, only the "not bad" clip.
        if (star == 0)
        {
            ObjOwl.DOLocalMove(pointMoveToOwl.localPosition, 0.5f).SetEase(Ease.InOutQuad);
            if (!gameOver)
            {
                SoundManager.instance.PlayClip(audioNotBad);
                StartCoroutine(PlayGame(indexCauHoi, false));
            }
            else
            {
                SoundManager.instance.PlayClip(audioNotBad);
                // The final question hands control to the loader after a 2-second pause.
                StartCoroutine(delayGameOver());
            }
        }
        else
        {            
            if (star == 1)
            {
                // The star count is written on the prefab itself before the clone is made, not on
                // the spawned instance.
                ParticleStarPrefab.GetComponent<starFxController>().ea = 1;
            }
            else if (star == 2)
            {
                ParticleStarPrefab.GetComponent<starFxController>().ea = 2;
            }
            else if (star == 3)
            {
                ParticleStarPrefab.GetComponent<starFxController>().ea = 3;
            }

            // The clone is placed at the star anchor's x and y with z fixed at 80; the reference
            // is kept so PlayGame can destroy it.
            _particle = Instantiate(ParticleStarPrefab, _pointStarObj.transform);
            _particle.transform.localPosition = new Vector3(_pointStarObj.transform.GetChild(0).localPosition.x, _pointStarObj.transform.GetChild(0).localPosition.y, 80);
            // Blocks until the spawned star controller sets isEnd; if it never does, no sound
            // plays and the game does not advance.
            yield return new WaitUntil(() => _particle.GetComponent<starFxController>().isEnd);
            yield return new WaitForSeconds(.5f);
            var hieuung = Instantiate(ParticlePhaoGiay, _pointStarObj.transform);
            hieuung.transform.localPosition = new Vector3(PointPhaoHoaGiay.localPosition.x, PointPhaoHoaGiay.localPosition.y, 80);

            // Three stars play the "excellent" clip whether or not the score was exactly 100;
            // excielient only adds the badge animation.
            if (star == 3)
            {
                if (excielient)
                {
                    // The badge scales in over 0.3 s, then its first child grows to 2.3 and fades
                    // out; PlayGame sets these back to scale 0, 1.2 and full alpha.
                    Obj100d.DOScale(Vector3.one, 0.3f).OnComplete(() =>
                    {
                        Obj100d.GetChild(0).DOScale(new Vector3(2.3f, 2.3f, 2.3f), 0.5f);
                        Obj100d.GetChild(0).GetComponent<UnityEngine.UI.ProceduralImage.ProceduralImage>().DOFade(0f, 0.5f);
                    });

                    ObjOwl.DOLocalMove(pointMoveToOwl.localPosition, 0.5f).SetEase(Ease.InOutQuad);
                    if (!gameOver)
                    {
                        SoundManager.instance.PlayClip(audioExcellent);
                        StartCoroutine(PlayGame(indexCauHoi, false));
                    }
                    else
                    {
                        SoundManager.instance.PlayClip(audioExcellent);
                        StartCoroutine(delayGameOver());
                    }
                }
                else
                {
                    ObjOwl.DOLocalMove(pointMoveToOwl.localPosition, 0.5f).SetEase(Ease.InOutQuad);
                    if (!gameOver)
                    {
                        SoundManager.instance.PlayClip(audioExcellent);
                        StartCoroutine(PlayGame(indexCauHoi, false));
                    }
                    else
                    {
                        SoundManager.instance.PlayClip(audioExcellent);
                        StartCoroutine(delayGameOver());
                    }
                }
            }
            else if (star == 2)
            {
                ObjOwl.DOLocalMove(pointMoveToOwl.localPosition, 0.5f).SetEase(Ease.InOutQuad);
                if (!gameOver)
                {
                    SoundManager.instance.PlayClip(audioPerfect);
                    StartCoroutine(PlayGame(indexCauHoi, false));
                }
                else
                {
                    SoundManager.instance.PlayClip(audioPerfect);
                    StartCoroutine(delayGameOver());
                }
            }
            else
            {
                ObjOwl.DOLocalMove(pointMoveToOwl.localPosition, 0.5f).SetEase(Ease.InOutQuad);
                if (!gameOver)
                {
                    SoundManager.instance.PlayClip(audioGood);
                    StartCoroutine(PlayGame(indexCauHoi, false));
                }
                else
                {
                    SoundManager.instance.PlayClip(audioGood);
                    StartCoroutine(delayGameOver());
                }
            }
        }
    }

    #endregion EFFECT VAT AM THANH

    /// <summary>
    /// Callback for interim transcripts; each one replaces finalresultttt, so a tap or a timeout
    /// scores the latest text even if no final result arrives.
    /// </summary>
    public void onPartialResults(string result)
    {
        finalresultttt = result;
        Debug.Log("PARTIAL REULTS" + result);
        // This scores at once as soon as an interim transcript equals the expected text (in type 2
        // any accepted answer), ignoring case. isChamDiemLuon stops a second call while scoring
        // runs, and aniParticleStar clears it again.
        if ((ISpeakLoai1 ? result.ToLower() == strCauHoi.ToLower() : LisDA.Exists(d => d.ToLower() == result.ToLower())) && !isChamDiemLuon)
        {
            isChamDiemLuon = true;
            Debug.Log("CHAM DIEM LUON");
            StartCoroutine(ChamDiemLuon());
        }
    }

    /// <summary>
    /// Counts seconds only while the listening window is open; PlayGame resets the count to zero.
    /// </summary>
    private void Update()
    {
        if (countTimeTinhDiemLuon)
        {
            floatCountTimeTinhDiemLuon += Time.deltaTime;
        }
    }

    /// <summary>
    /// Shows question indexCauHoi and starts its audio. The second argument marks a retry after a
    /// low score: it skips the pause and plays the "read louder" clip before the question audio.
    /// </summary>
    IEnumerator PlayGame(int indexCauHoi, bool checkConHayManhDanDocToVaRoRangHonNhe)
    {
        checkTuDongAm = false;
        // Child 5 of the button is made active but scaled to zero; recordAudio grows it back when
        // listening starts.
        if (btnVoice.transform.GetChild(5).gameObject.activeSelf == false)
        {
            btnVoice.transform.GetChild(5).gameObject.SetActive(true);
        }
        btnVoice.transform.GetChild(5).DOScale(Vector3.zero, 0);
        // After a result, the pause gives the star and sound effect two seconds before the screen
        // is reset.
        if (indexCauHoi != 0)
        {
            if (checkConHayManhDanDocToVaRoRangHonNhe == false)
            {
                yield return new WaitForSeconds(2f);
            }
        }

        // Hides the result panel, destroys the last star particle, and sets the badge and owl back
        // to their start state so the next result can animate again.
        item.enabled = false;
        Destroy(_particle);
        Panel100Diem.SetActive(false);
        Obj100d.DOScale(Vector3.zero, 0);
        Obj100d.GetChild(0).DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0);
        Obj100d.GetChild(0).GetComponent<UnityEngine.UI.ProceduralImage.ProceduralImage>().DOFade(1f, 0);
        ObjOwl.DOLocalMove(localPosOwlStart, 0);

        // Opens the detection gate; HandleDetectionResult ignores transcripts until this is true.
        isPlaying = true;
        // Characters are keyed by 1-based question number, so question index 2 spawns the
        // characters with id 3.
        InstantiateCharacter(indexCauHoi + 1);
        Debug.Log("indext cau hoi: " + indexCauHoi);
        // Type 2 replaces this list below; type 1 keeps it empty, so tinhDiemListTu and
        // tinhDiemListCau have nothing from a previous question.
        LisDA = new List<string>();
        countTimeTinhDiemLuon = false;
        floatCountTimeTinhDiemLuon = 0;
        btnVoice.transform.GetChild(0).GetComponent<UnityEngine.UI.ProceduralImage.ProceduralImage>().fillAmount = 1;
        // The button stays disabled until recordAudio opens listening, so a tap during the
        // question audio cannot score.
        btnVoice.interactable = false;
        item.enabled = true;

        Round.text = (indexCauHoi + 1) + "/" + tongCauHoi;
        finalresultttt = "";

        if (ISpeakLoai1)
        {
            item.sprite = Loaded[gameId.ToString()].itemGameSpeech[indexCauHoi];
            item.transform.localPosition = Loaded[gameId.ToString()].localPosItem[indexCauHoi];
            item.SetNativeSize();

            strCauHoi = Loaded[gameId.ToString()].listStringDapAnGameSpeech[indexCauHoi];
            // Any space makes the answer a sentence: "red apple" splits into 2 parts and gets word
            // scoring, while "apple" gets letter scoring.
            if (strCauHoi.Split(' ').Length > 1)
            {
                CheckTu = false;
            }
            else
            {
                CheckTu = true;
            }
        }
        else
        {
            item.sprite = LoadedLoai2[gameId.ToString()].itemGameSpeech[indexCauHoi];
            item.transform.localPosition = LoadedLoai2[gameId.ToString()].localPosItem[indexCauHoi];
            item.SetNativeSize();

            // The first accepted answer alone decides word or sentence scoring for the whole list.
            LisDA = LoadedLoai2[gameId.ToString()].listStringDapAnGameSpeech[indexCauHoi];
            if (LisDA[0].Split(' ').Length > 1)
            {
                Debug.Log("da vao list cau");
                CheckTu = false;
            }
            else
            {
                Debug.Log("da vao list tu");
                CheckTu = true;
            }
        }

        // Retry path: the prompt to speak louder plays first, and the question audio only after
        // the clip held by musicSource has had time to finish.
        if (checkConHayManhDanDocToVaRoRangHonNhe)
        {
            SoundManager.instance.PlayClip(ConHayManhDanDocToVaRoRangHonNhe);
            yield return new WaitForSeconds(SoundManager.instance.musicSource.clip.length);
            if (ISpeakLoai1)
            {
                // The file name is gameId followed directly by the question index, so gameId 12
                // and index 3 give "123.mp3" under persistentDataPath/AudioClip. Every branch
                // below builds the same path.
                string urlFile = "File://" + Application.persistentDataPath + "/AudioClip/" + gameId.ToString() + indexCauHoi.ToString() + ".mp3";
                StartCoroutine(LoadAudioClip(urlFile));
            }
            else
            {
                string urlFile = "File://" + Application.persistentDataPath + "/AudioClip/" + gameId.ToString() + indexCauHoi.ToString() + ".mp3";
                StartCoroutine(LoadAudioClip(urlFile));
            }
        }
        else
        {
            if (ISpeakLoai1)
            {                
                string urlFile = "File://" + Application.persistentDataPath + "/AudioClip/" + gameId.ToString() + indexCauHoi.ToString() + ".mp3";
                StartCoroutine(LoadAudioClip(urlFile));
            }
            else
            {               
                string urlFile = "File://" + Application.persistentDataPath + "/AudioClip/" + gameId.ToString() + indexCauHoi.ToString() + ".mp3";
                StartCoroutine(LoadAudioClip(urlFile));
            }
        }
    }

    /// <summary>
    /// Reads the mp3 bytes from the path, plays the decoded clip, waits for its length and only
    /// then starts the waiting animations and the recording window, so listening never overlaps the
    /// question audio.
    /// </summary>
    IEnumerator LoadAudioClip(string urlFile)
    {
        Debug.Log(urlFile);
        AudioClip audioClip;
        // The request is polled once per frame until done; the bytes are read inside the using
        // block, before the request is disposed.
        using (WWW www = new WWW(urlFile))
        {
            while (!www.isDone)
            {
                yield return 0;
            }
            audioClip = NAudioPlayer.FromMp3Data(www.bytes);
        }
        SoundManager.instance.PlayClip(audioClip);
        // The wait uses the length of the clip musicSource holds after PlayClip, so recording
        // starts when the question has been heard.
        yield return new WaitForSeconds(SoundManager.instance.musicSource.clip.length);
        playAniWaiting();
        // The handle is kept so ChamDiemLuon can stop this recording coroutine before it scores
        // the same question a second time.
        corRecord = StartCoroutine(recordAudio());
    }

    /// <summary>
    /// Early scoring, from a tap or an exact interim match. It stops the recogniser, tears down the
    /// listening visuals, stops recordAudio and the countdown so its timeout scoring never runs,
    /// shows the dots for 1.5 s and then scores finalresultttt the same way recordAudio does.
    /// </summary>
    IEnumerator ChamDiemLuon()
    {
        // Scoring has started: a further tap must not score the question again.
        btnVoice.interactable = false;
        // Stopping the recogniser first means no new transcript changes finalresultttt during the
        // 1.5-second pause before scoring reads it.
        SpeechRecognizer.StopIfRecording();
        // The three ring children run infinite scale and fade loops from animationThu; they are
        // killed by target, both the transform and its image, before being hidden.
        DOTween.Kill(Voice.transform.GetChild(2));
        DOTween.Kill(Voice.transform.GetChild(2).GetComponent<UnityEngine.UI.ProceduralImage.ProceduralImage>());
        DOTween.Kill(Voice.transform.GetChild(1));
        DOTween.Kill(Voice.transform.GetChild(1).GetComponent<UnityEngine.UI.ProceduralImage.ProceduralImage>());
        DOTween.Kill(Voice.transform.GetChild(0));
        DOTween.Kill(Voice.transform.GetChild(0).GetComponent<UnityEngine.UI.ProceduralImage.ProceduralImage>());
        Voice.transform.GetChild(2).gameObject.SetActive(false);
        Voice.transform.GetChild(1).gameObject.SetActive(false);
        Voice.transform.GetChild(0).gameObject.SetActive(false);

        countTimeTinhDiemLuon = false;

        // Stopping animationThu matters if it is still staggering its rings, or it would start new
        // infinite loops on rings that were just hidden.
        if (corThu != null)
            StopCoroutine(corThu);
        if (tweenFillAmount.IsPlaying())
        {
            tweenFillAmount.Kill();
        }
        // Without this the recording coroutine would wake at its timeout and score the same
        // question a second time.
        if (corRecord != null)
            StopCoroutine(corRecord);

        //================================================================= vong tron xoay xoay

        Voice.transform.GetChild(3).GetChild(5).gameObject.SetActive(false);
        // Child 3 of Voice holds the status display: child 3 is the bouncing dots shown while
        // scoring, and child 2 is shown when scoring is done; child 5 is hidden before either.
        Voice.transform.GetChild(3).GetChild(2).gameObject.SetActive(false);
        LopPhu.SetActive(false);
        Voice.transform.GetChild(3).GetChild(3).gameObject.SetActive(true);
        // The dots stay up for 1.5 s before the score is computed; finalresultttt does not change
        // during this pause because the recogniser was stopped.
        yield return new WaitForSeconds(1.5f);
        Voice.transform.GetChild(3).GetChild(3).gameObject.SetActive(false);
        Voice.transform.GetChild(3).GetChild(2).transform.DOScale(Vector3.one, 0);
        Voice.transform.GetChild(3).GetChild(2).gameObject.SetActive(true);

        Debug.Log("FINAL REUSLT " + finalresultttt);

        Debug.Log(CheckTu);

        // The same four-way choice as at the end of recordAudio: question type picks single answer
        // or list, and CheckTu picks letter or word scoring.
        if (ISpeakLoai1)
        {
            if (CheckTu)
            {
                tinhDiemTu(strCauHoi.ToLower());
                Debug.Log("tinh diem tu");
            }
            else
            {
                tinhDiemCau(strCauHoi.ToLower());
                Debug.Log("tinh diem cau");
            }
        }
        else
        {
            if (CheckTu)
            {
                tinhDiemListTu();
                Debug.Log("tinh diem LIST tu");
            }
            else
            {
                tinhDiemListCau();
                Debug.Log("tinh diem LIST cau");
            }
        }
    }


    /// <summary>
    /// Opens the listening window for the current question and, if nothing stops it first, closes
    /// it and scores whatever transcript has arrived. The time limit comes from listTimeOut,
    /// indexed by question.
    /// </summary>
    IEnumerator recordAudio()
    {
        LopPhu.SetActive(true);
        // The 7 is always replaced by the data's value for the current question.
        int _timeOut = 7;
        if (ISpeakLoai1)
        {
            _timeOut = Loaded[gameId.ToString()].listTimeOut[indexCauHoi];
        }
        else
        {
            _timeOut = LoadedLoai2[gameId.ToString()].listTimeOut[indexCauHoi];
        }

        // From here until scoring, a tap on the button scores at once and Update counts elapsed
        // time.
        countTimeTinhDiemLuon = true;
        btnVoice.interactable = true;
        finalresultttt = "";

        ConHayDocTo.SetActive(false);
        // The button ring drains linearly over a fixed 7 seconds, whatever the question's time
        // limit is.
        tweenFillAmount = btnVoice.transform.GetChild(0).GetComponent<UnityEngine.UI.ProceduralImage.ProceduralImage>().DOFillAmount(0, 7f).SetEase(Ease.Linear);

        // Child 2 of the button shrinks away, and only after that finishes does child 5, which
        // PlayGame scaled to zero, grow in.
        btnVoice.transform.GetChild(2).transform.DOScale(Vector3.zero, 0.4f).SetDelay(0.1f).OnComplete(()=>
        {
            btnVoice.transform.GetChild(5).transform.DOScale(Vector3.one, 0.35f).SetDelay(0.1f);
        });
        corThu = StartCoroutine(animationThu());

        // The total listening time is 4 s plus the time limit minus 1: a limit of 7 keeps the
        // window open for 10 s, with the "read aloud" prompt shown from second 4.
        yield return new WaitForSeconds(4f);
        ConHayDocTo.SetActive(true);
        ConHayDocTo.GetComponent<Text>().text = "Con hãy đọc to trong lúc ghi âm";
        yield return new WaitForSeconds(_timeOut - 1);
        ConHayDocTo.SetActive(false);
        // Disabling the button here stops a late tap from starting ChamDiemLuon during this
        // scoring pass.
        btnVoice.interactable = false;

        // The same teardown as ChamDiemLuon, except that the recogniser is not stopped and nothing
        // else needs cancelling, because this coroutine is the one running.
        DOTween.Kill(Voice.transform.GetChild(2));
        DOTween.Kill(Voice.transform.GetChild(2).GetComponent<UnityEngine.UI.ProceduralImage.ProceduralImage>());
        DOTween.Kill(Voice.transform.GetChild(1));
        DOTween.Kill(Voice.transform.GetChild(1).GetComponent<UnityEngine.UI.ProceduralImage.ProceduralImage>());
        DOTween.Kill(Voice.transform.GetChild(0));
        DOTween.Kill(Voice.transform.GetChild(0).GetComponent<UnityEngine.UI.ProceduralImage.ProceduralImage>());
        Voice.transform.GetChild(2).gameObject.SetActive(false);
        Voice.transform.GetChild(1).gameObject.SetActive(false);
        Voice.transform.GetChild(0).gameObject.SetActive(false);
        Voice.transform.GetChild(3).GetChild(2).gameObject.SetActive(false);
        Voice.transform.GetChild(3).GetChild(5).gameObject.SetActive(false);
        LopPhu.SetActive(false);
        Voice.transform.GetChild(3).GetChild(3).gameObject.SetActive(true);
        // As in ChamDiemLuon, the dots show for 1.5 s; here the recogniser may still be
        // delivering, so finalresultttt can change until scoring reads it.
        yield return new WaitForSeconds(1.5f);
        Voice.transform.GetChild(3).GetChild(3).gameObject.SetActive(false);
        Voice.transform.GetChild(3).GetChild(2).transform.DOScale(Vector3.one, 0);
        Voice.transform.GetChild(3).GetChild(2).gameObject.SetActive(true);

        Debug.Log("FINAL REUSLT " + finalresultttt);

        Debug.Log(CheckTu);

        if (ISpeakLoai1)
        {
            if (CheckTu)
            {
                tinhDiemTu(strCauHoi.ToLower());
                Debug.Log("tinh diem tu");
            }
            else
            {
                tinhDiemCau(strCauHoi.ToLower());
                Debug.Log("tinh diem cau");
            }
        }
        else
        {
            if (CheckTu)
            {
                tinhDiemListTu();
                Debug.Log("tinh diem LIST tu");
            }
            else
            {
                tinhDiemListCau();
                Debug.Log("tinh diem LIST cau");
            }
        }
    }

    /// <summary>
    /// Letter-based score of finalresultttt against one lowercase answer. An empty transcript gives
    /// 0 and an exact match 100; a type 1 sound-alike match gives 100 or 80; otherwise letters are
    /// matched as below. Type 1 passes the score straight to tangDiem, while type 2 only collects
    /// it in listDiemTu.
    /// </summary>
    public void tinhDiemTu(string cauHoi)
    {
        string result = "";
        string _result = finalresultttt;
        // Nothing heard: the score is 0 and result stays empty.
        if (_result == "")
        {
            diem = 0;
        }
        else
        {
            string str = _result.ToLower();
            // The transcript is lowercased before comparing, and the callers lowercase the answer,
            // so case never affects a match.
            if (str == cauHoi)
            {
                diem = 100;

                result = "<color=#00A0D4>" + str + "</color>";
            }
            else
            {
                // Check tu dong am: only type 1 fetches sound-alikes, for its own answers.
                if (ISpeakLoai1 && APIRequest.instance.jsonTuDongAm.tuDongAmIspeak[Loaded[gameId.ToString()].listStringDapAnGameSpeech[indexCauHoi].ToLower()] != null)
                {
                    //Right
                    for (int i = 0; i < APIRequest.instance.jsonTuDongAm.tuDongAmIspeak[Loaded[gameId.ToString()].listStringDapAnGameSpeech[indexCauHoi].ToLower()].right.Count; i++)
                    {
                        // A word in the "right" list counts as a full 100.
                        if (str == (APIRequest.instance.jsonTuDongAm.tuDongAmIspeak[Loaded[gameId.ToString()].listStringDapAnGameSpeech[indexCauHoi].ToLower()].right[i].ToLower()))
                        {
                            checkTuDongAm = true;
                            diem = 100;
                            break;
                        }
                    }
                    //Approximate
                    for (int i = 0; i < APIRequest.instance.jsonTuDongAm.tuDongAmIspeak[Loaded[gameId.ToString().ToLower()].listStringDapAnGameSpeech[indexCauHoi].ToLower()].approximate.Count; i++)
                    {
                        // This loop runs even after a "right" match, so a word in both lists ends
                        // at 80.
                        if (str == (APIRequest.instance.jsonTuDongAm.tuDongAmIspeak[Loaded[gameId.ToString()].listStringDapAnGameSpeech[indexCauHoi].ToLower()].approximate[i].ToLower()))
                        {
                            checkTuDongAm = true;
                            diem = 80;
                            break;
                        }
                    }
                }

                // Letter matching runs only when no sound-alike matched; after a sound-alike match
                // result stays empty.
                if (checkTuDongAm == false)
                {
                    // Both strings are split into one-character strings so a matched answer letter
                    // can be replaced with "@" and a matched spoken letter wrapped in a color tag.
                    var cauHoiChar = cauHoi.ToCharArray();
                    var strChar = str.ToCharArray();

                    List<string> lCauHoi = new List<string>();
                    foreach (char c in cauHoiChar)
                    {
                        lCauHoi.Add(c.ToString());
                    }

                    List<string> lStrChar = new List<string>();
                    foreach (char c in strChar)
                    {
                        lStrChar.Add(c.ToString());
                    }

                    // When the first letters agree, they count as a 70-point base and the other
                    // letters share the remaining 30. Blanking answer slot 0 and starting both
                    // loops at 1 keeps the first letter out of the rest of the matching.
                    if (lStrChar[0] == lCauHoi[0])
                    {
                        lStrChar[0] = "<color=#00A0D4>" + lStrChar[0] + "</color>";
                        lCauHoi[0] = " ";
                        var dem = 0;
                        for (int i = 1; i < lStrChar.Count; i++)
                        {
                            for (int j = 1; j < lCauHoi.Count; j++)
                            {
                                // A matched answer letter becomes "@" and the spoken letter gets
                                // wrapped in tags, so neither single character can match again;
                                // each spoken letter therefore uses at most one answer letter, the
                                // first equal one left unused.
                                if (lStrChar[i] == lCauHoi[j])
                                {
                                    dem++;
                                    lCauHoi[j] = "@";
                                    lStrChar[i] = "<color=#00A0D4>" + lStrChar[i] + "</color>";
                                }
                            }
                        }

                        foreach (var tu in lStrChar)
                        {
                            result += tu;
                        }

                        if (dem > 0)
                        {
                            // With answer "cat" and transcript "cap", c opens the branch, a
                            // matches and p does not, so dem is 1 and diem = 70 + 30·1/2 = 85.
                            // Integer division rounds down.
                            diem = 70 + ((30 * dem) / (cauHoiChar.Length - 1));
                            if (diem == 100)
                            {
                                // A full match that is not exactly equal, such as "cats" for
                                // "cat", reaches 100 and is replaced by a random score from 90 to
                                // 100.
                                diem = UnityEngine.Random.RandomRange(90, 101);
                            }
                        }
                        else
                        {
                            diem = 70;
                        }
                    }
                    else
                    {
                        // When the first letters differ, every letter counts equally toward 100
                        // and there is no base.
                        var dem = 0;
                        for (int i = 0; i < lStrChar.Count; i++)
                        {
                            for (int j = 0; j < lCauHoi.Count; j++)
                            {
                                if (lStrChar[i] == lCauHoi[j])
                                {
                                    dem++;
                                    lCauHoi[j] = "@";
                                    lStrChar[i] = "<color=#00A0D4>" + lStrChar[i] + "</color>";
                                }
                            }
                        }

                        if (dem != 0)
                        {
                            foreach (var tu in lStrChar)
                            {
                                result += tu;
                            }

                            // With answer "cat" and transcript "hat", a and t match, so dem is 2
                            // and diem = 100·2/3 = 66.
                            diem = (100 * dem) / (cauHoiChar.Length);

                            if (diem == 100)
                            {
                                diem = UnityEngine.Random.RandomRange(90, 101);
                            }
                        }
                        else
                        {
                            diem = 0;
                        }

                    }
                }
            }
        }

        // Type 2 scores every accepted answer first and calls tangDiem once with the best score,
        // in tinhDiemListTu.
        if (ISpeakLoai1)
        {
            tangDiem(diem);
        }
        // The highlighted text built above is stored with the score; tinhDiemListTu logs the entry
        // that wins.
        listDiemTu.Add(diem);
        listResultTu.Add(result);
    }

    /// <summary>
    /// Scores the transcript against each accepted answer with letter matching and keeps the
    /// highest. With scores [60, 85, 85] the result is 85 from index 1, because only a strictly
    /// higher score replaces the best one.
    /// </summary>
    public void tinhDiemListTu()
    {
        listDiemTu.Clear();
        listResultTu.Clear();
        for (int i = 0; i < LisDA.Count; i++)
        {
            tinhDiemTu(LisDA[i].ToLower());
        }
        diemListTu = 0;
        int j = 0;
        // diemListTu starts at 0, so if every answer scores 0 the result is 0 and j stays 0.
        for (int i = 0; i < listDiemTu.Count; i++)
        {
            Debug.Log("diem trong listDiemTu: " + listDiemTu[i]);
            if (listDiemTu[i] > diemListTu)
            {
                diemListTu = listDiemTu[i];
                j = i;
            }

        }
        // tangDiem records the field diem, so it must hold the best, not the last answer's score.
        diem = diemListTu;
        tangDiem(diemListTu);
        Debug.Log("diem list tu: " + diemListTu);
        Debug.Log("result: " + listResultTu[j]);
    }

    /// <summary>
    /// The word-based version of tinhDiemListTu: each accepted answer is scored by tinhDiemCau, the
    /// highest score wins and it goes to tangDiem once.
    /// </summary>
    public void tinhDiemListCau()
    {
        listDiemCau.Clear();
        listResultCau.Clear();

        for (int i = 0; i < LisDA.Count; i++)
        {
            tinhDiemCau(LisDA[i].ToLower());
        }
        diemListCau = 0;
        int j = 0;
        for (int i = 0; i < listDiemCau.Count; i++)
        {
            Debug.Log("diem trong listDiemCau: " + listDiemCau[i]);
            if (listDiemCau[i] > diemListCau)
            {
                diemListCau = listDiemCau[i];
                j = i;
            }

        }
        diem = diemListCau;
        tangDiem(diemListCau);
        Debug.Log("diem list cau: " + diemListCau);
        Debug.Log("result: " + listResultCau[j]);
    }

    /// <summary>
    /// Word-based score of finalresultttt against one answer: 0 for an empty transcript, 100 for an
    /// exact match, otherwise the share of answer words that were spoken. Like tinhDiemTu, it calls
    /// tangDiem itself only in type 1.
    /// </summary>
    private void tinhDiemCau(string cauhoi)
    {
        string result = "";
        string _result = finalresultttt;

        if (_result == "")
        {
            diem = 0;
        }
        else if (_result == cauhoi)
        {
            // This equality check uses the transcript as it arrived, not lowercased; a transcript
            // that differs from the answer only in case still reaches 100 through the word
            // matching below.
            diem = 100;
        }
        else
        {
            // Both strings are lowercased and split on single spaces, so a double space yields an
            // empty word that can only match another empty word.
            string[] tachphanketqua = _result.ToLower().Split(' ');
            string[] tachcauhoi = cauhoi.ToLower().Split(' ');

            List<string> lCauHoi = new List<string>();
            foreach (string c in tachcauhoi)
            {
                lCauHoi.Add(c);
            }

            List<string> lTachPhanKetQua = new List<string>();
            foreach (string c in tachphanketqua)
            {
                lTachPhanKetQua.Add(c);
            }

            var dem = 0;
            // Each matched answer word becomes "@" and each matched spoken word gets wrapped in
            // tags, so a word pair is counted once and repeated answer words need repeated spoken
            // words.
            for (int i = 0; i < lTachPhanKetQua.Count; i++)
            {
                for (int j = 0; j < lCauHoi.Count; j++)
                {
                    if (lTachPhanKetQua[i] == lCauHoi[j])
                    {
                        dem++;
                        lCauHoi[j] = "@";
                        lTachPhanKetQua[i] = "<color=#00A0D4>" + lTachPhanKetQua[i] + "</color>";
                    }
                }
            }

            // The highlighted transcript is rebuilt with a space after every word, a trailing one
            // included.
            foreach (var tu in lTachPhanKetQua)
            {
                result = result + tu + " ";
            }

            if (dem > 0)
            {
                // With answer "i like red apples" and transcript "i like apples", dem is 3 and
                // diem = 300/4 = 75; extra spoken words do not lower the score.
                diem = (100 * dem) / (tachcauhoi.Length);
            }
            else
            {
                diem = 0;
            }
        }

        if (ISpeakLoai1)
        {
            tangDiem(diem);
        }
        listDiemCau.Add(diem);
        listResultCau.Add(result);
    }

    /// <summary>
    /// Turns a raw score into the recorded score, stars and next step. Above 70 it is kept as it
    /// is; 51–70 gets 1–10 added; 31–50 gets 10–20 added. A score of 30 or less replays the
    /// question the first time; the second time in a row it records 0 if the score was 0, otherwise
    /// a random 30–50. Every path that advances indexCauHoi also starts effectStar.
    /// </summary>
    private void tangDiem(int _diem)
    {
        // Scores above 70 are kept unchanged and always earn three stars.
        if (_diem > 70)
        {
            // The raw score goes into the running sum used for the final average.
            diemTrungBinh = diemTrungBinh + _diem;
            if (ISpeakLoai1)
            {
                // A question's result is stored only once; the key is the question's id from
                // idCauHoi, and the value is built from the expected answer and the field diem.
                if (APIRequest.instance.upPoint.steps[gameId.ToString()].result.ContainsKey(Loaded[gameId.ToString()].idCauHoi[indexCauHoi].ToString()) == false)
                {
                    APIRequest.instance.upPoint.steps[gameId.ToString()].result.Add(Loaded[gameId.ToString()].idCauHoi[indexCauHoi].ToString(), APIRequest.instance.CreateInfoPerRound(Loaded[gameId.ToString()].listStringDapAnGameSpeech[indexCauHoi].ToString(), diem));
                }
            }
            else
            {
                if (APIRequest.instance.upPoint.steps[gameId.ToString()].result.ContainsKey(LoadedLoai2[gameId.ToString()].idCauHoi[indexCauHoi].ToString()) == false)
                {
                    APIRequest.instance.upPoint.steps[gameId.ToString()].result.Add(LoadedLoai2[gameId.ToString()].idCauHoi[indexCauHoi].ToString(), APIRequest.instance.CreateInfoPerRound(LoadedLoai2[gameId.ToString()].listStringDapAnGameSpeech[indexCauHoi][0], diem));
                }
            }

            checkDiemDuoi30 = 0;
            // Moving the index here, before the effect, means PlayGame started by aniParticleStar
            // shows the next question, and playAniWaiting and the data lookups follow it.
            indexCauHoi++;
            if (ISpeakLoai1)
            {
                // Equality with the number of questions marks the last question, which sends the
                // game to NextStep instead of PlayGame.
                if (indexCauHoi == Loaded[gameId.ToString()].audioQuesGameSpeech.Length)
                {
                    Debug.Log("Game Overrrrrrrrrrrrrrrrrrrrrrrrrrrrrrrr");
                    Debug.Log("Diem trung binh game Ispeak: " + diemTrungBinh / tongCauHoi);
                    // The average is integer division over all questions: recorded scores of 90,
                    // 65 and 0 across 3 questions give 155/3 = 51.
                    APIRequest.instance.upPoint.steps[gameId.ToString()].point = diemTrungBinh / tongCauHoi;
                    // Only an exact 100 (an exact or sound-alike "right" match) adds the badge; a
                    // letter match replaced by 90–100 gets it only when the random value was 100.
                    if (_diem == 100)
                    {
                        effectStar(3, true, true);
                    }
                    else
                    {
                        effectStar(3, true, false);
                    }
                }
                else
                {
                    if (_diem == 100)
                    {
                        effectStar(3, false, true);
                    }
                    else
                    {
                        effectStar(3, false, false);
                    }
                }
            }
            else
            {
                if (indexCauHoi == LoadedLoai2[gameId.ToString()].audioQuesGameSpeech.Length)
                {
                    Debug.Log("Game Overrrrrrrrrrrrrrrrrrrrrrrrrrrrrrrr");
                    Debug.Log("Diem trung binh game Ispeak: " + diemTrungBinh / tongCauHoi);
                    APIRequest.instance.upPoint.steps[gameId.ToString()].point = diemTrungBinh / tongCauHoi;
                    if (_diem == 100)
                    {
                        effectStar(3, true, true);
                    }
                    else
                    {
                        effectStar(3, true, false);
                    }
                }
                else
                {
                    if (_diem == 100)
                    {
                        effectStar(3, false, true);
                    }
                    else
                    {
                        effectStar(3, false, false);
                    }
                }   
            }
        }
        else if (_diem > 50 && _diem <= 70)
        {
            // A middling score ends the low-score streak and is lifted before being stored.
            checkDiemDuoi30 = 0;
            // Unity's integer Random.Range excludes its upper bound, so the bonus is 1 to 10: a
            // raw 65 becomes 66–75.
            int bonus = UnityEngine.Random.RandomRange(1, 11);
            diem = _diem + bonus;
            diemTrungBinh += diem;
            if (ISpeakLoai1)
            {
                if (APIRequest.instance.upPoint.steps[gameId.ToString()].result.ContainsKey(Loaded[gameId.ToString()].idCauHoi[indexCauHoi].ToString()) == false)
                {
                    APIRequest.instance.upPoint.steps[gameId.ToString()].result.Add(Loaded[gameId.ToString()].idCauHoi[indexCauHoi].ToString(), APIRequest.instance.CreateInfoPerRound(Loaded[gameId.ToString()].listStringDapAnGameSpeech[indexCauHoi].ToString(), diem));
                }
            }
            else
            {
                if (APIRequest.instance.upPoint.steps[gameId.ToString()].result.ContainsKey(LoadedLoai2[gameId.ToString()].idCauHoi[indexCauHoi].ToString()) == false)
                {
                    APIRequest.instance.upPoint.steps[gameId.ToString()].result.Add(LoadedLoai2[gameId.ToString()].idCauHoi[indexCauHoi].ToString(), APIRequest.instance.CreateInfoPerRound(LoadedLoai2[gameId.ToString()].listStringDapAnGameSpeech[indexCauHoi][0], diem));
                }
            }
            indexCauHoi++;
            if (ISpeakLoai1)
            {
                if (indexCauHoi == Loaded[gameId.ToString()].audioQuesGameSpeech.Length)
                {
                    Debug.Log("Game Overrrrrrrrrrrrrrrrrrrrrrrrrrrrrrrr");
                    Debug.Log("Diem trung binh game Ispeak: " + diemTrungBinh / tongCauHoi);
                    APIRequest.instance.upPoint.steps[gameId.ToString()].point = diemTrungBinh / tongCauHoi;
                    // The lifted score picks the stars: a raw 65 raised to 72 gets three stars,
                    // raised to 68 gets two.
                    if (diem > 70)
                    {
                        effectStar(3, true, false);
                    }
                    else
                    {
                        effectStar(2, true, false);
                    }
                }
                else
                {
                    if (diem > 70)
                    {
                        effectStar(3, false, false);
                    }
                    else
                    {
                        effectStar(2, false, false);
                    }
                }
            }
            else
            {
                if (indexCauHoi == LoadedLoai2[gameId.ToString()].audioQuesGameSpeech.Length)
                {
                    Debug.Log("Game Overrrrrrrrrrrrrrrrrrrrrrrrrrrrrrrr");
                    Debug.Log("Diem trung binh game Ispeak: " + diemTrungBinh / tongCauHoi);
                    APIRequest.instance.upPoint.steps[gameId.ToString()].point = diemTrungBinh / tongCauHoi;
                    if (diem > 70)
                    {
                        effectStar(3, true, false);
                    }
                    else
                    {
                        effectStar(2, true, false);
                    }
                }
                else
                {
                    if (diem > 70)
                    {
                        effectStar(3, false, false);
                    }
                    else
                    {
                        effectStar(2, false, false);
                    }
                }
            }
        }
        else if (_diem > 30 && _diem <= 50)
        {
            checkDiemDuoi30 = 0;
            // The bonus is 10 to 20, so a raw 40 is stored as 50–60 and always gets two stars.
            int bonus = UnityEngine.Random.RandomRange(10, 21);
            diem = _diem + bonus;
            diemTrungBinh += diem;
            if (ISpeakLoai1)
            {
                if (APIRequest.instance.upPoint.steps[gameId.ToString()].result.ContainsKey(Loaded[gameId.ToString()].idCauHoi[indexCauHoi].ToString()) == false)
                {
                    APIRequest.instance.upPoint.steps[gameId.ToString()].result.Add(Loaded[gameId.ToString()].idCauHoi[indexCauHoi].ToString(), APIRequest.instance.CreateInfoPerRound(Loaded[gameId.ToString()].listStringDapAnGameSpeech[indexCauHoi].ToString(), diem));
                }
            }
            else
            {
                if (APIRequest.instance.upPoint.steps[gameId.ToString()].result.ContainsKey(LoadedLoai2[gameId.ToString()].idCauHoi[indexCauHoi].ToString()) == false)
                {
                    APIRequest.instance.upPoint.steps[gameId.ToString()].result.Add(LoadedLoai2[gameId.ToString()].idCauHoi[indexCauHoi].ToString(), APIRequest.instance.CreateInfoPerRound(LoadedLoai2[gameId.ToString()].listStringDapAnGameSpeech[indexCauHoi][0], diem));
                }
            }
            indexCauHoi++;
            if (ISpeakLoai1)
            {
                if (indexCauHoi == Loaded[gameId.ToString()].audioQuesGameSpeech.Length)
                {
                    Debug.Log("Game Overrrrrrrrrrrrrrrrrrrrrrrrrrrrrrrr");
                    Debug.Log("Diem trung binh game Ispeak: " + diemTrungBinh / tongCauHoi);
                    APIRequest.instance.upPoint.steps[gameId.ToString()].point = diemTrungBinh / tongCauHoi;
                    effectStar(2, true, false);
                }
                else
                {
                    effectStar(2, false, false);
                }
            }
            else
            {
                if (indexCauHoi == LoadedLoai2[gameId.ToString()].audioQuesGameSpeech.Length)
                {
                    Debug.Log("Game Overrrrrrrrrrrrrrrrrrrrrrrrrrrrrrrr");
                    Debug.Log("Diem trung binh game Ispeak: " + diemTrungBinh / tongCauHoi);
                    APIRequest.instance.upPoint.steps[gameId.ToString()].point = diemTrungBinh / tongCauHoi;
                    effectStar(2, true, false);
                }
                else
                {
                    effectStar(2, false, false);
                }
            }
        }
        else if (_diem <= 30)
        {
            // A low score is not recorded at once; the first one sends the child back to the same
            // question with a prompt.
            checkDiemDuoi30++;
            // Only the second low score in a row advances; any higher score in between resets the
            // count to 0.
            if (checkDiemDuoi30 == 2)
            {
                checkDiemDuoi30 = 0;
                // This checks the field diem, the score of the pass that called tangDiem; type 2
                // callers set it to the best score first.
                if (diem == 0)
                {
                    if (ISpeakLoai1)
                    {
                        if (APIRequest.instance.upPoint.steps[gameId.ToString()].result.ContainsKey(Loaded[gameId.ToString()].idCauHoi[indexCauHoi].ToString()) == false)
                        {
                            APIRequest.instance.upPoint.steps[gameId.ToString()].result.Add(Loaded[gameId.ToString()].idCauHoi[indexCauHoi].ToString(), APIRequest.instance.CreateInfoPerRound(Loaded[gameId.ToString()].listStringDapAnGameSpeech[indexCauHoi].ToString(), diem));
                        }
                    }
                    else
                    {
                        if (APIRequest.instance.upPoint.steps[gameId.ToString()].result.ContainsKey(LoadedLoai2[gameId.ToString()].idCauHoi[indexCauHoi].ToString()) == false)
                        {
                            APIRequest.instance.upPoint.steps[gameId.ToString()].result.Add(LoadedLoai2[gameId.ToString()].idCauHoi[indexCauHoi].ToString(), APIRequest.instance.CreateInfoPerRound(LoadedLoai2[gameId.ToString()].listStringDapAnGameSpeech[indexCauHoi][0], diem));
                        }
                    }
                    
                    indexCauHoi++;
                    if (ISpeakLoai1)
                    {
                        if (indexCauHoi == Loaded[gameId.ToString()].audioQuesGameSpeech.Length)
                        {
                            Debug.Log("Game Overrrrrrrrrrrrrrrrrrrrrrrrrrrrrrrr");
                            Debug.Log("Diem trung binh game Ispeak: " + diemTrungBinh / tongCauHoi);
                            APIRequest.instance.upPoint.steps[gameId.ToString()].point = diemTrungBinh / tongCauHoi;
                            effectStar(0, true, false);
                        }
                        else
                        {
                            effectStar(0, false, false);
                        }
                    }
                    else
                    {
                        if (indexCauHoi == LoadedLoai2[gameId.ToString()].audioQuesGameSpeech.Length)
                        {
                            Debug.Log("Game Overrrrrrrrrrrrrrrrrrrrrrrrrrrrrrrr");
                            Debug.Log("Diem trung binh game Ispeak: " + diemTrungBinh / tongCauHoi);
                            APIRequest.instance.upPoint.steps[gameId.ToString()].point = diemTrungBinh / tongCauHoi;
                            effectStar(0, true, false);
                        }
                        else
                        {
                            effectStar(0, false, false);
                        }
                    }
                }
                else
                {
                    // A second low score that was not zero is replaced by a random 30 to 50 and
                    // added to the average.
                    diem = UnityEngine.Random.RandomRange(30, 51);
                    diemTrungBinh += diem;
                    if (ISpeakLoai1)
                    {
                        if (APIRequest.instance.upPoint.steps[gameId.ToString()].result.ContainsKey(Loaded[gameId.ToString()].idCauHoi[indexCauHoi].ToString()) == false)
                        {
                            APIRequest.instance.upPoint.steps[gameId.ToString()].result.Add(Loaded[gameId.ToString()].idCauHoi[indexCauHoi].ToString(), APIRequest.instance.CreateInfoPerRound(Loaded[gameId.ToString()].listStringDapAnGameSpeech[indexCauHoi].ToString(), diem));
                        }
                    }
                    else
                    {
                        if (APIRequest.instance.upPoint.steps[gameId.ToString()].result.ContainsKey(LoadedLoai2[gameId.ToString()].idCauHoi[indexCauHoi].ToString()) == false)
                        {
                            APIRequest.instance.upPoint.steps[gameId.ToString()].result.Add(LoadedLoai2[gameId.ToString()].idCauHoi[indexCauHoi].ToString(), APIRequest.instance.CreateInfoPerRound(LoadedLoai2[gameId.ToString()].listStringDapAnGameSpeech[indexCauHoi][0], diem));
                        }
                    }
                    indexCauHoi++;
                    if (ISpeakLoai1)
                    {
                        if (indexCauHoi == Loaded[gameId.ToString()].audioQuesGameSpeech.Length)
                        {
                            Debug.Log("Game Overrrrrrrrrrrrrrrrrrrrrrrrrrrrrrrr");
                            Debug.Log("Diem trung binh game Ispeak: " + diemTrungBinh / tongCauHoi);
                            APIRequest.instance.upPoint.steps[gameId.ToString()].point = diemTrungBinh / tongCauHoi;
                            effectStar(1, true, false);
                        }
                        else
                        {
                            effectStar(1, false, false);
                        }
                    }
                    else
                    {
                        if (indexCauHoi == LoadedLoai2[gameId.ToString()].audioQuesGameSpeech.Length)
                        {
                            Debug.Log("Game Overrrrrrrrrrrrrrrrrrrrrrrrrrrrrrrr");
                            Debug.Log("Diem trung binh game Ispeak: " + diemTrungBinh / tongCauHoi);
                            APIRequest.instance.upPoint.steps[gameId.ToString()].point = diemTrungBinh / tongCauHoi;
                            effectStar(1, true, false);
                        }
                        else
                        {
                            effectStar(1, false, false);
                        }
                    }
                }
            }
            else
            {
                Debug.Log("Duoi 30d");
                // Retry: the same index with the retry flag, so the "read louder" clip plays and
                // the question audio repeats without the two-second pause.
                StartCoroutine(PlayGame(indexCauHoi, true));
            }
        }
    }

    /// <summary>
    /// Gives the last result's sound and effect two seconds, then hands control to whichever loader
    /// started the game.
    /// </summary>
    IEnumerator delayGameOver()
    {
        yield return new WaitForSeconds(2f);
        
        if (FromHome) PrepareSource.instance.NextStep();
        else LoadSingleGame.instance.NextStep();
    }

    /// <summary>
    /// Listening rings: each of Voice's first three children starts fully transparent at scale 1
    /// and loops forever shrinking to 0.5 while fading in to 0.35 alpha, started 0, 1 and 3 seconds
    /// apart. ChamDiemLuon and recordAudio kill these loops.
    /// </summary>
    IEnumerator animationThu()
    {
        //=======================animation voice
        Voice.transform.GetChild(2).GetComponent<UnityEngine.UI.ProceduralImage.ProceduralImage>().DOFade(0, 0);
        Voice.transform.GetChild(1).GetComponent<UnityEngine.UI.ProceduralImage.ProceduralImage>().DOFade(0, 0);
        Voice.transform.GetChild(0).GetComponent<UnityEngine.UI.ProceduralImage.ProceduralImage>().DOFade(0, 0);

        Voice.transform.GetChild(2).gameObject.SetActive(true);
        Voice.transform.GetChild(1).gameObject.SetActive(true);
        Voice.transform.GetChild(0).gameObject.SetActive(true);

        Voice.transform.GetChild(2).localScale = new Vector3(1f, 1f, 1f);
        Voice.transform.GetChild(1).localScale = new Vector3(1f, 1f, 1f);
        Voice.transform.GetChild(0).localScale = new Vector3(1f, 1f, 1f);

        Voice.transform.GetChild(2).DOScale(new Vector3(0.5f, 0.5f, 0.5f), 3f).SetEase(Ease.Linear).SetLoops(-1);
        Voice.transform.GetChild(2).GetComponent<UnityEngine.UI.ProceduralImage.ProceduralImage>().DOFade(0.35f, 3f).SetEase(Ease.Linear).SetLoops(-1);
        yield return new WaitForSeconds(1f);
        Voice.transform.GetChild(1).DOScale(new Vector3(0.5f, 0.5f, 0.5f), 3f).SetEase(Ease.Linear).SetLoops(-1);
        Voice.transform.GetChild(1).GetComponent<UnityEngine.UI.ProceduralImage.ProceduralImage>().DOFade(0.35f, 3f).SetEase(Ease.Linear).SetLoops(-1);
        yield return new WaitForSeconds(2f);
        Voice.transform.GetChild(0).DOScale(new Vector3(0.5f, 0.5f, 0.5f), 3f).SetEase(Ease.Linear).SetLoops(-1);
        Voice.transform.GetChild(0).GetComponent<UnityEngine.UI.ProceduralImage.ProceduralImage>().DOFade(0.35f, 3f).SetEase(Ease.Linear).SetLoops(-1);
    }

    /// <summary>
    /// Callback for a final transcript; it overwrites finalresultttt without checking isPlaying,
    /// unlike HandleDetectionResult.
    /// </summary>
    public void OnFinalResult(string result)
    {
        finalresultttt = result;
    }

    /// <summary>
    /// Three dots under Voice's status child bob 10 units above their first dot's height and fade
    /// to 0.1 alpha, yoyo looping forever, started 0.2 s apart to form a wave.
    /// </summary>
    IEnumerator AnimationDot()
    {
        var dotY = Voice.transform.GetChild(3).GetChild(3).GetChild(0).localPosition.y;
        Voice.transform.GetChild(3).GetChild(3).GetChild(0).DOLocalMoveY(dotY + 10, 0.5f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
        Voice.transform.GetChild(3).GetChild(3).GetChild(0).GetComponent<UnityEngine.UI.ProceduralImage.ProceduralImage>().DOFade(0.1f, 0.5f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
        yield return new WaitForSeconds(0.2f);
        Voice.transform.GetChild(3).GetChild(3).GetChild(1).DOLocalMoveY(dotY + 10, 0.5f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
        Voice.transform.GetChild(3).GetChild(3).GetChild(1).GetComponent<UnityEngine.UI.ProceduralImage.ProceduralImage>().DOFade(0.1f, 0.5f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
        yield return new WaitForSeconds(0.2f);
        Voice.transform.GetChild(3).GetChild(3).GetChild(2).DOLocalMoveY(dotY + 10, 0.5f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
        Voice.transform.GetChild(3).GetChild(3).GetChild(2).GetComponent<UnityEngine.UI.ProceduralImage.ProceduralImage>().DOFade(0.1f, 0.5f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
    }

    /// <summary>
    /// The reverse of animationThu: the rings start at scale 0.5 and 0.35 alpha and loop growing to
    /// 1 while fading out, with the same stagger.
    /// </summary>
    IEnumerator AnimationBGPhat()
    {
        //=======================animation voice
        Voice.transform.GetChild(2).GetComponent<UnityEngine.UI.ProceduralImage.ProceduralImage>().DOFade(0.35f, 0);
        Voice.transform.GetChild(1).GetComponent<UnityEngine.UI.ProceduralImage.ProceduralImage>().DOFade(0.35f, 0);
        Voice.transform.GetChild(0).GetComponent<UnityEngine.UI.ProceduralImage.ProceduralImage>().DOFade(0.35f, 0);

        Voice.transform.GetChild(2).gameObject.SetActive(true);
        Voice.transform.GetChild(1).gameObject.SetActive(true);
        Voice.transform.GetChild(0).gameObject.SetActive(true);

        Voice.transform.GetChild(2).localScale = new Vector3(0.5f, 0.5f, 0.5f);
        Voice.transform.GetChild(1).localScale = new Vector3(0.5f, 0.5f, 0.5f);
        Voice.transform.GetChild(0).localScale = new Vector3(0.5f, 0.5f, 0.5f);

        Voice.transform.GetChild(2).DOScale(new Vector3(1f, 1f, 1f), 3f).SetEase(Ease.Linear).SetLoops(-1);
        Voice.transform.GetChild(2).GetComponent<UnityEngine.UI.ProceduralImage.ProceduralImage>().DOFade(0f, 3f).SetEase(Ease.Linear).SetLoops(-1);
        yield return new WaitForSeconds(1f);
        Voice.transform.GetChild(1).DOScale(new Vector3(1f, 1f, 1f), 3f).SetEase(Ease.Linear).SetLoops(-1);
        Voice.transform.GetChild(1).GetComponent<UnityEngine.UI.ProceduralImage.ProceduralImage>().DOFade(0f, 3f).SetEase(Ease.Linear).SetLoops(-1);
        yield return new WaitForSeconds(2f);
        Voice.transform.GetChild(0).DOScale(new Vector3(1f, 1f, 1f), 3f).SetEase(Ease.Linear).SetLoops(-1);
        Voice.transform.GetChild(0).GetComponent<UnityEngine.UI.ProceduralImage.ProceduralImage>().DOFade(0f, 3f).SetEase(Ease.Linear).SetLoops(-1);
    }

    /// <summary>
    /// Seven bars of the status display loop their y scale down to 0.2 and back, started 0.4 s
    /// apart, so the whole wave is running after 2.4 s.
    /// </summary>
    IEnumerator AnimationWave()
    {
        Voice.transform.GetChild(3).GetChild(4).GetChild(0).DOScaleY(0.2f, 0.9f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
        yield return new WaitForSeconds(0.4f);
        Voice.transform.GetChild(3).GetChild(4).GetChild(1).DOScaleY(0.2f, 0.9f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
        yield return new WaitForSeconds(0.4f);
        Voice.transform.GetChild(3).GetChild(4).GetChild(2).DOScaleY(0.2f, 0.9f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
        yield return new WaitForSeconds(0.4f);
        Voice.transform.GetChild(3).GetChild(4).GetChild(3).DOScaleY(0.2f, 0.9f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
        yield return new WaitForSeconds(0.4f);
        Voice.transform.GetChild(3).GetChild(4).GetChild(4).DOScaleY(0.2f, 0.9f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
        yield return new WaitForSeconds(0.4f);
        Voice.transform.GetChild(3).GetChild(4).GetChild(5).DOScaleY(0.2f, 0.9f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
        yield return new WaitForSeconds(0.4f);
        Voice.transform.GetChild(3).GetChild(4).GetChild(6).DOScaleY(0.2f, 0.9f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
    }

    /// <summary>
    /// A thin wrapper over string.Replace: every occurrence of find is replaced, and the input
    /// string is not changed.
    /// </summary>
    public string replaceAll(string str, string find, string replace)
    {
        return str.Replace(find, replace);
    }

    #region Spine

    /// <summary>
    /// Replaces the previous question's characters with those whose id equals round, the 1-based
    /// question number. Each gets its idle animation looping, the scale from that entry and, if
    /// set, a two-second move to its target.
    /// </summary>
    void InstantiateCharacter(int round)
    {
        // Destroying and then replacing the list keeps listCharacter in the same order as the
        // matching data entries, which playAniWaiting relies on.
        foreach (var item in listCharacter)
        {
            Destroy(item);
        }
        listCharacter = new List<GameObject>();

        foreach (DataCharacter item in listDataCharacterGameSpeech)
        {
            if (item.id == round)
            {
                // The prefab is looked up by character name through PrepareSource.instance and
                // placed at the data position with z set to -1.
                var character = Instantiate(PrepareSource.instance.SwitchCharacter(item.name), this.transform);
                character.transform.localPosition = new Vector3(item.localPos.x, item.localPos.y, -1);
                listCharacter.Add(character);

                for (int j = 0; j < item.listAnimation.Count; j++)
                {
                    // Every "idle" entry is applied in turn, so if there are several, the last one
                    // decides the animation and scale.
                    if (item.listAnimation[j].status == "idle")
                    {
                        character.GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, item.listAnimation[j].action, true);
                        character.transform.localScale = Vector3.one * item.listAnimation[j].scale;
                        // A target of (9999, 9999, 9999) leaves the character where it was
                        // spawned; any other value moves it there over two seconds.
                        if (item.listAnimation[j].targetPos != new Vector3(9999, 9999, 9999))
                        {
                            character.transform.DOLocalMove(item.listAnimation[j].targetPos, 2);
                        }
                    }
                    
                }
            }
        }
    }

    /// <summary>
    /// Starts a waiting-animation sequence for each character of the current question, once the
    /// question audio has played.
    /// </summary>
    public void playAniWaiting()
    {
        var index = 0;
        foreach (DataCharacter item in listDataCharacterGameSpeech)
        {
            // index counts only the matching entries, in the same order InstantiateCharacter
            // spawned them, so listCharacter[index] is the object made from this entry.
            if (item.id == indexCauHoi + 1)
            {
                cortinWaiting = StartCoroutine(_playAniWaiting(item, index));
                index++;
            }
        }
    }

    /// <summary>
    /// Plays the entry's "waiting" animations one after another, each once, applying its scale and
    /// optional move; entries with other statuses are skipped.
    /// </summary>
    IEnumerator _playAniWaiting(DataCharacter item, int index)
    {
        for (int j = 0; j < item.listAnimation.Count; j++)
        {
            if (item.listAnimation[j].status == "waiting")
            {
                // Track 0 is replaced without looping, and its track entry is kept so the
                // coroutine can wait for it to finish.
                var trackEntry = listCharacter[index].GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, item.listAnimation[j].action, false);
                listCharacter[index].transform.localScale = Vector3.one * item.listAnimation[j].scale;
                if (item.listAnimation[j].targetPos != new Vector3(9999, 9999, 9999))
                {
                    listCharacter[index].transform.DOLocalMove(item.listAnimation[j].targetPos, 2);
                }
                // Waiting for the Spine track to complete keeps the next waiting animation from
                // cutting this one short.
                yield return new WaitForSpineAnimationComplete(trackEntry);
            }
        }
    }
    #endregion Spine

    /// <summary>
    /// Waits one second, then looks up a top-level window by its exact title and calls ShowWindow
    /// on it twice with two different show commands.
    /// </summary>
    private IEnumerator delayChorme()
    {
        yield return new WaitForSeconds(1f);
        System.IntPtr _chromeWindow = FindWindow(null, "Jalnenix");
        ShowWindow(_chromeWindow, 2);
        ShowWindow(_chromeWindow, 3);
    }

    /// <summary>
    /// Obtains the speech-detection plugin, waits a frame at a time until it reports it is
    /// available, then sets US English and registers HandleDetectionResult. If no plugin instance
    /// exists, it logs an error and no transcripts will arrive through this path.
    /// </summary>
    IEnumerator InitSpeech()
    {
        if (_mSpeechDetectionPlugin == null)
        {
            _mSpeechDetectionPlugin = UnityWebGLSpeechDetection.ProxySpeechDetectionPlugin.GetInstance();
        }


        if (_mSpeechDetectionPlugin == null)
        {
            Debug.LogError("WebGL Speech khong duoc set");
            yield break;
        }


        // Polling once per frame with no timeout: if the plugin never becomes available, the
        // handler is never registered.
        while (!_mSpeechDetectionPlugin.IsAvailable())
            yield return null;




        // SPEECH DE TAM
        _mSpeechDetectionPlugin.SetLanguage("en-US");
        // From here every detection event reaches HandleDetectionResult, which only stores text
        // while isPlaying is true.
        _mSpeechDetectionPlugin.AddListenerOnDetectionResult(HandleDetectionResult);
        Debug.Log("set speech DONE");
    }

    /// <summary>
    /// Copies transcripts from a detection event into finalresultttt while a question is active.
    /// Within one event each non-empty alternative overwrites the previous one, so the last
    /// alternative wins.
    /// </summary>
    bool HandleDetectionResult(UnityWebGLSpeechDetection.DetectionResult detectionResult)
    {
        if (detectionResult == null)
        {
            return false;
        }


        if (detectionResult.results == null)
        {
            return false;
        }


        foreach (var speechRecognitionResult in detectionResult.results)
        {
            if (speechRecognitionResult.alternatives != null)
            {
                foreach (var alternative in speechRecognitionResult.alternatives)
                {
                    if (!string.IsNullOrEmpty(alternative.transcript))
                    {
                        Debug.Log("LAN: " + alternative.transcript);
                        // Transcripts that arrive after a final result, or before PlayGame opens
                        // the gate, are only logged.
                        if (isPlaying)
                        {
                            // A final result closes the gate, so it stays the answer even if more
                            // interim results follow.
                            if (speechRecognitionResult.isFinal)
                            {
                                finalresultttt = alternative.transcript;
                                Debug.Log("finalresultttt" + alternative.transcript);
                                isPlaying = false;
                            }
                            else
                            {
                                finalresultttt = alternative.transcript;
                            }
                        }
                    }
                }
            }
        }


        // Returns false on every path, whatever was found.
        return false;
    }
}
