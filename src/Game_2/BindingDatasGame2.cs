/*
 * Runs one picture quiz. Each round shows its pictures and plays a question clip, and the player
 * taps pictures until every one marked correct has been found. Binding sets up a round and
 * advances roundIndex. The OnClicked handlers send each tap to CheckCondition, which scores it
 * through CalcPoint and calls Binding again once the round is complete. Shared flags end running
 * coroutines: checkCoolDown stops the round timer and checkTimeToHelp stops the hint wait, while
 * canPlayQuestionVoice and countdownTime let Update replay the question after 12 idle seconds.
 * After the last round the mean score is stored and the preparing loader moves on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Game_2
{
    /// <summary>
    /// gameID selects both the round data in APIRequest and the prefix of every sprite and clip
    /// key, such as gameID + "step" + round id.
    /// </summary>
    public class BindingDatasGame2 : MonoBehaviour
    {
        /// <summary>
        /// Must hold its value before Awake runs, because Awake looks up the data with it.
        /// </summary>
        [HideInInspector]
        public int gameID;
        private Data data;
        public Game2Form form;
        /// <summary>
        /// Character objects made so far. They are kept across rounds and found again by their
        /// GameObject name, which is set to the character code.
        /// </summary>
        private List<GameObject> characters;
        /// <summary>
        /// Characters for each round, keyed by the round's answer id and filled once in Start.
        /// </summary>
        private Dictionary<int, List<Character>> listNameChars;
        /// <summary>
        /// Selection items made so far; those of earlier rounds are hidden, not destroyed, when a
        /// new round begins.
        /// </summary>
        private List<GameObject> selection;
        /// <summary>
        /// Index into data.answers of the next round to bind; while a round is being played it
        /// already points one past that round.
        /// </summary>
        private int roundIndex;
        /// <summary>
        /// Id of the current round's answer, used as the key for its characters, selections,
        /// sprites and clips.
        /// </summary>
        private int idQuesAns;
        /// <summary>
        /// Correct pictures tapped so far in the current round.
        /// </summary>
        private int number;
        /// <summary>
        /// Score of the current round, from 0 to 100, recorded together with the round's content
        /// when the next Binding runs.
        /// </summary>
        private float roundPoint;
        /// <summary>
        /// While true, Update adds idle time toward a replay of the question voice.
        /// </summary>
        private bool canPlayQuestionVoice;
        /// <summary>
        /// Seconds since the question voice ended or since the last tap; both reset it to 0.
        /// </summary>
        private float countdownTime;
        /// <summary>
        /// Replays of the question voice in this round. Replays stop once it passes 2, and it is
        /// set to 3 at the end of the game so that none play.
        /// </summary>
        private int repeatTime;
        /// <summary>
        /// Correct pictures needed to finish the round; it stays -1 until the first round's
        /// question clip has played.
        /// </summary>
        private int counter = -1;
        /// <summary>
        /// First non-empty text among the round's pictures, stored with the round's score.
        /// </summary>
        private string content = "";

        /// <summary>
        /// The resources come from the loader that prepared the game: PrepareSource in Home,
        /// LoadSingleGame in GamePlay.
        /// </summary>
        private static bool FromHome { get { return PrepareSource.instance != null; } }
        /// <summary>
        /// Assets are looked up by keys made of gameID and a suffix ("bg", "stepN" and "selectN"
        /// for sprites, "audio" and "stepN" for clips, where N is a round id), and within each list
        /// by asset name.
        /// </summary>
        private static Dictionary<string, List<Sprite>> Sprites { get { return FromHome ? PrepareSource.instance.allSprite_2 : LoadSingleGame.instance.allSprite_2; } }
        private static Dictionary<string, List<AudioClip>> Clips { get { return FromHome ? PrepareSource.instance.allAudioClip_2 : LoadSingleGame.instance.allAudioClip_2; } }
        
        /// <summary>
        /// Set true once every correct picture of a round is tapped, which ends that round's
        /// TimerCountdown without showing the progress bar.
        /// </summary>
        private bool checkCoolDown;
        /// <summary>
        /// Set true by a tap to end the hint wait before the hand appears.
        /// </summary>
        private bool checkTimeToHelp;
        /// <summary>
        /// Video target made in SetupTextureForVideo and released in OnDestroy.
        /// </summary>
        private UnityEngine.RenderTexture m_RenderTexture;
        /// <summary>
        /// Number of pictures in the current round.
        /// </summary>
        private int countAns;
        /// <summary>
        /// The data must already be in APIRequest's dictionary under gameID as text when this
        /// component wakes.
        /// </summary>
        private void Awake()
        {
            data = APIRequest.instance.dicData[gameID.ToString()].data;
        }

        /// <summary>
        /// Order matters here: the lists and GetAllCharacterInfo must be ready before Binding,
        /// because Binding's first part runs at once and places the first round's characters.
        /// </summary>
        private void Start()
        {
            StartCoroutine(DelayTime());
            SetSpriteBGDirect();
            characters = new List<GameObject>();
            listNameChars = new Dictionary<int, List<Character>>();
            selection = new List<GameObject>();
            GetAllCharacterInfo();
            StartCoroutine(Binding());
            number = 0;
            // One score per round, each 0 at first, so a round that is never completed counts as 0
            // in the final average.
            ResultQA.pointPerRound = new List<float>();
            for (int i = 0; i < data.answers.Count; i++)
            {
                ResultQA.pointPerRound.Add(0);
            }
        }

        private void Update()
        {
            CheckToPlayRepeat();
        }

        private void OnDestroy()
        {
            // The video's render texture goes with the game.
            if (m_RenderTexture != null) Destroy(m_RenderTexture);
        }

        /// <summary>
        /// Turns on each picture's Animator one after another, half a second apart; with four
        /// pictures the last one starts 1.5 s after the first.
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
        /// The background sprite is set only when the data names an image and a list exists under
        /// gameID + "bg", and then the first entry is used. The video is likewise set up only when
        /// the data names one.
        /// </summary>
        private void SetSpriteBGDirect()
        {
            if (!string.IsNullOrEmpty(data.image))
            {
                Image bg = form.bg.GetComponent<Image>();
                if (Sprites.TryGetValue(gameID + "bg", out var listBGs))
                {
                    bg.sprite = listBGs[0];
                }
            }

            if (!string.IsNullOrEmpty(data.video))
            {
                // The render texture is made before the player starts, so that frames land on the
                // RawImage.
                SetupTextureForVideo();

                // The loader's list under gameID + "video" holds the URL as its first entry; when
                // the key is missing the video root is left as it was.
                if ((FromHome ? PrepareSource.instance.clip_PLA2 : LoadSingleGame.instance.clip_PLA2).TryGetValue(gameID + "video", out var clip))
                {
                    form.videoRoot.SetActive(true);
                    form.videoRoot.transform.GetChild(0).GetComponent<UnityEngine.Video.VideoPlayer>().url = clip[0];
                    form.videoRoot.transform.GetChild(0).GetComponent<UnityEngine.Video.VideoPlayer>().Play();
                }
            }
        }

        /// <summary>
        /// Makes a 1334 by 750 colour texture with no depth buffer and points both the RawImage and
        /// the VideoPlayer of the video root's first child at it.
        /// </summary>
        private void SetupTextureForVideo()
        {
            m_RenderTexture = new UnityEngine.RenderTexture(1334, 750, 0,
                UnityEngine.Experimental.Rendering.GraphicsFormat.R8G8B8A8_UNorm);
            m_RenderTexture.Create();
            form.videoRoot.transform.GetChild(0).GetComponent<RawImage>().texture = m_RenderTexture;

            form.videoRoot.transform.GetChild(0).GetComponent<UnityEngine.Video.VideoPlayer>().targetTexture =
                m_RenderTexture;
        }

        /// <summary>
        /// Shows the round as one-based over the total: with roundIndex 0 and 5 rounds it reads
        /// "1/5". It is called before roundIndex is advanced.
        /// </summary>
        public void ShowQuestNum()
        {
            form.questsCount.text = roundIndex + 1 + "/" + data.answers.Count;
        }

        /// <summary>
        /// Each call first stores the round that just ended, then either sets up round roundIndex
        /// or, past the last round, finishes the game. Within setup the order matters: idQuesAns is
        /// set before characters, sprites and selections are looked up by it, and buttons are
        /// enabled only after the question clip, once counter and listRes are known.
        /// </summary>
        IEnumerator Binding()
        {
            List<Answer> answers = data.answers;

            // roundIndex is the index of the next round to show, so roundIndex - 1 is the round
            // that just ended; on the first call roundIndex is 0 and nothing is recorded yet.
            if ((0 < roundIndex) && APIRequest.instance.upPoint.steps.ContainsKey(gameID.ToString()))
            {
                // Stored under the finished round's id, with the content and score that were
                // current when the round ended.
                APIRequest.instance.upPoint.steps[gameID.ToString()].result.Add(
                    data.answers[roundIndex - 1].id.ToString(), CreateInfoPerRound(content, roundPoint));
            }

            // Cleared so that the timer started below runs for this round.
            checkCoolDown = false;
            if (roundIndex < answers.Count)
            {
                idQuesAns = answers[roundIndex].id.Value;
                countAns = answers[roundIndex].resource.Count;
                content = GetContentPerRound(answers[roundIndex].resource);
                number = 0;
                SetCharactersInRound(idQuesAns);

                // A hand left over from an earlier hint is hidden as the new round starts.
                if (CheckHelperExist())
                {
                    var sign = GetComponentInChildren<Sign>(true).gameObject;
                    if (sign.activeInHierarchy)
                    {
                        Debug.Log("Off hand guide.");
                        sign.SetActive(false);
                    }
                }

                // Wires one handler per picture; a count outside 2 to 6 matches no case, and then
                // Initialize is not called.
                switch (answers[roundIndex].resource.Count)
                {
                    case 2:
                        form.Initialize(OnClicked_0, OnClicked_1, null, null, null, null);
                        break;
                    case 3:
                        form.Initialize(OnClicked_0, OnClicked_1, OnClicked_2, null, null, null);
                        break;
                    case 4:
                        form.Initialize(OnClicked_0, OnClicked_1, OnClicked_2, OnClicked_3, null, null);
                        break;
                    case 5:
                        form.Initialize(OnClicked_0, OnClicked_1, OnClicked_2, OnClicked_3, OnClicked_4, null);
                        break;
                    case 6:
                        form.Initialize(OnClicked_0, OnClicked_1, OnClicked_2, OnClicked_3,
                            OnClicked_4, OnClicked_5);
                        break;
                }

                // Each picture takes the sprite named by its index from gameID + "step" + round
                // id, its native size, the first stored position, a hidden first child and a
                // running Animator.
                for (int i = 0; i < answers[roundIndex].resource.Count; i++)
                {
                    form.image[i].sprite = SetSpriteQuestionDirect(idQuesAns, i);
                    form.image[i].type = Image.Type.Simple;
                    form.image[i].SetNativeSize();
                    form.image[i].rectTransform.localPosition = answers[roundIndex].resource[i].localPos[0];
                    form.image[i].transform.GetChild(0).gameObject.SetActive(false);
                    form.image[i].GetComponent<Animator>().enabled = true;
                }

                AddSelectionItem(idQuesAns);
                // Layer order is set once, from the first round's indices, and kept for the rest
                // of the game.
                if (roundIndex == 0)
                {
                    SortBySiblingIndex(idQuesAns);
                }

                ShowQuestNum();
                // Nothing can be tapped until the question clip, if any, has finished.
                yield return StartCoroutine(PlayQuestionClip(idQuesAns));
                // listRes holds the indices of the correct pictures, and counter is how many of
                // them must be tapped to finish the round.
                ResultQA.listRes = GetTrueAnswer(answers[roundIndex].resource);
                counter = ResultQA.listRes.Count;
                repeatTime = 0;
                // Only the buttons of pictures in this round are enabled.
                for (int i = 0; i < answers[roundIndex].resource.Count; i++)
                {
                    form.btn[i].enabled = true;
                }

                // roundIndex moves ahead only after the round is set up, so CalcPoint and
                // GetAllTrueAnswersInStep use roundIndex - 1 for the current round.
                roundIndex++;
                roundPoint = 0;
                // The timer shows the progress bar after 32 s unless the round is finished first.
                StartCoroutine(TimerCountdown(StartProgress));
                // The hint is scheduled only while no Sign exists under this object, inactive ones
                // included, so a hand made once keeps later rounds from scheduling another.
                if (!CheckHelperExist())
                {
                    Debug.Log("Wait for helper!");
                    checkTimeToHelp = false;
                    StartCoroutine(WaitForShowHelp(ShowHelper));   
                }
            }
            else
            {
                // Three replays are counted as used, so Update plays no more question voice.
                repeatTime = 3;
                number = 0;
                float count = 0f;
                // The game score is the mean of the per-round scores; rounds scored 100, 50 and 0
                // give 50.
                foreach (var point in ResultQA.pointPerRound)
                {
                    count += point;
                }

                APIRequest.instance.upPoint.steps[gameID.ToString()].point = count / answers.Count;
                yield return new WaitForSeconds(1f);
                ExitGame();
            }
        }

        /// <summary>
        /// Each handler disables its own button first, so a picture can be tapped once per round
        /// until Binding enables the button again.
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

        private void OnClicked_4()
        {
            form.btn[4].enabled = false;
            StartCoroutine(CheckCondition(4));
        }

        private void OnClicked_5()
        {
            form.btn[5].enabled = false;
            StartCoroutine(CheckCondition(5));
        }

        /// <summary>
        /// Handles one tap on picture index result. A correct tap raises number and the round
        /// score, and when number reaches counter Binding starts the next round after the answer
        /// clip. A wrong tap costs no points, but it stops that picture's Animator and plays the
        /// characters' false animation.
        /// </summary>
        IEnumerator CheckCondition(int result)
        {
              // Every tap ends the hint wait and restarts the 12 s idle count for the question
              // replay.
              EnableCoolDown();
              countdownTime = 0f;
              canPlayQuestionVoice = true;
            if (CheckHelperExist())
            {
                var sign = GetComponentInChildren<Sign>(true).gameObject;
                if (sign.activeInHierarchy)
                {
                    Debug.Log("Off hand guide on click button.");
                    sign.SetActive(false);
                }
            }

            if (CheckMatchAnswer(result))
            {
                // A found picture is hidden so it cannot be tapped again.
                form.btn[result].gameObject.SetActive(false);
                SoundManager.instance.PlayFxSound("right");
                number += 1;
                CalcPoint();
                if (number >= counter)
                {
                    // This ends the running TimerCountdown now: Binding, which clears the flag
                    // for the next round's, runs only after the answer voice.
                    checkCoolDown = true;
                }
                yield return new WaitForSeconds(0.5f);
                // Characters play their true animation while the answer clip named by this
                // picture's index plays.
                SetAllTrueAnim(idQuesAns);
                yield return StartCoroutine(PlayAnswerClip(idQuesAns, result, () =>
                {
                }));
                // Only the tap that completed the round advances the game; earlier correct taps
                // end here.
                if (number >= counter)
                {
                    Debug.Log("AaA");
                    StartCoroutine(Binding());
                }
            }
            else
            {
                // The stopped Animator marks the wrong picture; Binding turns it back on when it
                // sets up the pictures of the next round.
                form.image[result].GetComponent<Animator>().enabled = false;
                SoundManager.instance.PlayFxSound("wrong");
                yield return new WaitForSeconds(0.5f);
                SetAllFalseAnim(idQuesAns);
                yield return StartCoroutine(PlayAnswerClip(idQuesAns, result, () => { }));

            }
        }

        /// <summary>
        /// True when the tapped index is in listRes, the correct indices of the current round.
        /// </summary>
        bool CheckMatchAnswer(int answer)
        {
            for (int i = 0; i < ResultQA.listRes.Count; i++)
            {
                if (ResultQA.listRes[i] == answer)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Collects the indices of pictures whose value is true; values false, true, true give 1
        /// and 2.
        /// </summary>
        List<int> GetTrueAnswer(List<Node> list)
        {
            List<int> numbers = new List<int>();
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].value == true)
                {
                    numbers.Add(i);
                }
            }

            return numbers;
        }

        /// <summary>
        /// Finds the sprite named after the picture index in the list under gameID + "step" +
        /// round; with gameID 7, round 12 and pos 0 it looks for "0" under "7step12". Returns null
        /// for a negative round or when nothing matches.
        /// </summary>
        Sprite SetSpriteQuestionDirect(int round, int pos)
        {
            if (round >= 0)
            {
                if (Sprites.TryGetValue(gameID + "step" + round, out var list))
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

            return null;
        }

        public void ReloadScene()
        {
            PrepareSource.instance.ReloadGame(gameObject);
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
        /// The question clip of a round is the clip named after the round id in the gameID +
        /// "audio" list, or null if there is none. The empty list made first is replaced by the
        /// lookup's out value.
        /// </summary>
        AudioClip SetQuestionAudioClip(int pos)
        {
            List<AudioClip> listClips = new List<AudioClip>();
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
        /// After a 0.2 s pause, plays the clip and waits its full length, then restarts the idle
        /// count. With no clip there is no wait, and the idle count is not turned back on.
        /// </summary>
        IEnumerator PlayQuestionClip(int pos)
        {
            AudioClip presentClip = SetQuestionAudioClip(pos);
            if (presentClip != null)
            {
                yield return new WaitForSeconds(0.2f);
                SoundManager.instance.PlayClip(presentClip);
                yield return new WaitForSeconds(presentClip.length);
                countdownTime = 0;
                canPlayQuestionVoice = true;
            }
        }

        /// <summary>
        /// An answer clip shares its key with the round's sprites, gameID + "step" + round id, and
        /// is named after the picture index.
        /// </summary>
        AudioClip SetAnswerAudioClip(int pos, int name)
        {
            List<AudioClip> listClips = new List<AudioClip>();
            if (Clips.TryGetValue(gameID + "step" + pos,
                out listClips))
            {
                for (int i = 0; i < listClips.Count; i++)
                {
                    if (listClips[i].name.Equals(name.ToString()))
                    {
                        return listClips[i];
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Waits the clip's length when a clip exists; action runs in either case.
        /// </summary>
        IEnumerator PlayAnswerClip(int pos, int name, Action action)
        {
            AudioClip source = SetAnswerAudioClip(pos, name);
            if (source != null)
            {
                SoundManager.instance.PlayClip(source);
                yield return new WaitForSeconds(source.length);
            }

            action?.Invoke();
        }

        /// <summary>
        /// The score is the share of correct pictures found, as a percentage: 1 of 3 gives 33.3 and
        /// 3 of 3 gives 100. It is written at roundIndex - 1 because Binding has already advanced
        /// roundIndex.
        /// </summary>
        void CalcPoint()
        {
            if (number < counter)
            {
                Debug.Log(roundIndex); 
                roundPoint = ((float)number / counter) * 100;
                ResultQA.pointPerRound[roundIndex - 1] = roundPoint;
            }
            else if (number == counter)
            {
                roundPoint = 100;
                ResultQA.pointPerRound[roundIndex - 1] = 100;
            }
        }

        /// <summary>
        /// Counts the pictures marked true in the round being played, at roundIndex - 1.
        /// </summary>
        int GetAllTrueAnswersInStep()
        {
            List<Answer> listAnswers = data.answers;

            int count = 0;
            foreach (var item in listAnswers[roundIndex - 1].resource)
            {
                if (item.value)
                {
                    count++;
                }
            }

            return count;
        }

        #region ---Coroutine---

        /// <summary>
        /// Adds frame time until the total passes 32 s, then calls action(true). If checkCoolDown
        /// is set first, it calls action(false) and stops.
        /// </summary>
        private IEnumerator TimerCountdown(Action<bool> action)
        {
            float countdown = 0f;
            while (countdown <= 32f)
            {
                if (checkCoolDown == false)
                {
                    countdown += Time.deltaTime;
                    yield return null;
                }
                else
                {
                    action(false);
                    yield break;
                }
            }

            if (countdown >= 32f)
            {
                action(true);
            }
        }

        /// <summary>
        /// Same pattern as TimerCountdown, but over 3 s and ended early by checkTimeToHelp.
        /// </summary>
        private IEnumerator WaitForShowHelp(Action<bool> action)
        {
            float elapsedTime = 0;
            while (elapsedTime <= 3f)
            {
                if (checkTimeToHelp == false)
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
        /// Counts the replay before playing it, so CheckToPlayRepeat already sees the new total.
        /// </summary>
        private IEnumerator PlayQuesVoice()
        {
            repeatTime++;
            yield return StartCoroutine(PlayQuestionClip(idQuesAns));
        }

        #endregion


        /// <summary>
        /// Lets another component start binding the next round.
        /// </summary>
        public void BindFromOtherScript()
        {
            StartCoroutine(Binding());
        }

        /// <summary>
        /// Stops the replay count until it is turned back on; CheckCondition does so right after
        /// calling this.
        /// </summary>
        public void EnableCoolDown()
        {
            canPlayQuestionVoice = false;
            // Ends this round's hint wait; Binding clears it when the next round's wait starts.
            checkTimeToHelp = true;
        }

        /// <summary>
        /// On timeout, shows the progress bar, sets it to its maximum and stops it running; an
        /// early finish, passed as false, does nothing.
        /// </summary>
        void StartProgress(bool result)
        {
            if (result)
            {
                form.fillbar.progress.SetActive(true);
                form.fillbar.SetTimeToMax();
                form.fillbar.SetValueRun(false);
            }
        }

        /// <summary>
        /// After 3 idle seconds, places a hand on the button of the first correct picture, offset
        /// by (102, -84). The Sign added here is what CheckHelperExist finds later.
        /// </summary>
        void ShowHelper(bool res)
        {
            if (res)
            {
                GameObject hand = Instantiate(form.helper.handPoint, form.btn[ResultQA.listRes[0]].transform);
                hand.transform.localPosition = new Vector3(102, -84, 0);
                hand.AddComponent<Sign>();
                hand.SetActive(true);
            }
        }

        void DoNothing()
        {
            Debug.Log("Nothing here!");
        }

        /// <summary>
        /// While a replay is allowed, adds frame time every frame. At 12 s, with at most 2 replays
        /// used, it blocks further counting and plays the question again, so a round gets at most 3
        /// replays.
        /// </summary>
        void CheckToPlayRepeat()
        {
            if (canPlayQuestionVoice)
            {
                countdownTime += Time.deltaTime;
                if (countdownTime >= 12f && repeatTime <= 2)
                {
                    canPlayQuestionVoice = false;
                    StartCoroutine(PlayQuesVoice());
                }
            }
        }

        /// <summary>
        /// Packs the round's content and score into the result that is stored for the round.
        /// </summary>
        InfoPerRound CreateInfoPerRound(string contentString, float point)
        {
            InfoPerRound info = new InfoPerRound();
            info.content = contentString;
            info.point = point;

            Debug.Log(point);
            return info;
        }

        /// <summary>
        /// Uses the first picture with non-empty text, or an empty string when none has any.
        /// </summary>
        string GetContentPerRound(List<Node> list)
        {
            string cont = "";
            for (int i = 0; i < list.Count; i++)
            {
                if (!string.IsNullOrEmpty(list[i].text))
                {
                    cont = list[i].text;
                    break;
                }
            }

            return cont;
        }

        /// <summary>
        /// Characters are reused by name: the requested one is moved and shown, and any character
        /// not listed for the round on screen is hidden.
        /// </summary>
        private void SetCharacters(Character req)
        {
            // Prefabs come from the loader that prepared the game.
            var listPrefabs = FromHome ? PrepareSource.instance.listCharacter : LoadSingleGame.instance.listCharacter;
            // Reuse branch: the existing object named req.code gets the idle scale, its position
            // with z at -1, the idle loop and a 2 s move to targetPos. It reads
            // listNameChars[idQuesAns], so idQuesAns must already be set for this round.
            if (characters.Exists((a => a.name.Equals(req.code))))
            {
                for (int i = 0; i < characters.Count; i++)
                {
                    if (characters[i].name.Equals(req.code))
                    {
                        AnimDescription idleAnim = req.resource.Find((a => a.status.Equals("idle")));
                        characters[i].transform.localScale = Vector3.one * idleAnim.scale;
                        characters[i].transform.localPosition = new Vector3(req.localPos[0].x, req.localPos[0].y, -1f);
                        characters[i].SetActive(true);
                        if (characters[i].GetComponent<SkeletonGraphic>() != null &&
                            Array.Exists(characters[i].GetComponent<SkeletonGraphic>().Skeleton.Data.Animations.ToArray(),
                                (a => a.Name.Equals(idleAnim.action))))
                        {
                            characters[i].GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0,
                                idleAnim.action, true);
                        }

                        if (idleAnim.targetPos != null && idleAnim.targetPos.Count > 0)
                        {
                            characters[i].transform
                                .DOLocalMove(new Vector3(idleAnim.targetPos[0].x, idleAnim.targetPos[0].y, -1f), 2f);
                        }
                    }
                    else if (!listNameChars[idQuesAns].Exists(a => a.code.Equals(characters[i].name)))
                    {
                        // Characters not listed for this round are hidden; listed ones are left
                        // for their own call to place.
                        characters[i].SetActive(false);
                    }
                }
            }
            else
            {
                // Creation branch: the prefab whose index, read as a CharacterID.TypeChar, has the
                // name req.code is instantiated; if no name matches, nothing is made.
                for (int i = 0; i < listPrefabs.Count; i++)
                {
                    if (((CharacterID.TypeChar)i).ToString().Equals(req.code)){
                        
                        GameObject character = Instantiate(listPrefabs[i],
                            form.characterRoot.transform);
                        // Naming the object after the code is what lets the reuse branch find it
                        // next time.
                        character.name = req.code;
                        AnimDescription idleAnim = req.resource.Find((a => a.status.Equals("idle")));
                        character.transform.localScale = Vector3.one * idleAnim.scale;
                        character.transform.localPosition =
                            new Vector3(req.localPos[0].x, req.localPos[0].y, -1f);
                        if (character.GetComponent<SkeletonGraphic>() != null &&
                            Array.Exists(character.GetComponent<SkeletonGraphic>().Skeleton.Data.Animations.ToArray(),
                                (a => a.Name.Equals(idleAnim.action))))
                        {
                            character.GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, idleAnim.action,
                                true);
                            
                        }

                        if (idleAnim.targetPos != null && idleAnim.targetPos.Count > 0)
                        {
                            character.transform
                                .DOLocalMove(new Vector3(idleAnim.targetPos[0].x, idleAnim.targetPos[0].y, -1f), 2f);
                           

                        }
                        characters.Add(character);
                        return;
                    }
                    
                }
            }
        }

        /// <summary>
        /// Plays the true animation once on the first character named req.code, scaling and moving
        /// it as the true entry says, then goes back to the idle loop once Spine reports the
        /// animation complete.
        /// </summary>
        private IEnumerator SetAnimTrueAnswer(Character req)
        {
            List<GameObject> allCharacter = characters;
            for (int id = 0; id < allCharacter.Count; id++)
            {
                if (req.code.Equals(allCharacter[id].name))
                {
                    AnimDescription idleAnim = req.resource.Find((a => a.status.Equals("idle")));
                    AnimDescription trueAnim = req.resource.Find((a => a.status.Equals("true")));
                    allCharacter[id].transform.localScale = Vector3.one * trueAnim.scale;
                    if (trueAnim.targetPos != null && trueAnim.targetPos.Count > 0)
                    {
                        allCharacter[id].transform
                            .DOLocalMove(new Vector3(trueAnim.targetPos[0].x, trueAnim.targetPos[0].y, -1f),
                                2f);
                    }

                    if (allCharacter[id].GetComponent<SkeletonGraphic>() != null &&
                        Array.Exists(characters[id].GetComponent<SkeletonGraphic>().Skeleton.Data.Animations.ToArray(),
                            (a => a.Name.Equals(trueAnim.action))))
                    {
                        var anim = allCharacter[id].GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, trueAnim.action,
                            false);
                        yield return new WaitForSpineAnimationComplete(anim);
                        allCharacter[id].GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, idleAnim.action, true);
                    }
                    yield break;
                }
            }
        }
        /// <summary>
        /// Same as SetAnimTrueAnswer, but uses the entry whose status is "false".
        /// </summary>
        private IEnumerator SetAnimFalseAnswer(Character req)
        {
            List<GameObject> allCharacter = characters;
            for (int id = 0; id < allCharacter.Count; id++)
            {
                if (req.code.Equals(allCharacter[id].name))
                {
                    AnimDescription idleAnim = req.resource.Find((a => a.status.Equals("idle")));
                    AnimDescription falseAnim = req.resource.Find((a => a.status.Equals("false")));
                    allCharacter[id].transform.localScale = Vector3.one * falseAnim.scale;
                    if (falseAnim.targetPos != null && falseAnim.targetPos.Count > 0)
                    {
                        allCharacter[id].transform
                            .DOLocalMove(new Vector3(falseAnim.targetPos[0].x, falseAnim.targetPos[0].y, -1f),
                                2f);
                    }

                    if (allCharacter[id].GetComponent<SkeletonGraphic>() != null &&
                        Array.Exists(characters[id].GetComponent<SkeletonGraphic>().Skeleton.Data.Animations.ToArray(),
                            (a => a.Name.Equals(falseAnim.action))))
                    {
                        var anim = allCharacter[id].GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, falseAnim.action,
                            false);
                        yield return new WaitForSpineAnimationComplete(anim);
                        allCharacter[id].GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, idleAnim.action, true);
                    }

                    yield break;
                }
            }
        }

        /// <summary>
        /// Places this round's characters, or hides every character made so far when the round
        /// lists none. Nothing happens when no round was registered.
        /// </summary>
        private void SetCharactersInRound(int round)
        {
            if (listNameChars.Values.Count > 0)
            {
                var listChar = listNameChars[round];
                if (listChar.Count > 0)
                {
                    foreach (var character in listChar)
                    {
                        SetCharacters(character);
                    }
                }
                else
                {
                    foreach (var character in characters)
                    {
                        character.SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// Starts each character's true animation as its own coroutine, so they all play at once.
        /// </summary>
        private void SetAllTrueAnim(int round)
        {
            if (listNameChars.Values.Count > 0)
            {
                var listChar = listNameChars[round];
                if (listChar.Count > 0)
                {
                    foreach (var character in listChar)
                    {
                        StartCoroutine(SetAnimTrueAnswer(character));
                    }
                }
            }
        }

        private void SetAllFalseAnim(int round)
        {
            if (listNameChars.Values.Count > 0)
            {
                var listChar = listNameChars[round];
                if (listChar.Count > 0)
                {
                    foreach (var character in listChar)
                    {
                        StartCoroutine(SetAnimFalseAnswer(character));
                    }
                }
            }
        }

        /// <summary>
        /// Builds one list per round id, holding the characters whose id matches. With no
        /// characters data the lists stay empty, because comparing j with a null count is false.
        /// </summary>
        private void GetAllCharacterInfo()
        {
            List<int> listRoundID = new List<int>();
            foreach (var answer in data.answers)
            {
                listRoundID.Add(answer.id.Value);
            }

            foreach (var roundID in listRoundID)
            {
                List<Character> listCharacter = new List<Character>();
                for (int j = 0; j < data.characters?.Count; j++)
                {
                    if (data.characters[j].id == roundID)
                    {
                        listCharacter.Add(data.characters[j]);
                    }
                }

                listNameChars.Add(roundID, listCharacter);
            }
        }

        /// <summary>
        /// Inactive children are included, so a hidden hand still counts.
        /// </summary>
        bool CheckHelperExist()
        {
            if (GetComponentInChildren<Sign>(true) != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Hides the previous rounds' items, then makes one item per entry of the first selection
        /// whose id is this round. Each takes the sprite named by its index from gameID + "select"
        /// + round, and its width is scaled by GetRatioScale.
        /// </summary>
        private void AddSelectionItem(int round)
        {
            if (selection.Count > 0)
            {
                foreach (var go in selection)
                {
                    go.SetActive(false);
                }
            }

            if (data.selections != null && data.selections.Count > 0)
            {
                var selectionItem = data.selections.Where((a => a.id == round)).FirstOrDefault();
                if (selectionItem != null)
                {
                    for (int i = 0; i < selectionItem.resource.Count; i++)
                    {
                        var item = Instantiate(form.prefabSelection, form.selectionRoot.transform);
                        var img = item.GetComponent<Image>();
                        img.sprite = SetSpriteSelectionDirect(round, i);
                        img.type = Image.Type.Simple;
                        img.SetNativeSize();
                        img.rectTransform.localPosition = selectionItem.resource[i].localPos;
                        img.rectTransform.sizeDelta = new Vector2(img.rectTransform.sizeDelta.x * GetRatioScale(),
                            img.rectTransform.sizeDelta.y);
                        selection.Add(item);
                    }
                }
            }
        }

        Sprite SetSpriteSelectionDirect(int round, int pos)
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
        /// A width factor other than 1 applies only when FullScreen.instance.ratioPotaint is under
        /// 0.6. It is 1 plus the gap between the screen aspect and 1.779, both rounded to 3 places,
        /// divided by 1.8. A 2340 by 1080 screen gives 2.167, a gap of 0.388 and a factor of about
        /// 1.216.
        /// </summary>
        float GetRatioScale()
        {
            float result = 1f;
            if (FullScreen.instance.ratioPotaint < 0.6f)
            {
                float targetRatio = 1.7786666f;
                float currentRatio = ((float)Screen.width / (float)Screen.height);
                result = 1f + (float)((Math.Round(currentRatio, 3) - Math.Round(targetRatio, 3)) / 1.8f);
            }

            return result;
        }

        /// <summary>
        /// Returns the index of the first answer with this id when it parses as an int, and -1
        /// otherwise; the two methods below follow the same rule for characters and selections.
        /// </summary>
        int GetAnswerIndexPerRound(int round)
        {
            int result = -1;
            var answer = data.answers.Where((a => a.id == round)).FirstOrDefault();
            if (answer != null && answer.index != null && Int32.TryParse(answer.index.ToString(), out int index))
            {
                result = index;
            }

            return result;
        }

        int GetCharacterIndexPerRound(int round)
        {
            int result = -1;
            var character = data.characters?.Where((a => a.id == round)).FirstOrDefault();
            if (character != null && character.index != null && Int32.TryParse(character.index.ToString(), out int index))
            {
                result = index;
            }

            return result;
        }

        int GetSelectionIndexPerRound(int round)
        {
            int result = -1;
            var selectionItem = data.selections?.Where((a => a.id == round)).FirstOrDefault();
            if (selectionItem != null && selectionItem.index != null && Int32.TryParse(selectionItem.index.ToString(), out int index))
            {
                result = index;
            }

            return result;
        }

        /// <summary>
        /// Orders the answer, character and selection roots by their indices for the round. Each is
        /// moved last in ascending order, so the highest index is drawn on top, and maxIndexRoot is
        /// then moved above all three. A missing index is -1 and sorts lowest.
        /// </summary>
        private void SortBySiblingIndex(int round)
        {
            Dictionary<string, int> allItems = new Dictionary<string, int>();
            allItems.Add("answer", GetAnswerIndexPerRound(round));
            allItems.Add("character", GetCharacterIndexPerRound(round));
            allItems.Add("selection", GetSelectionIndexPerRound(round));

            var first = allItems.OrderBy(a => a.Value).First();
            switch (first.Key)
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

            var second = allItems.OrderBy(a => a.Value).Skip(1).First();
            switch (second.Key)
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

            var third = allItems.OrderBy(a => a.Value).Last();
            switch (third.Key)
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

            form.maxIndexRoot.transform.SetAsLastSibling();
        }
    }
}
