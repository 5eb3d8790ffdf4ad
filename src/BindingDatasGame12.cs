/*
 * Runs a multi-round picture quiz, one round for each entry in data.answers. Binding sets up a
 * round: it lays out two to four answer images, shows that round's characters and selection items,
 * and plays the question clip and then each answer's clip before enabling the buttons. A click
 * starts CheckCondition. A right answer scores the round from the click count and starts Binding
 * again, which records the finished round before setting up the next one. Two timers run alongside
 * each round: after 15 seconds without a right answer the question replays and the fill bar shows,
 * and after 3 seconds without a click a pointing hand appears on the right button. After the last
 * round the average point is stored and ExitGame hands control back to whichever loader exists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using UnityEngine.Experimental.Rendering;

public class BindingDatasGame12 : MonoBehaviour
{
    /// <summary>
    /// Key into APIRequest.instance.dicData and upPoint.steps, and the prefix of every resource
    /// key, e.g. gameID 7 and step 3 give "7step3". Awake reads it, so it must be set before then.
    /// </summary>
    [HideInInspector] public int gameID;

    /// <summary>
    /// The game's data, fetched in Awake; every round, resource and layout lookup below reads it.
    /// </summary>
    private Data data;

    public Game12Form form;

    /// <summary>
    /// Character objects created so far, reused across rounds and matched to data by GameObject
    /// name equal to Character.code.
    /// </summary>
    private List<GameObject> characters;

    /// <summary>
    /// Maps each answer id to the characters carrying that id. It stays empty when the data has no
    /// characters, and the round helpers test that through Values.Count.
    /// </summary>
    private Dictionary<int, List<Character>> listNameChars;

    /// <summary>
    /// Every selection item created so far; items from earlier rounds are hidden, not destroyed,
    /// when a new round adds its own.
    /// </summary>
    private List<GameObject> selection;

    /// <summary>
    /// Clicks in the current round, the right one included; reset in Binding before the answer
    /// clips play.
    /// </summary>
    private int btnClick;
    /// <summary>
    /// Score of the current round, 0 until the right answer; Binding records it on its next pass.
    /// </summary>
    private float roundPoint;

    /// <summary>
    /// Set when the right answer is clicked so TimerCoroutine stops; cleared at the start of each
    /// Binding pass.
    /// </summary>
    private bool checkCoolDown;
    /// <summary>
    /// Set by any click so WaitForShowHelp stops without showing the hand.
    /// </summary>
    private bool checkTimeToHelp;
    private RenderTexture rt;

    /// <summary>
    /// Index into data.answers of the round being set up; once a round's buttons are enabled it is
    /// one past that round.
    /// </summary>
    private int roundIndex;

    /// <summary>
    /// The current round's answer id, not its position; it keys the round's sprites, clips and
    /// characters.
    /// </summary>
    private int idQuesAns;
    private int countAns;
    string content = "";

    /// <summary>
    /// The resources come from the loader that prepared the game: PrepareSource in Home,
    /// LoadSingleGame in GamePlay.
    /// </summary>
    private static bool FromHome { get { return PrepareSource.instance != null; } }
    /// <summary>
    /// Sprites and clips come from PrepareSource when it exists, otherwise from LoadSingleGame,
    /// each keyed by gameID plus a suffix.
    /// </summary>
    private static Dictionary<string, List<Sprite>> Sprites { get { return FromHome ? PrepareSource.instance.allSprite_12 : LoadSingleGame.instance.allSprite_12; } }
    private static Dictionary<string, List<AudioClip>> Clips { get { return FromHome ? PrepareSource.instance.allAudioClip_12 : LoadSingleGame.instance.allAudioClip_12; } }

    void Awake()
    {
        // Throws KeyNotFoundException if dicData has no entry for gameID.
        data = APIRequest.instance.dicData[gameID.ToString()].data;
    }

    void Start()
    {
        SetSpriteBGDirect();

        characters = new List<GameObject>();
        listNameChars = new Dictionary<int, List<Character>>();
        selection = new List<GameObject>();

        // Must run before Binding, because the first round reads listNameChars through
        // SetCharactersInRound.
        GetAllCharacterInfo();

        StartCoroutine(Binding());

        // Resetting the total after Binding has started is still in time: Binding runs until its
        // first yield without scoring, and points are only added on clicks.
        ResultQA.point = 0;
    }

    void OnDestroy()
    {
        // The video's render texture goes with the game.
        if (rt != null) Destroy(rt);
    }

    public IEnumerator Binding()
    {
        var answers = data.answers;

        // Each pass records the round just finished: roundIndex was already advanced past it, so
        // answers[roundIndex - 1] is that round and content and roundPoint still hold its values.
        // On the first pass roundIndex is 0 and nothing is recorded. Dictionary.Add throws if two
        // answers share an id.
        if (roundIndex>0 && APIRequest.instance.upPoint.steps.ContainsKey(gameID.ToString()))
        {
            APIRequest.instance.upPoint.steps[gameID.ToString()].result.Add(data.answers[roundIndex-1].id.ToString(), CreateInfoPerRound(content, roundPoint));
        }
        
        // The previous round's cooldown is cleared here, after its TimerCoroutine has already seen
        // it set.
        checkCoolDown = false;

        if (roundIndex < answers.Count)
        {
            idQuesAns = (int)answers[roundIndex].id;
            countAns = answers[roundIndex].resource.Count;
            // Kept so the next Binding pass can store it with this round's result.
            content = GetContentPerRound(answers[roundIndex].resource);
            
            //Set character in per round if exist
            SetCharactersInRound(idQuesAns);

            // Hides a hand guide left visible from the previous round.
            if (CheckHelperExist())
            {
                var checkHelpON = GetComponentInChildren<Sign>(true).gameObject;
                if (checkHelpON.activeInHierarchy)
                {
                    Debug.Log("Off hand guide.");
                    checkHelpON.SetActive(false);
                }
            }

            // Binds each button to the OnClicked method for its position; only resource counts 2,
            // 3 and 4 are handled.
            switch (answers[roundIndex].resource.Count)
            {
                case 2:
                    form.Initialize(OnClicked_0, OnClicked_1);
                    break;
                case 3:
                    form.Initialize(OnClicked_0, OnClicked_1, OnClicked_2);
                    break;
                case 4:
                    form.Initialize(OnClicked_0, OnClicked_1, OnClicked_2, OnClicked_3);
                    break;
            }

            for (var i = 0; i < answers[roundIndex].resource.Count; i++)
            {
                // Each sprite is looked up under gameID + "step" + id and matched by its name,
                // which is the choice's position ("0", "1", ...).
                form.image[i].sprite = SetSpriteQuestionDirect(idQuesAns, i);
                form.image[i].type = Image.Type.Simple;
                form.image[i].SetNativeSize();
                form.image[i].rectTransform.localPosition = answers[roundIndex].resource[i].localPos[0];

                // The animator is turned on again for each image as its clip plays in
                // PlayAnswersClip; child 0 is the marker that CheckCondition shows on the right
                // answer.
                form.image[i].GetComponent<Animator>().enabled = false;
                form.image[i].transform.GetChild(0).gameObject.SetActive(false);
            }

            //Check & use additional resource to show
            AddSelectionItem(idQuesAns);

            //Sort sibling index Item selection per round
            if (roundIndex == 0)
            {
                // Only round 0 sorts, because the order of the root objects persists for the rest
                // of the game.
                SortBySiblingIndex(idQuesAns);
            }

            // Runs before roundIndex is advanced, so round 0 of 5 shows "1/5".
            ShowQuestNum();

            yield return StartCoroutine(PlayQuestionClip(idQuesAns));

            // Index of the first resource whose value is true, or 0 when none is.
            ResultQA.res = GetTrueAnswer(answers[roundIndex].resource);

            form.fillbar.progress.SetActive(false);

            btnClick = 0;

            // The buttons stay disabled until every answer clip has played.
            yield return StartCoroutine(PlayAnswersClip(idQuesAns));
            
            //Enable click buttons
            for (var i = 0; i < answers[roundIndex].resource.Count; i++)
            {
                form.btn[i].enabled = true;
            }
            
            // roundIndex is advanced only after both clip sequences finish, so from here on
            // data.answers[roundIndex - 1] means the current round in CheckCondition.
            roundIndex++;

            roundPoint = 0;

            // Runs for the whole round; a timeout replays the question clip and shows the fill
            // bar.
            StartCoroutine(TimerCoroutine(ShowProgress));

            // While a Sign exists, even a hidden one, no new help timer starts.
            if (!CheckHelperExist())
            {
                Debug.Log("Wait for helper!");
                checkTimeToHelp = false;
                StartCoroutine(WaitForShowHelp(ShowHelper));
            }
        }
        else
        {
            if (APIRequest.instance.upPoint.steps.ContainsKey(gameID.ToString()))
            {
                // The average over all rounds, e.g. round scores 100, 50 and 0 give 150 / 3 = 50.
                // The last round was already recorded by the block at the top of this pass.
                APIRequest.instance.upPoint.steps[gameID.ToString()].point = ResultQA.point / answers.Count;
            }

            yield return new WaitForSeconds(1);
            ExitGame();
        }
    }

    /// <summary>
    /// Runs once per click. It cancels the help timer, hides any hand, and counts the click before
    /// judging it.
    /// </summary>
    IEnumerator CheckCondition(int result)
    {
        checkTimeToHelp = true;
        if (CheckHelperExist())
        {
            var checkHelpON = GetComponentInChildren<Sign>(true).gameObject;
            if (checkHelpON.activeInHierarchy)
            {
                Debug.Log("Off hand guide on click button.");
                checkHelpON.SetActive(false);
            }
        }

        btnClick++;

        if (ResultQA.res == result)
        {
            // All buttons are disabled so no further click counts in a round that is already
            // solved.
            for (var i = 0; i < data.answers[roundIndex - 1].resource.Count; i++)
            {
                form.btn[i].enabled = false;
            }

            // Stops this round's TimerCoroutine on its next frame.
            EnableCoolDown();

            form.fillbar.SetValueRun(true);
            form.fillbar.progress.SetActive(false);

            form.image[result].transform.GetChild(0).gameObject.SetActive(true);

            SoundManager.instance.PlayFxSound("right");
            yield return new WaitForSeconds(0.5f);

            // Character animations start in parallel and are not awaited.
            SetAllTrueAnim(idQuesAns);

            yield return StartCoroutine(PlayOneAnswerClip(idQuesAns, result));

            // First click scores 100. When btnClick equals countAns, every choice was tried and
            // the right one came last, so the round scores 0. Otherwise integer division applies,
            // which only happens with four choices: right on the second click gives 50, on the
            // third gives 33.
            if (btnClick == 1)
            {
                roundPoint = 100;
            }
            else
            {
                if (btnClick == countAns)
                {
                    roundPoint = 0;
                }
                else
                {
                    roundPoint = 100/btnClick;
                }
            }
            ResultQA.point += roundPoint;
            // The new Binding pass records this round, then sets up the next one or ends the game.
            StartCoroutine(Binding());
        }
        else
        {
            // A wrong click only loses that button; the round stays open for the remaining
            // choices.
            form.btn[result].enabled = false;
            SoundManager.instance.PlayFxSound("wrong");
            yield return new WaitForSeconds(0.5f);

            SetAllFalseAnim(idQuesAns);

            yield return StartCoroutine(PlayOneAnswerClip(idQuesAns, result));
        }

    }

    /// <summary>
    /// A list with no true value yields 0, so ResultQA.res then points at the first choice.
    /// </summary>
    private int GetTrueAnswer(List<Node> list)
    {
        for (var i = 0; i < list.Count; i++)
        {
            if (list[i].value)
            {
                return i;
            }
        }

        return 0;
    }

    /// <summary>
    /// Sets the background from the first sprite under gameID + "bg" when data.image is non-empty.
    /// When data.video is non-empty it prepares the render texture and plays the first entry under
    /// gameID + "video" as the player's URL.
    /// </summary>
    private void SetSpriteBGDirect()
    {
        if (!string.IsNullOrEmpty(data.image))
        {
            if (Sprites.TryGetValue(gameID + "bg", out var spriteBGs))
            {
                var bgImage = form.bg.GetComponent<Image>();
                bgImage.sprite = spriteBGs[0];
            }
        }

        if (!string.IsNullOrEmpty(data.video))
        {
            // The texture is created even if no video entry is found below.
            SetupTextureForVideo();
            //play video
            if ((FromHome ? PrepareSource.instance.clip_PLA12 : LoadSingleGame.instance.clip_PLA12).TryGetValue(gameID + "video", out var videoClip))
            {
                form.videoRoot.SetActive(true);
                var vp = form.videoRoot.transform.GetChild(0).GetComponent<VideoPlayer>();
                vp.url = videoClip[0];
                vp.Play();
            }
        }
    }

    private void SetupTextureForVideo()
    {
        // A 1334x750 RGBA8 texture with no depth buffer, shared by the RawImage and the
        // VideoPlayer so video frames appear in the UI; it is released in OnDestroy.
        rt = new RenderTexture(1334,750,0, GraphicsFormat.R8G8B8A8_UNorm);
        rt.Create();

        //add render to raw image of video UI
        form.videoRoot.transform.GetChild(0).GetComponent<RawImage>().texture = rt;

        //add render to render to video
        form.videoRoot.transform.GetChild(0).GetComponent<VideoPlayer>().targetTexture = rt;
    }
    
    /// <summary>
    /// Returns null when step is negative, the key is missing, or no sprite is named after pos.
    /// </summary>
    private Sprite SetSpriteQuestionDirect(int step, int pos)
    {
        if ((step >= 0) &&
            Sprites.TryGetValue(gameID + "step" + step, out var spriteQuestions))
        {
            for (var i = 0; i < spriteQuestions.Count; i++)
            {
                if (spriteQuestions[i].name.Equals(pos.ToString()))
                {
                    return spriteQuestions[i];
                }
            }
        }

        return null;
    }
    private void ShowQuestNum()
    {
        form.questsCount.text = (roundIndex + 1) + "/" + data.answers.Count;
    }

    public void ReloadScene()
    {
        // Always goes through PrepareSource, whichever loader prepared the game.
        PrepareSource.instance.ReloadGame(gameObject);
    }

    public void ExitGame()
    {
        // Each loader that exists is told to move on, so both are called if both exist.
        if (PrepareSource.instance != null)
        {
            PrepareSource.instance.NextStep();
        }
        
        if (LoadSingleGame.instance != null)
        {
            LoadSingleGame.instance.NextStep();
        }
    }

    /// <summary>
    /// Groups characters by answer id, giving a round without characters an empty list, which
    /// SetCharactersInRound uses to hide them all. Two answers with the same id make Dictionary.Add
    /// throw.
    /// </summary>
    private void GetAllCharacterInfo()
    {
        if (data.characters != null && data.characters.Count > 0)
        {
            //Get all index per question
            var ids = new List<int>();

            foreach (var ans in data.answers)
            {
                ids.Add((int)ans.id);
            }

            foreach (var id in ids)
            {
                var charPerRound = new List<Character>();

                for (var j = 0; j < data.characters.Count; j++)
                {
                    if (data.characters[j].id == id)
                    {
                        charPerRound.Add(data.characters[j]);
                    }
                }

                listNameChars.Add(id, charPerRound);
            }
        }
    }

    private InfoPerRound CreateInfoPerRound(string contentString, float point)
    {
        var info = new InfoPerRound();
        info.content = contentString;
        info.point = point;
        Debug.Log(point);
        return info;
    }

    /// <summary>
    /// Returns the first non-empty text among the round's resources, or "" if none has one.
    /// </summary>
    private string GetContentPerRound(List<Node> list)
    {
        var res = "";

        for (var i = 0; i < list.Count; i++)
        {
            if (!string.IsNullOrEmpty(list[i].text))
            {
                res = list[i].text;
                break;
            }
        }

        return res;
    }

    /// <summary>
    /// Shows the character for req, expecting an "idle" entry in req.resource. An existing object
    /// named req.code is reused; otherwise the prefab whose list position casts to a
    /// CharacterID.TypeChar with that name is created, so the prefab list must follow the enum
    /// order. It is scaled by the idle entry and placed at localPos[0] with z -1. The idle loop
    /// starts if the skeleton has it, and the object tweens to targetPos[0] over 2 seconds. No
    /// match creates nothing.
    /// </summary>
    void SetCharacters(Character req)
    {
        var prefabs = FromHome ? PrepareSource.instance.listCharacter : LoadSingleGame.instance.listCharacter;

        if (characters.Exists(a => a.name.Equals(req.code)))
        {
            for (var i = 0; i < characters.Count; i++)
            {
                if (characters[i].name.Equals(req.code))
                {
                    var idleAnim = req.resource.Find(a => a.status.Equals("idle"));

                    characters[i].transform.localScale = Vector3.one * idleAnim.scale;
                    characters[i].transform.localPosition = new Vector3(req.localPos[0].x, req.localPos[0].y, -1);

                    characters[i].SetActive(true);

                    // The idle animation is set only if the skeleton defines it, which avoids
                    // asking Spine for an unknown name.
                    if (characters[i].GetComponent<SkeletonGraphic>() != null && Array.Exists(characters[i].GetComponent<SkeletonGraphic>().Skeleton.Data.Animations.ToArray(), a => a.Name.Equals(idleAnim.action)))
                    {
                        characters[i].GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, idleAnim.action, true);
                    }

                    if (idleAnim.targetPos != null && idleAnim.targetPos.Count > 0)
                    {
                        characters[i].transform.DOLocalMove(new Vector3(idleAnim.targetPos[0].x, idleAnim.targetPos[0].y, -1), 2f);
                    }
                    break;
                }
            }
        }
        else
        {
            for (var i = 0; i < prefabs.Count; i++)
            {
                if (((CharacterID.TypeChar)i).ToString().Equals(req.code))
                {
                    var charRes = Instantiate(prefabs[i], form.characterRoot.transform);

                    charRes.name = req.code;

                    var idleAnim = req.resource.Find(a => a.status.Equals("idle"));

                    charRes.transform.localScale = Vector3.one * idleAnim.scale;
                    charRes.transform.localPosition = new Vector3(req.localPos[0].x, req.localPos[0].y, -1);

                    if (charRes.GetComponent<SkeletonGraphic>() != null && Array.Exists(charRes.GetComponent<SkeletonGraphic>().Skeleton.Data.Animations.ToArray(), a => a.Name.Equals(idleAnim.action)))
                    {
                        charRes.GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, idleAnim.action, true);
                    }

                    if (idleAnim.targetPos != null && idleAnim.targetPos.Count > 0)
                    {
                        charRes.transform.DOLocalMove(new Vector3(idleAnim.targetPos[0].x, idleAnim.targetPos[0].y, -1), 2f);
                    }

                    characters.Add(charRes);
                    break;
                }
            }
        }


    }

    /// <summary>
    /// Acts on the first object named req.code: it applies the "true" entry's scale and move, plays
    /// its animation once, then returns to the idle loop. Without a skeleton or that animation,
    /// only the scale and move apply and the object keeps the "true" scale.
    /// </summary>
    IEnumerator SetAnimTrueAnswer(Character req)
    {
        var allCharacter = characters;
        for (var i = 0; i < allCharacter.Count; i++)
        {
            if (req.code.Equals(allCharacter[i].name))
            {
                var idleAnim = req.resource.Find(a => a.status.Equals("idle"));

                var trueAnim = req.resource.Find(a => a.status.Equals("true"));

                allCharacter[i].transform.localScale = Vector3.one * trueAnim.scale;

                if (trueAnim.targetPos != null && trueAnim.targetPos.Count > 0)
                {
                    allCharacter[i].transform.DOLocalMove(new Vector3(trueAnim.targetPos[0].x, trueAnim.targetPos[0].y, -1), 2f);
                }

                if (allCharacter[i].GetComponent<SkeletonGraphic>() != null && Array.Exists(characters[i].GetComponent<SkeletonGraphic>().Skeleton.Data.Animations.ToArray(), a => a.Name.Equals(trueAnim.action)))
                {
                    var anim = allCharacter[i].GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, trueAnim.action, false);

                    yield return new WaitForSpineAnimationComplete(anim);

                    allCharacter[i].GetComponent<SkeletonGraphic>()
                        .AnimationState.SetAnimation(0, idleAnim.action, true);
                }
                
                yield break;
            }
        }
    }
    
    /// <summary>
    /// Mirrors SetAnimTrueAnswer with the "false" entry.
    /// </summary>
    IEnumerator SetAnimFalseAnswer(Character req)
    {
        var allCharacter = characters;
        for (var i = 0; i < allCharacter.Count; i++)
        {
            if (req.code.Equals(allCharacter[i].name))
            {
                var idleAnim = req.resource.Find(a => a.status.Equals("idle"));

                var falseAnim = req.resource.Find(a => a.status.Equals("false"));

                allCharacter[i].transform.localScale = Vector3.one * falseAnim.scale;

                if (falseAnim.targetPos != null && falseAnim.targetPos.Count > 0)
                {
                    allCharacter[i].transform.DOLocalMove(new Vector3(falseAnim.targetPos[0].x, falseAnim.targetPos[0].y, -1), 2f);
                }

                if (allCharacter[i].GetComponent<SkeletonGraphic>() != null && Array.Exists(characters[i].GetComponent<SkeletonGraphic>().Skeleton.Data.Animations.ToArray(), a => a.Name.Equals(falseAnim.action)))
                {
                    var anim = allCharacter[i].GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, falseAnim.action, false);

                    yield return new WaitForSpineAnimationComplete(anim);

                    allCharacter[i].GetComponent<SkeletonGraphic>()
                        .AnimationState.SetAnimation(0, idleAnim.action, true);
                }
                
                yield break;
            }
        }
    }
    
    /// <summary>
    /// round is an answer id. This round's characters are shown or created, and all others are
    /// hidden; a round with an empty list hides every character. Nothing happens when the data has
    /// no characters at all.
    /// </summary>
    private void SetCharactersInRound(int round)
    {
        if (listNameChars.Values.Count > 0)
        {
            var charPerRound = listNameChars[round];

            if (charPerRound.Count > 0)
            {
                foreach (var c in charPerRound)
                {
                    SetCharacters(c);
                }

                var codeNames = charPerRound.Select(a => a.code).ToList();

                foreach (var c in characters)
                {
                    if (!codeNames.Contains(c.name))
                    {
                        c.SetActive(false);
                    }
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
    /// One coroutine per character of the round, all running at once.
    /// </summary>
    private void SetAllTrueAnim(int round)
    {
        if (listNameChars.Values.Count > 0)
        {
            var charPerRound = listNameChars[round];

            if (charPerRound.Count > 0)
            {
                foreach (var c in charPerRound)
                {
                    StartCoroutine(SetAnimTrueAnswer(c));
                }
            }
        }
    }
    
    private void SetAllFalseAnim(int round)
    {
        if (listNameChars.Values.Count > 0)
        {
            var charPerRound = listNameChars[round];

            if (charPerRound.Count > 0)
            {
                foreach (var c in charPerRound)
                {
                    StartCoroutine(SetAnimFalseAnswer(c));
                }
            }
        }
    }

    /// <summary>
    /// The button is disabled at once so a second tap can't start another CheckCondition for it.
    /// </summary>
    void OnClicked_0()
    {
        form.btn[0].enabled = false;
        StartCoroutine(CheckCondition(0));
    }

    void OnClicked_1()
    {
        form.btn[1].enabled = false;
        StartCoroutine(CheckCondition(1));
    }

    void OnClicked_2()
    {
        form.btn[2].enabled = false;
        StartCoroutine(CheckCondition(2));
    }

    void OnClicked_3()
    {
        form.btn[3].enabled = false;
        StartCoroutine(CheckCondition(3));
    }

    /// <summary>
    /// Plays the named effect and waits half a second, so a caller yielding on it resumes after
    /// that delay.
    /// </summary>
    IEnumerator PlaySound(string inputName)
    {
        SoundManager.instance.PlayFxSound(inputName);

        yield return new WaitForSeconds(0.5f);
    }

    /// <summary>
    /// Looks in the gameID + "audio" list for the clip named after pos, which Binding passes as the
    /// answer id.
    /// </summary>
    private AudioClip SetQuestionAudioClip(int pos)
    {
        if (Clips.TryGetValue(gameID + "audio", out var audioSteps))
        {
            for (var i = 0; i < audioSteps.Count; i++)
            {
                if (audioSteps[i].name.Equals(pos.ToString()))
                {
                    return audioSteps[i];
                }
            }
        }

        return null;
    }
    
    IEnumerator PlayQuestionClip(int pos)
    {
        var clip = SetQuestionAudioClip(pos);

        // Without a clip there is no delay at all; with one, a 0.2 second lead-in comes first and
        // the wait lasts the clip's length.
        if (clip != null)
        {
            yield return new WaitForSeconds(0.2f);
            SoundManager.instance.PlayClip(clip);
            yield return new WaitForSeconds(clip.length);
        }
    }
    
    private List<AudioClip> SetAnswersAudioClip(int step)
    {
        if (Clips.TryGetValue(gameID + "step" + step, out var audioSteps))
        {
            return audioSteps;
        }
        
        return null;
    }
    
    /// <summary>
    /// Plays the clips under gameID + "step" + step in name order "0", "1", ... Each clip turns on
    /// its image's animator while it plays, with 0.3 seconds between clips. Single throws unless
    /// exactly one clip carries each name. With no clips the method just waits 2 seconds.
    /// </summary>
    IEnumerator PlayAnswersClip(int step)
    {
        var clips = SetAnswersAudioClip(step);

        if (clips != null && clips.Count > 0)
        {
            for (var i = 0; i < clips.Count; i++)
            {
                var clip = clips.Single(a => a.name.Equals((i).ToString()));

                form.image[i].GetComponent<Animator>().enabled = true;

                SoundManager.instance.PlayClip(clip);

                yield return new WaitForSeconds(clip.length);
                yield return new WaitForSeconds(0.3f);
            }
        }
        else
        {
            yield return new WaitForSeconds(2f);
        }
    }

    /// <summary>
    /// Finds the clip named after the chosen answer's position in the step's list.
    /// </summary>
    private AudioClip GetItemAudioClip(int step, int name)
    {
        if (Clips.TryGetValue(gameID + "step" + step, out var audioSteps))
        {
            for (var i = 0; i < audioSteps.Count; i++)
            {
                if (audioSteps[i].name.Equals(name.ToString()))
                {
                    return audioSteps[i];
                }
            }
        }

        return null;
    }
    
    IEnumerator PlayOneAnswerClip(int step, int name)
    {
        var clip = GetItemAudioClip(step, name);

        if (clip != null)
        {
            SoundManager.instance.PlayClip(clip);

            yield return new WaitForSeconds(clip.length);
        }
        else
        {
            // The 2 second wait stands in for the clip, so feedback still paces the round.
            yield return new WaitForSeconds(2f);
        }
    }

    /// <summary>
    /// Time only advances while checkCoolDown is false. Once it is set the action gets false and
    /// the timer ends; after more than 15 seconds the action gets true. The loop only exits past
    /// 15, so the final check always holds.
    /// </summary>
    private IEnumerator TimerCoroutine(Action<bool> action)
    {
        float elapsedTime = 0;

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
    /// Same pattern as TimerCoroutine, with 3 seconds and checkTimeToHelp.
    /// </summary>
    private IEnumerator WaitForShowHelp(Action<bool> action)
    {
        float elapsedTime = 0;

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
    /// A false result, sent when the right answer stops the timer, does nothing.
    /// </summary>
    private void ShowProgress(bool result)
    {
        if (result)
        {
            StartCoroutine(PlayQuestionClip(idQuesAns));
            form.fillbar.progress.SetActive(true);
            form.fillbar.SetTimeToMax();
            form.fillbar.SetValueRun(false);
        }
    }

    void ShowHelper(bool res)
    {
        if (res)
        {
            // The hand goes on the right answer's button; the Sign added below lets
            // CheckHelperExist find it and lets Binding and CheckCondition hide it.
            GameObject hand = Instantiate(form.helper.handPoint, form.btn[ResultQA.res].transform);
            hand.transform.localPosition = new Vector3(102,-84, 0);
            hand.AddComponent<Sign>();
            hand.SetActive(true);
        }
    }

    public void EnableCoolDown()
    {
        checkCoolDown = true;
    }

    /// <summary>
    /// Passing true includes inactive children, so a hidden hand still counts.
    /// </summary>
    bool CheckHelperExist()
    {
        if (GetComponentInChildren<Sign>(true))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Starts another Binding pass, which also records the previous round if one has been set up.
    /// </summary>
    public void BindFromOtherScript()
    {
        StartCoroutine(Binding());
    }

    /// <summary>
    /// Hides earlier items, then creates one item per resource of the first selection whose id
    /// matches round. Each gets the sprite named after its position under gameID + "select" +
    /// round, native size, its localPos, and a width multiplied by GetRatioScale.
    /// </summary>
    private void AddSelectionItem(int round)
    {
        if (selection.Count > 0)
        {
            foreach (var sle in selection)
            {
                sle.SetActive(false);
            }
        }
        
        if (data.selections != null && data.selections.Count > 0)
        {
            var sles = data.selections.Where(a => a.id == round).FirstOrDefault();
            if (sles != null)
            {
                for (var i=0;i<sles.resource.Count;i++)
                {
                    var item = Instantiate(form.prefabSelection, form.selectionRoot.transform);
                    var itemSle = item.GetComponent<Image>();

                    itemSle.sprite = SetSpriteSelectionDirect(round, i);

                    itemSle.type = Image.Type.Simple;
                    itemSle.SetNativeSize();

                    itemSle.rectTransform.localPosition = sles.resource[i].localPos;

                    //resize scale
                    itemSle.rectTransform.sizeDelta =
                        new Vector2(itemSle.rectTransform.sizeDelta.x * GetRatioScale(),
                            itemSle.rectTransform.sizeDelta.y);
                    
                    selection.Add(item);
                }
            }
        }
    }

    private Sprite SetSpriteSelectionDirect(int round, int pos)
    {
        if (Sprites.TryGetValue(gameID + "select" + round, out var spriteSelection))
        {
            for (var i = 0; i < spriteSelection.Count; i++)
            {
                if (spriteSelection[i].name.Equals(pos.ToString()))
                {
                    return spriteSelection[i];
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Returns 1 unless FullScreen.instance.ratioPotaint is below 0.6. Then the scale is 1 +
    /// (screen aspect - 1.779) / 1.8, both rounded to three places; e.g. 2400x1080 gives 2.222, so
    /// 1 + 0.443 / 1.8 ≈ 1.246.
    /// </summary>
    private float GetRatioScale()
    {
        var ratioScale = 1f;
                
        if (FullScreen.instance.ratioPotaint < 0.6f)
        {
            var ratioStandard = 1.7786666f;
            var ratioScreen = (float)Screen.width / Screen.height;
            ratioScale = 1+(float)((Math.Round(ratioScreen,3)-Math.Round(ratioStandard,3))/1.8f);
        }

        return ratioScale;
    }

    /// <summary>
    /// Parses the index of the first answer with this id, through its string form. Returns -1 when
    /// there is no answer, the index is null, or it doesn't parse.
    /// </summary>
    private int GetAnswerIndexPerRound(int round)
    {
        var index = -1;
        var ans = data.answers.Where(a => a.id == round).FirstOrDefault();
        if (ans!=null)
        {
            if (ans.index != null && int.TryParse(ans.index.ToString(), out var valInt))
            {
                index = valInt;
            }
        }

        return index;
    }

    /// <summary>
    /// Same as GetAnswerIndexPerRound, for characters; a null character list also yields -1.
    /// </summary>
    private int GetCharacterIndexPerRound(int round)
    {
        var index = -1;
        var character = data.characters?.Where(a => a.id == round).FirstOrDefault();
        if (character != null)
        {
            if (character.index != null && int.TryParse(character.index.ToString(), out var valInt))
            {
                index = valInt;
            }
        }

        return index;
    }

    /// <summary>
    /// Same again for selections; a null selection list yields -1.
    /// </summary>
    private int GetSelectionIndexPerRound(int round)
    {
        var index = -1;
        var selectionItem = data.selections?.Where(a => a.id == round).FirstOrDefault();
        if (selectionItem != null)
        {
            if (selectionItem.index != null && int.TryParse(selectionItem.index.ToString(), out var valInt))
            {
                index = valInt;
            }
        }

        return index;
    }

    /// <summary>
    /// Each SetAsLastSibling moves a root to the end, and UI drawn later appears on top. Applying
    /// them in ascending index order therefore leaves the highest index on top, and maxIndexRoot,
    /// moved last, sits above all three. For example answer 2, character 0 and selection 1 end as
    /// character, selection, answer, then maxIndexRoot. A missing index, -1, sorts below any
    /// non-negative one.
    /// </summary>
    private void SortBySiblingIndex(int round)
    {
        var indexes = new Dictionary<string, int>();

        indexes.Add("answer", GetAnswerIndexPerRound(round));
        indexes.Add("character",GetCharacterIndexPerRound(round)); 
        indexes.Add("selection", GetSelectionIndexPerRound(round));

        var first = indexes.OrderBy(a => a.Value).First();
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
        
        var second = indexes.OrderBy(a => a.Value).Skip(1).First();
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
        

        var third = indexes.OrderBy(a => a.Value).Last();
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
