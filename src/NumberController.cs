/*
 * Runs one letter-tracing game whose data comes from the loader that prepared it. Start shows a
 * background image or video, builds per-round character data, and maps the first answer letter to
 * a word prefab index. Each round, loadGame spawns that prefab with the round's sprite and
 * characters, then PlayGame resets the stroke counters and starts a two-phase 15 second countdown.
 * CheckPointDone counts finished strokes; after the last one NextRoundAndGameOver records the
 * round and loads the next one or finishes the step. A timeout records a score of 0 the same way.
 * These methods share roundHienTai, Diem, netCurrent and tweenTime.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using DG.Tweening;
using UnityEngine.Video;
using Spine;

public class NumberController : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so when several instances exist the one that woke last is the one held.
    /// </summary>
    public static NumberController instance;

    /// <summary>
    /// Shows either the entry's background texture or the video render texture.
    /// </summary>
    public RawImage AnhNenOrVideo;
    public RenderTexture videoRenderTexture;

    /// <summary>
    /// Cleared on every load and every finished stroke.
    /// </summary>
    public bool boolDragCheck; //quadra thi ko cho keo
    public List<GameObject> listObjectWordPrefab;
    public Text Round; //vongchoi
    public GameObject Progress; //thoi gian dem nguoc
    public GameObject word;
    /// <summary>
    /// Index of the active stroke within each stroke group of the word; reset to 0 at round start.
    /// </summary>
    public int netCurrent;//net hien tai cua chu
    public int dem;
    public bool enterCollider;
    public bool checkEnterPointFist; //checkpoint
    public bool pointCheckDone;
    /// <summary>
    /// Set to -1 at round start and, after each stroke, to the last child index of the drawn-line
    /// container.
    /// </summary>
    public int IndexXoaLine;
    public int gameId;
    public List<GameObject> listCharacter = new List<GameObject>();
    public List<DataCharacter> listDataCharacterGameVietChu = new List<DataCharacter>();
    /// <summary>
    /// Reset to 100 on each load and set to 0 when the countdown runs out; it becomes the per-round
    /// and final score.
    /// </summary>
    public int Diem = 100;

    [Header("Prefab")]
    public GameObject DotPrefab;
    /// <summary>
    /// Strokes finished in the current word, compared against the child count of the word's second
    /// child.
    /// </summary>
    int HoanThanhXongNet;
    /// <summary>
    /// First answer text of the entry; it picks the prefab and labels every round's result.
    /// </summary>
    string chuPrefab;

    public int roundHienTai;
    /// <summary>
    /// The same prefab index is reloaded for every round.
    /// </summary>
    private int indexChuPrefab;

    /// <summary>
    /// When several characters match a round, only the last started waiting coroutine is kept here.
    /// </summary>
    Coroutine cortinWaiting;

    /// <summary>
    /// The data comes from the loader that prepared the game: PrepareSource in Home,
    /// LoadSingleGame in GamePlay.
    /// </summary>
    private static bool FromHome { get { return PrepareSource.instance != null; } }
    /// <summary>
    /// Entries are looked up by gameId as a string, so a gameId with no entry throws
    /// KeyNotFoundException at the first lookup.
    /// </summary>
    private static Dictionary<string, GameVietChu> Loaded { get { return FromHome ? PrepareSource.instance.listGameVietChu : LoadSingleGame.instance.listGameVietChu; } }

    private void OnEnable()
    {
        // Runs on every enable, before Start on the first one, and advances the Home loader's game
        // counter only.
        if (FromHome) PrepareSource.instance.indexCurrentGameVietChu++;
    }
    private void Awake()
    {
        instance = this;
    }
    void Start()
    {
        // A non-null background texture means a still image; otherwise the video at pathVideo
        // plays into the render texture.
        if (Loaded[gameId.ToString()].BGGameVietChu != null)
        {
            AnhNenOrVideo.texture = Loaded[gameId.ToString()].BGGameVietChu;
        }
        else
        {
            AnhNenOrVideo.texture = videoRenderTexture;
            AnhNenOrVideo.gameObject.GetComponent<VideoPlayer>().url = Loaded[gameId.ToString()].pathVideo;
            AnhNenOrVideo.gameObject.GetComponent<VideoPlayer>().Play();
        }

        // Character data is built before the letter switch, as loadGame spawns the first round's
        // characters from it.
        for (int i = 0; i < Loaded[gameId.ToString()].idCharacter.Count; i++)
        {
            // The character lists are parallel and read by index i, so each must hold at least
            // idCharacter.Count entries.
            DataCharacter dataCharacter = new DataCharacter();
            dataCharacter.id = Loaded[gameId.ToString()].idCharacter[i];
            dataCharacter.name = Loaded[gameId.ToString()].nameCharacter[i];
            dataCharacter.localPos = Loaded[gameId.ToString()].localPosCharacter[i];
            // The inner lists per character are parallel as well and are read up to
            // nameStatus[i].Count.
            for (int j = 0; j < Loaded[gameId.ToString()].nameStatus[i].Count; j++)
            {
                animationCharacter animation = new animationCharacter();
                animation.status = Loaded[gameId.ToString()].nameStatus[i][j];
                animation.action = Loaded[gameId.ToString()].nameAction[i][j];
                animation.scale = Loaded[gameId.ToString()].scale[i][j];
                animation.targetPos = Loaded[gameId.ToString()].targetPos[i][j];
                dataCharacter.listAnimation.Add(animation);
            }
            listDataCharacterGameVietChu.Add(dataCharacter);
        }

        // Only the first answer text is read, so all rounds trace the same letter.
        chuPrefab = Loaded[gameId.ToString()].textAns[0];

        // The case maps each letter to its index in listObjectWordPrefab, so that list must follow
        // this order: a, b, A, B take 0 to 3, c to n and p to z take pairs from 4 and 28 with
        // lowercase first (d gives 6, D gives 7), and o, O take 50 and 51. Any other text matches
        // no case, so no word is spawned and no countdown starts.
        switch (chuPrefab)
        {
            case "a":
                loadGame(0);
                indexChuPrefab = 0;
                break;
            case "b":
                loadGame(1);
                indexChuPrefab = 1;
                break;
            case "A":
                loadGame(2);
                indexChuPrefab =2;
                break;
            case "B":
                loadGame(3);
                indexChuPrefab = 3;
                break;
            case "c":
                loadGame(4);
                indexChuPrefab = 4;
                break;
            case "C":
                loadGame(5);
                indexChuPrefab = 5;
                break;
            case "d":
                loadGame(6);
                indexChuPrefab = 6;
                break;
            case "D":
                loadGame(7);
                indexChuPrefab = 7;
                break;
            case "e":
                loadGame(8);
                indexChuPrefab = 8;
                break;
            case "E":
                loadGame(9);
                indexChuPrefab = 9;
                break;
            case "f":
                loadGame(10);
                indexChuPrefab = 10;
                break;
            case "F":
                loadGame(11);
                indexChuPrefab = 11;
                break;
            case "g":
                loadGame(12);
                indexChuPrefab = 12;
                break;
            case "G":
                loadGame(13);
                indexChuPrefab = 13;
                break;
            case "h":
                loadGame(14);
                indexChuPrefab = 14;
                break;
            case "H":
                loadGame(15);
                indexChuPrefab = 15;
                break;
            case "i":
                loadGame(16);
                indexChuPrefab = 16;
                break;
            case "I":
                loadGame(17);
                indexChuPrefab = 17;
                break;
            case "j":
                loadGame(18);
                indexChuPrefab = 18;
                break;
            case "J":
                loadGame(19);
                indexChuPrefab = 19;
                break;
            case "k":
                loadGame(20);
                indexChuPrefab = 20;
                break;
            case "K":
                loadGame(21);
                indexChuPrefab = 21;
                break;
            case "l":
                loadGame(22);
                indexChuPrefab = 22;
                break;
            case "L":
                loadGame(23);
                indexChuPrefab = 23;
                break;
            case "m":
                loadGame(24);
                indexChuPrefab = 24;
                break;
            case "M":
                loadGame(25);
                indexChuPrefab = 25;
                break;
            case "n":
                loadGame(26);
                indexChuPrefab = 26;
                break;
            case "N":
                loadGame(27);
                indexChuPrefab = 27;
                break;
            case "p":
                loadGame(28);
                indexChuPrefab = 28;
                break;
            case "P":
                loadGame(29);
                indexChuPrefab = 29;
                break;
            case "q":
                loadGame(30);
                indexChuPrefab = 30;
                break;
            case "Q":
                loadGame(31);
                indexChuPrefab = 31;
                break;
            case "r":
                loadGame(32);
                indexChuPrefab = 32;
                break;
            case "R":
                loadGame(33);
                indexChuPrefab = 33;
                break;
            case "s":
                loadGame(34);
                indexChuPrefab = 34;
                break;
            case "S":
                loadGame(35);
                indexChuPrefab = 35;
                break;
            case "t":
                loadGame(36);
                indexChuPrefab = 36;
                break;
            case "T":
                loadGame(37);
                indexChuPrefab = 37;
                break;
            case "u":
                loadGame(38);
                indexChuPrefab = 38;
                break;
            case "U":
                loadGame(39);
                indexChuPrefab = 39;
                break;
            case "v":
                loadGame(40);
                indexChuPrefab = 40;
                break;
            case "V":
                loadGame(41);
                indexChuPrefab = 41;
                break;
            case "w":
                loadGame(42);
                indexChuPrefab = 42;
                break;
            case "W":
                loadGame(43);
                indexChuPrefab = 43;
                break;
            case "x":
                loadGame(44);
                indexChuPrefab = 44;
                break;
            case "X":
                loadGame(45);
                indexChuPrefab = 45;
                break;
            case "y":
                loadGame(46);
                indexChuPrefab = 46;
                break;
            case "Y":
                loadGame(47);
                indexChuPrefab = 47;
                break;
            case "z":
                loadGame(48);
                indexChuPrefab = 48;
                break;
            case "Z":
                loadGame(49);
                indexChuPrefab = 49;
                break;
            case "o":
                loadGame(50);
                indexChuPrefab = 50;
                break;
            case "O":
                loadGame(51);
                indexChuPrefab = 51;
                break;
        }
    }

    /// <summary>
    /// The word's first child holds the stroke arrows (its child 0) and the drawn lines (its child
    /// 1); children 1 to 3 are per-stroke groups switched in step with the arrows.
    /// </summary>
    public void CheckPointDone() //Mg moi net xong
    {
        boolDragCheck = false;

        // Taken before the lines are destroyed, so it points at the last line drawn for this
        // stroke.
        IndexXoaLine = word.transform.GetChild(0).GetChild(1).childCount - 1;

        pointCheckDone = false;

        HoanThanhXongNet++;

        // With 3 strokes, the first two calls switch stroke 0 to 1 and then 1 to 2; the third
        // makes the count 3 and takes the completion branch below. The arrow container needs at
        // least as many children as there are strokes.
        if (HoanThanhXongNet < (word.transform.GetChild(1)).transform.childCount)
        {
            word.transform.GetChild(0).GetChild(0).GetChild(netCurrent).gameObject.SetActive(false); //tat mui ten net hien tai

            word.transform.GetChild(0).GetChild(0).GetChild(netCurrent + 1).gameObject.SetActive(true); //bat mui ten net tiep theo

            (word.transform.GetChild(1).GetChild(netCurrent)).gameObject.SetActive(false);
            (word.transform.GetChild(1).GetChild(netCurrent + 1)).gameObject.SetActive(true);

            (word.transform.GetChild(2).GetChild(netCurrent)).gameObject.SetActive(false);
            (word.transform.GetChild(2).GetChild(netCurrent + 1)).gameObject.SetActive(true);

            (word.transform.GetChild(3).GetChild(netCurrent)).gameObject.SetActive(false);
            (word.transform.GetChild(3).GetChild(netCurrent + 1)).gameObject.SetActive(true);

            netCurrent++;
        }

        // Any later call pushes the count past the stroke total, so neither branch runs again for
        // this word.
        if (HoanThanhXongNet == (word.transform.GetChild(1)).transform.childCount)
        {
            // Incremented before the result is saved, so finishing round index 0 stores the result
            // under key "1".
            roundHienTai++;
            word.transform.GetChild(0).GetChild(0).GetChild(netCurrent).gameObject.SetActive(false); //tat mui ten net hien tai

            (word.transform.GetChild(1).GetChild(netCurrent)).gameObject.SetActive(false);

            (word.transform.GetChild(2).GetChild(netCurrent)).gameObject.SetActive(false);

            (word.transform.GetChild(3).GetChild(netCurrent)).gameObject.SetActive(false); //Đây là chữ và nét

            // Destroy is deferred to the end of the frame, so the children can be iterated while
            // they are destroyed.
            foreach (Transform t in word.transform.GetChild(0).GetChild(1)) //Đây là đường line
            {
                Destroy(t.gameObject);
            }

            // Tint then scale up and back, 0.3 s each: 0.9 s in all, matching the wait in
            // NextRoundAndGameOver.
            Sequence sCorrect = DOTween.Sequence();
            sCorrect.Append(word.transform.GetChild(0).GetComponent<UnityEngine.UI.Image>().DOColor(new UnityEngine.Color(0f, 192f / 255f, 219f / 255f, 1f), 0.3f));
            sCorrect.Append(word.transform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.3f));
            sCorrect.Append(word.transform.DOScale(new Vector3(1f, 1f, 1f), 0.3f));

            Debug.Log("Diem Game 6: " + Diem);

            // Killing the countdown keeps its completion callback from advancing the round a
            // second time; only slot 0 is checked, and in the second phase it holds the second
            // phase's tween.
            if (tweenTime[0].IsPlaying())
            {
                tweenTime[0].Kill();
                tweenTime[1].Kill();
            }
            StartCoroutine(NextRoundAndGameOver());
        }
    }
    /// <summary>
    /// Waits out the 0.9 s success animation, then records the round and loads the next word, or
    /// writes the final point and calls NextStep on whichever loader prepared the game.
    /// </summary>
    IEnumerator NextRoundAndGameOver()
    {
        yield return new WaitForSeconds(0.9f);

        // The result is added only when the key is absent, because Dictionary.Add throws on a
        // duplicate key.
        if (roundHienTai < Loaded[gameId.ToString()].itemGameVietChu.Length)
        {
            if (!APIRequest.instance.upPoint.steps[gameId.ToString()].result.ContainsKey(roundHienTai.ToString()))
            {
                APIRequest.instance.upPoint.steps[gameId.ToString()].result.Add(roundHienTai.ToString(), APIRequest.instance.CreateInfoPerRound(chuPrefab, Diem));
            }
            loadGame(indexChuPrefab);
        }
        else
        {
            if (!APIRequest.instance.upPoint.steps[gameId.ToString()].result.ContainsKey(roundHienTai.ToString()))
            {
                APIRequest.instance.upPoint.steps[gameId.ToString()].result.Add(roundHienTai.ToString(), APIRequest.instance.CreateInfoPerRound(chuPrefab, Diem));
            }
            // The step's point is the score of the last round only.
            APIRequest.instance.upPoint.steps[gameId.ToString()].point = Diem;
            if (FromHome) PrepareSource.instance.NextStep();
            else LoadSingleGame.instance.NextStep();
            Debug.Log("DONE GAME VIET CHU");
        }
    }

    /// <summary>
    /// Diem is reset first, so a score set in the previous round does not carry over.
    /// </summary>
    void loadGame(int indexWord)
    {
        Diem = 100;
        boolDragCheck = false;

        if (word != null)
        {
            // The old word is destroyed at the end of the frame, while the new one is created
            // right away.
            Destroy(word);
        }

        word = Instantiate(listObjectWordPrefab[indexWord], transform);
        // Placed second among its siblings, so child 0, which hosts the characters, keeps index 0
        // and the word draws above it.
        word.transform.SetSiblingIndex(1);
        // Every piece in every stroke group gets the current round's sprite, so each piece needs
        // an Image component.
        for (int i = 0; i < word.transform.GetChild(1).childCount; i++)
        {
            foreach (Transform piece in word.transform.GetChild(1).GetChild(i))
            {
                piece.GetComponent<UnityEngine.UI.Image>().sprite = Loaded[gameId.ToString()].itemGameVietChu[roundHienTai];
            }
        }

        // Character ids count rounds from 1, so round index 0 spawns the characters with id 1.
        InstantiateCharacter(roundHienTai + 1);

        StartCoroutine(PlayGame());
    }

    /// <summary>
    /// Resets the per-round counters, shows the round label, plays the question and starts a
    /// countdown in two 15 s phases that ends in a timeout after 30 s.
    /// </summary>
    IEnumerator PlayGame()
    {
        netCurrent = 0;
        IndexXoaLine = -1;
        HoanThanhXongNet = 0;

        Progress.transform.GetChild(0).GetComponent<Slider>().value = 1f;
        Progress.transform.GetChild(1).GetComponent<Slider>().value = 1f;


        // With round index 0 of 5 rounds the label reads "1/5".
        Round.text = (roundHienTai + 1).ToString() + "/" + Loaded[gameId.ToString()].itemGameVietChu.Length;


        // The answer clip is only placed on fxSource, while the question clip is played now.
        SoundManager.instance.fxSource.clip = Loaded[gameId.ToString()].audioAnswerGameVietChu[roundHienTai];
        SoundManager.instance.PlayClip(Loaded[gameId.ToString()].audioQuestGameVietChu[roundHienTai]);

        // Runs after loadGame has refilled listCharacter, so the waiting animations find this
        // round's characters.
        playAniWaiting();

        // The bar stays hidden through the first phase and is shown only when the second phase
        // starts.
        Progress.SetActive(false);


        // Both sliders run down from 1 to 0 together; only the second tween's completion drives
        // what follows.
        tweenTime[0] = Progress.transform.GetChild(0).GetComponent<Slider>().DOValue(0, 15f);

        tweenTime[1] = Progress.transform.GetChild(1).GetComponent<Slider>().DOValue(0, 15f)
            .OnComplete(() =>
            {
                // Second phase: show the bar, repeat the question and run both sliders down again
                // from full.
                Progress.SetActive(true);

                SoundManager.instance.PlayClip(Loaded[gameId.ToString()].audioQuestGameVietChu[roundHienTai]);

                Progress.transform.GetChild(0).GetComponent<Slider>().value = 1f;
                Progress.transform.GetChild(1).GetComponent<Slider>().value = 1f;

                tweenTime[0] = Progress.transform.GetChild(0).GetComponent<Slider>().DOValue(0, 15f);

                tweenTime[1] = Progress.transform.GetChild(1).GetComponent<Slider>().DOValue(0, 15f)
                .OnComplete(() =>
                {
                    // Timeout: the round counts as played with a score of 0 and is then recorded
                    // and advanced just as NextRoundAndGameOver does.
                    roundHienTai++;
                    Diem = 0;

                    if (roundHienTai < Loaded[gameId.ToString()].itemGameVietChu.Length)
                    {
                        if (!APIRequest.instance.upPoint.steps[gameId.ToString()].result.ContainsKey(roundHienTai.ToString()))
                        {
                            APIRequest.instance.upPoint.steps[gameId.ToString()].result.Add(roundHienTai.ToString(), APIRequest.instance.CreateInfoPerRound(chuPrefab, Diem));
                        }
                        loadGame(indexChuPrefab);
                    }
                    else
                    {
                        if (!APIRequest.instance.upPoint.steps[gameId.ToString()].result.ContainsKey(roundHienTai.ToString()))
                        {
                            APIRequest.instance.upPoint.steps[gameId.ToString()].result.Add(roundHienTai.ToString(), APIRequest.instance.CreateInfoPerRound(chuPrefab, Diem));
                        }
                        APIRequest.instance.upPoint.steps[gameId.ToString()].point = Diem;
                        if (FromHome) PrepareSource.instance.NextStep();
                        else LoadSingleGame.instance.NextStep();
                    }

                });
            });

        // The coroutine ends after one frame, and the tweens run on without it.
        yield return null;
    }

    /// <summary>
    /// Holds the two slider tweens of the current phase; the second phase replaces both, and
    /// CheckPointDone kills them.
    /// </summary>
    Tween[] tweenTime = new Tween[2];
    /// <summary>
    /// Replaces the current characters with those whose id equals the given round, placed under the
    /// first child at their stored position with z of -1.
    /// </summary>
    void InstantiateCharacter(int round)
    {
        foreach (GameObject t in listCharacter)
        {
            Destroy(t);
        }
        listCharacter = new List<GameObject>();
        foreach (DataCharacter item in listDataCharacterGameVietChu)
        {
            if (item.id == round)
            {
                // The character prefab is always chosen by name through PrepareSource.instance,
                // whichever loader prepared the game.
                GameObject character = Instantiate(PrepareSource.instance.SwitchCharacter(item.name), transform.GetChild(0));
                character.transform.localPosition = new Vector3(item.localPos.x, item.localPos.y, -1);
                listCharacter.Add(character);

                for (int i = 0; i < item.listAnimation.Count; i++)
                {
                    // Each idle entry sets a looping animation on track 0 together with its scale,
                    // so when there are several the last one stays.
                    if (item.listAnimation[i].status == "idle")
                    {
                        TrackEntry track = character.GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, item.listAnimation[i].action, true);
                        character.transform.localScale = Vector3.one * item.listAnimation[i].scale;
                        // A target of (9999, 9999, 9999) means the character stays in place; any
                        // other value moves it there over 2 s.
                        if (item.listAnimation[i].targetPos != new Vector3(9999, 9999, 9999))
                        {
                            character.transform.DOLocalMove(item.listAnimation[i].targetPos, 2f);
                        }
                    }
                }

            }
        }
    }

    /// <summary>
    /// Counts the matching characters in the same order InstantiateCharacter added them, so each
    /// index lines up with listCharacter.
    /// </summary>
    public void playAniWaiting()
    {
        int index = 0;
        foreach (DataCharacter item in listDataCharacterGameVietChu)
        {
            if (item.id == roundHienTai + 1)
            {
                cortinWaiting = StartCoroutine(_playAniWaiting(item, index));
                index += 1;

            }

        }
    }

    /// <summary>
    /// Plays each waiting entry once, without looping, and waits for the animation to complete
    /// before the next one.
    /// </summary>
    IEnumerator _playAniWaiting(DataCharacter item, int index)
    {
        for (int i = 0; i < item.listAnimation.Count; i++)
        {

            if (item.listAnimation[i].status == "waiting")
            {
                TrackEntry track = listCharacter[index].GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, item.listAnimation[i].action, false);
                listCharacter[index].transform.localScale = Vector3.one * item.listAnimation[i].scale;
                if (item.listAnimation[i].targetPos != new Vector3(9999, 9999, 9999))
                {
                    listCharacter[index].transform.DOLocalMove(item.listAnimation[i].targetPos, 2f);
                }
                yield return new WaitForSpineAnimationComplete(track);
            }
        }
    }
}
