/*
 * Runs one drag-and-drop quiz game. Start copies the assets loaded for gameId (from PrepareSource
 * in Home or LoadSingleGame in GamePlay) into per-round lists, then PlayGame builds each round's
 * drop zone, draggable answers, selection images and characters and plays the question voice. Once
 * a round is set up, waitProgress idles 10 seconds, replays the question and runs a 10-second
 * countdown whose end scores the round 0. A right drop goes through SoundTrue and playAniTrue,
 * which score 100 or 50 and advance once the characters finish. cauHoiHienTai is the shared round
 * index and diem sums round points; after the last round the average is written to APIRequest and
 * the loader's NextStep runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;
using Spine;
using Spine.Unity;
using UnityEngine.Video;

public class GameKeoThaController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; the static SoundTrue and SoundFalse coroutines and delayTrue reach the
    /// controller through it, so the most recently awakened controller is the one they drive.
    /// </summary>
    public static GameKeoThaController instance;
    public List<DataSelection> ListSelection = new List<DataSelection>();

    /// <summary>
    /// Key, as a string, into Loaded and into APIRequest's dicData and upPoint.steps; Start throws
    /// KeyNotFoundException if Loaded has no entry for it.
    /// </summary>
    public int gameId = new int();
    public RawImage AnhNenOrVideo;
    public GameObject ItemGameKeoThaPrefab;
    public Transform transformAns;

    public List<DataGameKeoTha> listDataGameKeoTha = new List<DataGameKeoTha>();

    /// <summary>
    /// Index 0 is played on a right drop, index 1 on a wrong one.
    /// </summary>
    public AudioClip[] RightWrong;
    public Text CauHoiTrenTongCauHoi;
    public GameObject Progress;
    public Transform PlaceVungChon;
    public Transform CharacterTransform;
    public GameObject itemSelection;
    public Transform SlectionTranform;
    public List<GameObject> listCharacter = new List<GameObject>();
    public List<DataCharacter> listDataCharacterGameKeoTha = new List<DataCharacter>();
    /// <summary>
    /// Round index shared by the countdown, scoring and character coroutines; callers increment it
    /// before calling PlayGame so it matches the round being built.
    /// </summary>
    public int cauHoiHienTai;
    /// <summary>
    /// Cleared while the overlay and a voice play, and set again once the player may drag.
    /// </summary>
    public bool CheckKeoItem = new bool();
    /// <summary>
    /// Started at the end of each round setup; stopped by playAniTrue and by the next round's setup
    /// so an old countdown cannot score or advance a later round.
    /// </summary>
    public Coroutine corWaitProgress;

    /// <summary>
    /// Sum of round points (100 or 50; a timed-out round adds nothing), divided by tongCauHoi for
    /// the final score.
    /// </summary>
    public int diem = new int();
    public bool checkNuaDiem;
    /// <summary>
    /// Integer share of 100 per question, e.g. 3 questions give 33.
    /// </summary>
    public int diem1Cau;
    public int tongCauHoi;
    public RenderTexture videoRenderTexture;

    public GameObject Guides;
    public GameObject HandGuide;
    public GameObject CircleGuide;
    public GameObject LineRender;
    public Coroutine cortinHuongDan;
    /// <summary>
    /// Seconds the hand takes to travel from the answer to the drop zone.
    /// </summary>
    public int TimeOutHandGuide = 3;
    /// <summary>
    /// Overlay shown while a question voice plays.
    /// </summary>
    public GameObject LopPhu;
    Tween tweenHandGuide;

    /// <summary>
    /// The data comes from the loader that prepared the game: PrepareSource in Home,
    /// LoadSingleGame in GamePlay.
    /// </summary>
    private static bool FromHome { get { return PrepareSource.instance != null; } }
    /// <summary>
    /// Every lookup goes through this property, so the source is chosen on each access rather than
    /// cached.
    /// </summary>
    private static Dictionary<string, GameKeoTha> Loaded { get { return FromHome ? PrepareSource.instance.listGameKeoTha : LoadSingleGame.instance.listGameKeoTha; } }

    void OnEnable()
    {
        // Counts each enabling of the controller in PrepareSource when run from Home.
        if (FromHome) PrepareSource.instance.indexCurrentGameKeoTha++;
    }
    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Running position in the flattened answer arrays of the loaded game, advanced by Start as it
    /// splits them into rounds.
    /// </summary>
    private int addPhanTu;

    /// <summary>
    /// True from round setup until playAniTrue; the triple-tap replay works only while it is set.
    /// </summary>
    bool isPlaying = new bool();

    int countTouch = new int();
    float timeTouchDauTien = new float();
    /// <summary>
    /// Three clicks whose first and third are less than one second apart replay the guide at once:
    /// clicks at 0, 0.4 and 0.8 seconds replay it, clicks at 0, 0.6 and 1.2 do not. The counter
    /// resets on every third click either way, and nothing happens until a guide coroutine has been
    /// started in round one.
    /// </summary>
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            if (countTouch == 0)
            {
                timeTouchDauTien = Time.time;
            }
            countTouch += 1;

            if (countTouch == 3)
            {
                countTouch = 0;
                if (Time.time - timeTouchDauTien < 1)
                {
                    if (isPlaying && cortinHuongDan != null)
                    {
                        StopCoroutine(cortinHuongDan);
                        // The running guide's objects are removed before the new one builds its
                        // own Guides root.
                        Destroy(Guides);
                        cortinHuongDan = StartCoroutine(creatHuongDan(false));
                    }
                }
            }
        }
    }
    /// <summary>
    /// Flattens Loaded[gameId] into per-round data, characters and selections, sets layer order and
    /// starts round 0; the loader must have filled Loaded and APIRequest.dicData must hold this
    /// game before it runs.
    /// </summary>
    void Start()
    {

        Debug.Log("SO GAME KEO THA " + Loaded.Count);
        // A background texture wins; without one the RawImage shows the video render texture and
        // the VideoPlayer plays the loaded video path.
        if (Loaded[gameId.ToString()].BGGameKeoTha != null)
        {
            AnhNenOrVideo.texture = Loaded[gameId.ToString()].BGGameKeoTha;
        }
        else
        {
            AnhNenOrVideo.texture = videoRenderTexture;
            AnhNenOrVideo.gameObject.GetComponent<VideoPlayer>().url = Loaded[gameId.ToString()].pathVideo;
            AnhNenOrVideo.gameObject.GetComponent<VideoPlayer>().Play();
        }
        // One DataGameKeoTha per question voice, so audioQuesGameKeoTha's length sets the round
        // count and localPosVungChon and spriteVungChon need at least that many entries.
        for (int i = 0; i < Loaded[gameId.ToString()].audioQuesGameKeoTha.Length; i++)
        {
            DataGameKeoTha data = new DataGameKeoTha();
            data.localPosVungChon = Loaded[gameId.ToString()].localPosVungChon[i];
            data.spriteVungChon = Loaded[gameId.ToString()].spriteVungChon[i];
            data.voiceCauHoi = Loaded[gameId.ToString()].audioQuesGameKeoTha[i];
            // content is optional: an empty list gives every round an empty string, otherwise it
            // needs one entry per round.
            if (Loaded[gameId.ToString()].content.Count > 0)
            {
                data.content = Loaded[gameId.ToString()].content[i];
            }
            else
            {
                data.content = "";
            }
            // The answer arrays are flat across all rounds; APIRequest's resource count for each
            // answer decides how many entries this round takes. For counts 2 and 3, round 0 takes
            // indices 0 and 1 and round 1 takes 2, 3 and 4.
            for (int j = 0; j < APIRequest.instance.dicData[gameId.ToString()].data.answers[i].resource.Count; j++)
            {
                data.sprite.Add(Loaded[gameId.ToString()].spriteGameKeoTha[addPhanTu]);
                data.voice.Add(Loaded[gameId.ToString()].audioAnswerGameKeoTha[addPhanTu]);
                data.localPos.Add(Loaded[gameId.ToString()].localPosGameKeoTha[addPhanTu]);
                data.value.Add(Loaded[gameId.ToString()].valueGameKeoTha[addPhanTu]);
                addPhanTu++;
            }
            listDataGameKeoTha.Add(data);
        }
        // chars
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
                animation.anpha = Loaded[gameId.ToString()].anpha[i][j];
                dataCharacter.listAnimation.Add(animation);
            }
            listDataCharacterGameKeoTha.Add(dataCharacter);
        }
        //selection
        for (int i = 0; i < Loaded[gameId.ToString()].idSelection.Count; i++)
        {
            DataSelection selection = new DataSelection();
            selection.id = Loaded[gameId.ToString()].idSelection[i];
            for (int j = 0; j < Loaded[gameId.ToString()].imageSelection[i].Length; j++)
            {
                selection.image.Add(Loaded[gameId.ToString()].imageSelection[i][j]);
                selection.localPos.Add(Loaded[gameId.ToString()].localPosSelection[i][j]);
            }
            ListSelection.Add(selection);
        }
        tongCauHoi = Loaded[gameId.ToString()].audioQuesGameKeoTha.Length;
        // Integer division; at least one question is required, since zero throws
        // DivideByZeroException.
        diem1Cau = 100 / tongCauHoi;

        Debug.Log("count index: " + Loaded[gameId.ToString()].listIndex.Count);
        // index order des
        if (Loaded[gameId.ToString()].listIndex[0] != 0)
        {
            transformAns.SetSiblingIndex(Loaded[gameId.ToString()].listIndex[0] + 1);
        }
        if (Loaded[gameId.ToString()].listIndex[1] != 0)
        {
            CharacterTransform.SetSiblingIndex(Loaded[gameId.ToString()].listIndex[1] + 1);
        }
        if (Loaded[gameId.ToString()].listIndex[2] != 0)
        {
            SlectionTranform.SetSiblingIndex(Loaded[gameId.ToString()].listIndex[2] + 1);
        }


        // Start runs once, with cauHoiHienTai at its default 0, matching the round passed here.
        PlayGame(0);
    }
    /// <summary>
    /// Widens the object by how far the screen's aspect ratio is from the stored ratio, both
    /// rounded to three places, with the difference divided by 1.8; height is unchanged. A 2.0
    /// screen gives 1 + (2.0 - 1.779) / 1.8, about 1.123, so a 1000-wide object becomes about 1123;
    /// a narrower screen shrinks it.
    /// </summary>
    private void setRectTranform(GameObject gameObj)
    {
        float ratio = 1.7786666f;
        float ratioFullScreen = (float)Screen.width / (float)Screen.height;

        float ratioPotaint = 1f + (float)((System.Math.Round(ratioFullScreen, 3) - System.Math.Round(ratio, 3)) / 1.8f);
        gameObj.GetComponent<RectTransform>().sizeDelta = new Vector2(gameObj.GetComponent<RectTransform>().sizeDelta.x * ratioPotaint, gameObj.GetComponent<RectTransform>().sizeDelta.y);
    }

    /// <summary>
    /// The parameter is the round to build; cauHoiHienTai and other fields the countdown and
    /// scoring read are not changed here.
    /// </summary>
    public void PlayGame(int cauHoiHienTai)
    {

        StartCoroutine(DelayPlayGame(cauHoiHienTai));
    }

    /// <summary>
    /// Builds the round given by the parameter, which hides the field of the same name. Order
    /// matters: the overlay goes up and drag is disabled first, the previous round's objects are
    /// destroyed and its sound, countdown coroutines and tweens stopped, then the new round is
    /// built and its voice played; only after the voice does the overlay lift and the countdown
    /// start.
    /// </summary>
    IEnumerator DelayPlayGame(int cauHoiHienTai)
    {
        LopPhu.SetActive(true);
        Progress.SetActive(false);
        CheckKeoItem = false;
        // Each round starts at full credit.
        checkNuaDiem = false;
        foreach (Transform child in transformAns)
        {
            Destroy(child.gameObject);

        }
        if (cortinTrueSound != null)
        {
            StopCoroutine(cortinTrueSound);
        }
        if (cortinFalseSound != null)
        {
            StopCoroutine(cortinFalseSound);
        }
        if (corWaitProgress != null)
        {
            StopCoroutine(corWaitProgress);
        }

        // Only the first tween is checked; both are killed together since waitProgress starts them
        // together.
        if (tweenCountDown[0] != null && tweenCountDown[0].IsPlaying())
        {
            tweenCountDown[0].Kill();
            tweenCountDown[1].Kill();

        }
        foreach (Transform child in SlectionTranform)
        {
            Destroy(child.gameObject);

        }
        if (ListSelection.Count != 0)
        {
            foreach (DataSelection selection in ListSelection)
            {
                // Selection and character ids are 1-based, hence cauHoiHienTai + 1.
                if (selection.id == cauHoiHienTai + 1)
                {
                    for (int i = 0; i < selection.image.Count; i++)
                    {
                        GameObject selec = Instantiate(itemSelection, SlectionTranform);
                        selec.transform.localPosition = selection.localPos[i];
                        selec.GetComponent<Image>().sprite = selection.image[i];
                        selec.GetComponent<Image>().SetNativeSize();

                    }

                }
            }
        }
        InstantiateCharacter(cauHoiHienTai + 1);
        // Round index 1 of 5 shows "2/5".
        CauHoiTrenTongCauHoi.text = (cauHoiHienTai + 1) + "/" + tongCauHoi;
        PlaceVungChon.GetComponent<Image>().sprite = listDataGameKeoTha[cauHoiHienTai].spriteVungChon;
        PlaceVungChon.GetComponent<Image>().SetNativeSize();
        PlaceVungChon.localPosition = listDataGameKeoTha[cauHoiHienTai].localPosVungChon;
        for (int i = 0; i < listDataGameKeoTha[cauHoiHienTai].sprite.Count; i++)
        {
            GameObject item = Instantiate(ItemGameKeoThaPrefab, transformAns);
            item.GetComponent<Image>().sprite = listDataGameKeoTha[cauHoiHienTai].sprite[i];
            item.transform.localPosition = listDataGameKeoTha[cauHoiHienTai].localPos[i];
            // The label holds the answer value; creatHuongDan finds the right answer by this text.
            item.transform.GetChild(0).GetComponent<Text>().text = listDataGameKeoTha[cauHoiHienTai].value[i].ToString();
            item.GetComponent<ItemDragDropGameKeoTha>().startPos = listDataGameKeoTha[cauHoiHienTai].localPos[i];
            item.GetComponent<Image>().SetNativeSize();
            // Pulses between full size and 0.9 without end, 0.8 seconds each way.
            item.transform.DOScale(new Vector3(0.9f, 0.9f, 0.9f), 0.8f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutQuad);
        }


        isPlaying = true;
        SoundManager.instance.PlayClip(listDataGameKeoTha[cauHoiHienTai].voiceCauHoi);
        // Waits the length of the clip musicSource holds, which must be the question voice for the
        // overlay to lift on time.
        yield return new WaitForSeconds(SoundManager.instance.musicSource.clip.length);
        LopPhu.SetActive(false);
        CheckKeoItem = true;

        // The guide starts itself only in the first round, 3 seconds after the voice; in later
        // rounds it comes back only by triple tap.
        if (cauHoiHienTai == 0)
        {
            cortinHuongDan = StartCoroutine(creatHuongDan(true));

        }

        // Children destroyed above are gone by now, so only this round's items become draggable.
        foreach (Transform child in transformAns)
        {
            child.GetComponent<CanvasGroup>().blocksRaycasts = true;
        }
        corWaitProgress = StartCoroutine(waitProgress());
    }

    /// <summary>
    /// Draws a hint from the first answer whose label reads "true" in any letter case to the drop
    /// zone: a faint circle on each, a hand moving between them over TimeOutHandGuide seconds, and
    /// a line that gains the hand's position every 0.1 seconds, about 30 points for a 3-second
    /// move. When the hand arrives, the drop-zone circle brightens and the whole Guides root is
    /// destroyed; with no such answer, nothing is built.
    /// </summary>
    IEnumerator creatHuongDan(bool wait)
    {
        if (wait)
        {
            yield return new WaitForSeconds(3);
        }
        foreach (Transform child in transformAns)
        {

            if (child.GetChild(0).GetComponent<Text>().text.ToLower() == "true")
            {
                Guides = new GameObject("Guide");
                GameObject lineRender = Instantiate(LineRender, Guides.transform);
                var circle1 = Instantiate(CircleGuide);
                // Parenting to the controller, setting the world position, then moving under
                // Guides places the circle at the drop zone's world position.
                circle1.transform.SetParent(transform);
                circle1.transform.position = PlaceVungChon.position;
                circle1.transform.SetParent(Guides.transform);
                circle1.GetComponent<SpriteRenderer>().DOFade(0.3f, 0);



                var circle2 = Instantiate(CircleGuide);
                circle2.transform.SetParent(transform);
                circle2.transform.position = child.transform.position;
                circle2.transform.SetParent(Guides.transform);
                circle2.GetComponent<SpriteRenderer>().DOFade(0.3f, 0);
                circle2.GetComponent<SpriteRenderer>().DOFade(0.8f, 0.35f);

                GameObject hand = Instantiate(HandGuide, Guides.transform);
                hand.transform.position = circle2.transform.position;
                tweenHandGuide = hand.transform.DOMove(circle1.transform.position, TimeOutHandGuide);
                tweenHandGuide.OnComplete(delegate
                {
                    circle1.GetComponent<SpriteRenderer>().DOFade(0.8f, 0.35f).OnComplete(delegate
                    {

                        Destroy(Guides);
                    });

                });
                while (tweenHandGuide.IsPlaying())
                {
                    lineRender.GetComponent<LineRenderer>().positionCount += 1;
                    lineRender.GetComponent<LineRenderer>().SetPosition(lineRender.GetComponent<LineRenderer>().positionCount - 1, hand.transform.position);
                    yield return new WaitForSeconds(0.1f);
                }

                // Only one guide is drawn even if several answers match.
                break;
            }
        }
    }

    /// <summary>
    /// Countdown tweens for the two sliders under Progress; completion of index 0 ends the round.
    /// </summary>
    public Tween[] tweenCountDown = new Tween[2];
    /// <summary>
    /// Round timer: 10 idle seconds, then the question voice is replayed behind the overlay, then
    /// both sliders run from 1 to 0 over 10 seconds. Stopping this coroutine, on a right drop or at
    /// the next round's setup, is what prevents the timeout; if it runs out, the round is recorded
    /// with 0 points and play moves on.
    /// </summary>
    IEnumerator waitProgress()
    {
        Progress.SetActive(false);

        yield return new WaitForSeconds(10);
        if (cortinTrueSound != null)
        {
            StopCoroutine(cortinTrueSound);
        }
        if (cortinFalseSound != null)
        {
            StopCoroutine(cortinFalseSound);
        }
        CheckKeoItem = false;
        LopPhu.SetActive(true);
        SoundManager.instance.PlayClip(listDataGameKeoTha[cauHoiHienTai].voiceCauHoi);
        yield return new WaitForSeconds(SoundManager.instance.musicSource.clip.length);
        LopPhu.SetActive(false);
        CheckKeoItem = true;
        Progress.SetActive(true);

        Progress.transform.GetChild(0).GetComponent<Slider>().value = 1;
        Progress.transform.GetChild(1).GetComponent<Slider>().value = 1;
        tweenCountDown[0] = Progress.transform.GetChild(0).GetComponent<Slider>().DOValue(0, 10);
        tweenCountDown[1] = Progress.transform.GetChild(1).GetComponent<Slider>().DOValue(0, 10);
        yield return tweenCountDown[0].WaitForCompletion();

        // A result already recorded for this round is kept; the timeout adds a 0 only when none
        // exists, and adds nothing to diem.
        if (!APIRequest.instance.upPoint.steps[gameId.ToString()].result.ContainsKey(cauHoiHienTai.ToString()))
        {
            APIRequest.instance.upPoint.steps[gameId.ToString()].result.Add(cauHoiHienTai.ToString(), APIRequest.instance.CreateInfoPerRound(listDataGameKeoTha[cauHoiHienTai].content, 0));
        }
        // tongCauHoi - 1 is the last round index.
        if (cauHoiHienTai < tongCauHoi-1)
        {
            cauHoiHienTai++;

            PlayGame(cauHoiHienTai);

        }
        else
        {
            // Average of round points by integer division: 100, 50 and a timeout over 3 rounds
            // give 150 / 3 = 50.
            Debug.Log("Diem trung binh game 3:  " + diem / tongCauHoi);
            APIRequest.instance.upPoint.steps[gameId.ToString()].point = diem / tongCauHoi;
            GameOver();
        }
    }

    /// <summary>
    /// Replaces the previous round's characters with those whose id equals round and applies their
    /// "idle" steps. listCharacter's order follows listDataCharacterGameKeoTha, which the true and
    /// false coroutines rely on when they index it.
    /// </summary>
    void InstantiateCharacter(int round)
    {
        foreach (GameObject obj in listCharacter)
        {
            Destroy(obj);
        }
        listCharacter = new List<GameObject>();
        foreach (DataCharacter data in listDataCharacterGameKeoTha)
        {
            if (data.id == round)
            {

                GameObject character = Instantiate(PrepareSource.instance.SwitchCharacter(data.name), CharacterTransform);
                // z is fixed at -1 whatever the stored position.
                character.transform.localPosition = new Vector3(data.localPos.x, data.localPos.y, -1);
                listCharacter.Add(character);
                for (int j = 0; j < data.listAnimation.Count; j++)
                {
                    if (data.listAnimation[j].status == "idle")
                    {
                        // "show" and "hide" are fades, not Spine animations; an idle "show"
                        // changes nothing here.
                        if (data.listAnimation[j].action != "show" && data.listAnimation[j].action != "hide")
                        {
                            if (character.GetComponent<SkeletonGraphic>() != null)
                            {
                                character.GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, data.listAnimation[j].action, true);
                            }
                            // Scale is multiplied, so several idle steps compound: two steps of
                            // 0.5 give 0.25 of the prefab's scale.
                            character.transform.localScale = character.transform.localScale * data.listAnimation[j].scale;
                            // A targetPos of (9999, 9999, 9999) means no move; any other target is
                            // reached over 2 seconds.
                            if (data.listAnimation[j].targetPos != new Vector3(9999, 9999, 9999))
                            {
                                character.transform.DOLocalMove(data.listAnimation[j].targetPos, 2);
                            }
                        }
                        else if (data.listAnimation[j].action == "hide")
                        {
                            character.GetComponent<CanvasGroup>().alpha = 0;
                        }

                    }
                }
            }
        }

    }

    //play animation character false
    public Coroutine cortinFalse;
    /// <summary>
    /// Runs the "false" steps of each character in the round, each in its own coroutine.
    /// indexCharacter counts matching characters in the same order InstantiateCharacter added them,
    /// so each data entry lines up with its spawned object.
    /// </summary>
    public void playAniFalse()
    {
        // Unlike playAniTrue, this neither scores nor advances the round; the countdown keeps
        // running.
        LopPhu.SetActive(false);
        Debug.Log(listCharacter.Count);
        int indexCharacter = 0;
        foreach (DataCharacter data in listDataCharacterGameKeoTha)
        {
            if (data.id == cauHoiHienTai + 1)
            {
                cortinFalse = StartCoroutine(_playAniFalse(data, indexCharacter));
                indexCharacter++;
            }


        }
    }
    /// <summary>
    /// Steps with status "false" run in list order. Fades start without blocking; Spine actions
    /// play once and block until complete, then the character returns to its idle loop.
    /// </summary>
    IEnumerator _playAniFalse(DataCharacter item, int index)
    {

        for (int j = 0; j < item.listAnimation.Count; j++)
        {
            if (item.listAnimation[j].status == "false")
            {

                if (item.listAnimation[j].action == "show" || item.listAnimation[j].action == "hide")
                {
                    listCharacter[index].GetComponent<CanvasGroup>().DOFade(item.listAnimation[j].anpha, 0.75f);

                    if (item.listAnimation[j].scale != 0)
                    {
                        // Scale resets to plus or minus one, keeping a horizontal flip, before the
                        // step's factor applies, so factors do not compound as in
                        // InstantiateCharacter; a factor of 0 leaves the scale as it is.
                        if (listCharacter[index].transform.localScale.x < 0)
                        {
                            listCharacter[index].transform.localScale = new Vector3(-1, 1, 1);
                        }
                        else
                        {
                            listCharacter[index].transform.localScale = Vector3.one;
                        }
                        listCharacter[index].transform.localScale = listCharacter[index].transform.localScale * item.listAnimation[j].scale;
                    }
                    if (item.listAnimation[j].targetPos != new Vector3(9999, 9999, 9999))
                    {
                        listCharacter[index].transform.DOLocalMove(item.listAnimation[j].targetPos, 2);
                    }
                }
                else
                {
                    TrackEntry trackEntry = listCharacter[index].GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, item.listAnimation[j].action, false);
                    // This path sets a uniform scale, so a horizontal flip is not kept.
                    listCharacter[index].transform.localScale = Vector3.one * item.listAnimation[j].scale;
                    if (item.listAnimation[j].targetPos != new Vector3(9999, 9999, 9999))
                    {
                        listCharacter[index].transform.DOLocalMove(item.listAnimation[j].targetPos, 2);
                    }
                    yield return new WaitForSpineAnimationComplete(trackEntry);
                    // If several idle steps exist, the last one listed ends up playing.
                    for (int k = 0; k < item.listAnimation.Count; k++)
                    {
                        if (item.listAnimation[k].status == "idle")
                        {
                            listCharacter[index].GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, item.listAnimation[k].action, true);
                        }
                    }
                }
            }
        }
    }




    /// <summary>
    /// Holds only the last character coroutine started.
    /// </summary>
    public Coroutine cortinTrue;
    // Characters of the round still playing their "true" steps; the last to finish ends the round.
    int nhanVatDangDien;
    //phat animation 1 lan
    public void playAniTrue()
    {
        //stop anim hd
        isPlaying = false;
        //stop countdown
        if (corWaitProgress != null)
        {
            StopCoroutine(corWaitProgress);
        }

        // checkNuaDiem gives half credit, 50 instead of 100; a wrong drop (PlaceDropGameKeoTha)
        // sets it and the next round clears it.
        if (checkNuaDiem)
        {
            Debug.Log("Diem cau " + cauHoiHienTai + ": 50");
            diem += 50;
            // The first result recorded for a round is kept, so a later score for the same round
            // cannot replace it.
            if (!APIRequest.instance.upPoint.steps[gameId.ToString()].result.ContainsKey(cauHoiHienTai.ToString()))
            {
                APIRequest.instance.upPoint.steps[gameId.ToString()].result.Add(cauHoiHienTai.ToString(), APIRequest.instance.CreateInfoPerRound(listDataGameKeoTha[cauHoiHienTai].content, 50));

            }
        }
        else
        {
            Debug.Log("Diem cau " + cauHoiHienTai + ": 100");
            diem += 100;
            if (!APIRequest.instance.upPoint.steps[gameId.ToString()].result.ContainsKey(cauHoiHienTai.ToString()))
            {
                APIRequest.instance.upPoint.steps[gameId.ToString()].result.Add(cauHoiHienTai.ToString(), APIRequest.instance.CreateInfoPerRound(listDataGameKeoTha[cauHoiHienTai].content, 100));

            }
        }
        // Counts matching characters in InstantiateCharacter's order so each coroutine gets the
        // right listCharacter index.
        int indexCharacter = 0;
        nhanVatDangDien = 0;
        foreach (DataCharacter data in listDataCharacterGameKeoTha)
        {
            if (data.id == cauHoiHienTai + 1)
            {
                // Only characters with at least one "true" step are counted; others finish at once
                // without touching the counter. With two characters of which one has a "true"
                // step, the counter is 1 and that character's finish advances the round.
                if (data.listAnimation.Exists(a => a.status == "true")) nhanVatDangDien++;
                cortinTrue = StartCoroutine(_playAniTrue(data, indexCharacter));
                indexCharacter++;
            }


        }
        // With no character playing a "true" step this round, nothing else advances play, so
        // delayTrue plays the sounds and then moves to the next round.
        if (nhanVatDangDien == 0)
        {
            if (cortinTrueSound != null)
            {
                StopCoroutine(cortinTrueSound);
            }
            StartCoroutine(delayTrue());
        }
    }

    //NEU KO CO Character
    IEnumerator delayTrue()
    {
        // Plays the right clip, then the chosen answer's voice when it exists, then advances as
        // _playAniTrue does; the null check only decides whether to wait for the voice.
        SoundManager.instance.PlayClip(instance.RightWrong[0]);
        yield return new WaitForSeconds(SoundManager.instance.musicSource.clip.length);
        // voiceSTT from PlaceDropGameKeoTha indexes this round's voice list.
        if (instance.listDataGameKeoTha[cauHoiHienTai].voice[PlaceDropGameKeoTha.instance.voiceSTT] != null)
        {
            SoundManager.instance.PlayClip(instance.listDataGameKeoTha[cauHoiHienTai].voice[PlaceDropGameKeoTha.instance.voiceSTT]);
            yield return new WaitForSeconds(SoundManager.instance.musicSource.clip.length);
            // listDataGameKeoTha.Count equals tongCauHoi, so this test matches the one in
            // waitProgress.
            if (cauHoiHienTai < listDataGameKeoTha.Count - 1)
            {
                cauHoiHienTai++;
                PlayGame(cauHoiHienTai);
            }
            else
            {

                Debug.Log("Diem trung binh game 3:  " + diem / tongCauHoi);
                APIRequest.instance.upPoint.steps[gameId.ToString()].point = diem / tongCauHoi;
                GameOver();
            }
        }
        else
        {
            if (cauHoiHienTai < listDataGameKeoTha.Count - 1)
            {
                cauHoiHienTai++;
                PlayGame(cauHoiHienTai);

            }
            else
            {

                Debug.Log("Diem trung binh game 3:  " + diem / tongCauHoi);
                APIRequest.instance.upPoint.steps[gameId.ToString()].point = diem / tongCauHoi;
                GameOver();
            }
        }
    }
    /// <summary>
    /// Same stepping as _playAniFalse for "true" steps, except that a fade step waits for its
    /// 0.75-second fade before the next step starts.
    /// </summary>
    IEnumerator _playAniTrue(DataCharacter item, int index)
    {

        for (int j = 0; j < item.listAnimation.Count; j++)
        {
            if (item.listAnimation[j].status == "true")
            {
                if (item.listAnimation[j].action == "show" || item.listAnimation[j].action == "hide")
                {

                    Tween tweenAlpha = listCharacter[index].GetComponent<CanvasGroup>().DOFade(item.listAnimation[j].anpha, 0.75f);

                    if (item.listAnimation[j].scale != 0)
                    {
                        if (listCharacter[index].transform.localScale.x < 0)
                        {
                            listCharacter[index].transform.localScale = new Vector3(-1, 1, 1);
                        }
                        else
                        {
                            listCharacter[index].transform.localScale = Vector3.one;
                        }
                        listCharacter[index].transform.localScale = listCharacter[index].transform.localScale * item.listAnimation[j].scale;
                    }

                    if (item.listAnimation[j].targetPos != new Vector3(9999, 9999, 9999))
                    {

                        listCharacter[index].transform.DOLocalMove(item.listAnimation[j].targetPos, 2);
                    }
                    yield return tweenAlpha.WaitForCompletion();
                }
                else
                {
                    TrackEntry trackEntry = listCharacter[index].GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, item.listAnimation[j].action, false);
                    listCharacter[index].transform.localScale = Vector3.one * item.listAnimation[j].scale;
                    if (item.listAnimation[j].targetPos != new Vector3(9999, 9999, 9999))
                    {
                        listCharacter[index].transform.DOLocalMove(item.listAnimation[j].targetPos, 2);
                    }
                    yield return new WaitForSpineAnimationComplete(trackEntry);
                    for (int k = 0; k < item.listAnimation.Count; k++)
                    {
                        if (item.listAnimation[k].status == "idle")
                        {
                            listCharacter[index].GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, item.listAnimation[k].action, true);
                        }
                    }
                }
            }
        }
        // Play advances once a round: after this character's last "true" step, when it is the
        // last character of the round still playing.
        if (item.listAnimation.Exists(a => a.status == "true") && --nhanVatDangDien == 0)
        {
            if (cauHoiHienTai < listDataGameKeoTha.Count - 1)
            {
                cauHoiHienTai++;
                PlayGame(cauHoiHienTai);
            }
            else
            {
                Debug.Log("Diem trung binh game 3:  " + diem / tongCauHoi);
                APIRequest.instance.upPoint.steps[gameId.ToString()].point = diem / tongCauHoi;
                GameOver();
            }
        }
    }

    /// <summary>
    /// Right-drop reaction: playAniTrue scores and starts the characters at once, while this
    /// coroutine plays the right clip and then, if present, the dropped answer's voice; indexCauHoi
    /// selects the round whose voices are used.
    /// </summary>
    public static IEnumerator SoundTrue(int indexCauHoi)
    {
        instance.playAniTrue();
        SoundManager.instance.PlayClip(instance.RightWrong[0]);
        yield return new WaitForSeconds(SoundManager.instance.musicSource.clip.length);
        if (instance.listDataGameKeoTha[indexCauHoi].voice[PlaceDropGameKeoTha.instance.voiceSTT] != null)
        {
            SoundManager.instance.PlayClip(instance.listDataGameKeoTha[indexCauHoi].voice[PlaceDropGameKeoTha.instance.voiceSTT]);
            yield return new WaitForSeconds(SoundManager.instance.musicSource.clip.length);
        }
    }
    /// <summary>
    /// Wrong-drop reaction: playAniFalse starts the characters' "false" steps, the wrong clip
    /// plays, then the answer voice if present; the score and the round are left alone.
    /// </summary>
    public static IEnumerator SoundFalse(int indexCauHoi)
    {
        instance.playAniFalse();
        SoundManager.instance.PlayClip(instance.RightWrong[1]);
        yield return new WaitForSeconds(SoundManager.instance.musicSource.clip.length);
        if (instance.listDataGameKeoTha[indexCauHoi].voice[PlaceDropGameKeoTha.instance.voiceSTT] != null)
        {
            SoundManager.instance.PlayClip(instance.listDataGameKeoTha[indexCauHoi].voice[PlaceDropGameKeoTha.instance.voiceSTT]);
            yield return new WaitForSeconds(SoundManager.instance.musicSource.clip.length);
        }
    }



    /// <summary>
    /// Stopped at the start of each round and when the countdown replays the question, so an
    /// earlier drop's sounds do not run over them.
    /// </summary>
    public Coroutine cortinTrueSound;
    public Coroutine cortinFalseSound;
    /// <summary>
    /// Reached from the countdown and the true paths after the last round; the NextStep of the
    /// loader that prepared the game runs 1 second later.
    /// </summary>
    public void GameOver()
    {
        StartCoroutine(delayGameOver());
    }

    IEnumerator delayGameOver()
    {
        yield return new WaitForSeconds(1);
        if (FromHome) PrepareSource.instance.NextStep();
        else LoadSingleGame.instance.NextStep();
    }

    void OnDestroy()
    {
        // Guides is a root object, not a child of the controller, so it is destroyed explicitly.
        Destroy(Guides);
    }
    void OnDisable()
    {
        // Drops the clip this game left in musicSource, then removes any guide still on screen.
        SoundManager.instance.musicSource.clip = null;
        Destroy(Guides);
    }

}
