using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    /// <summary>Playing a part from the Home scene (PrepareSource) and one exercise alone in the
    /// GamePlay scene (LoadSingleGame), on the server stand-in, with the games' own tap handlers.</summary>
    [Collection("Engine")]
    public class PartTests : Session
    {
        public PartTests()
        {
            UsingFirebaseAuth.instance.mTypeGameID = -1;
        }

        /// <summary>As Session.Wait, with 60 s by default.</summary>
        new static void Wait(Func<bool> done, float seconds = 60) { Session.Wait(done, seconds); }

        /// <summary>A trial user opens lesson 1 of level 1 in Home and taps its first part, whose
        /// games the server now lists as given. Every question gets an image and every answer a
        /// voice, which the loaders must count only where they load them. Waits until the part
        /// is loaded (its label at 100%) and its first game shows.</summary>
        PrepareSource PlayPart(params int[] games)
        {
            foreach (int id in games)
            {
                JToken data = server.Course["exercises"][id.ToString()]["data"];
                foreach (JToken q in data["questions"]) q["image"] = "/media/blank.png";
                foreach (JToken r in data["answers"].SelectMany(a => a["resource"])) r["voice_path"] = "/media/tone.mp3";
            }
            SignUpOnLevel1("device-part", games);
            OpenLesson1()[0].OnclickPart();
            Wait(() => PrepareSource.instance != null && PrepareSource.instance.listGame.Count == games.Length && !PrepareSource.instance.Loadding.activeSelf);
            PrepareSource source = PrepareSource.instance;
            Assert.Equal(1f, source.percent);
            Assert.Equal(source.totalFileLoad, source.fileLoaded);
            Assert.Equal("Loading...100%", PanelLoading.instance.textLoading.text);
            return source;
        }

        /// <summary>Plays a picture game (1, 2, 12) round by round: in each round, once its
        /// first button is enabled, taps the buttons given, one after another's feedback.</summary>
        internal static void Pictures(dynamic form, params int[][] rounds)
        {
            for (int r = 0; r < rounds.Length; r++)
            {
                Wait(() => form.questsCount.text == (r + 1) + "/" + rounds.Length && form.btn[0].enabled, 30);
                foreach (int tap in rounds[r])
                {
                    ((object)form).GetType().GetMethod("OnClickButton_" + tap).Invoke(form, null);
                    Loop.RunFor(3);
                }
            }
        }

        /// <summary>Drags Game 4's pieces in turn onto the slots given.</summary>
        static void Drag(Game_4.Game4Form form, params (int piece, int slot)[] drops)
        {
            Wait(() => form.rootRes.listRes.Count > 0, 30);
            foreach (var (piece, slot) in drops)
            {
                var ev = new UnityEngine.EventSystems.PointerEventData(null) { pointerDrag = form.rootPre.listPre[piece].transform.parent.gameObject };
                ev.pointerDrag.GetComponent<Choice>().OnBeginDrag(ev);
                form.rootRes.listRes[slot].GetComponent<AnswerPlace>().OnDrop(ev);
                ev.pointerDrag.GetComponent<Choice>().OnEndDrag(ev);
                Loop.RunFor(1);
            }
        }

        /// <summary>Waits for the part's end (NextStep past the last game sends uppoint) and
        /// returns the game's step: its point and each round's point.</summary>
        StepInfo Finish(PrepareSource source, int id, int games = 1)
        {
            Wait(() => source.step == games && Asked("/api/uppoint") != null);
            return api.upPoint.steps[id.ToString()];
        }

        string Asked(string path)
        {
            lock (server.Asked) return server.Asked.LastOrDefault(a => a.StartsWith(path + " "));
        }

        static float[] Rounds(StepInfo step) { return step.result.Values.Select(r => r.point).ToArray(); }

        [Fact]
        public void Game1PictureChoiceScoresByTaps()
        {
            // Data with no characters list, and a third round as the second.
            JToken data = server.Course["exercises"]["601"]["data"];
            data["characters"] = null;
            foreach (string list in new[] { "questions", "answers" })
            {
                JToken round = data[list][1].DeepClone();
                round["id"] = 3;
                ((JArray)data[list]).Add(round);
            }
            PrepareSource source = PlayPart(601);
            var game = source.listGame[0].GetComponent<Game_1_Demo.BindingDatasGame1>();
            // Right first (cat); then a wrong one (bird) before the right one (fish): 100 / 2.
            Pictures(game.form, new[] { 0 }, new[] { 0, 1 }, new int[0]);
            // The hint hand shows on the right picture after 3 idle seconds, though earlier
            // rounds were tapped at once.
            Loop.RunFor(3.5f);
            Assert.NotNull(game.form.btn[1].GetComponentInChildren<Sign>());
            // Two wrong ones in turn stay off once their clips end; then the right one: 0.
            game.form.OnClickButton_0();
            Loop.RunFor(0.2f);
            game.form.OnClickButton_2();
            Loop.RunFor(3);
            Assert.False(game.form.btn[0].enabled || game.form.btn[2].enabled);
            game.form.OnClickButton_1();
            StepInfo step = Finish(source, 601);
            Assert.Equal(new[] { 100f, 50f, 0f }, Rounds(step));
            Assert.Equal(50f, step.point);
            Assert.Contains("point=50", Asked("/api/uppoint"));
        }

        [Fact]
        public void Game2ListenAndChooseScoresTheRightPicturesFound()
        {
            // The girl and the first apple in both rounds.
            server.Course["exercises"]["602"]["data"]["characters"] = new JArray(
                from id in new[] { 1, 2 }
                from code in new[] { "girl", "apple_1" }
                select JObject.FromObject(new { id, code, localPos = new[] { new { x = 0, y = 0, z = 0 } }, resource = new[] { "idle", "true", "false" }.Select(status => new { status, action = status, scale = 1 }) }));
            PrepareSource source = PlayPart(602);
            var game = source.listGame[0].GetComponent<Game_2.BindingDatasGame2>();
            // Both reds; then a wrong one (one) before two. A round ends once its every right
            // picture is found, and wrong taps don't lower its point (the game's rule).
            Pictures(game.form, new[] { 0, 2 }, new int[0]);
            // 29 idle seconds into the second round: both its characters show, the hint hand
            // points at two, and the first round's countdown shows no progress bar.
            Loop.RunFor(29);
            Assert.Equal(2, game.form.characterRoot.transform.Cast<Transform>().Count(c => c.gameObject.activeSelf));
            Assert.NotNull(game.form.btn[1].GetComponentInChildren<Sign>());
            Assert.False(game.form.fillbar.progress.activeSelf);
            game.form.OnClickButton_0();
            Loop.RunFor(3);
            game.form.OnClickButton_1();
            StepInfo step = Finish(source, 602);
            Assert.Equal(new[] { 100f, 100f }, Rounds(step));
            Assert.Equal(100f, step.point);
        }

        [Fact]
        public void Game4PiecesGoOnlyOntoTheirSlots()
        {
            // Data with no characters list.
            server.Course["exercises"]["604"]["data"]["characters"] = null;
            PrepareSource source = PlayPart(604);
            var game = source.listGame[0].GetComponent<Game_4.BindingDatasGame4>();
            Drag(game.form, (1, 0));
            Assert.Equal(0, game.temp);
            Assert.True(game.form.rootPre.listPre[1].activeSelf);
            Drag(game.form, (0, 0), (1, 1), (2, 2));
            StepInfo step = Finish(source, 604);
            Assert.Equal(new[] { 100f }, Rounds(step));
            Assert.Equal(100f, step.point);
        }

        [Fact]
        public void Game12PictureQuizScoresByTaps()
        {
            // Data with no characters list.
            server.Course["exercises"]["612"]["data"]["characters"] = null;
            PrepareSource source = PlayPart(612);
            var game = source.listGame[0].GetComponent<BindingDatasGame12>();
            Pictures(game.form, new[] { 1 }, new int[0]);
            // Though the first round was tapped at once, the hint hand shows on the right picture
            // after 3 idle seconds.
            Loop.RunFor(3.5f);
            Assert.NotNull(game.form.btn[0].GetComponentInChildren<Sign>());
            game.form.OnClickButton_1();
            Loop.RunFor(3);
            game.form.OnClickButton_0();
            StepInfo step = Finish(source, 612);
            Assert.Equal(new[] { 100f, 50f }, Rounds(step));
            Assert.Equal(75f, step.point);
        }

        [Fact]
        public void Game13FindsEveryRightItem()
        {
            // A second question as the first.
            JToken data = server.Course["exercises"]["613"]["data"];
            foreach (string list in new[] { "questions", "answers" })
            {
                JToken question = data[list][0].DeepClone();
                question["id"] = 2;
                ((JArray)data[list]).Add(question);
            }
            PrepareSource source = PlayPart(613);
            var game = source.listGame[0].GetComponent<Game2NewController>();
            Wait(() => game.ItemTranform.childCount == 2, 30);
            float shown = Time.time;
            // A wrong item (kite), then the right one (ball), its feedback still playing when the
            // question's 38 idle seconds end; then the next question's ball.
            Action<int> tap = item => game.ItemTranform.GetChild(item).GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            tap(1);
            Loop.RunFor(37.7f - (Time.time - shown));
            tap(0);
            Wait(() => game.Round.text == "2/2", 5);
            Loop.RunFor(1);
            tap(0);
            StepInfo step = Finish(source, 613);
            Assert.Equal(100f, step.point);
            Assert.Equal(new[] { "ball", "ball" }, step.result.Values.Select(r => r.content));
        }

        [Fact]
        public void PartOfSeveralGamesSendsItsPointsAndShowsStarsThenOneGamePlaysAlone()
        {
            PrepareSource source = PlayPart(601, 604, 612);
            // Game 1 and Game 12 each score 0 (wrong, then the last picture) and 50: 25 each.
            Pictures(source.listGame[0].GetComponent<Game_1_Demo.BindingDatasGame1>().form, new[] { 1, 0 }, new[] { 0, 1 });
            Drag(source.listGame[1].GetComponent<Game_4.BindingDatasGame4>().form, (0, 0), (1, 1), (2, 2));
            Pictures(source.listGame[2].GetComponent<BindingDatasGame12>().form, new[] { 0, 1 }, new[] { 1, 0 });
            Finish(source, 612, 3);
            Assert.Equal(new[] { 25f, 100f, 25f }, api.upPoint.steps.Values.Select(s => s.point));
            string sent = Asked("/api/uppoint");
            foreach (string part in new[] { "partid=1001 ", "point=50 ", "\"601\":{\"point\":25.0", "\"604\":{\"point\":100.0", "\"612\":{\"point\":25.0" })
            {
                Assert.Contains(part, sent);
            }

            // Back on the part list: two stars for the part (50) and for its lesson (the mean of
            // its parts played).
            Wait(() => Home.PanelHome.activeSelf && GameObject.FindGameObjectWithTag("PanelGamePlay") == null);
            Transform stars = Home.ContentPart.GetComponentsInChildren<Home_Part>()[0].Star.transform.GetChild(1);
            Assert.Equal(new[] { true, true, false }, stars.Cast<Transform>().Select(t => t.gameObject.activeSelf));
            Transform lessonStars = Home.listLesson[0].GetComponent<Home_Lesson>().StarEnable.transform;
            Assert.Equal(new[] { true, true, false }, lessonStars.Cast<Transform>().Select(t => t.gameObject.activeSelf));
            // The next part's loading starts from 0, on its own loading screen.
            Home.ContentPart.GetComponentsInChildren<Home_Part>()[1].OnclickPart();
            Wait(() => PrepareSource.instance != source && PanelLoading.instance.textLoading.text != "");
            Assert.Equal("Loading...0%", PanelLoading.instance.textLoading.text);
            bool? got = null;
            api.StartCoroutine(api.ApiProfileUser(PlayerPrefs.GetInt(DataInfo.KEY_PROFILE_ID).ToString(), PlayerPrefs.GetString(DataInfo.KEY_TOKEN), ok => got = ok));
            Wait(() => got != null);
            Assert.Equal(50f, api.profileUser.data.levelInfos["24"].partPoints["1001"]);

            // Game 4 alone in GamePlay: LoadSingleGame's own resources, and its NextStep ends it.
            UsingFirebaseAuth.instance.mTypeGameID = 604;
            SceneManager.LoadScene("GamePlay");
            Wait(() => UnityEngine.Object.FindObjectOfType<Game_4.BindingDatasGame4>() != null);
            LoadSingleGame loader = LoadSingleGame.instance;
            Assert.Equal("Loading...100%", PanelLoading.instance.textLoading.text);
            var game = UnityEngine.Object.FindObjectOfType<Game_4.BindingDatasGame4>();
            Wait(() => game.form.rootPre.listPre.Count > 0, 30);
            Assert.Contains(game.form.rootPre.listPre[0].GetComponent<UnityEngine.UI.Image>().sprite, loader.allSprite_4["604step1"]);
            Drag(game.form, (0, 0), (1, 1), (2, 2));
            Wait(() => loader == null);
            Assert.Equal(100f, api.upPoint.steps["604"].point);
        }

        [Fact]
        public void PartOfWritingSpeakingAndVideoGamesCountsOnlyWhatTheyRead()
        {
            // Each answer gets a second resource, which neither game reads, as neither reads the
            // image PlayPart gives each question, nor a video beside its background image. The
            // video game plays its video alone, whatever image its data holds.
            foreach (string id in new[] { "606", "608" })
            {
                foreach (JToken a in server.Course["exercises"][id]["data"]["answers"]) ((JArray)a["resource"]).Add(a["resource"][0].DeepClone());
                server.Course["exercises"][id]["data"]["video"] = "/media/clip.mp4";
            }
            server.Course["exercises"]["516"]["data"]["image"] = "/media/blank.png";
            PlayPart(606, 608, 516);
        }

        [Fact]
        public void PartWhoseBackgroundVideoFailsEndsWithTheRetryDialog()
        {
            JToken data = server.Course["exercises"]["610"]["data"];
            data["image"] = "";
            data["video"] = "/media/missing.mp4";
            SignUpOnLevel1("device-part", new[] { 610 });
            OpenLesson1()[0].OnclickPart();
            // Two offline stretches of 20 s each are no 30 s outage: the load goes on.
            Offline(20);
            Assert.Equal(0, Offline(20));
            // Nothing is written or counted for the failed video, so the load stops at 99%.
            Wait(() => PopupManager.Instance.noLabel.text == "Thử lại", 300);
            Assert.True(PopupManager.Instance.yesNoDialogObject.activeSelf);
            Assert.Equal(PrepareSource.instance.totalFileLoad - 1, PrepareSource.instance.fileLoaded);
            Assert.False(File.Exists(Application.persistentDataPath + "/VideoGame/610.mp4"));
        }
    }
}
