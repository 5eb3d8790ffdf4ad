/*
 * Runs one round of a matching game. It reads the round's data from APIRequest by gameID and
 * splits the first answer's resources into true and false nodes. It pairs those nodes by order, so
 * each draggable piece sits at a false node's position and its hidden target at the matching true
 * node's position. Binding drives setup as a coroutine: background or video, question audio, main
 * image, characters, pieces and targets, selection images and layer order, then two timers that
 * later show a progress bar and a hand guide. Each Update compares the public temp with the
 * true-node count; the first time the round ends, the result is recorded once and control returns
 * to the loader.
 */
using DG.Tweening;
using Spine.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

namespace Game_4
{
    /// <summary>
    /// Lifecycle order matters: Awake loads data and builds trueList and falseList, then Start
    /// creates the collections and the character map before Binding begins, so everything Binding
    /// and Update read exists by the first frame.
    /// </summary>
    public class BindingDatasGame4 : MonoBehaviour
    {
        /// <summary>
        /// Must hold the key of this game's entry in APIRequest.instance.dicData by the time Awake
        /// runs; it is also the prefix of every sprite, clip and video key, e.g. 4 gives "4bg" and
        /// "4step2".
        /// </summary>
        [HideInInspector] public int gameID;

        /// <summary>
        /// Round data read in Awake; most lookups use only its first question and first answer, and
        /// that answer's id also serves as the round number.
        /// </summary>
        private Data data;
        public Game4Form form;
        /// <summary>
        /// Character objects created by SetCharacters, each named after its character code so later
        /// calls find it by name instead of creating it again.
        /// </summary>
        private List<GameObject> characters;
        /// <summary>
        /// Maps each answer id to the characters whose id equals it; GetAllCharacterInfo adds a key
        /// for every answer, including answers with no characters.
        /// </summary>
        private Dictionary<int, List<Character>> listNameChars;
        /// <summary>
        /// Selection images created by AddSelectionItem; when a round adds new ones, earlier ones
        /// are only hidden, never destroyed.
        /// </summary>
        private List<GameObject> selection;
        /// <summary>
        /// Set by CancelCreateHelper; while WaitForShowHelp is counting, it stops the hand guide
        /// from being made, and nothing here clears it.
        /// </summary>
        private bool checkCoolDown;
        /// <summary>
        /// Not changed in this class: CheckEndTurn ends the round when it reaches trueList.Count,
        /// and CalcPoint turns it into a percentage.
        /// </summary>
        [HideInInspector] public int temp;
        /// <summary>
        /// Set once by CheckEndTurn. It stops further end checks, so the result is added only once,
        /// and it makes a running TimerCoroutine report false.
        /// </summary>
        private bool isEnd;
        private RenderTexture renderTexture;

        /// <summary>
        /// The resources come from the loader that prepared the game: PrepareSource in Home,
        /// LoadSingleGame in GamePlay.
        /// </summary>
        private static bool FromHome { get { return PrepareSource.instance != null; } }
        /// <summary>
        /// Sprite lists keyed by gameID plus a suffix such as "bg", "question", "step", "touch" or
        /// "select"; the lookups below pick a sprite from a list by its name.
        /// </summary>
        private static Dictionary<string, List<Sprite>> Sprites { get { return FromHome ? PrepareSource.instance.allSprite_4 : LoadSingleGame.instance.allSprite_4; } }
        /// <summary>
        /// Audio clip lists with the same key scheme: "audio" for the question, and "step" plus the
        /// answer id for answer voices.
        /// </summary>
        private static Dictionary<string, List<AudioClip>> Clips { get { return FromHome ? PrepareSource.instance.allAudioClip_4 : LoadSingleGame.instance.allAudioClip_4; } }

        /// <summary>
        /// Loads the round data and the true and false node lists here, so they exist before Start
        /// and before the first Update calls CheckEndTurn.
        /// </summary>
        private void Awake()
        {
            // Indexing the dictionary throws when it has no entry under gameID as text.
            data = APIRequest.instance.dicData[gameID.ToString()].data;
            GetTrueResultList();
            GetFalseResultList();
        }

        private void Start()
        {
            // These must exist before GetAllCharacterInfo fills listNameChars and before Binding
            // creates characters and selections.
            characters = new List<GameObject>();
            listNameChars = new Dictionary<int, List<Character>>();
            selection = new List<GameObject>();

            GetAllCharacterInfo();
            StartCoroutine(Binding());
        }

        private void OnDestroy()
        {
            // The video's render texture goes with the game.
            if (renderTexture != null) Destroy(renderTexture);
        }

        private void Update()
        {
            // Polls every frame until the round ends; CheckEndTurn sets isEnd on the first frame
            // its condition holds.
            if (!isEnd)
            {
                CheckEndTurn();
            }
        }

        /// <summary>
        /// Image and video are handled independently: a non-empty data.image sets the first sprite
        /// under gameID+"bg" as the background, and a non-empty data.video plays the first URL
        /// under gameID+"video".
        /// </summary>
        private void SetSpriteBGDirect()
        {
            if (!string.IsNullOrEmpty(data.image))
            {
                if (Sprites.TryGetValue(gameID + "bg", out var list))
                {
                    var bgIMG = form.bg.GetComponent<Image>();
                    bgIMG.sprite = list[0];
                }
            }

            if (!string.IsNullOrEmpty(data.video))
            {
                // The texture is made before the lookup, so it exists even when no video URL is
                // found.
                SetupTextureForVideo();
                if ((FromHome ? PrepareSource.instance.clip_PLA4 : LoadSingleGame.instance.clip_PLA4).TryGetValue(gameID + "video", out var list))
                {
                    // Both branches play the same URL on the video root's first child; the second
                    // only activates the root first.
                    if (form.videoRoot.activeInHierarchy)
                    {
                        var videoPlayer = form.videoRoot.transform.GetChild(0).GetComponent<VideoPlayer>();
                        videoPlayer.url = list[0];
                        videoPlayer.Play();
                    }
                    else
                    {
                        form.videoRoot.SetActive(true);
                        var videoPlayer = form.videoRoot.transform.GetChild(0).GetComponent<VideoPlayer>();
                        videoPlayer.url = list[0];
                        videoPlayer.Play();
                    }
                }
            }
        }

        /// <summary>
        /// The first child of the video root needs both a RawImage and a VideoPlayer, which share
        /// this 1334 by 750 texture without a depth buffer, so video frames show in the UI; 1334 by
        /// 750 is also the reference size in GetRatioScale.
        /// </summary>
        private void SetupTextureForVideo()
        {
            renderTexture = new RenderTexture(1334, 750, 0, UnityEngine.Experimental.Rendering.GraphicsFormat.R8G8B8A8_UNorm);
            renderTexture.Create();
            form.videoRoot.transform.GetChild(0).GetComponent<RawImage>().texture = renderTexture;
            form.videoRoot.transform.GetChild(0).GetComponent<VideoPlayer>().targetTexture = renderTexture;
        }

        /// <summary>
        /// Uses the first sprite under gameID+"question" at native size, but the position from the
        /// first question is applied even when no sprite is found.
        /// </summary>
        private void SetSpriteMainLetter()
        {
            if (Sprites.TryGetValue(gameID + "question", out var list))
            {
                var mainLBIMG = form.main.GetComponent<Image>();
                mainLBIMG.sprite = list[0];
                mainLBIMG.SetNativeSize();
            }
            form.main.GetComponent<RectTransform>().localPosition = data.questions[0].localPos;
        }

        /// <summary>
        /// Pairs nodes by order, the i-th true node with the i-th false node, so falseList must
        /// have at least as many entries as trueList or falseList[i] throws.
        /// </summary>
        private void SetDataListPrepare()
        {
            for (int i = 0; i < trueList.Count; i++)
            {
                form.rootPre.listPre.Add(SetDataPrepareNode(i, trueList[i], falseList[i]));
            }
        }

        /// <summary>
        /// Builds one draggable piece at the false node's position, named "Touch_" plus the index,
        /// showing the "touch" sprite named by the index. It returns the inner partLetter child,
        /// not the piece, so listPre holds these letters, each renamed to the index and given the
        /// "step" sprite at half scale.
        /// </summary>
        private GameObject SetDataPrepareNode(int index, Node node, Node touchPos)
        {
            GameObject instancePrefab = Instantiate(form.prefabPre, form.rootPre.transform, false);
            instancePrefab.name = "Touch_" + index;

            var instanceIMG = instancePrefab.GetComponent<Image>();
            instanceIMG.sprite = SetSpriteQuestionDirect(false, GetAnswerID(), index);
            instanceIMG.SetNativeSize();
            instancePrefab.GetComponent<RectTransform>().localPosition = touchPos.localPos[0]; // Position = Position of the false choice

            instancePrefab.AddComponent<CanvasGroup>();
            instancePrefab.AddComponent<Choice>();

            var prefabLetter = instancePrefab.GetComponent<PrefControl>().partLetter;
            prefabLetter.name = index.ToString();

            var prefabLetterIMG = prefabLetter.GetComponent<Image>();
            prefabLetterIMG.sprite = SetSpriteQuestionDirect(true, GetAnswerID(), index);
            prefabLetterIMG.SetNativeSize();
            prefabLetter.GetComponent<RectTransform>().localScale = new Vector3(0.5f, 0.5f, 0.5f);
            return prefabLetter;
        }

        private void SetDataListResult()
        {
            for (int i = 0; i < trueList.Count; i++)
            {
                form.rootRes.listRes.Add(SetDataResultNode(i, trueList[i]));
            }
        }

        /// <summary>
        /// The target shows the same "step" sprite as piece i's letter and shares its name, i. It
        /// sits at the true node's position with alpha 0, carries an AnswerPlace, and starts
        /// inactive.
        /// </summary>
        private GameObject SetDataResultNode(int index, Node node)
        {
            GameObject instancePrefab = Instantiate(form.prefabRes, form.rootRes.transform, false);
            instancePrefab.name = index.ToString();

            var instanceIMG = instancePrefab.GetComponent<Image>();
            instanceIMG.sprite = SetSpriteQuestionDirect(true, GetAnswerID(), index);
            instanceIMG.SetNativeSize();
            // Alpha 0 hides the image while keeping its sprite and native size.
            var color = instanceIMG.color;
            color.a = 0f;
            instanceIMG.color = color;
            instancePrefab.GetComponent<RectTransform>().localPosition = node.localPos[0]; // Position = Position of the true choice
            instancePrefab.AddComponent<AnswerPlace>();
            instancePrefab.SetActive(false);
            return instancePrefab;
        }

        private List<Node> trueList;
        /// <summary>
        /// Keeps, in resource order, the first answer's nodes whose value is true; their count is
        /// both the number of pieces and the base of the score.
        /// </summary>
        private void GetTrueResultList()
        {
            var nodes = data.answers[0].resource;
            trueList = new List<Node>();
            for (int i = 0; i < nodes.Count; i++)
            {
                if (nodes[i].value == true)
                {
                    trueList.Add(nodes[i]);
                }
            }
        }

        private List<Node> falseList;
        /// <summary>
        /// Same filter for value false; these nodes only supply the pieces' start positions and the
        /// hand guide's start point.
        /// </summary>
        private void GetFalseResultList()
        {
            var nodes = data.answers[0].resource;
            falseList = new List<Node>();
            for (int i = 0; i < nodes.Count; i++)
            {
                if (nodes[i].value == false)
                {
                    falseList.Add(nodes[i]);
                }
            }
        }

        /// <summary>
        /// A true type reads gameID+"step"+step and a false type reads gameID+"touch"+step, then
        /// returns the sprite whose name is pos as text. E.g. gameID 4, step 2, pos 0 looks for a
        /// sprite named "0" under "4step2". A negative step, a missing key or no name match gives
        /// null.
        /// </summary>
        private Sprite SetSpriteQuestionDirect(bool type, int step, int pos)
        {
            if (step >= 0)
            {
                if (type)
                {
                    if (Sprites.TryGetValue(gameID + "step" + step, out var list))
                    {
                        for (int i = 0; i < list.Count; i++)
                        {
                            if (list[i].name.Equals(pos.ToString()))
                            {
                                return list[i];
                            }
                        }
                    }
                }
                else
                {
                    if (Sprites.TryGetValue(gameID + "touch" + step, out var list))
                    {
                        for (int i = 0; i < list.Count; i++)
                        {
                            if (list[i].name.Equals(pos.ToString()))
                            {
                                return list[i];
                            }
                        }
                    }
                }
            }
            return null;
        }

        private void CheckEndTurn()
        {
            // Ends when temp equals the true-node count, e.g. 3 of 3, or when the fill bar's
            // Counter is 1; with no true nodes and temp at 0, it ends on the first Update.
            if (temp == trueList.Count || form.fillbar.Counter == 1)
            {
                // isEnd is set before the Add, so Update never reaches the Add again, which would
                // throw on the same key.
                isEnd = true;
                form.fillbar.SetValueRun(isEnd);
                // Records ResultQA.point as it currently stands, since CalcPoint is not called
                // here, under the first answer's id, with the content set in Binding.
                APIRequest.instance.upPoint.steps[gameID.ToString()].result.Add(data.answers[0].id.ToString(), CreateInfoPerRound(content, ResultQA.point));
                APIRequest.instance.upPoint.steps[gameID.ToString()].point = ResultQA.point;
                ExitGame();
            }
        }

        public void SetSliderRestart()
        {
            // Refills the bar and sets it running again only when exactly no time remains;
            // otherwise this does nothing.
            if (form.fillbar.timeRemaining == 0)
            {
                form.fillbar.SetTimeToMax();
                form.fillbar.SetValueRun(false);
            }
        }

        /// <summary>
        /// Example: temp 2 with 3 true nodes gives 2 / 3 * 100, about 66.67, and equal counts give
        /// exactly 100; a temp above the count leaves the point unchanged.
        /// </summary>
        public void CalcPoint()
        {
            if (temp < trueList.Count)
            {
                ResultQA.point = (float)temp / trueList.Count * 100;
            }
            else if (temp == trueList.Count)
            {
                ResultQA.point = 100;
            }
        }

        public void ReloadScene()
        {
            // Reloads through PrepareSource.instance only, passing this game object.
            PrepareSource.instance.ReloadGame(gameObject);
        }

        /// <summary>
        /// Hands control back to whichever loader prepared the game, using the same test as the
        /// resource properties.
        /// </summary>
        public void ExitGame()
        {
            if (FromHome) PrepareSource.instance.NextStep();
            else LoadSingleGame.instance.NextStep();
        }

        /// <summary>
        /// Looks under gameID+"audio" for the clip named after pos, which is the question id;
        /// returns null when there is none.
        /// </summary>
        private AudioClip SetQuestionAudioClip(int pos)
        {
            var listClips = new List<AudioClip>();
            if (Clips.TryGetValue(gameID + "audio", out listClips))
            {
                for (int i = 0; i < listClips.Count; i++)
                {
                    if (listClips[i].name.Equals(pos.ToString()))
                    {
                        return listClips[i];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// With no clip it ends at once. Otherwise it waits 0.2 s, plays the clip and waits its
        /// length, so a caller that yields on it resumes after the audio.
        /// </summary>
        private IEnumerator PlayQuestionClip(int pos)
        {
            var clip = SetQuestionAudioClip(pos);
            if (clip != null)
            {
                yield return new WaitForSeconds(0.2f);
                SoundManager.instance.PlayClip(clip);
                yield return new WaitForSeconds(clip.length);
            }
        }

        /// <summary>
        /// Looks under gameID+"step" plus pos, the answer id, for a clip with the given name.
        /// </summary>
        private AudioClip SetAnswerAudioClip(int pos, string name)
        {
            var listClips = new List<AudioClip>();
            if (Clips.TryGetValue(gameID + "step" + pos, out listClips))
            {
                for (int i = 0; i < listClips.Count; i++)
                {
                    if (listClips[i].name.Equals(name))
                    {
                        return listClips[i];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The 0.5 s pause and the clip-length wait apply only when a clip is found; the callback
        /// runs at the end either way.
        /// </summary>
        private IEnumerator PlayAnswerClip(int pos, string name, Action action)
        {
            var clip = SetAnswerAudioClip(pos, name);
            if (clip != null)
            {
                yield return new WaitForSeconds(0.5f);
                SoundManager.instance.PlayClip(clip);
                yield return new WaitForSeconds(clip.length);
            }
            action?.Invoke();
        }

        private int GetQuestionID()
        {
            return data.questions[0].id;
        }

        public int GetAnswerID()
        {
            // Value throws if the first answer has no id; this id selects the step, touch and
            // audio lists and the round's characters.
            return data.answers[0].id.Value;
        }

        /// <summary>
        /// Counts frame time up to 10 s while the round runs. If isEnd turns true first, it reports
        /// false and stops. Otherwise the loop exits only once elapsed time passes 10, so the final
        /// check always holds and it reports true.
        /// </summary>
        private IEnumerator TimerCoroutine(Action<bool> action)
        {
            float elapsedTime = 0f;
            while (elapsedTime <= 10f)
            {
                if (!isEnd)
                {
                    elapsedTime += Time.deltaTime;
                    yield return null;
                }
                else
                {
                    action(false);
                    yield break;
                }
            }

            if (elapsedTime >= 10f)
            {
                action(true);
            }
        }

        /// <summary>
        /// Same pattern with a 3 s wait, stopped by checkCoolDown instead of isEnd. Binding starts
        /// it alongside the 10 s timer, so the guide can appear before the progress bar.
        /// </summary>
        private IEnumerator WaitForShowHelp(Action<bool> action)
        {
            float elapsedTime = 0f;
            while (elapsedTime <= 3f)
            {
                if (!checkCoolDown)
                {
                    elapsedTime += Time.deltaTime;
                    yield return null;
                }
                else
                {
                    action(false);
                    yield break;
                }
            }

            if (elapsedTime >= 3f)
            {
                action(true);
            }
        }

        /// <summary>
        /// Background and video start before the question audio, and every later step waits until
        /// that audio ends. The first answer's id is the round for characters, selections and
        /// layering. The point is reset and content set before both timers start, so both measure
        /// from the end of the audio.
        /// </summary>
        private IEnumerator Binding()
        {
            SetSpriteBGDirect();
            yield return StartCoroutine(PlayQuestionClip(GetQuestionID()));

            SetSpriteMainLetter();
            SetCharactersInRound(data.answers[0].id.Value);

            SetDataListPrepare();
            SetDataListResult();
            AddSelectionItem(data.answers[0].id.Value);

            SortBySiblingIndex(data.answers[0].id.Value);

            ResultQA.point = 0;
            content = GetContentPerRound(data.answers[0].resource);

            StartCoroutine(TimerCoroutine(ShowProgress));
            StartCoroutine(WaitForShowHelp(ShowHelper));
        }

        /// <summary>
        /// Runs when the 10 s timer ends before the round does. It replays the question audio, and
        /// only afterwards shows the bar, fills it to max and calls SetValueRun(false).
        /// </summary>
        private IEnumerator StartProgress()
        {
            yield return StartCoroutine(PlayQuestionClip(GetQuestionID()));
            form.fillbar.progress.SetActive(true);
            form.fillbar.SetTimeToMax();
            form.fillbar.SetValueRun(false);
        }

        private void ShowProgress(bool result)
        {
            if (result)
            {
                StartCoroutine(StartProgress());
            }
        }

        private void ShowHelper(bool res)
        {
            if (res)
            {
                StartCoroutine(CreateHelper());
            }
        }

        /// <summary>
        /// Builds a hand guide under this object, marked with Sign so CheckHelperExist and
        /// HideHelper can find it. The hand moves from circle2 at the first false node, where the
        /// first piece sits, to circle1 at the first true node, where its target is, so both lists
        /// must be non-empty.
        /// </summary>
        private IEnumerator CreateHelper()
        {
            var guides = new GameObject();
            guides.transform.SetParent(transform, false);
            guides.AddComponent<Sign>();

            var line = Instantiate(form.helper.lineRenderer, guides.transform);

            // Create the source circle
            var circle1 = Instantiate(form.helper.circleGuide, guides.transform);
            circle1.transform.localPosition = trueList[0].localPos[0];
            circle1.transform.localScale = new Vector3(150f, 150f, 1f);
            // A DOFade with 0 s duration sets the alpha at once.
            circle1.GetComponent<SpriteRenderer>().DOFade(0.3f, 0f);

            // Create the end circle
            var circle2 = Instantiate(form.helper.circleGuide, guides.transform);
            circle2.transform.localPosition = falseList[0].localPos[0];
            circle2.transform.localScale = new Vector3(150f, 150f, 1f);
            circle2.GetComponent<SpriteRenderer>().DOFade(0.3f, 0f);
            // The end circle then brightens to 0.8 over 0.35 s while the hand starts moving.
            circle2.GetComponent<SpriteRenderer>().DOFade(0.8f, 0.35f);

            // Create the hand
            var hand = Instantiate(form.helper.handGuide, guides.transform);
            // The hand and the line use world positions, read from the circles after their local
            // positions are set.
            hand.transform.position = circle2.transform.position; // Start at circle 2
            hand.transform.localScale = new Vector3(100f, 100f, 1f);

            // Animate the hand
            var tween = hand.transform.DOMove(circle1.transform.position, 3f).OnComplete(() =>
            {
                // After the hand arrives, circle1 brightens, and the whole guide is destroyed once
                // that fade completes.
                circle1.GetComponent<SpriteRenderer>().DOFade(0.8f, 0.35f).OnComplete(() =>
                {
                    Destroy(guides);
                });
            });
            // Every 0.1 s of the 3 s move appends the hand's current position to the line, so the
            // trail gains about 30 points.
            while (tween.IsPlaying())
            {
                line.GetComponent<LineRenderer>().positionCount++;
                line.GetComponent<LineRenderer>().SetPosition(line.GetComponent<LineRenderer>().positionCount - 1, hand.transform.position);
                yield return new WaitForSeconds(0.1f);
            }
        }

        private bool CheckHelperExist()
        {
            // Inactive children are included, so a guide hidden by HideHelper still counts as
            // existing.
            if (GetComponentInChildren<Sign>(true) != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only deactivates the guide; destroying it is left to the tween callbacks in
        /// CreateHelper.
        /// </summary>
        public void HideHelper()
        {
            if (CheckHelperExist())
            {
                var sign = GetComponentInChildren<Sign>(true).gameObject;
                if (sign.activeInHierarchy)
                {
                    Debug.Log("Off hand guide.");
                    sign.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Has an effect only before the 3 s wait in WaitForShowHelp ends; once that wait sees the
        /// flag, no guide is made.
        /// </summary>
        public void CancelCreateHelper()
        {
            checkCoolDown = true;
        }

        /// <summary>
        /// Bundles the round text and the point for the result dictionary written in CheckEndTurn.
        /// </summary>
        InfoPerRound CreateInfoPerRound(string contentString, float point)
        {
            InfoPerRound info = new InfoPerRound();
            info.content = contentString;
            info.point = point;
            Debug.Log(point);
            return info;
        }

        private string content = "";
        /// <summary>
        /// Returns the first non-empty text among the nodes, or an empty string when none has text;
        /// later texts are ignored.
        /// </summary>
        private string GetContentPerRound(List<Node> list)
        {
            string ctn = "";
            for (int i = 0; i < list.Count; i++)
            {
                if (!string.IsNullOrEmpty(list[i].text))
                {
                    ctn = list[i].text;
                    break;
                }
            }
            return ctn;
        }

        public void PlayAnswerVoice(string name)
        {
            // Plays the clip with this name from the current answer's step list; the empty
            // callback only satisfies PlayAnswerClip.
            StartCoroutine(PlayAnswerClip(GetAnswerID(), name, () => { }));
        }

        /// <summary>
        /// If an object named req.code exists, it is repositioned, rescaled and shown, and every
        /// other existing character is deactivated in the same pass; otherwise a prefab is
        /// instantiated. Both paths need a resource whose status is idle, whose scale, first
        /// localPos and optional first targetPos set the layout, with z fixed at -1.
        /// </summary>
        private void SetCharacters(Character req)
        {
            var prefabs = FromHome ? PrepareSource.instance.listCharacter : LoadSingleGame.instance.listCharacter;
            
            if (characters.Exists(a => a.name.Equals(req.code)))
            {
                for (int i = 0; i < characters.Count; i++)
                {
                    if (characters[i].name.Equals(req.code))
                    {
                        
                        var anim_idle = req.resource.Find(a => a.status.Equals("idle"));
                        characters[i].transform.localScale = Vector3.one * anim_idle.scale;
                        characters[i].transform.localPosition = new Vector3(req.localPos[0].x, req.localPos[0].y, -1);
                        
                        characters[i].SetActive(true);
                        // The idle animation is set looping on track 0 only if the skeleton data
                        // has an animation with that name.
                        if (characters[i].GetComponent<SkeletonGraphic>() != null &&
                            Array.Exists(characters[i].GetComponent<SkeletonGraphic>().Skeleton.Data.Animations.ToArray(), a => a.Name.Equals(anim_idle.action)))
                        {
                            characters[i].GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, anim_idle.action, true);
                        }

                        if (anim_idle.targetPos != null && anim_idle.targetPos.Count > 0)
                        {
                            // After being placed at the start position, it moves to the first
                            // target position over 2 s.
                            characters[i].transform.DOLocalMove(new Vector3(anim_idle.targetPos[0].x, anim_idle.targetPos[0].y, -1), 2f);
                        }
                    }
                    else
                    {
                        characters[i].SetActive(false);
                    }
                }
            }
            else
            {
                // The prefab is chosen by index: the one whose position, cast to
                // CharacterID.TypeChar, has the name req.code, so the prefab list must follow that
                // enum's order. With no match, nothing is created.
                for (int i = 0; i < prefabs.Count; i++)
                {
                    if (((CharacterID.TypeChar)i).ToString().Equals(req.code))
                    {
                        var instance = Instantiate(prefabs[i], form.characterRoot.transform);
                        // Naming it by code lets the first branch and the answer animations find
                        // it later.
                        instance.name = req.code;
                        var anim_idle = req.resource.Find(a => a.status.Equals("idle"));
                        instance.transform.localScale = Vector3.one * anim_idle.scale;
                        instance.transform.localPosition = new Vector3(req.localPos[0].x, req.localPos[0].y, -1);
                        if (instance.GetComponent<SkeletonGraphic>() != null && Array.Exists(instance.GetComponent<SkeletonGraphic>().Skeleton.Data.Animations.ToArray(), a => a.Name.Equals(anim_idle.action)))
                        {
                            instance.GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, anim_idle.action, true);
                        }
                        if (anim_idle.targetPos != null && anim_idle.targetPos.Count > 0)
                        {
                            instance.transform.DOLocalMove(new Vector3(anim_idle.targetPos[0].x, anim_idle.targetPos[0].y, -1), 2f);
                        }
                        characters.Add(instance);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Finds the character by name and applies the true entry's scale and optional move. It
        /// then plays that entry's animation once, waits for it to finish through Spine's
        /// WaitForSpineAnimationComplete, and loops idle again. Without a matching animation, it
        /// keeps the new scale and move but plays nothing.
        /// </summary>
        private IEnumerator SetAnimTrueAnswer(Character req)
        {
            var allCharacter = characters;
            for (int i = 0; i < allCharacter.Count; i++)
            {
                if (req.code.Equals(allCharacter[i].name))
                {
                    var anim_idle = req.resource.Find(a => a.status.Equals("idle"));
                    var anim_true = req.resource.Find(a => a.status.Equals("true"));
                    allCharacter[i].transform.localScale = Vector3.one * anim_true.scale;
                    if (anim_true.targetPos != null && anim_true.targetPos.Count > 0)
                    {
                        allCharacter[i].transform.DOLocalMove(new Vector3(anim_true.targetPos[0].x, anim_true.targetPos[0].y, -1), 2f);
                    }
                    if (allCharacter[i].GetComponent<SkeletonGraphic>() != null && Array.Exists(characters[i].GetComponent<SkeletonGraphic>().Skeleton.Data.Animations.ToArray(), a => a.Name.Equals(anim_true.action)))
                    {
                        var curEntry = allCharacter[i].GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, anim_true.action, false);
                        yield return new WaitForSpineAnimationComplete(curEntry);
                        allCharacter[i].GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, anim_idle.action, true);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Mirrors SetAnimTrueAnswer, using the resource whose status is false.
        /// </summary>
        private IEnumerator SetAnimFalseAnswer(Character req)
        {
            var allCharacter = characters;
            for (int i = 0; i < allCharacter.Count; i++)
            {
                if (req.code.Equals(allCharacter[i].name))
                {
                    var anim_idle = req.resource.Find(a => a.status.Equals("idle"));
                    var anim_false = req.resource.Find(a => a.status.Equals("false"));
                    allCharacter[i].transform.localScale = Vector3.one * anim_false.scale;
                    if (anim_false.targetPos != null && anim_false.targetPos.Count > 0)
                    {
                        allCharacter[i].transform.DOLocalMove(new Vector3(anim_false.targetPos[0].x, anim_false.targetPos[0].y, -1), 2f);
                    }
                    if (allCharacter[i].GetComponent<SkeletonGraphic>() != null && Array.Exists(characters[i].GetComponent<SkeletonGraphic>().Skeleton.Data.Animations.ToArray(), a => a.Name.Equals(anim_false.action)))
                    {
                        var curEntry = allCharacter[i].GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, anim_false.action, false);
                        yield return new WaitForSpineAnimationComplete(curEntry);
                        allCharacter[i].GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, anim_idle.action, true);
                    }
                    break;
                }
            }
        }

        
        /// <summary>
        /// Does nothing when there are no answers at all. A round with characters lays out each
        /// one, and a round without any hides every character created so far. The indexer throws
        /// for a round that is not an answer id.
        /// </summary>
        private void SetCharactersInRound(int round)
        {
            if (listNameChars.Values.Count > 0)
            {
                var charList = listNameChars[round];
                if (charList.Count > 0)
                {
                    foreach (var c in charList)
                    {
                        SetCharacters(c);
                    }
                }
                else
                {
                    foreach (var c in characters)
                    {
                        c.SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// Starts one coroutine per character of the round, so their animations play side by side.
        /// </summary>
        private void SetAllTrueAnim(int round)
        {
            if (listNameChars.Values.Count > 0)
            {
                var charList = listNameChars[round];
                if (charList.Count > 0)
                {
                    foreach (var c in charList)
                    {
                        StartCoroutine(SetAnimTrueAnswer(c));
                    }
                }
            }
        }

        public void SetAnimTrue()
        {
            // Applies the true-answer animations to the current answer's round.
            SetAllTrueAnim(data.answers[0].id.Value);
        }

        private void SetAllFalseAnim(int round)
        {
            if (listNameChars.Values.Count > 0)
            {
                var charList = listNameChars[round];
                if (charList.Count > 0)
                {
                    foreach (var c in charList)
                    {
                        StartCoroutine(SetAnimFalseAnswer(c));
                    }
                }
            }
        }

        public void SetAnimFalse()
        {
            // Applies the false-answer animations to the current answer's round.
            SetAllFalseAnim(data.answers[0].id.Value);
        }

        /// <summary>
        /// Every answer id gets a key, even without characters. A null characters list leaves every
        /// list empty, because the null-conditional count makes the loop condition false. Duplicate
        /// answer ids would make Add throw.
        /// </summary>
        private void GetAllCharacterInfo()
        {
            // get all id item
            var itemIds = new List<int>();
            foreach (var item in data.answers)
            {
                itemIds.Add(item.id.Value);
            }

            // get list per id
            foreach (var itemId in itemIds)
            {
                var itemList = new List<Character>();
                for (int i = 0; i < data.characters?.Count; i++)
                {
                    if (data.characters[i].id == itemId)
                    {
                        itemList.Add(data.characters[i]);
                    }
                }
                listNameChars.Add(itemId, itemList);
            }
        }

        /// <summary>
        /// Hides earlier selection images first. The first selection whose id equals the round then
        /// gets one image per resource: sprite i from gameID+"select"+round at native size, placed
        /// at its position, with the width multiplied by GetRatioScale and the height unchanged.
        /// </summary>
        private void AddSelectionItem(int round)
        {
            if (selection.Count > 0)
            {
                foreach (var item in selection)
                {
                    item.SetActive(false);
                }
            }
            if (data.selections != null && data.selections.Count > 0)
            {
                var result = data.selections.Where(a => a.id == round).FirstOrDefault();
                if (result != null)
                {
                    for (int i = 0; i < result.resource.Count; i++)
                    {
                        var instance = Instantiate(form.prefabSelection, form.selectionRoot.transform);
                        var instanceIMG = instance.GetComponent<Image>();
                        instanceIMG.sprite = SetSpriteSelectionDirect(round, i);
                        instanceIMG.type = Image.Type.Simple;
                        instanceIMG.SetNativeSize();
                        instanceIMG.rectTransform.localPosition = result.resource[i].localPos;
                        instanceIMG.rectTransform.sizeDelta = new Vector2(instanceIMG.rectTransform.sizeDelta.x * GetRatioScale(), instanceIMG.rectTransform.sizeDelta.y);
                        selection.Add(instance);
                    }
                }
            }
        }

        private Sprite SetSpriteSelectionDirect(int round, int pos)
        {
            if (Sprites.TryGetValue(gameID + "select" + round, out var list))
            {
                for (int i = 0; i < list.Count; i++)
                {
                    if (list[i].name.Equals(pos.ToString()))
                    {
                        return list[i];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns 1 unless FullScreen.instance.ratioPotaint is below 0.6. Then it adds the gap
        /// between the screen's aspect and 1334/750, both rounded to 3 places, divided by 1.8.
        /// Example: a 2400 by 1080 screen gives 2.222 minus 1.779, 0.443, over 1.8, about 0.246, so
        /// the scale is about 1.246.
        /// </summary>
        private float GetRatioScale()
        {
            float scale = 1;
            if (FullScreen.instance.ratioPotaint < 0.6f)
            {
                // Only use for screen ratio < 0.60
                float ratioStandardUnit = 1334f / 750;
                float ratioCurrentDevice = (float)Screen.width / (float)Screen.height;
                scale = 1 + (float)((Math.Round(ratioCurrentDevice, 3) - Math.Round(ratioStandardUnit, 3)) / 1.8f);
            }
            return scale;
        }

        /// <summary>
        /// Parses the first matching answer's index from its text form, or returns -1 when the
        /// answer, its index or the parse is missing; the next two methods do the same for
        /// characters and selections.
        /// </summary>
        private int GetAnswerIndexPerRound(int round)
        {
            int rs = -1;
            var answer = data.answers.Where(a => a.id == round).FirstOrDefault();
            if (answer != null && answer.index != null)
            {
                if (Int32.TryParse(answer.index.ToString(), out int result))
                {
                    rs = result;
                }
            }
            return rs;
        }

        private int GetCharacterIndexPerRound(int round)
        {
            int rs = -1;
            var character = data.characters?.Where(a => a.id == round).FirstOrDefault();
            if (character != null && character.index != null)
            {
                if (Int32.TryParse(character.index.ToString(), out int result))
                {
                    rs = result;
                }
            }
            return rs;
        }

        private int GetSelectionIndexPerRound(int round)
        {
            int rs = -1;
            var selectionItem = data.selections?.Where(a => a.id == round).FirstOrDefault();
            if (selectionItem != null && selectionItem.index != null)
            {
                if (Int32.TryParse(selectionItem.index.ToString(), out int result))
                {
                    rs = result;
                }
            }
            return rs;
        }

        /// <summary>
        /// Each SetAsLastSibling moves a root to the end of its parent, so moving the lowest,
        /// middle and highest index in turn leaves the three in ascending order, with the highest
        /// drawn on top. OrderBy is stable, so ties keep answer, character, selection order, and -1
        /// sinks to the bottom. Example: answer 2, character -1, selection 1 gives character,
        /// selection, answer.
        /// </summary>
        private void SortBySiblingIndex(int round)
        {
            var dict = new Dictionary<string, int>();
            dict.Add("answer", GetAnswerIndexPerRound(round));
            dict.Add("character", GetCharacterIndexPerRound(round));
            dict.Add("selection", GetSelectionIndexPerRound(round));

            var firstItem = dict.OrderBy(a => a.Value).First();
            switch (firstItem.Key)
            {
                case "answer":
                    form.itemRoot.transform.SetAsLastSibling();
                    break;
                case "character":
                    form.characterRoot.transform.SetAsLastSibling();
                    break;
                case "selection":
                    form.selectionRoot.transform.SetAsLastSibling();
                    break;
            }

            var center = dict.OrderBy(a => a.Value).Skip(1).First();
            switch (center.Key)
            {
                case "answer":
                    form.itemRoot.transform.SetAsLastSibling();
                    break;
                case "character":
                    form.characterRoot.transform.SetAsLastSibling();
                    break;
                case "selection":
                    form.selectionRoot.transform.SetAsLastSibling();
                    break;
            }

            var lastItem = dict.OrderBy(a => a.Value).Last();
            switch (lastItem.Key)
            {
                case "answer":
                    form.itemRoot.transform.SetAsLastSibling();
                    break;
                case "character":
                    form.characterRoot.transform.SetAsLastSibling();
                    break;
                case "selection":
                    form.selectionRoot.transform.SetAsLastSibling();
                    break;
            }
            // Moved last so this root stays above all three.
            form.maxIndexRoot.transform.SetAsLastSibling();
        }

    }
}
