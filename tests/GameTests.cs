using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityWebGLSpeechDetection;
using Xunit;

namespace Tests
{
    /// <summary>The other games played in a part from the Home scene on the server stand-in:
    /// drag and drop (3, 10), letter tracing (6), video (7), speaking (8, 11), with pointer events
    /// on their items and what the speech stand-in hears; and every platform alone in GamePlay.</summary>
    [Collection("Engine")]
    public class GameTests : Session
    {
        /// <summary>As Session.Wait, with 60 s by default.</summary>
        new static void Wait(Func<bool> done, float seconds = 60) { Session.Wait(done, seconds); }

        static Dictionary<string, StepInfo> Steps { get { return APIRequest.instance.upPoint.steps; } }
        static int[] Points(int id) { return Steps[id.ToString()].result.Values.Select(r => (int)r.point).ToArray(); }
        static string[] Labels(int id) { return Steps[id.ToString()].result.Values.Select(r => r.content).ToArray(); }

        /// <summary>A trial user opens level 1 in Home; the first part of its first lesson now
        /// holds the given games. Plays the part (see OpenPart).</summary>
        PrepareSource PlayPart(params int[] games)
        {
            SignUpOnLevel1("device-games", games);
            return OpenPart();
        }

        /// <summary>Taps the first lesson and its first part; waits until its games are loaded
        /// and the first shows.</summary>
        static PrepareSource OpenPart()
        {
            OpenLesson1()[0].OnclickPart();
            Wait(() => PrepareSource.instance != null && PrepareSource.instance.listGame.Count > 0 && PrepareSource.instance.listGame[0].activeSelf);
            return PrepareSource.instance;
        }

        /// <summary>A drag of the item onto the place, as the event system sends it: press, drag
        /// there, release (pointer up, drop on the place, end of the drag).</summary>
        static void Drag(Transform item, Transform place)
        {
            var e = new PointerEventData(null) { pointerDrag = item.gameObject, position = item.position };
            Send<IPointerDownHandler>(item.gameObject, h => h.OnPointerDown(e));
            Send<IBeginDragHandler>(item.gameObject, h => h.OnBeginDrag(e));
            e.delta = place.position - item.position;
            e.position = place.position;
            Send<IDragHandler>(item.gameObject, h => h.OnDrag(e));
            Send<IPointerUpHandler>(item.gameObject, h => h.OnPointerUp(e));
            Send<IDropHandler>(place.gameObject, h => h.OnDrop(e));
            Send<IEndDragHandler>(item.gameObject, h => h.OnEndDrag(e));
            Loop.Frame();
        }

        static void Send<T>(GameObject go, Action<T> handle)
        {
            foreach (T h in go.GetComponents<T>()) handle(h);
        }

        [Fact]
        public void DragAndDropHalvesARoundAfterAWrongDrop()
        {
            PrepareSource part = PlayPart(603);
            GameKeoThaController game = part.listGame[0].GetComponent<GameKeoThaController>();
            // Round 1 (apple right, pear wrong): the wrong item first, then the right one.
            Wait(() => game.CheckKeoItem);
            Drag(game.transformAns.GetChild(1), game.PlaceVungChon);
            Drag(game.transformAns.GetChild(0), game.PlaceVungChon);
            // Round 2 (banana right): right at once.
            Wait(() => game.cauHoiHienTai == 1 && game.CheckKeoItem);
            Drag(game.transformAns.GetChild(1), game.PlaceVungChon);
            Wait(() => part.step == 1);
            Assert.Equal(new[] { 50, 100 }, Points(603));
            Assert.Equal(new[] { "apple", "banana" }, Labels(603));
            Assert.Equal(75, Steps["603"].point);
        }

        [Fact]
        public void DragAndDropNewHalvesARoundAfterAWrongDrop()
        {
            PrepareSource part = PlayPart(610);
            GameKeoThaNewController game = part.listGame[0].GetComponent<GameKeoThaNewController>();
            // Round 1 (sun right, moon wrong), then round 2 (moon right).
            Wait(() => game.CheckKeoItem);
            Drag(game.transformItem.GetChild(1), game.PlaceVungChon);
            Drag(game.transformItem.GetChild(0), game.PlaceVungChon);
            Wait(() => game.Round.text == "2/2" && game.CheckKeoItem);
            Drag(game.transformItem.GetChild(1), game.PlaceVungChon);
            Wait(() => part.step == 1);
            Assert.Equal(new[] { 50, 100 }, Points(610));
            Assert.Equal(75, Steps["610"].point);
        }

        /// <summary>Characters in a game's data (code "girl", PrepareSource's character 0, with
        /// the given round id and steps as status:action:scale).</summary>
        static JArray Characters(params (int round, string steps)[] characters)
        {
            return new JArray(characters.Select(c => new JObject
            {
                ["id"] = c.round, ["code"] = "girl", ["localPos"] = new JArray(new JObject { ["x"] = 0, ["y"] = 0, ["z"] = 0 }),
                ["resource"] = new JArray(c.steps.Split(' ').Select(s => s.Split(':')).Select(s => new JObject
                {
                    ["status"] = s[0], ["action"] = s[1], ["scale"] = float.Parse(s[2]), ["alpha"] = 100, ["map_action"] = 0, ["targetPos"] = new JArray(),
                })),
            }));
        }

        [Fact]
        public void CharactersPlayTheirStepsOnceARound()
        {
            server.Course["exercises"]["603"]["data"]["characters"] = Characters((1, "idle:stand:1 true:jump:1 true:clap:1"), (1, "true:jump:1"), (2, "idle:stand:1"));
            server.Course["exercises"]["606"]["data"]["characters"] = Characters((1, "idle:stand:1 waiting:wave:2"));
            SignUpOnLevel1("device-characters", new[] { 603, 606 });
            PrepareSource part = OpenPart();
            // Drag and drop: round 1's two characters (three "true" steps) end it once; round 2's
            // character has no "true" step, and the round still ends.
            GameKeoThaController game = part.listGame[0].GetComponent<GameKeoThaController>();
            Wait(() => game.CheckKeoItem);
            Drag(game.transformAns.GetChild(0), game.PlaceVungChon);
            Wait(() => game.cauHoiHienTai == 1 && game.CheckKeoItem);
            Assert.False(Loop.RunUntil(() => part.step != 0, 3)); // round 2 waits for its drag
            Drag(game.transformAns.GetChild(1), game.PlaceVungChon);
            Wait(() => part.step == 1);
            Assert.Equal(new[] { 100, 100 }, Points(603));
            // Tracing: the first round's character shows and plays its waiting step.
            NumberController letters = part.listGame[1].GetComponent<NumberController>();
            Wait(() => letters.word != null && letters.word.transform.parent == letters.transform);
            Assert.Single(letters.listCharacter);
            Assert.Equal(2, letters.listCharacter[0].transform.localScale.x);
        }

        /// <summary>Drags along the letter's current stroke, from its first guide point through
        /// the others (or beside them).</summary>
        static void Trace(NumberController game, bool leaveTheGuide = false)
        {
            GameObject letter = game.word;
            Vector2[] points = letter.transform.GetChild(1).GetChild(game.netCurrent).Cast<Transform>()
                .Select(p => RectTransformUtility.WorldToScreenPoint(null, p.position)).ToArray();
            var e = new PointerEventData(null) { position = points[0], pointerDrag = letter };
            Send<IBeginDragHandler>(letter, h => h.OnBeginDrag(e));
            foreach (Vector2 point in points.Skip(1))
            {
                e.position = leaveTheGuide ? point + new Vector2(300, 0) : point;
                Send<IDragHandler>(letter, h => h.OnDrag(e));
            }
            Send<IEndDragHandler>(letter, h => h.OnEndDrag(e));
        }

        [Fact]
        public void TracingEveryStrokeScoresAndARoundLeftAloneTimesOut()
        {
            PrepareSource part = PlayPart(606);
            NumberController game = part.listGame[0].GetComponent<NumberController>();
            Wait(() => game.word != null && game.word.transform.parent == game.transform);
            // Off the guide the stroke doesn't count; each traced stroke moves to the next.
            Trace(game, leaveTheGuide: true);
            Assert.Equal(0, game.netCurrent);
            Trace(game);
            Assert.Equal(1, game.netCurrent);
            Trace(game);
            Wait(() => Steps["606"].result.Count == 1);
            Assert.Equal(new[] { 100 }, Points(606));
            // Round 2 is left alone: its time runs out with 0, and the game moves on.
            Wait(() => part.step == 1);
            Assert.Equal(new[] { 100, 0 }, Points(606));
        }

        [Fact]
        public void VideoPlaysAndMovesOn()
        {
            PrepareSource part = PlayPart(516, 603);
            VideoGame game = part.listGame[0].GetComponent<VideoGame>();
            Wait(() => game.videoPlayer.isPlaying);
            Assert.True(File.Exists(game.videoPlayer.url));
            Wait(() => part.step == 1 && part.listGame[1].activeSelf);
            Assert.False(game.gameObject.activeSelf);
            Assert.Equal(100, Steps["516"].point);
        }

        /// <summary>A speaking round: while the game listens the microphone hears the words
        /// (none: silence, which the game asks for again once), and the voice button is tapped
        /// as often as asked; returns the round's point.</summary>
        static int Say(GameSpeechController game, string words, int taps = 0)
        {
            int rounds = Steps[game.gameId.ToString()].result.Count;
            if (words != null)
            {
                Wait(() => game.LopPhu.activeSelf);
                ProxySpeechDetectionPlugin.Hear(words);
            }
            for (int i = 0; i < taps; i++)
            {
                Loop.Frame();
                game.btnVoice.OnPointerClick(new PointerEventData(null));
            }
            Wait(() => Steps[game.gameId.ToString()].result.Count > rounds);
            return Points(game.gameId).Last();
        }

        [Fact]
        public void SpeakingScoresWordsSoundAlikesAndTheBestAnswer()
        {
            PrepareSource part = PlayPart(608, 611);
            // Type 1 (cat, dog): the word itself, scored at a tap (a second tap scores nothing
            // more), and a sound-alike that wordsInfo calls approximate.
            GameSpeechController words = part.listGame[0].GetComponent<GameSpeechController>();
            Assert.Equal(100, Say(words, "cat", taps: 2));
            Assert.Equal(80, Say(words, "dot"));
            // Type 2: the best of the accepted answers ("hello" 100, "hi" 70), then a sentence.
            GameSpeechController sentences = part.listGame[1].GetComponent<GameSpeechController>();
            Wait(() => part.step == 1);
            Assert.Equal(100, Say(sentences, "hello"));
            Assert.Equal(100, Say(sentences, "good morning"));
            Wait(() => part.step == 2);
            Assert.Equal(90, Steps["608"].point);
            Assert.Equal(100, Steps["611"].point);
            Assert.Equal(new[] { "hello", "good morning" }, Labels(611));

            // Again: a wrong word scores its letters, silence 0; "hi" is the best answer though
            // not the first.
            part = OpenPart();
            words = part.listGame[0].GetComponent<GameSpeechController>();
            Assert.Equal(85, Say(words, "cot"));
            Assert.Equal(0, Say(words, null));
            sentences = part.listGame[1].GetComponent<GameSpeechController>();
            Wait(() => part.step == 1);
            Assert.Equal(100, Say(sentences, "hi"));
        }

        /// <summary>Opens the GamePlay scene with the exercise handed in (UsingFirebaseAuth's game
        /// id) and returns its game once LoadSingleGame shows it.</summary>
        static T Alone<T>(int id) where T : Component
        {
            UsingFirebaseAuth.instance.mTypeGameID = id;
            SceneManager.LoadScene("GamePlay");
            Wait(() => UnityEngine.Object.FindObjectOfType<T>() != null);
            return UnityEngine.Object.FindObjectOfType<T>();
        }

        /// <summary>Waits until the game's NextStep ends LoadSingleGame; the game's point.</summary>
        static float End(int id)
        {
            Wait(() => LoadSingleGame.instance == null);
            return Steps[id.ToString()].point;
        }

        /// <summary>Each platform LoadSingleGame loads (Game 4: PartTests) plays alone in GamePlay,
        /// opened after Home, to its end through the loader, with its score; the picture games
        /// (1, 2, 12) show the loader's pictures. The data also holds files no game reads, which
        /// the loader must not wait for; and a video exercise with no file opens too.</summary>
        [Fact]
        public void EveryPlatformPlaysAloneInGamePlay()
        {
            JToken ex = server.Course["exercises"];
            // A video exercise listing no file at all.
            ex["520"] = ex["516"].DeepClone();
            ex["520"]["data"]["video"] = "";
            // The video exercise plays only its video: not an image, questions or answers.
            ex["516"]["data"]["image"] = "/media/blank.png";
            ex["516"]["data"]["questions"] = ex["603"]["data"]["questions"].DeepClone();
            ex["516"]["data"]["answers"] = ex["603"]["data"]["answers"].DeepClone();
            // Letters (6) and words (8) show each answer's first resource and no question image.
            foreach (string id in new[] { "606", "608" })
            {
                foreach (var q in ex[id]["data"]["questions"]) q["image"] = "/media/blank.png";
                foreach (var a in ex[id]["data"]["answers"]) ((JArray)a["resource"]).Add(a["resource"][0].DeepClone());
            }
            // A background image shows in place of the video.
            foreach (string id in new[] { "603", "606", "608", "610", "611", "613" }) ex[id]["data"]["video"] = "/media/clip.mp4";
            SignUp("device-alone");
            LoadHome();
            var game1 = Alone<Game_1_Demo.BindingDatasGame1>(601);
            PartTests.Pictures(game1.form, new[] { 0 }, new[] { 1 });
            Assert.Contains(game1.form.image[1].sprite, LoadSingleGame.instance.allSprite["601step2"]);
            Assert.Equal(100, End(601));
            var game2 = Alone<Game_2.BindingDatasGame2>(602);
            PartTests.Pictures(game2.form, new[] { 0, 2 }, new[] { 1 });
            Assert.Contains(game2.form.image[1].sprite, LoadSingleGame.instance.allSprite_2["602step2"]);
            Assert.Equal(100, End(602));
            var game12 = Alone<BindingDatasGame12>(612);
            PartTests.Pictures(game12.form, new[] { 1 }, new[] { 0 });
            Assert.Contains(game12.form.image[0].sprite, LoadSingleGame.instance.allSprite_12["612step2"]);
            Assert.Equal(100, End(612));

            var game3 = Alone<GameKeoThaController>(603);
            Wait(() => game3.CheckKeoItem);
            Drag(game3.transformAns.GetChild(0), game3.PlaceVungChon);
            Wait(() => game3.cauHoiHienTai == 1 && game3.CheckKeoItem);
            Drag(game3.transformAns.GetChild(1), game3.PlaceVungChon);
            Assert.Equal(100, End(603));
            var game6 = Alone<NumberController>(606);
            for (int round = 0; round < 2; round++)
            {
                Wait(() => game6.roundHienTai == round && game6.netCurrent == 0 && game6.word != null && game6.word.transform.parent == game6.transform);
                Trace(game6);
                Trace(game6);
            }
            Assert.Equal(100, End(606));
            Alone<VideoGame>(516);
            Assert.Equal(100, End(516));
            var words = Alone<GameSpeechController>(608);
            Say(words, "cat");
            Say(words, "dog");
            Assert.Equal(100, End(608));
            var sentences = Alone<GameSpeechController>(611);
            Say(sentences, "hello");
            Say(sentences, "good morning");
            Assert.Equal(100, End(611));
            var game10 = Alone<GameKeoThaNewController>(610);
            Wait(() => game10.CheckKeoItem);
            Drag(game10.transformItem.GetChild(0), game10.PlaceVungChon);
            Wait(() => game10.Round.text == "2/2" && game10.CheckKeoItem);
            Drag(game10.transformItem.GetChild(1), game10.PlaceVungChon);
            Assert.Equal(100, End(610));
            var game13 = Alone<Game2NewController>(613);
            Wait(() => game13.ItemTranform.childCount == 2);
            game13.ItemTranform.GetChild(0).GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Assert.Equal(100, End(613));
            Alone<VideoGame>(520);
            Assert.Equal(100, End(520));
        }

        /// <summary>Offline while LoadSingleGame loads (a picture the server lacks): two short
        /// stretches don't add up; 30 s in one show the lost-connection popup once.</summary>
        [Fact]
        public void LoadingAloneOfflineWarnsOnceAfterThirtySeconds()
        {
            server.Course["exercises"]["601"]["data"]["answers"][0]["resource"][0]["file_path"] = "/media/none.png";
            SignUp("device-offline");
            LoadHome();
            UsingFirebaseAuth.instance.mTypeGameID = 601;
            SceneManager.LoadScene("GamePlay");
            Wait(() => LoadSingleGame.instance != null);
            Offline(20);
            Assert.Equal(0, Offline(20));
            Assert.Equal(1, Offline(40));
        }
    }
}
