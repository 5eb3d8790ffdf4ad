/*
 * Runs one picture quiz game: each round shows two to four answer pictures with their characters
 * and extra items, plays a question clip, and scores the player's taps. Start builds the
 * background, video and per-round character lists, then starts Binding1. Binding1 shows a round
 * and starts a 15-second timer and a 3-second help timer. A tap runs CheckCondition, which scores
 * the round and calls Binding1 again after a right answer. The shared roundIndex, btnClick,
 * roundPoint and content carry each round's state between these steps. After the last round, the
 * average point goes to the upload data and control goes back to the loader.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DG.Tweening;
using Newtonsoft.Json;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Video;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace Game_1_Demo
{
    public class BindingDatasGame1 : MonoBehaviour
    {
        /// <summary>
        /// Key into APIRequest.instance.dicData and the prefix of every sprite, clip and video key.
        /// It must already hold its value when Awake runs.
        /// </summary>
        [HideInInspector] public int gameID;
        /// <summary>
        /// Game description for gameID. Its answers list fixes the rounds, and each answer's id
        /// keys that round's characters, selections, sprites and clips.
        /// </summary>
        Data data;
        public Game1Form form;
        /// <summary>
        /// Character objects created so far. They are matched by GameObject name, which
        /// SetCharacters sets to the character code, and are reused across rounds.
        /// </summary>
        private List<GameObject> characters;
        /// <summary>
        /// Characters of each round, keyed by answer id. It stays empty when the game has no
        /// characters, and every user checks for that before indexing.
        /// </summary>
        private Dictionary<int, List<Character>> listNameChars;
        /// <summary>
        /// Selection items from every round so far. Old ones are only hidden, so the list keeps
        /// growing.
        /// </summary>
        private List<GameObject> selection;
        /// <summary>
        /// Number of taps in the current round, including the right one. CheckCondition uses it for
        /// the score.
        /// </summary>
        private int btnClick = 0;
        /// <summary>
        /// Score of the current round. Binding1 saves it with the next call and then resets it.
        /// </summary>
        private float roundPoint = 0;
        /// <summary>
        /// Text of the current round, stored with the round's point when the round is saved.
        /// </summary>
        private string content = "";
        /// <summary>
        /// Set when the round is answered. It stops TimerCoroutine, and Binding1 clears it at the
        /// start of every round.
        /// </summary>
        private bool checkCoolDown;
        /// <summary>
        /// Set by any tap. It stops WaitForShowHelp before the hand appears.
        /// </summary>
        private bool checkTimeToHelp;
        /// <summary>
        /// Target of the background video. It is created only when the game has a video and is
        /// destroyed in OnDestroy.
        /// </summary>
        private RenderTexture renderTexture;

        /// <summary>
        /// The resources come from the loader that prepared the game: PrepareSource in Home,
        /// LoadSingleGame in GamePlay.
        /// </summary>
        private static bool FromHome { get { return PrepareSource.instance != null; } }
        /// <summary>
        /// Sprite and clip lists keyed by strings such as gameID + "step" + id. Inside a list, an
        /// item's name is the index or id it stands for.
        /// </summary>
        private static Dictionary<string, List<Sprite>> Sprites { get { return FromHome ? PrepareSource.instance.allSprite : LoadSingleGame.instance.allSprite; } }
        private static Dictionary<string, List<AudioClip>> Clips { get { return FromHome ? PrepareSource.instance.allAudioClip : LoadSingleGame.instance.allAudioClip; } }

        /// <summary>
        /// Runs before Start, so data is ready for SetSpriteBGDirect and GetAllCharacterInfo.
        /// </summary>
        private void Awake()
        {
            data = APIRequest.instance.dicData[gameID.ToString()].data;
        }

        private void Start()
        {
            // The animators of all answer images are switched on one by one, 0.5 s apart, while
            // the first round is built.
            StartCoroutine(DelayTime());
            SetSpriteBGDirect();

            // The lists must exist before GetAllCharacterInfo fills listNameChars and before
            // Binding1 uses them.
            characters = new List<GameObject>();
            listNameChars = new Dictionary<int, List<Character>>();
            selection = new List<GameObject>();
            GetAllCharacterInfo();

            StartCoroutine(Binding1());
            // Binding1 runs up to its first yield before this line, and no tap can arrive that
            // early, so the total is zero before any round is scored.
            ResultQA.point = 0;
        }

        private void OnDestroy()
        {
            // The video's render texture goes with the game.
            if (renderTexture != null) Destroy(renderTexture);
        }

        /// <summary>
        /// Turns on the animator of every image in form.image, not only those used by the first
        /// round, waiting 0.5 s between them.
        /// </summary>
        IEnumerator DelayTime()
        {
            for (int i = 0; i < form.image.Count; i++)
            {
                form.image[i].GetComponent<Animator>().enabled = true;
                yield return new WaitForSeconds(0.5f);
            }
        }

        /// <summary>
        /// Index into data.answers of the next round to show.
        /// </summary>
        int roundIndex;
        /// <summary>
        /// Id of the round on screen. It keys the round's sprites, clips, characters and
        /// selections.
        /// </summary>
        private int idQuesAns;
        /// <summary>
        /// Number of answer pictures in the round on screen.
        /// </summary>
        private int countAns;
        /// <summary>
        /// Each call shows round "roundIndex" and then increments it. Until the next call,
        /// roundIndex - 1 is the index of the round on screen, and the tap handlers rely on that.
        /// </summary>
        public IEnumerator Binding1()
        {
            // The call after the last round still enters the saving block, so the last round's
            // result is also stored before the else branch ends the game.
            List<Answer> answers = data.answers;
            //Save previous point's round
            if (roundIndex > 0 && APIRequest.instance.upPoint.steps.ContainsKey(this.gameID.ToString()))
            {
                // roundIndex > 0 means a round has just finished. Its result is stored under that
                // round's answer id. Dictionary.Add throws if the same id is saved twice.
                APIRequest.instance.upPoint.steps[this.gameID.ToString()].result.Add(data.answers[roundIndex - 1].id.ToString(), CreateInfoPerRound(content, roundPoint));
            }

            checkCoolDown = false;
            if (roundIndex < answers.Count)
            {
                idQuesAns = answers[roundIndex].id.Value;
                countAns = answers[roundIndex].resource.Count;
                content = GetContentPerRound(answers[roundIndex].resource);

                //Set spine character in round
                SetCharactersInRound(idQuesAns);

                // A hand left visible from the last round is hidden before the new pictures
                // appear.
                if (CheckHelperExist())
                {
                    GameObject tmpHand = GetComponentInChildren<Sign>(true).gameObject;
                    if (tmpHand.activeInHierarchy)
                    {
                        Debug.Log("Off hand guide.");
                        tmpHand.SetActive(false);
                    }
                }

                // Only 2, 3 and 4 answers call form.Initialize, one tap handler per picture. Any
                // other count skips this step.
                switch (answers[roundIndex].resource.Count)
                {
                    case 2:
                        {
                            form.Initialize(OnClicked_0, OnClicked_1);
                            break;
                        }
                    case 3:
                        {
                            form.Initialize(OnClicked_0, OnClicked_1, OnClicked_2);
                            break;
                        }
                    case 4:
                        {
                            form.Initialize(OnClicked_0, OnClicked_1, OnClicked_2, OnClicked_3);
                            break;
                        }
                }

                for (int i = 0; i < answers[roundIndex].resource.Count; i++)
                {
                    //Sprite Type
                    form.image[i].sprite = SetSpriteQuestionDirect(idQuesAns, i);
                    // Each picture takes its sprite's native size and the first of its stored
                    // positions. Child 0 is the right-answer mark, and it is hidden again for the
                    // new round.
                    form.image[i].type = Image.Type.Simple;
                    form.image[i].SetNativeSize();

                    form.image[i].rectTransform.localPosition = answers[roundIndex].resource[i].localPos[0];

                    form.image[i].transform.GetChild(0).gameObject.SetActive(false);

                    form.image[i].GetComponent<Animator>().enabled = true;
                }

                //Add item in here
                AddSelectionItem(idQuesAns);

                //Sorting index sibling int game
                if (roundIndex == 0) SortBySiblingIndex(idQuesAns);

                // The question number is shown before roundIndex is incremented.
                ShowQuestNum();

                // The buttons stay disabled until the question clip has played. ResultQA.res then
                // holds the index of the right picture, which the tap handlers compare against.
                yield return StartCoroutine(PlayQuestionClip(idQuesAns));
                // GetTrueAnswer gives 0 when no node is marked true, so picture 0 then counts as
                // right.
                ResultQA.res = GetTrueAnswer(answers[roundIndex].resource);
                form.fillbar.progress.SetActive(false);

                // Only the buttons of the pictures in use are enabled.
                btnClick = 0;
                for (int i = 0; i < answers[roundIndex].resource.Count; i++)
                {
                    form.btn[i].enabled = true;
                }


                // From here until the next call, the round on screen is roundIndex - 1.
                roundIndex++;

                roundPoint = 0;
                // The timer starts only after roundIndex and roundPoint are set for the new round.
                // ShowProgress replays the question if the player has not answered within 15 s.
                StartCoroutine(TimerCoroutine(ShowProgress));

                // The help wait starts only while no hand object with Sign exists under this
                // object.
                if (!CheckHelperExist())
                {
                    Debug.Log("Wait for helper!");
                    checkTimeToHelp = false;
                    StartCoroutine(WaitForShowHelp(ShowHelper));
                }
            }
            else
            {
                //insert point
                if (APIRequest.instance.upPoint.steps.ContainsKey(this.gameID.ToString()))
                {
                    // The final point is the average over rounds. For example, three rounds
                    // scoring 100, 50 and 0 give 150 / 3 = 50.
                    APIRequest.instance.upPoint.steps[this.gameID.ToString()].point = ResultQA.point / answers.Count;
                }

                // A 1 s pause before NextStep hands control back to the loader.
                yield return StartCoroutine(WaitTime(1f));
                ExitGame();
            }
        }

        /// <summary>
        /// Index of the first node whose value is true, or 0 when none is.
        /// </summary>
        private int GetTrueAnswer(List<Node> list)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].value)
                {
                    return i;
                }
            }

            return 0;
        }

        /// <summary>
        /// Each handler disables its own button first, so a picture counts at most once per round.
        /// Then CheckCondition runs.
        /// </summary>
        private void OnClicked_0()
        {
            form.btn[0].enabled = false;
            StartCoroutine(CheckCondition(0));
        }

        private void OnClicked_1()
        {
            form.btn[1].enabled = false;
            StartCoroutine(CheckCondition(1));
        }

        private void OnClicked_2()
        {
            form.btn[2].enabled = false;
            StartCoroutine(CheckCondition(2));
        }

        private void OnClicked_3()
        {
            form.btn[3].enabled = false;
            StartCoroutine(CheckCondition(3));
        }

        /// <summary>
        /// Takes the index of the tapped picture and compares it with ResultQA.res. The round on
        /// screen is data.answers[roundIndex - 1].
        /// </summary>
        private IEnumerator CheckCondition(int result)
        {
            // Any tap, right or wrong, ends the wait for the help hand.
            checkTimeToHelp = true;

            if (CheckHelperExist())
            {
                GameObject tmpHand = GetComponentInChildren<Sign>(true).gameObject;
                if (tmpHand.activeInHierarchy)
                {
                    Debug.Log("Off hand guide on click button.");
                    tmpHand.SetActive(false);
                }
            }

            // btnClick counts wrong taps as well, so the right tap's number sets the score.
            btnClick++;
            if (ResultQA.res == result)
            {

                // A right tap disables every button of the round, so no more taps come during the
                // answer clip.
                for (int i = 0; i < data.answers[roundIndex - 1].resource.Count; i++)
                {
                    form.btn[i].enabled = false;
                }
                //when true stop coroutine
                EnableCoolDown();

                // EnableCoolDown makes TimerCoroutine stop on its next frame and call
                // ShowProgress(false), which does nothing. The fill bar is stopped and hidden
                // here.
                form.fillbar.SetValueRun(true);
                form.fillbar.progress.SetActive(false);


                // Child 0 of the tapped picture is its right-answer mark.
                form.image[result].transform.GetChild(0).gameObject.SetActive(true);
                SoundManager.instance.PlayFxSound("right");


                // With 4 pictures, a right first tap scores 100, a second tap 100 / 2 = 50 and a
                // third 100 / 3 = 33 (integer division). A fourth tap equals countAns and scores
                // 0.
                if (btnClick == 1)
                {
                    roundPoint = 100;
                }
                else if (btnClick == countAns)
                {
                    roundPoint = 0;
                }
                else
                {
                    roundPoint = 100 / btnClick;
                }
                // The round's point is added to the running total at once. It is also kept in
                // roundPoint for the save in the next Binding1 call.
                ResultQA.point += roundPoint;

                yield return new WaitForSeconds(0.5f);

                // The characters play their "true" animation while the answer clip for the tapped
                // picture plays.
                SetAllTrueAnim(idQuesAns);

                yield return StartCoroutine(PlayAnswerClip(idQuesAns, result,
                                                           () =>
                                                           {
                                                           }));
                // The next round starts only after the answer clip, or after 2 s when there is no
                // clip.
                StartCoroutine(Binding1());
            }
            else
            {
                // Stopping the animator marks the picture as tapped wrong. The callback below
                // reads that mark to keep its button disabled.
                form.image[result].GetComponent<Animator>().enabled = false;
                form.btn[result].enabled = false;
                SoundManager.instance.PlayFxSound("wrong");
                yield return new WaitForSeconds(0.5f);

                // The characters play their "false" animation while the clip for the wrong picture
                // plays.
                SetAllFalseAnim(idQuesAns);

                // Every button stays disabled while this clip plays, because the tapped one was
                // already disabled in its handler.
                yield return StartCoroutine(PlayAnswerClip(idQuesAns, result,
                                                           () =>
                                                           {
                                                               // After the answer clip the other buttons come back,
                                                               // but not those of pictures already tapped wrong (their
                                                               // animator stopped), and none once the right one is
                                                               // tapped.
                                                               for (int i = 0; i < data.answers[roundIndex - 1].resource.Count; i++)
                                                               {
                                                                   if (i != result && form.btn[ResultQA.res].enabled && form.image[i].GetComponent<Animator>().enabled) form.btn[i].enabled = true;
                                                               }
                                                           }));
            }
        }

        /// <summary>
        /// Sets the background from the sprite list at gameID + "bg" and, when data.video is set,
        /// plays the first path stored under gameID + "video" from the active loader.
        /// </summary>
        private void SetSpriteBGDirect()
        {
            // An image or video field set in data but missing from the loader's lists is skipped
            // without error.
            if (!string.IsNullOrEmpty(data.image))
            {
                List<Sprite> getBgSprite;

                Image bgImage = form.bg.GetComponent<Image>();

                if (Sprites.TryGetValue((gameID + "bg"), out getBgSprite))
                {
                    bgImage.sprite = getBgSprite[0];
                }
            }

            if (!string.IsNullOrEmpty(data.video))
            {
                // The render texture is created as soon as data.video is set, even when the loader
                // has no path for it.
                SetupTextureForVideo();

                List<string> getVideoStr;

                if ((FromHome ? PrepareSource.instance.clip_PLA1 : LoadSingleGame.instance.clip_PLA1).TryGetValue((gameID + "video"), out getVideoStr))
                {
                    form.videoRoot.SetActive(true);

                    //play with url (String Path)
                    VideoPlayer videoPlayer = form.videoRoot.transform.GetChild(0).GetComponent<VideoPlayer>();
                    videoPlayer.url = getVideoStr[0];
                    videoPlayer.Play();
                }
            }
        }

        /// <summary>
        /// The RawImage and the VideoPlayer on child 0 of videoRoot share one 1334 x 750 RGBA
        /// texture, so the video's frames show in the UI.
        /// </summary>
        private void SetupTextureForVideo()
        {
            renderTexture = new RenderTexture(1334, 750, 0, UnityEngine.Experimental.Rendering.GraphicsFormat.R8G8B8A8_UNorm);
            renderTexture.Create();

            form.videoRoot.transform.GetChild(0).GetComponent<RawImage>().texture = renderTexture;
            form.videoRoot.transform.GetChild(0).GetComponent<VideoPlayer>().targetTexture = renderTexture;
        }

        /// <summary>
        /// Finds the picture for position pos in the list gameID + "step" + step by sprite name.
        /// For example, gameID 7, step 12, pos 1 looks for the sprite "1" in "7step12". It gives
        /// null when the key, the name or a non-negative step is missing.
        /// </summary>
        private Sprite SetSpriteQuestionDirect(int step, int pos)
        {
            List<Sprite> getSprite;

            if (step >= 0)
            {
                if (Sprites.TryGetValue((gameID + "step" + step), out getSprite))
                {
                    for (int i = 0; i < getSprite.Count; i++)
                    {
                        if (getSprite[i].name.Equals(pos.ToString()))
                        {
                            return getSprite[i];
                        }
                    }
                }
            }

            return null;
        }

        private void ShowQuestNum()
        {
            // Shown before roundIndex is incremented, so roundIndex + 1 is the one-based number of
            // the round on screen, e.g. "1/5" for the first round.
            form.questsCount.text = (roundIndex + 1) + "/" + data.answers.Count;
        }

        /// <summary>
        /// Asks PrepareSource to reload this game object.
        /// </summary>
        public void ReloadScene()
        {
            PrepareSource.instance.ReloadGame(this.gameObject);
        }

        /// <summary>
        /// Hands control back to whichever loader prepared the game.
        /// </summary>
        public void ExitGame()
        {
            if (FromHome) PrepareSource.instance.NextStep();
            else LoadSingleGame.instance.NextStep();
        }

        /// <summary>
        /// The question clip of a round is the clip named by the round's id in the list gameID +
        /// "audio", or null.
        /// </summary>
        private AudioClip SetQuestionAudioClip(int pos)
        {
            List<AudioClip> getAllAudioClip = new List<AudioClip>();

            if (Clips.TryGetValue((gameID + "audio"), out getAllAudioClip))
            {
                for (int i = 0; i < getAllAudioClip.Count; i++)
                {
                    if (getAllAudioClip[i].name.Equals(pos.ToString()))
                    {
                        return getAllAudioClip[i];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// With no clip this finishes at once. Otherwise it waits 0.2 s, plays the clip and waits
        /// for its length.
        /// </summary>
        private IEnumerator PlayQuestionClip(int pos)
        {
            AudioClip clip = SetQuestionAudioClip(pos);

            if (clip != null)
            {
                yield return new WaitForSeconds(0.2f);
                SoundManager.instance.PlayClip(clip);
                yield return new WaitForSeconds(clip.length);
            }
        }

        /// <summary>
        /// The answer clip is the clip named by the tapped index in the list gameID + "step" +
        /// step, or null.
        /// </summary>
        private AudioClip SetAnswerAudioClip(int step, int name)
        {
            List<AudioClip> getAllAudioClip = new List<AudioClip>();

            if (Clips.TryGetValue((gameID + "step" + step), out getAllAudioClip))
            {
                for (int i = 0; i < getAllAudioClip.Count; i++)
                {
                    if (getAllAudioClip[i].name.Equals(name.ToString()))
                    {
                        return getAllAudioClip[i];
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Waits for the clip's length, or 2 s when there is none, and then runs action, which may
        /// be null.
        /// </summary>
        private IEnumerator PlayAnswerClip(int step, int name, Action action)
        {
            AudioClip clip = SetAnswerAudioClip(step, name);

            if (clip != null)
            {
                SoundManager.instance.PlayClip(clip);
                yield return new WaitForSeconds(clip.length);
            }
            else
            {
                yield return new WaitForSeconds(2f);
            }

            action?.Invoke();
        }

        /// <summary>
        /// Counts frame time while checkCoolDown is false. It calls action(false) as soon as the
        /// round is answered, or action(true) once more than 15 s have passed.
        /// </summary>
        private IEnumerator TimerCoroutine(Action<bool> action)
        {
            float elapsedTime = 0f;
            // The loop ends only after elapsedTime goes past 15, so the check below always passes
            // when it is reached.
            while (elapsedTime <= 15)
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

            if (elapsedTime >= 15)
            {
                action(true);
            }
        }

        /// <summary>
        /// Works like TimerCoroutine with a 3 s limit. A tap sets checkTimeToHelp, which gives
        /// action(false); otherwise action(true) shows the hand.
        /// </summary>
        private IEnumerator WaitForShowHelp(Action<bool> action)
        {
            float elapsedTime = 0f;
            while (elapsedTime <= 3)
            {
                if (!checkTimeToHelp)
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

            if (elapsedTime >= 3)
            {
                action(true);
            }
        }

        /// <summary>
        /// Stops the running round timer; Binding1 clears the flag for the next round.
        /// </summary>
        public void EnableCoolDown()
        {
            checkCoolDown = true;
        }

        private IEnumerator WaitTime(float time)
        {
            yield return new WaitForSeconds(time);
        }


        /// <summary>
        /// Advances the game by one round, like the end of a right answer. It also saves the
        /// previous round's result when roundIndex &gt; 0.
        /// </summary>
        public void BindFromOtherScript()
        {
            StartCoroutine(Binding1());
        }

        /// <summary>
        /// When the timer ran out, the question is played again and the fill bar is shown, filled
        /// and stopped.
        /// </summary>
        private void ShowProgress(bool result)
        {
            if (result)
            {
                //re-play audio question!
                StartCoroutine(PlayQuestionClip(idQuesAns));

                form.fillbar.progress.SetActive(true);
                form.fillbar.SetTimeToMax();
                form.fillbar.SetValueRun(false);
            }
        }

        /// <summary>
        /// Puts a hand over the right picture's button at a fixed offset. The Sign component lets
        /// CheckHelperExist find it, so later rounds hide it rather than wait again.
        /// </summary>
        private void ShowHelper(bool res)
        {
            if (res)
            {
                GameObject hand = Instantiate(form.helper.handPoint, form.btn[ResultQA.res].transform);
                hand.transform.localPosition = new Vector3(102, -84, 0);
                hand.AddComponent<Sign>();
                hand.SetActive(true);
            }
        }

        #region Add content
        /// <summary>
        /// Builds the stored result of one round from its text and point.
        /// </summary>
        private InfoPerRound CreateInfoPerRound(string contentString, float point)
        {
            InfoPerRound infoPerRound = new InfoPerRound();
            infoPerRound.content = contentString;
            infoPerRound.point = point;

            Debug.Log(point);
            return infoPerRound;
        }

        /// <summary>
        /// The round's text is that of its first node with non-empty text, or "" when none has any.
        /// </summary>
        private string GetContentPerRound(List<Node> list)
        {
            string content = "";
            for (int i = 0; i < list.Count; i++)
            {
                if (!string.IsNullOrEmpty(list[i].text))
                {
                    content = list[i].text;
                    break;
                }
            }
            return content;
        }
        #endregion

        #region Characters
        /// <summary>
        /// Shows the character whose code is req.code. It reuses the object of that name, or
        /// instantiates the prefab whose index, cast to CharacterID.TypeChar, has that name. So the
        /// prefab list must follow the enum's order, and req.resource needs an "idle" entry.
        /// </summary>
        private void SetCharacters(Character req)
        {
            List<GameObject> prefabs = FromHome ? PrepareSource.instance.listCharacter : LoadSingleGame.instance.listCharacter;

            if (characters.Exists(a => a.name.Equals(req.code)))
            {
                for (int i = 0; i < characters.Count; i++)
                {
                    if (characters[i].name.Equals(req.code))
                    {
                        AnimDescription idleAnim = req.resource.Find(a => a.status.Equals("idle"));

                        //set acc: scale, pos
                        characters[i].transform.localScale = Vector3.one * idleAnim.scale;
                        characters[i].transform.localPosition = new Vector3(req.localPos[0].x, req.localPos[0].y, -1);

                        characters[i].SetActive(true);
                        //set anim
                        if (characters[i].GetComponent<SkeletonGraphic>() != null && Array.Exists(characters[i].GetComponent<SkeletonGraphic>().Skeleton.Data.Animations.ToArray(), a => a.Name.Equals(idleAnim.action)))
                        {
                            // The idle animation loops on track 0, but only if the skeleton has an
                            // animation of that name.
                            characters[i].GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, idleAnim.action, true);
                        }

                        // With a target position, the character moves there from localPos over 2
                        // s.
                        if (idleAnim.targetPos != null && idleAnim.targetPos.Count > 0)
                        {
                            characters[i].transform.DOLocalMove(new Vector3(idleAnim.targetPos[0].x, idleAnim.targetPos[0].y, -1), 2f);
                        }

                        // For "show" and "hide" actions, alpha is a percent. For example, 50 gives
                        // 0.5.
                        if (idleAnim.action.Equals("show") || idleAnim.action.Equals("hide"))
                        {
                            characters[i].GetComponent<CanvasGroup>().alpha = idleAnim.alpha / 100f;
                        }

                        return;
                    }
                }
            }
            else
            {
                // An unknown code matches no prefab, so nothing is created.
                for (int i = 0; i < prefabs.Count; i++)
                {
                    if (((CharacterID.TypeChar)i).ToString().Equals(req.code))
                    {
                        // The name is set to the code so that later rounds and the animation
                        // coroutines find this object.
                        GameObject newObj = Instantiate(prefabs[i], form.characterRoot.transform);
                        newObj.name = req.code;

                        AnimDescription idleAnim = req.resource.Find(a => a.status.Equals("idle"));

                        //set acc: scale, pos
                        newObj.transform.localScale = Vector3.one * idleAnim.scale;
                        newObj.transform.localPosition = new Vector3(req.localPos[0].x, req.localPos[0].y, -1);

                        if (newObj.GetComponent<SkeletonGraphic>() != null)
                        {
                            if (Array.Exists(newObj.GetComponent<SkeletonGraphic>().Skeleton.Data.Animations.ToArray(), a => a.Name.Equals(idleAnim.action)))
                            {
                                newObj.GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, idleAnim.action, true);
                            }
                        }
                        else
                        {
                            // An Image character without a skeleton is widened by GetRatioScale
                            // once, when it is created.
                            Image mImage = newObj.GetComponent<Image>();
                            if (mImage != null)
                            {
                                mImage.rectTransform.sizeDelta = new Vector2(mImage.rectTransform.sizeDelta.x * GetRatioScale(), mImage.rectTransform.sizeDelta.y);
                            }
                        }

                        if (idleAnim.targetPos != null && idleAnim.targetPos.Count > 0)
                        {
                            newObj.transform.DOLocalMove(new Vector3(idleAnim.targetPos[0].x, idleAnim.targetPos[0].y, -1), 2f);
                        }

                        if (idleAnim.action.Equals("show") || idleAnim.action.Equals("hide"))
                        {
                            newObj.GetComponent<CanvasGroup>().alpha = idleAnim.alpha / 100f;
                        }

                        // Only created characters are kept. Later rounds reposition them through
                        // the first branch.
                        characters.Add(newObj);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Plays the character's "true" animation once, then goes back to the looping idle
        /// animation. Scale, target position and alpha come from the "true" entry, which must
        /// exist.
        /// </summary>
        private IEnumerator SetAnimTrueAnswer(Character req)
        {
            foreach (var item in characters)
            {
                if (req.code.Equals(item.name))
                {
                    AnimDescription idleAnim = req.resource.Find(a => a.status.Equals("idle"));
                    AnimDescription trueAnim = req.resource.Find(a => a.status.Equals("true"));

                    // set scale
                    item.transform.localScale = Vector3.one * trueAnim.scale;

                    //set pos
                    if (trueAnim.targetPos != null && trueAnim.targetPos.Count > 0)
                    {
                        // The tween runs for 2 s, alongside the animation.
                        item.transform.DOLocalMove(new Vector3(trueAnim.targetPos[0].x, trueAnim.targetPos[0].y, -1), 2f);
                    }

                    // The looked-up object is item itself, so this checks that item's skeleton has
                    // the action.
                    if (item.GetComponent<SkeletonGraphic>() != null && Array.Exists(characters[characters.FindIndex(a => a.name.Equals(item.name))].GetComponent<SkeletonGraphic>().Skeleton.Data.Animations.ToArray(), a => a.Name.Equals(trueAnim.action)))
                    {
                        Spine.TrackEntry anim = item.GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, trueAnim.action, false);
                        // The coroutine waits until the one-shot animation is complete before
                        // looping idle again.
                        yield return new WaitForSpineAnimationComplete(anim);

                        item.GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, idleAnim.action, true);
                    }

                    // Alpha is applied only after any animation has finished.
                    if (trueAnim.action.Equals("show") || trueAnim.action.Equals("hide"))
                    {
                        item.GetComponent<CanvasGroup>().alpha = trueAnim.alpha / 100f;
                    }
                    yield break;
                }
            }
        }

        /// <summary>
        /// Does the same as SetAnimTrueAnswer, using the character's "false" entry.
        /// </summary>
        private IEnumerator SetAnimFalseAnswer(Character req)
        {
            foreach (var item in characters)
            {
                if (req.code.Equals(item.name))
                {
                    AnimDescription idleAnim = req.resource.Find(a => a.status.Equals("idle"));
                    AnimDescription falseAnim = req.resource.Find(a => a.status.Equals("false"));

                    // set scale
                    item.transform.localScale = Vector3.one * falseAnim.scale;

                    //set pos
                    if (falseAnim.targetPos != null && falseAnim.targetPos.Count > 0)
                    {
                        item.transform.DOLocalMove(new Vector3(falseAnim.targetPos[0].x, falseAnim.targetPos[0].y, -1), 2f);
                    }

                    if (item.GetComponent<SkeletonGraphic>() != null && Array.Exists(characters[characters.FindIndex(a => a.name.Equals(item.name))].GetComponent<SkeletonGraphic>().Skeleton.Data.Animations.ToArray(), a => a.Name.Equals(falseAnim.action)))
                    {
                        Spine.TrackEntry anim = item.GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, falseAnim.action, false);
                        yield return new WaitForSpineAnimationComplete(anim);

                        item.GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, idleAnim.action, true);
                    }

                    if (falseAnim.action.Equals("show") || falseAnim.action.Equals("hide"))
                    {
                        item.GetComponent<CanvasGroup>().alpha = falseAnim.alpha / 100f;
                    }
                    yield break;
                }
            }
        }

        /// <summary>
        /// Shows the characters of the round with id round and hides every other created character.
        /// A round without characters hides them all.
        /// </summary>
        private void SetCharactersInRound(int round)
        {
            if (listNameChars.Values.Count > 0)
            {
                // Every answer id was added by GetAllCharacterInfo, so this lookup finds the round
                // once the dictionary has any entries.
                List<Character> names = listNameChars[round];

                int count = names.Count;

                if (count > 0)
                {
                    foreach (var character in names)
                    {
                        SetCharacters(character);
                    }

                    List<string> lstNames = names.Select(a => a.code).ToList();

                    foreach (var item in characters)
                    {
                        if (!lstNames.Contains(item.name))
                        {
                            item.SetActive(false);
                        }
                    }

                }
                else
                {
                    foreach (var item in characters)
                    {
                        item.SetActive(false);
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Starts the "true" animation of every character in the round at the same time, without
        /// waiting for them.
        /// </summary>
        private void SetAllTrueAnim(int round)
        {
            if (listNameChars.Values.Count > 0)
            {
                List<Character> characters = listNameChars[round];

                int count = characters.Count;

                if (count > 0)
                {
                    foreach (var character in characters)
                    {
                        StartCoroutine(SetAnimTrueAnswer(character));
                    }
                }
            }
        }

        /// <summary>
        /// Starts the "false" animation of every character in the round at the same time.
        /// </summary>
        private void SetAllFalseAnim(int round)
        {
            if (listNameChars.Values.Count > 0)
            {
                List<Character> characters = listNameChars[round];

                int count = characters.Count;

                if (count > 0)
                {
                    foreach (var character in characters)
                    {
                        StartCoroutine(SetAnimFalseAnswer(character));
                    }
                }
            }
        }

        /// <summary>
        /// Groups data.characters by round: each answer id gets the characters whose id equals it,
        /// which may be none. Two answers with the same id make Add throw.
        /// </summary>
        private void GetAllCharacterInfo()
        {
            if (data.characters != null && data.characters.Count > 0)
            {
                List<int> rounds = new List<int>();
                foreach (var item in data.answers)
                {
                    rounds.Add(item.id.Value);
                }
                foreach (var round in rounds)
                {
                    List<Character> names = new List<Character>();
                    for (int i = 0; i < data.characters.Count; i++)
                    {
                        if (data.characters[i].id.Equals(round))
                        {
                            names.Add(data.characters[i]);
                        }
                    }

                    listNameChars.Add(round, names);
                }
            }
        }

        /// <summary>
        /// round here is an index into data.answers, not an answer id. This returns the first
        /// position of the true node, or of node 0 when none is true.
        /// </summary>
        private Vector3 GetTruePosInRound(int round)
        {
            List<Node> getListAnswers = data.answers[round].resource;
            for (int i = 0; i < getListAnswers.Count; i++)
            {
                if (getListAnswers[i].value)
                {
                    return getListAnswers[i].localPos[0];
                }
            }

            return getListAnswers[0].localPos[0];
        }

        /// <summary>
        /// Looks for a Sign under this object, inactive ones included, which is how a created hand
        /// is found.
        /// </summary>
        private bool CheckHelperExist()
        {
            if (GetComponentInChildren<Sign>(true) != null)
            {
                return true;
            }
            return false;
        }

        #region Add item Selection
        /// <summary>
        /// Hides the previous round's items and then creates one item for each resource of the
        /// first selection whose id is round.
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
                        GameObject item = Instantiate(form.prefabSelection, form.selectionRoot.transform);
                        Image image = item.GetComponent<Image>();

                        // Sprites come from gameID + "select" + round and are named by position.
                        // Each item is widened by the same ratio as Image characters.
                        image.sprite = SetSpriteSelectionDirect(round, i);
                        image.type = Image.Type.Simple;
                        image.SetNativeSize();

                        image.rectTransform.localPosition = result.resource[i].localPos;
                        image.rectTransform.sizeDelta = new Vector2(image.rectTransform.sizeDelta.x * GetRatioScale(), image.rectTransform.sizeDelta.y);

                        selection.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// Gives the sprite named pos in the list gameID + "select" + round, or null.
        /// </summary>
        private Sprite SetSpriteSelectionDirect(int round, int pos)
        {
            List<Sprite> getSprite;

            if (Sprites.TryGetValue((gameID + "select" + round), out getSprite))
            {
                for (int i = 0; i < getSprite.Count; i++)
                {
                    if (getSprite[i].name.Equals(pos.ToString()))
                    {
                        return getSprite[i];
                    }
                }
            }

            return null;
        }
        #endregion

        #region ratio
        /// <summary>
        /// Gives a width factor of 1 unless ratioPotaint is below 0.6. Then it grows with how far
        /// the screen's width-to-height ratio is above 1.779. For example, 2340 x 1080 gives 2.167,
        /// and 1 + (2.167 - 1.779) / 1.8 is about 1.216. A 1334 x 750 screen gives 1.
        /// </summary>
        private float GetRatioScale()
        {
            float ratioScale = 1;
            if (FullScreen.instance.ratioPotaint < 0.6f)
            {
                float targetRatio = 1.7786666f;
                float currentRatio = (float)Screen.width / Screen.height;
                ratioScale = (float)(1 + ((Math.Round(currentRatio, 3) - Math.Round(targetRatio, 3)) / 1.8f));
            }
            return ratioScale;
        }
        #endregion

        /// <summary>
        /// Converts the answer's index through its string form, so any value that prints as an
        /// integer works. It gives -1 when the answer is missing or its index is absent or not an
        /// integer.
        /// </summary>
        private int GetAnswerIndexPerRound(int round)
        {
            int index = -1;
            var resultAns = data.answers.Where(a => a.id == round).FirstOrDefault();

            if (resultAns != null && resultAns.index != null && int.TryParse(resultAns.index.ToString(), out int res))
            {
                index = res;
            }

            return index;
        }

        /// <summary>
        /// Gives the index of the first character of the round, or -1 when there is none or the
        /// index does not parse.
        /// </summary>
        private int GetCharacterIndexPerRound(int round)
        {
            int index = -1;
            var resultCharac = data.characters?.Where(a => a.id == round).FirstOrDefault();

            if (resultCharac != null && resultCharac.index != null && int.TryParse(resultCharac.index.ToString(), out int res))
            {
                index = res;
            }

            return index;
        }

        /// <summary>
        /// Gives the index of the round's selection, or -1 when there is none or the index does not
        /// parse.
        /// </summary>
        private int GetSelectionIndexPerRound(int round)
        {
            int index = -1;
            var resultSelect = data.selections?.Where(a => a.id == round).FirstOrDefault();

            if (resultSelect != null && resultSelect.index != null && int.TryParse(resultSelect.index.ToString(), out int res))
            {
                index = res;
            }

            return index;
        }

        #region Sorting Index
        /// <summary>
        /// Orders the three layers by their stored index, lowest first. Each SetAsLastSibling moves
        /// a layer to the end, so the highest index is drawn on top and maxIndexRoot goes above
        /// them all. For example, answer 2, character 0 and selection 1 give the order character,
        /// selection, answer.
        /// </summary>
        private void SortBySiblingIndex(int round)
        {
            Dictionary<string, int> multiIndex = new Dictionary<string, int>
            {
                { "answer", GetAnswerIndexPerRound(round) },
                { "character", GetCharacterIndexPerRound(round) },
                { "selection", GetSelectionIndexPerRound(round) }
            };

            // OrderBy is stable, so equal indexes, and -1 for missing ones, keep the order answer,
            // character, selection.
            KeyValuePair<string, int> first = multiIndex.OrderBy(a => a.Value).First();
            switch (first.Key)
            {
                case "answer":
                    {
                        form.itemRoot.transform.SetAsLastSibling();
                        break;
                    }
                case "character":
                    {
                        form.characterRoot.transform.SetAsLastSibling();
                        break;
                    }
                case "selection":
                    {
                        form.selectionRoot.transform.SetAsLastSibling();
                        break;
                    }
            }

            KeyValuePair<string, int> second = multiIndex.OrderBy(a => a.Value).Skip(1).First();
            switch (second.Key)
            {
                case "answer":
                    {
                        form.itemRoot.transform.SetAsLastSibling();
                        break;
                    }
                case "character":
                    {
                        form.characterRoot.transform.SetAsLastSibling();
                        break;
                    }
                case "selection":
                    {
                        form.selectionRoot.transform.SetAsLastSibling();
                        break;
                    }
            }

            KeyValuePair<string, int> third = multiIndex.OrderBy(a => a.Value).Last();
            switch (third.Key)
            {
                case "answer":
                    {
                        form.itemRoot.transform.SetAsLastSibling();
                        break;
                    }
                case "character":
                    {
                        form.characterRoot.transform.SetAsLastSibling();
                        break;
                    }
                case "selection":
                    {
                        form.selectionRoot.transform.SetAsLastSibling();
                        break;
                    }
            }

            // maxIndexRoot always ends above the three ordered layers.
            form.maxIndexRoot.transform.SetAsLastSibling();
        }
        #endregion
    }
}
