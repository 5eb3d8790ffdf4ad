using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using NotificationSamples;
using StandIns;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    /// <summary>The Home scene (HomeScene.Build) on the server stand-in: its start, and browsing
    /// levels, units, lessons and parts.</summary>
    [Collection("Engine")]
    public class HomeTests : IDisposable
    {
        readonly string folder = Path.Combine(Path.GetTempPath(), "home-tests-" + Guid.NewGuid().ToString("N"));
        readonly GameServer server;
        readonly APIRequest api;

        public HomeTests()
        {
            Host.Reset(folder);
            server = GameServer.Start();
            Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.BaseUrl);
            Host.RegisterScene("Home", HomeScene.Build);
            // The first scene's APIRequest, which lives on into Home.
            api = Host.Spawn<APIRequest>("APIRequest");
            GameNotificationsManager.Scheduled.Clear();
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
            server.Stop();
            try { Directory.Delete(folder, true); } catch (IOException) { }
        }

        static void Wait(Func<bool> done)
        {
            Assert.True(Loop.RunUntil(done, 30), "not done within 30 s");
        }

        static HomeManager Home { get { return HomeManager.instance; } }

        /// <summary>Signs up a trial user (free, no VIP days), as the first scene does.</summary>
        void SignUp()
        {
            bool? created = null;
            api.StartCoroutine(api.ApiCreateNewUser("2017-05-01", "device-home", 1, "test-model", "Linux", ok => created = ok));
            Wait(() => created != null);
            Assert.True(created);
        }

        /// <summary>Loads Home and waits until Loadding has shown PanelHome with the profile.</summary>
        void LoadHome()
        {
            api.profileUser = null;
            SceneManager.LoadScene("Home");
            Wait(() => Home != null && api.profileUser != null && Home.PanelHome.activeSelf);
        }

        [Fact]
        public void HomeStartShowsProfileTotalsAndReminders()
        {
            SignUp();
            // Lesson 101's two parts are done, so profile/info counts its words and sentences.
            foreach (string part in new[] { "1001", "1002" })
            {
                bool? sent = null;
                api.StartCoroutine(api.ApiUpPoint(PlayerPrefs.GetInt(DataInfo.KEY_PROFILE_ID).ToString(), PlayerPrefs.GetString(DataInfo.KEY_TOKEN),
                    "24", "11", "101", part, "90", "{}", PlayerPrefs.GetInt(DataInfo.KEY_USER_ID).ToString(), (ok, message) => sent = ok));
                Wait(() => sent != null);
                Assert.True(sent);
            }
            PlayerPrefs.SetInt("LevelId", 24);

            LoadHome();
            JObject lesson = (JObject)server.Course["levels"][0]["units"][0]["lessons"][0];
            Assert.Equal((int)lesson["totalWord"], Home.totalWordLearned);
            Assert.Equal((int)lesson["totalSentence"], Home.totalSentenceLearned);
            Assert.Equal(0, HomeManager.vipDay);
            Assert.Equal(7, GameNotificationsManager.Scheduled.Count);
            // The saved level's map is there too.
            Wait(() => Home.listLesson.Count > 0);

            // With the server out of reach the profile call fails: the retry popup shows.
            Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:1");
            SceneManager.LoadScene("Home");
            Wait(() => UnityEngine.Object.FindObjectsOfType<PanelPopUpThongBaoUnLock>()
                .Any(p => p.popUp1.activeSelf && p.textPopUp1.text == "Mất kết nối vui lòng thử lại sau"));
            Assert.False(Home.PanelHome.activeSelf);
        }

        /// <summary>Opens the level list and taps level 1; waits for its map.</summary>
        static void OpenLevel1()
        {
            Home.PanelLevel.SetActive(true);
            Home.PanelLevel.GetComponent<PanelLevel>().listbuttonLevel[0].GetComponent<Home_Level>().OnClickButtonLevel();
            Assert.False(Home.PanelLevel.activeSelf);
            Wait(() => !Home.Loadding2.activeSelf && Home.listLesson.Count > 0);
        }

        /// <summary>Taps the first lesson and waits for its part list.</summary>
        static Home_Part[] OpenLesson1()
        {
            Home.listLesson[0].GetComponent<Home_Lesson>().OnClickLesson();
            Wait(() => Home.PanelPart.activeSelf && Home.ContentPart.GetComponentsInChildren<Home_Part>().Length > 0);
            return Home.ContentPart.GetComponentsInChildren<Home_Part>();
        }

        static GameObject GamePlay { get { return GameObject.FindGameObjectWithTag("PanelGamePlay"); } }

        [Fact]
        public void BrowseLevelLessonPartWithTheDailyLimit()
        {
            SignUp();
            LoadHome();
            OpenLevel1();
            JObject level = (JObject)server.Course["levels"][0];
            Assert.True(Home.PanelUnit.activeSelf);
            Assert.Equal(level["units"].Select(u => (string)u["name"]), Home.ContentUnit.GetComponentsInChildren<Home_Unit>().Select(u => u.Name.text));
            Assert.Equal(level["units"].SelectMany(u => u["lessons"]).Select(l => (string)l["name"]),
                Home.listLesson.Select(l => l.GetComponent<Home_Lesson>().nameLesson.text));

            // Back from the level list returns to the map.
            Home.PanelLevel.SetActive(true);
            Home.PanelLevel.GetComponent<PanelLevel>().OnclickBack();
            Assert.False(Home.PanelLevel.activeSelf);
            Assert.True(Home.PanelUnit.activeSelf);

            JObject lesson = (JObject)level["units"][0]["lessons"][0];
            Home_Part[] parts = OpenLesson1();
            Assert.Equal((string)lesson["name"], Home.NameLesson.text);
            Assert.Equal(lesson["parts"].Select(p => (string)p["name"]), parts.Select(p => p.Name.text));

            // The first part starts its games: the gameplay panel with PrepareSource, one step each.
            parts[0].OnclickPart();
            Wait(() => GamePlay != null);
            Assert.NotNull(GamePlay.GetComponent<PrepareSource>());
            Assert.False(Home.PanelHome.activeSelf);
            Assert.Equal(lesson["parts"][0]["games"].Select(g => g.ToString()), api.upPoint.steps.Keys);
            Wait(() => api.dicData.ContainsKey(lesson["parts"][0]["games"][1].ToString()));
            UnityEngine.Object.Destroy(GamePlay);
            Home.PanelHome.SetActive(true);
            Loop.Frame();

            // Two new parts done today: a free user gets PanelPopUpUserFree instead.
            PlayerPrefs.SetString("TimeUnlockPart", DateTime.Now.Date.ToString());
            PlayerPrefs.SetInt("IndexPartMax", 2);
            parts[0].OnclickPart();
            Loop.RunFor(1);
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<PanelPopUpUserFree>());
            Assert.Null(GamePlay);

            // A VIP user is not held by the daily limit.
            bool? login = null;
            api.StartCoroutine(api.ApiLoginByUserNameAndPassword("demo", "123456", "device-home", (ok, message) => login = ok));
            Wait(() => login != null);
            LoadHome();
            Assert.True(HomeManager.vipDay > 0);
            OpenLevel1();
            OpenLesson1()[0].OnclickPart();
            Wait(() => GamePlay != null);
            Assert.Null(UnityEngine.Object.FindObjectOfType<PanelPopUpUserFree>());
        }

        [Fact]
        public void LessonLimitsHoldNewLessonsButNotScoredOnes()
        {
            // The trial unit was completed today and the weekly limit started today (a lesson at
            // position 7 was tapped).
            SignUp();
            PlayerPrefs.SetString("TimeUnlockUnitTraial", DateTime.Now.Date.ToString());
            PlayerPrefs.SetString("TimeStartUnlock", DateTime.Now.Date.ToString());
            LoadHome();
            Wait(() => Home.listLesson.Count > 4);
            Assert.Equal(0, PlayerPrefs.GetInt("TongSoNgayUnLock"));

            // The lesson after the trial unit waits a day.
            Home.listLesson[4].GetComponent<Home_Lesson>().OnClickLesson();
            Loop.RunFor(1);
            Assert.Single(UnityEngine.Object.FindObjectsOfType<PanelPopUpThongBaoUnLock>(), p => p.popUp2.activeSelf);
            Assert.False(Home.PanelPart.activeSelf);

            // A new lesson waits for the week's limit.
            Home_Lesson lesson = Home.listLesson[0].GetComponent<Home_Lesson>();
            lesson.OnClickLesson();
            Loop.RunFor(1);
            PanelPopUpThongBaoUnLock popup = UnityEngine.Object.FindObjectsOfType<PanelPopUpThongBaoUnLock>().Single(p => p.popUp1.activeSelf);
            Assert.Equal(Home.textUnLockUnitHocTrongTuan, popup.textPopUp1.text);
            Assert.Contains("5 ngày", popup.textPopUp1.text);
            Assert.False(Home.PanelPart.activeSelf);

            // A lesson with a total reopens.
            Home.dicTotalLesson[lesson.idLevel.ToString() + lesson.idUnit + lesson.idLesson] = "90";
            lesson.FillStar();
            lesson.OnClickLesson();
            Wait(() => Home.PanelPart.activeSelf);
        }
    }
}
