/*
 * Builds a multi-question tap game from the data loaded under the key gameId. Start copies the
 * loader's arrays into per-question, per-character and per-selection records and then calls
 * PlayGame, which lays out one question's tappable items, characters and extra images. A tap runs
 * OnClickItem, which scores items whose value is "True", plays feedback through SoundTrue or
 * SoundFalse and triggers a character reaction. Once every correct item is found, it records the
 * result, waits for checkDoneVoice and moves on. CheckKhongTuongTac is a per-question idle timer
 * that can also end the question. Both paths share cauHoiCurrent and finish through the loader's
 * NextStep.
 */
using DG.Tweening;
using Spine.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
/// <summary>
/// One question's data; the item lists are indexed by item number i, which is also the item's
/// sibling index under ItemTranform once it is spawned.
/// </summary>
public class DataGame2New
{
    public AudioClip voiceCauHoi;
    public List<Sprite> sprite = new List<Sprite>();
    public List<AudioClip> voice = new List<AudioClip>();
    public List<Vector3> localPos = new List<Vector3>();
    /// <summary>
    /// OnClickItem treats "True" as a correct item and "False" as a wrong one; any other string
    /// matches neither branch, so a tap on it plays no feedback sound.
    /// </summary>
    public List<string> value = new List<string>();
    /// <summary>
    /// Not initialized here; Start assigns it from the loader. A finished question reads it at the
    /// tapped item's index, and a timeout reads element 0.
    /// </summary>
    public List<string> content;
    /// <summary>
    /// 0 means the item triggers no character reaction; other values are matched against each
    /// animation entry's mapCharacter.
    /// </summary>
    public List<int> mapAction = new List<int>();
}

public class Game2NewController : MonoBehaviour
{
    public static Game2NewController instance;
    public int gameId;
    public RawImage AnhNenOrVideo;
    public RenderTexture videoRenderTexture;
    public GameObject FingerGuide;
    public Transform ItemTranform;
    public Transform CharacterTransform;
    public GameObject Item;
    public GameObject itemSelection;
    public Transform SlectionTranform;
    public List<DataSelection> ListSelection = new List<DataSelection>();
    public Text Round;
    public GameObject progressBar;
    public AudioClip SoundRight, SoundWrong;
    /// <summary>
    /// Count of questions, taken from the number of question voices.
    /// </summary>
    private int tongCauHoi;
    /// <summary>
    /// Number of "True" items in the current question; the question is complete when countSoCauDung
    /// reaches it.
    /// </summary>
    private int tongSoCauDungTrongRound;
    private int countSoCauDung;
    /// <summary>
    /// Zero-based index of the question being played; it starts at 0, so Start opens the first
    /// question.
    /// </summary>
    private int cauHoiCurrent;
    /// <summary>
    /// Reset for each question and set by any tap; gates the idle voice replays and the finger
    /// guide, but not the idle timeout itself.
    /// </summary>
    private bool tuongTacItem = false;
    private Coroutine cortineKhongTuongTac;
    private Coroutine cortine12SKhongTuongTac;
    private Coroutine cortinTrue;
    private Coroutine cortinFalse;
    /// <summary>
    /// Score of the current question, 0 or 100 (see OnClickItem); _diemTong sums these over all
    /// questions.
    /// </summary>
    private int Diem;
    private int _diemTong;
    private List<GameObject> listCharacter = new List<GameObject>();
    private List<DataCharacter> listDataCharacterGame2New = new List<DataCharacter>();
    private List<DataGame2New> listGame2New = new List<DataGame2New>();
    /// <summary>
    /// Set when a feedback voice has finished; OnClickItem waits on it before building the next
    /// question.
    /// </summary>
    private bool checkDoneVoice;
    private GameObject handHuongDan;

    /// <summary>
    /// The data comes from the loader that prepared the game: PrepareSource in Home,
    /// LoadSingleGame in GamePlay.
    /// </summary>
    private static bool FromHome { get { return PrepareSource.instance != null; } }
    /// <summary>
    /// Entries are keyed by gameId as a string.
    /// </summary>
    private static Dictionary<string, Game2New> Loaded { get { return FromHome ? PrepareSource.instance.listGame2New : LoadSingleGame.instance.listGame2New; } }

    void Start()
    {
        // A background texture is shown when present; otherwise the video at pathVideo plays into
        // the render texture.
        if (Loaded[gameId+""].BG != null)
        {
            AnhNenOrVideo.texture = Loaded[gameId + ""].BG;
        }
        else
        {
            AnhNenOrVideo.texture = videoRenderTexture;
            AnhNenOrVideo.gameObject.GetComponent<VideoPlayer>().url = Loaded[gameId + ""].pathVideo;
            AnhNenOrVideo.gameObject.GetComponent<VideoPlayer>().Play();
        }

        // Each index i is one question; every per-question array from the loader must hold at
        // least as many entries as voiceQues, or indexing throws.
        for (int i = 0; i < Loaded[gameId+""].voiceQues.Length; i++)
        {
            DataGame2New _dataGame2New = new DataGame2New();
            _dataGame2New.voiceCauHoi = Loaded[gameId+""].voiceQues[i];
            _dataGame2New.sprite = new List<Sprite>(Loaded[gameId+""].item[i]);
            _dataGame2New.voice = new List<AudioClip>(Loaded[gameId+""].voiceItem[i]);
            _dataGame2New.localPos = Loaded[gameId+""].localPosItem[i];
            _dataGame2New.value = Loaded[gameId+""].valueItem[i];
            _dataGame2New.content = Loaded[gameId+""].textItem[i];
            _dataGame2New.mapAction = Loaded[gameId+""].mapItem[i];
            listGame2New.Add(_dataGame2New);
        }

        // Each character entry i has parallel per-animation arrays indexed by j. Its id is the
        // 1-based question number that InstantiateCharacter matches.
        for (int i = 0; i < Loaded[gameId + ""].idCharacter.Count; i++)
        {
            DataCharacter dataNPC = new DataCharacter();
            dataNPC.id = Loaded[gameId + ""].idCharacter[i];
            dataNPC.name = Loaded[gameId + ""].nameCharacter[i];
            dataNPC.localPos = Loaded[gameId + ""].localPosCharacter[i];
            for (int j = 0; j < Loaded[gameId + ""].nameStatus[i].Count; j++)
            {
                animationCharacter animationCharacter = new animationCharacter();
                animationCharacter.status = Loaded[gameId + ""].nameStatus[i][j];
                animationCharacter.action = Loaded[gameId + ""].nameAction[i][j];
                animationCharacter.scale = Loaded[gameId + ""].scale[i][j];
                animationCharacter.targetPos = Loaded[gameId + ""].targetPos[i][j];
                animationCharacter.mapCharacter = Loaded[gameId + ""].mapCharacter[i][j];
                animationCharacter.anpha = Loaded[gameId + ""].anpha[i][j];
                dataNPC.listAnimation.Add(animationCharacter);
            }
            listDataCharacterGame2New.Add(dataNPC);
        }

        // Selection ids are also 1-based question numbers; each image j has a matching local
        // position.
        for (int i = 0; i < Loaded[gameId + ""].idSelection.Count; i++)
        {
            DataSelection dataSelection = new DataSelection();
            dataSelection.id = Loaded[gameId + ""].idSelection[i];
            for (int j = 0; j < Loaded[gameId + ""].imageSelection[i].Length; j++)
            {
                dataSelection.image.Add(Loaded[gameId + ""].imageSelection[i][j]);
                dataSelection.localPos.Add(Loaded[gameId + ""].localPosSelection[i][j]);
                
            }
            ListSelection.Add(dataSelection);
        }

        tongCauHoi = Loaded[gameId + ""].voiceQues.Length;
        // listIndex must hold at least three entries: the layer orders of the items, characters
        // and selections. 0 keeps the default order; a value n sets sibling index n+1, for example
        // 2 gives 3.
        if (Loaded[gameId + ""].listIndex[0] != 0)
        {
            ItemTranform.SetSiblingIndex(Loaded[gameId + ""].listIndex[0] + 1);
        }
       if (Loaded[gameId + ""].listIndex[1] != 0)
        {
            CharacterTransform.SetSiblingIndex(Loaded[gameId + ""].listIndex[1] + 1);
        }
        if (Loaded[gameId + ""].listIndex[2] != 0)
        {
            SlectionTranform.SetSiblingIndex(Loaded[gameId + ""].listIndex[2] + 1);
        }
        PlayGame(cauHoiCurrent);
    }
    private void PlayGame(int indexCauHoi)
    {
        // Resets per-question state. It stops the previous question's feedback coroutines so that
        // their voices do not play over the new question's voice.
        Diem = 0;
        tuongTacItem = false;
        if (handHuongDan != null)
        {
            Destroy(handHuongDan);
        }
        if (cortinTrue != null)
        {
            StopCoroutine(cortinTrue);
        }
        if (cortinFalse != null)
        {
            StopCoroutine(cortinFalse);
        }
        SoundManager.instance.PlayClip(listGame2New[indexCauHoi].voiceCauHoi);
        if (cortine12SKhongTuongTac != null)
        {
            StopCoroutine(cortine12SKhongTuongTac);
        }
        if (cortineKhongTuongTac != null)
        {
            StopCoroutine(cortineKhongTuongTac);
        }
        cortineKhongTuongTac = StartCoroutine(CheckKhongTuongTac(indexCauHoi));
        // Kills any draining tween from the idle timer, refills both sliders instantly (duration
        // 0), then hides the bar.
        progressBar.transform.GetChild(0).GetComponent<Slider>().DOKill();
        progressBar.transform.GetChild(1).GetComponent<Slider>().DOKill();
        progressBar.transform.GetChild(0).GetComponent<Slider>().DOValue(1,0);
        progressBar.transform.GetChild(1).GetComponent<Slider>().DOValue(1, 0);
        progressBar.SetActive(false);
        // The display is 1-based; for example, index 0 of 5 questions shows "1/5".
        Round.text = (indexCauHoi + 1) + "/" + tongCauHoi;
        tongSoCauDungTrongRound = 0;
        countSoCauDung = 0;
        // Destroy takes effect at the end of the frame, so the new items' sibling indexes equal
        // their data index i only after that. Tap handlers use this to look up voice and content.
        foreach (Transform child in SlectionTranform)
        {
            Destroy(child.gameObject);
        }
        foreach (Transform child in ItemTranform)
        {
            Destroy(child.gameObject);
        }
        for (int i = 0; i < listGame2New[indexCauHoi].sprite.Count; i++)
        {
            GameObject item = Instantiate(Item, ItemTranform);
            item.transform.localPosition = listGame2New[indexCauHoi].localPos[i];
            item.GetComponent<Image>().sprite = listGame2New[indexCauHoi].sprite[i];
            item.GetComponent<Image>().SetNativeSize();
            item.GetComponent<ItemGame2New>().value = listGame2New[indexCauHoi].value[i];
            item.GetComponent<ItemGame2New>().mapAction = listGame2New[indexCauHoi].mapAction[i];
            // An endless yoyo pulse between scale 1 and 1.05 every 0.65 s; a wrong tap kills it.
            item.transform.DOScale(Vector3.one*1.05f, 0.65f).SetLoops(-1, LoopType.Yoyo);
            // The lambda captures this iteration's item, so each button reports its own object.
            item.GetComponent<Button>().onClick.AddListener(()=> {
                StartCoroutine(OnClickItem(item));
            });
            // A question with no "True" item can never complete through taps; only the idle timer
            // ends it.
            if (listGame2New[indexCauHoi].value[i] == "True")
            {
                tongSoCauDungTrongRound += 1;
            }           
        }
        // Characters and selections are keyed by the 1-based question number.
        InstantiateCharacter(indexCauHoi + 1);
        Selection(indexCauHoi+1);
        // The finger guide is offered only on the first question.
        if (indexCauHoi ==0)
        {
            StartCoroutine(FingerHuongDan()); 
        }
    }
    IEnumerator FingerHuongDan()
    {
        yield return new WaitForSeconds(5);
        // After 5 s without a tap, it points at the first child whose value is "True".
        if (tuongTacItem == false)
        {
            foreach (Transform child in ItemTranform)
            {
                if (child.GetComponent<ItemGame2New>().value == "True")
                {
                    handHuongDan = Instantiate(FingerGuide,transform);
                    // The guide is the last child after Instantiate; index childCount-2 places it
                    // just below the topmost sibling.
                    handHuongDan.transform.SetSiblingIndex(transform.childCount-2);
                    handHuongDan.transform.localPosition = child.localPosition;
                    break;
                }
            }
        }
    }
    void InstantiateCharacter(int round)
    {
        // Removes the previous question's characters before spawning this question's.
        foreach (GameObject item in listCharacter)
        {
            Destroy(item);
        }
        listCharacter = new List<GameObject>();
        foreach (DataCharacter data in listDataCharacterGame2New)
        {
            // Spawn order follows the order of matching entries in listDataCharacterGame2New;
            // playSpineAnimation counts through the same order to pick listCharacter entries.
            if (data.id == round)
            {
                GameObject character = Instantiate(PrepareSource.instance.SwitchCharacter(data.name), CharacterTransform);
                // Keeps x and y from the data and forces z to -1.
                character.transform.localPosition = new Vector3(data.localPos.x,data.localPos.y,-1);
                listCharacter.Add(character);
                for (int i = 0; i < data.listAnimation.Count; i++)
                {
                    // At spawn, only entries whose status is "idle" apply. Any action other than
                    // show or hide starts looping, scales the character and moves it. "hide"
                    // starts it at alpha 0, and "show" does nothing here.
                    if (data.listAnimation[i].status == "idle")
                    {
                        if (data.listAnimation[i].action != "show" && data.listAnimation[i].action != "hide")
                        {
                            if (character.GetComponent<SkeletonGraphic>() != null)
                            {
                                character.GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, data.listAnimation[i].action, true);
                            }
                            // Multiplies the prefab's scale; for example, (-1,1,1) with 0.8 gives
                            // (-0.8,0.8,0.8), which keeps a horizontal flip.
                            character.transform.localScale = character.transform.localScale * data.listAnimation[i].scale;
                            // (9999,9999,9999) is the marker for "no move"; any other target is
                            // reached over 2 s.
                            if (data.listAnimation[i].targetPos != new Vector3(9999,9999,9999))
                            {
                                character.transform.DOLocalMove(data.listAnimation[i].targetPos, 2);
                            }
                        }
                        else if (data.listAnimation[i].action == "hide")
                        {
                            character.GetComponent<CanvasGroup>().alpha = 0;
                        }
                    }
                }
            }
        }
    }
    void Selection(int indexCauHoi)
    {
        // Adds extra images for the question whose id equals the 1-based number passed in.
        if (ListSelection.Count != 0)
        {
            foreach (DataSelection dataSelection in ListSelection)
            {
                if (dataSelection.id == indexCauHoi)
                {
                    for (int i = 0; i < dataSelection.image.Count; i++)
                    {
                        GameObject item = Instantiate(itemSelection,SlectionTranform);
                        item.transform.localPosition = dataSelection.localPos[i];
                        item.GetComponent<Image>().sprite = dataSelection.image[i];
                        item.GetComponent<Image>().SetNativeSize();
                        // When FullScreen.instance.ratioPotaint is below 0.6, the image width is
                        // rescaled by setRectTranform.
                        if (FullScreen.instance.ratioPotaint < 0.6f)
                        {
                            setRectTranform(item);
                        }
                    }
                }
            }
        }
    }
    private void setRectTranform(GameObject gameObj)
    {
        float ratioGame = 1.7786666f;
        float ratioDevice = (float)Screen.width/(float)Screen.height;
        // Both ratios are rounded to 3 decimals and their difference is divided by 1.8. For a
        // 2400x1080 screen: (2.222-1.779)/1.8 ≈ 0.246, so a width of 200 becomes about 249.
        // Narrower screens shrink the width; the height is unchanged.
        float addPercent = 1 + (float)((System.Math.Round(ratioDevice, 3) - System.Math.Round(ratioGame, 3)) / 1.8f);
        gameObj.GetComponent<RectTransform>().sizeDelta = new Vector2(gameObj.GetComponent<RectTransform>().sizeDelta.x * addPercent, gameObj.GetComponent<RectTransform>().sizeDelta.y);
    }

    private IEnumerator OnClickItem(GameObject item)
    {
        // Cleared on every tap, so advancing waits for this tap's own feedback voice.
        checkDoneVoice = false;
        if (handHuongDan != null)
        {
            Destroy(handHuongDan);
        }
        // Each tap restarts the 12 s reminder for the question that is current at tap time.
        if (cortine12SKhongTuongTac != null)
        {
            StopCoroutine(cortine12SKhongTuongTac);
        }
        tuongTacItem = true;
        cortine12SKhongTuongTac = StartCoroutine(cortine12sKhongTuongTac(cauHoiCurrent));
        // The reaction coroutine runs up to its first yield before the feedback below starts. Its
        // stop of cortinTrue and cortinFalse therefore cuts only earlier taps' feedback.
        StartCoroutine(playSpineAnimation(item));
        if (item.GetComponent<ItemGame2New>().value == "True")
        {
            // Disabling stops the item from being counted twice. The instant fade hides it but
            // keeps its sibling slot, so the other items' indexes stay valid.
            item.GetComponent<Button>().interactable = false;
            countSoCauDung += 1;
            // Integer division makes this 0 until the last correct item is found: with 3 correct
            // items, 2/3 gives 0 and 3/3 gives 100. Only the completing tap adds to _diemTong.
            Diem = countSoCauDung / tongSoCauDungTrongRound * 100;
            _diemTong += Diem;
            item.GetComponent<Image>().DOFade(0, 0);
            cortinTrue = StartCoroutine(SoundTrue(item, cauHoiCurrent)); 
            if (countSoCauDung == tongSoCauDungTrongRound)
            {
                // The question is done: its idle watcher must not skip past it while the
                // feedback voice plays.
                if (cortineKhongTuongTac != null)
                {
                    StopCoroutine(cortineKhongTuongTac);
                }
                // A question's result is recorded once. The text is taken at the tapped item's
                // index, and the score is the 100 just computed.
                if (!APIRequest.instance.upPoint.steps[gameId + ""].result.ContainsKey(cauHoiCurrent.ToString()))
                {
                    APIRequest.instance.upPoint.steps[gameId + ""].result.Add(cauHoiCurrent.ToString(), APIRequest.instance.CreateInfoPerRound(listGame2New[cauHoiCurrent].content[item.transform.GetSiblingIndex()], Diem));
                }
                if (cauHoiCurrent < tongCauHoi - 1)
                {
                    Debug.Log(Diem);
                    // cauHoiCurrent advances before the wait, so other coroutines reading it
                    // during the wait already see the next question.
                    cauHoiCurrent += 1;
                    yield return new WaitUntil(() => checkDoneVoice == true);
                    PlayGame(cauHoiCurrent);
                }
                else
                {
                    // Integer average of the question scores; for example, 200 over 3 questions
                    // gives 66.
                    APIRequest.instance.upPoint.steps[gameId + ""].point = _diemTong / tongCauHoi;
                    yield return new WaitUntil(() => checkDoneVoice == true);
                    if (FromHome) PrepareSource.instance.NextStep();
                    else LoadSingleGame.instance.NextStep();
                }
            }

        }
        else if (item.GetComponent<ItemGame2New>().value == "False")
        {
            // A wrong item stops pulsing but stays tappable.
            item.transform.DOKill();
            cortinFalse = StartCoroutine(SoundFalse(item, cauHoiCurrent)); 
        }
    }
    IEnumerator playSpineAnimation(GameObject item)
    {
        // Only items with a nonzero mapAction drive a character.
        if (item.GetComponent<ItemGame2New>().mapAction != 0)
        {
            int index = 0;
            // Captures the question so the reset step can detect that a new question started while
            // it waited.
            int question = cauHoiCurrent;
            if (cortinTrue != null)
            {
                StopCoroutine(cortinTrue);
            }
            if (cortinFalse != null)
            {
                StopCoroutine(cortinFalse);
            }
            // index counts only this question's characters, matching listCharacter's spawn order,
            // so listCharacter[index] is the spawned object for this entry.
            foreach (DataCharacter character in listDataCharacterGame2New)
            {
                if (character.id == cauHoiCurrent + 1)
                {
                    for (int i = 0; i < character.listAnimation.Count; i++)
                    {
                        // The first entry whose mapCharacter equals the item's mapAction is
                        // applied; the break then moves on to the next character.
                        if (character.listAnimation[i].mapCharacter == item.GetComponent<ItemGame2New>().mapAction)
                        {
                            if (character.listAnimation[i].action == "show" || character.listAnimation[i].action == "hide")
                            {
                                // show and hide fade the CanvasGroup to anpha over 0.75 s.
                                listCharacter[index].GetComponent<CanvasGroup>().DOFade(character.listAnimation[i].anpha, 0.75f);
                                // A scale of 0 leaves the current scale untouched. Otherwise the
                                // scale is reset to unit size with the flip sign kept, then
                                // multiplied: x -0.8 with 1.2 becomes (-1.2,1.2,1.2).
                                if (character.listAnimation[i].scale != 0)
                                {
                                    if (listCharacter[index].transform.localScale.x < 0)
                                    {
                                        listCharacter[index].transform.localScale = new Vector3(-1, 1, 1);
                                    }
                                    else
                                    {
                                        listCharacter[index].transform.localScale = Vector3.one;
                                    }
                                    listCharacter[index].transform.localScale = listCharacter[index].transform.localScale * character.listAnimation[i].scale;
                                }
                                if (character.listAnimation[i].targetPos != new Vector3(9999, 9999, 9999))
                                {
                                    listCharacter[index].transform.DOLocalMove(character.listAnimation[i].targetPos, 2);
                                }
                            }
                            else
                            {
                                if (listCharacter[index].GetComponent<SkeletonGraphic>() != null)
                                {
                                    Spine.TrackEntry trackEntry=null;
                                    // Plays the action looping, rescales with the same flip rule,
                                    // and then waits for the track entry to complete and for any
                                    // move tween to finish.
                                    trackEntry = listCharacter[index].GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, character.listAnimation[i].action, true);
                                    if (listCharacter[index].transform.localScale.x < 0)
                                    {
                                        listCharacter[index].transform.localScale = new Vector3(-1, 1, 1);
                                    }
                                    else
                                    {
                                        listCharacter[index].transform.localScale = Vector3.one;
                                    }
                                    listCharacter[index].transform.localScale = listCharacter[index].transform.localScale * character.listAnimation[i].scale;
                                    Tween mytween = null;
                                    if (character.listAnimation[i].targetPos != new Vector3(9999, 9999, 9999))
                                    {
                                        mytween = listCharacter[index].transform.DOLocalMove(character.listAnimation[i].targetPos, 2);
                                    }
                                    yield return new WaitForSpineAnimationComplete(trackEntry);
                                    if (mytween != null)
                                    {
                                        yield return mytween.WaitForCompletion();
                                    }
                                    // A new question has rebuilt listCharacter meanwhile.
                                    if (question != cauHoiCurrent)
                                    {
                                        yield break;
                                    }
                                    // Afterwards it switches back to an entry whose action is
                                    // "idle"; when several match, the last one applied stays.
                                    for (int j = 0; j < character.listAnimation.Count; j++)
                                    {
                                        if (character.listAnimation[j].action == "idle")
                                        {
                                            listCharacter[index].GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, character.listAnimation[j].action, true);
                                        }
                                    }
                                    mytween = null;
                                }
                                else
                                {
                                    // Characters without a SkeletonGraphic only rescale and move,
                                    // with no waiting.
                                    if (listCharacter[index].transform.localScale.x < 0)
                                    {
                                        listCharacter[index].transform.localScale = new Vector3(-1, 1, 1);
                                    }
                                    else
                                    {
                                        listCharacter[index].transform.localScale = Vector3.one;
                                    }
                                    listCharacter[index].transform.localScale = listCharacter[index].transform.localScale * character.listAnimation[i].scale;
                                    if (character.listAnimation[i].targetPos != new Vector3(9999, 9999, 9999))
                                    {
                                        listCharacter[index].transform.DOLocalMove(character.listAnimation[i].targetPos, 2);
                                    }
                                }
                            }
                            break;
                        }
                    }
                    index++;
                }
            }
        }     
    }
    IEnumerator SoundTrue(GameObject item, int indexCauHoi)
    {
        // Read before any yield; it equals the item's data index, which selects its voice.
        int siblingIndex = item.transform.GetSiblingIndex();
        SoundManager.instance.PlayClip(SoundRight);
        // Each wait lasts the length of the clip on the shared music source after PlayClip.
        yield return new WaitForSeconds(SoundManager.instance.musicSource.clip.length);
        SoundManager.instance.PlayClip(listGame2New[indexCauHoi].voice[siblingIndex]);
        yield return new WaitForSeconds(SoundManager.instance.musicSource.clip.length);
        // Releases the WaitUntil in OnClickItem.
        checkDoneVoice = true;
    }

    IEnumerator SoundFalse(GameObject item, int indexCauHoi)
    {
        int siblingIndex = item.transform.GetSiblingIndex();
        SoundManager.instance.PlayClip(SoundWrong);
        yield return new WaitForSeconds(SoundManager.instance.musicSource.clip.length);
        SoundManager.instance.PlayClip(listGame2New[indexCauHoi].voice[siblingIndex]);
        yield return new WaitForSeconds(SoundManager.instance.musicSource.clip.length);
        // Also set after a wrong answer, although OnClickItem only waits on it after the last
        // correct item.
        checkDoneVoice = true;
    }
    IEnumerator CheckKhongTuongTac(int indexCauHoi)
    {
        // Timeline from the start of the question: at 12 s the question voice replays if there has
        // been no tap. At 34 s the bar appears and drains over 4 s, at 36 s the voice may replay,
        // and at 38 s the question times out. Only completing the question or a new PlayGame stops
        // this.
        yield return new WaitForSeconds(12);
        if (tuongTacItem == false)
        {
            SoundManager.instance.PlayClip(listGame2New[indexCauHoi].voiceCauHoi);
        }
        yield return new WaitForSeconds(22);
        progressBar.SetActive(true);
        progressBar.transform.GetChild(0).GetComponent<Slider>().DOValue(0, 4);
        progressBar.transform.GetChild(1).GetComponent<Slider>().DOValue(0, 4);
        yield return new WaitForSeconds(2);
        if (tuongTacItem == false)
        {
            SoundManager.instance.PlayClip(listGame2New[indexCauHoi].voiceCauHoi);
        }
        yield return new WaitForSeconds(2);
        // A timed-out question records a score of 0 with the first item's text, unless a result
        // already exists.
        if (!APIRequest.instance.upPoint.steps[gameId + ""].result.ContainsKey(indexCauHoi.ToString()))
        {
            APIRequest.instance.upPoint.steps[gameId + ""].result.Add(indexCauHoi.ToString(), APIRequest.instance.CreateInfoPerRound(listGame2New[indexCauHoi].content[0], 0));
        }
        if (cauHoiCurrent < tongCauHoi - 1)
        {
            cauHoiCurrent += 1;
            // No tap waits on this here: a question's last right tap stops this watcher.
            checkDoneVoice = true;
            PlayGame(cauHoiCurrent);
        }
        else
        {
            APIRequest.instance.upPoint.steps[gameId + ""].point = _diemTong / tongCauHoi;
            if (FromHome) PrepareSource.instance.NextStep();
            else LoadSingleGame.instance.NextStep();
        }
        
    }
    /// <summary>
    /// Replays the question voice 12 s after the latest tap unless another tap or a new question
    /// restarts or stops it.
    /// </summary>
    IEnumerator cortine12sKhongTuongTac(int indexCauHoi)
    {
        yield return new WaitForSeconds(12);
        SoundManager.instance.PlayClip(listGame2New[indexCauHoi].voiceCauHoi);
    }
    void OnDisable() {
        // Drops the clip left on the shared music source when this object is disabled.
        SoundManager.instance.musicSource.clip = null;
    }
}
