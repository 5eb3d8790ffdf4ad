using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Video;

/// <summary>
/// The new drag-and-drop game (platform 10), played like GameKeoThaController over the
/// GameKeoThaNew data: round i shows question i's place and voice and answer i's items, and the
/// child drops the right items (the answer's resources marked true, or all of them when none is
/// marked) on the place. A round scores 100, or 50 once a wrong item was dropped, or 0 when its
/// time runs out; the game's point is the average, and NextStep follows the last round.
/// </summary>
public class GameKeoThaNewController : MonoBehaviour
{
    public int gameId;
    public RawImage AnhNenOrVideo;
    public RenderTexture videoRenderTexture;
    /// <summary>An item: an Image, with a Text child (if any) for the item's text.</summary>
    public GameObject ItemPrefab;
    public Transform transformItem;
    /// <summary>The place the items are dropped on: an Image showing the question's picture.</summary>
    public Transform PlaceVungChon;
    public Text Round;
    /// <summary>The countdown bar: its sliders run from 1 to 0 in the last ten seconds.</summary>
    public GameObject Progress;

    private GameKeoThaNew data;
    private bool fromSingleGame;
    private int tongCauHoi;
    private int cauHoiHienTai;
    private int diem;
    private bool checkNuaDiem;
    private bool isRoundOver;
    private bool isGameOver;
    private int soItemDung;
    private int soItemDaDat;
    private string content = "";
    private Coroutine corWaitProgress;
    private readonly List<Tween> tweenCountDown = new List<Tween>();

    /// <summary>True while the items may be dragged: not while a question voice plays.</summary>
    public bool CheckKeoItem { get; private set; }

    private void Start()
    {
        data = GetData();
        if (data == null)
        {
            Debug.Log("No data for game " + gameId);
            GameOver();
            return;
        }

        if (data.BG != null)
        {
            AnhNenOrVideo.texture = data.BG;
        }
        else
        {
            AnhNenOrVideo.texture = videoRenderTexture;
            AnhNenOrVideo.gameObject.GetComponent<VideoPlayer>().url = data.pathVideo;
            AnhNenOrVideo.gameObject.GetComponent<VideoPlayer>().Play();
        }

        DropPlace place = PlaceVungChon.GetComponent<DropPlace>();
        if (place == null)
        {
            place = PlaceVungChon.gameObject.AddComponent<DropPlace>();
        }
        place.controller = this;

        // A round needs its question (voice, place) and its answer (items).
        tongCauHoi = Mathf.Min(data.voiceQues != null ? data.voiceQues.Length : 0, data.spriteItem.Count);
        if (tongCauHoi == 0)
        {
            GameOver();
            return;
        }
        PlayGame(0);
    }

    private void OnDisable()
    {
        KillCountDown();
    }

    /// <summary>
    /// The data of the loader that prepared this game: PrepareSource in Home, LoadSingleGame in
    /// GamePlay.
    /// </summary>
    private GameKeoThaNew GetData()
    {
        string key = gameId.ToString();
        if (PrepareSource.instance != null && PrepareSource.instance.listGameKeoThaNew.TryGetValue(key, out GameKeoThaNew found))
        {
            return found;
        }
        if (LoadSingleGame.instance != null && LoadSingleGame.instance.listGameKeoThaNew != null
            && LoadSingleGame.instance.listGameKeoThaNew.TryGetValue(key, out found))
        {
            fromSingleGame = true;
            return found;
        }
        return null;
    }

    public void PlayGame(int cauHoi)
    {
        StartCoroutine(DelayPlayGame(cauHoi));
    }

    /// <summary>
    /// Clears the last round, builds this one, plays the question voice and only then lets the
    /// child drag; the countdown starts after that.
    /// </summary>
    private IEnumerator DelayPlayGame(int cauHoi)
    {
        cauHoiHienTai = cauHoi;
        CheckKeoItem = false;
        isRoundOver = false;
        checkNuaDiem = false;
        soItemDaDat = 0;
        if (corWaitProgress != null)
        {
            StopCoroutine(corWaitProgress);
        }
        KillCountDown();
        Progress.SetActive(false);
        foreach (Transform child in transformItem)
        {
            Destroy(child.gameObject);
        }

        Round.text = (cauHoi + 1) + "/" + tongCauHoi;

        Image placeImage = PlaceVungChon.GetComponent<Image>();
        if (data.spriteQues != null && cauHoi < data.spriteQues.Length)
        {
            placeImage.sprite = data.spriteQues[cauHoi];
            placeImage.SetNativeSize();
        }
        if (data.localPosQues != null && cauHoi < data.localPosQues.Length)
        {
            PlaceVungChon.localPosition = data.localPosQues[cauHoi];
        }

        bool[] isRight = GetRightItems(cauHoi);
        soItemDung = 0;
        content = "";
        for (int j = 0; j < data.spriteItem[cauHoi].Length; j++)
        {
            GameObject item = Instantiate(ItemPrefab, transformItem);
            item.GetComponent<Image>().sprite = data.spriteItem[cauHoi][j];
            item.GetComponent<Image>().SetNativeSize();
            Vector3 localPos = j < data.localPosItem[cauHoi].Length ? data.localPosItem[cauHoi][j] : Vector3.zero;
            item.transform.localPosition = localPos;

            string text = j < data.textItem[cauHoi].Length ? data.textItem[cauHoi][j] : " ";
            Text label = item.GetComponentInChildren<Text>(true);
            if (label != null)
            {
                label.text = text;
            }

            if (item.GetComponent<CanvasGroup>() == null)
            {
                item.AddComponent<CanvasGroup>();
            }
            DragItem drag = item.GetComponent<DragItem>();
            if (drag == null)
            {
                drag = item.AddComponent<DragItem>();
            }
            drag.controller = this;
            drag.isRight = isRight[j];
            drag.startPos = localPos;

            if (isRight[j])
            {
                soItemDung++;
                // The round's content is the text of its first right item.
                if (content == "" && !string.IsNullOrWhiteSpace(text))
                {
                    content = text.Trim();
                }
            }
        }

        yield return StartCoroutine(PlayQuestionVoice());
        CheckKeoItem = true;
        corWaitProgress = StartCoroutine(WaitProgress());
    }

    /// <summary>
    /// The answer's resources marked true are right; when none is marked, every item belongs on
    /// the place.
    /// </summary>
    private bool[] GetRightItems(int cauHoi)
    {
        var isRight = new bool[data.spriteItem[cauHoi].Length];
        List<Node> nodes = null;
        if (APIRequest.instance.dicData.TryGetValue(gameId.ToString(), out DataGame dataGame)
            && dataGame.data.answers != null && cauHoi < dataGame.data.answers.Count)
        {
            nodes = dataGame.data.answers[cauHoi].resource;
        }

        bool anyMarked = false;
        for (int j = 0; j < isRight.Length; j++)
        {
            isRight[j] = nodes != null && j < nodes.Count && nodes[j].value;
            anyMarked |= isRight[j];
        }
        if (!anyMarked)
        {
            for (int j = 0; j < isRight.Length; j++)
            {
                isRight[j] = true;
            }
        }
        return isRight;
    }

    private IEnumerator PlayQuestionVoice()
    {
        AudioClip voice = data.voiceQues[cauHoiHienTai];
        if (voice != null)
        {
            SoundManager.instance.PlayClip(voice);
            yield return new WaitForSeconds(voice.length);
        }
    }

    /// <summary>
    /// Ten seconds of play, then the question again and a ten-second countdown; when that runs
    /// out the round ends with 0.
    /// </summary>
    private IEnumerator WaitProgress()
    {
        yield return new WaitForSeconds(10);

        CheckKeoItem = false;
        yield return StartCoroutine(PlayQuestionVoice());
        CheckKeoItem = true;

        Progress.SetActive(true);
        foreach (Slider slider in Progress.GetComponentsInChildren<Slider>(true))
        {
            slider.value = 1;
            tweenCountDown.Add(slider.DOValue(0, 10));
        }
        yield return new WaitForSeconds(10);

        corWaitProgress = null;
        EndRound(0);
    }

    private void KillCountDown()
    {
        foreach (Tween tween in tweenCountDown)
        {
            if (tween != null && tween.IsPlaying())
            {
                tween.Kill();
            }
        }
        tweenCountDown.Clear();
    }

    /// <summary>
    /// An item dropped on the place: a right one stays there and counts, a wrong one halves the
    /// round's point and goes back.
    /// </summary>
    public void OnDropItem(DragItem item)
    {
        if (!CheckKeoItem || isRoundOver || item.isPlaced)
        {
            return;
        }

        if (item.isRight)
        {
            item.isPlaced = true;
            item.transform.DOKill();
            item.transform.position = PlaceVungChon.position;
            SoundManager.instance.PlayFxSound("right");
            soItemDaDat++;
            if (soItemDaDat >= soItemDung)
            {
                EndRound(checkNuaDiem ? 50 : 100);
            }
        }
        else
        {
            SoundManager.instance.PlayFxSound("wrong");
            checkNuaDiem = true;
        }
    }

    /// <summary>
    /// Records the round's point once (a result already stored for the round is kept) and moves
    /// on.
    /// </summary>
    private void EndRound(int point)
    {
        if (isRoundOver)
        {
            return;
        }
        isRoundOver = true;
        CheckKeoItem = false;
        if (corWaitProgress != null)
        {
            StopCoroutine(corWaitProgress);
            corWaitProgress = null;
        }
        KillCountDown();
        Progress.SetActive(false);

        Debug.Log("Diem cau " + cauHoiHienTai + ": " + point);
        diem += point;
        if (APIRequest.instance.upPoint.steps.TryGetValue(gameId.ToString(), out var step)
            && !step.result.ContainsKey(cauHoiHienTai.ToString()))
        {
            step.result.Add(cauHoiHienTai.ToString(), APIRequest.instance.CreateInfoPerRound(content, point));
        }
        StartCoroutine(NextRound());
    }

    private IEnumerator NextRound()
    {
        // Lets the right sound finish before the next question starts.
        yield return new WaitForSeconds(1);
        if (cauHoiHienTai < tongCauHoi - 1)
        {
            PlayGame(cauHoiHienTai + 1);
        }
        else
        {
            GameOver();
        }
    }

    private void GameOver()
    {
        if (isGameOver)
        {
            return;
        }
        isGameOver = true;

        // The average is integer division of the summed round points: 100 + 50 + 0 gives 50.
        if (tongCauHoi > 0 && APIRequest.instance.upPoint.steps.TryGetValue(gameId.ToString(), out var step))
        {
            Debug.Log("Diem trung binh game 10: " + diem / tongCauHoi);
            step.point = diem / tongCauHoi;
        }
        StartCoroutine(DelayGameOver());
    }

    private IEnumerator DelayGameOver()
    {
        yield return new WaitForSeconds(1);
        if (!fromSingleGame && PrepareSource.instance != null)
        {
            PrepareSource.instance.NextStep();
        }
        else if (LoadSingleGame.instance != null)
        {
            LoadSingleGame.instance.NextStep();
        }
    }

    /// <summary>
    /// An item of the round, added at run time: it follows the pointer while dragged and goes
    /// back to its start unless the place took it.
    /// </summary>
    public class DragItem : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        /// <summary>Set by the controller when it adds the item; not scene data.</summary>
        [System.NonSerialized] public GameKeoThaNewController controller;
        public bool isRight;
        public bool isPlaced;
        public Vector3 startPos;
        private bool isDragging;

        public void OnBeginDrag(PointerEventData eventData)
        {
            isDragging = controller != null && controller.CheckKeoItem && !isPlaced;
            if (!isDragging)
            {
                return;
            }

            transform.DOKill();
            transform.SetAsLastSibling();
            // Lets the place under the pointer receive the drop.
            CanvasGroup canvasGroup = GetComponent<CanvasGroup>();
            canvasGroup.blocksRaycasts = false;
            canvasGroup.alpha = 0.6f;
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (!isDragging)
            {
                return;
            }

            Canvas canvas = GetComponentInParent<Canvas>();
            float scale = canvas != null && canvas.scaleFactor > 0 ? canvas.scaleFactor : 1f;
            GetComponent<RectTransform>().anchoredPosition += eventData.delta / scale;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (!isDragging)
            {
                return;
            }

            isDragging = false;
            CanvasGroup canvasGroup = GetComponent<CanvasGroup>();
            canvasGroup.alpha = 1f;
            canvasGroup.blocksRaycasts = !isPlaced;
            if (!isPlaced)
            {
                transform.DOLocalMove(startPos, 0.2f);
            }
        }
    }

    /// <summary>
    /// The place, added at run time: hands each item dropped on it to the controller.
    /// </summary>
    public class DropPlace : MonoBehaviour, IDropHandler
    {
        [System.NonSerialized] public GameKeoThaNewController controller;

        public void OnDrop(PointerEventData eventData)
        {
            if (controller == null || eventData.pointerDrag == null)
            {
                return;
            }

            DragItem item = eventData.pointerDrag.GetComponent<DragItem>();
            if (item != null)
            {
                controller.OnDropItem(item);
            }
        }
    }
}
