using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using NotificationSamples;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    /// <summary>The Home scene (HomeScene.Build) on the server stand-in: its start, and browsing
    /// levels, units, lessons and parts.</summary>
    [Collection("Engine")]
    public class HomeTests : Session
    {
        public HomeTests()
        {
            GameNotificationsManager.Scheduled.Clear();
        }

        [Fact]
        public void HomeStartShowsProfileTotalsAndReminders()
        {
            SignUp("device-home");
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

        static GameObject GamePlay { get { return GameObject.FindGameObjectWithTag("PanelGamePlay"); } }

        [Fact]
        public void BrowseLevelLessonPartWithTheDailyLimit()
        {
            // The level's last two lessons make a second unit.
            JObject level = (JObject)server.Course["levels"][0];
            JArray lessons = (JArray)level["units"][0]["lessons"];
            ((JArray)level["units"]).Add(new JObject { ["id"] = 12, ["name"] = "Unit 2", ["description"] = "", ["lessons"] = new JArray(lessons[3], lessons[4]) });
            lessons[4].Remove();
            lessons[3].Remove();
            SignUp("device-home");
            LoadHome();
            OpenLevel1();
            Loop.Frame();
            Assert.True(Home.PanelUnit.activeSelf);
            Assert.Equal(level["units"].Select(u => (string)u["name"]), Home.ContentUnit.GetComponentsInChildren<Home_Unit>().Select(u => u.Name.text));
            // The path line leads on from each unit but the last.
            Assert.Equal(new[] { true, false }, Home.ContentUnit.GetComponentsInChildren<Home_Unit>().Select(u => u.transform.GetChild(0).gameObject.activeSelf));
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
            SignUp("device-home");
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

        [Fact]
        public void AfterARestartFinishedLessonsShowTheirStarsAndOpenPastTheWeeklyLimit()
        {
            // Both parts of the first lesson are played (a video each: 100) in one session.
            JToken parts = server.Course["levels"][0]["units"][0]["lessons"][0]["parts"];
            parts[1]["games"] = new JArray(516);
            SignUpOnLevel1("device-home", new[] { 516 });
            PlayPartOfLesson1(0);
            PlayPartOfLesson1(1);

            // Home restarts under the weekly limit: the finished lesson shows its stars (its total
            // from the server's profile) and opens, a new one is refused.
            PlayerPrefs.SetString("TimeStartUnlock", DateTime.Now.Date.ToString());
            LoadHome();
            Wait(() => Home.listLesson.Count > 1 && Home.listLesson[0].GetComponent<Home_Lesson>().scoreLesson != 0);
            Home_Lesson finished = Home.listLesson[0].GetComponent<Home_Lesson>();
            Assert.Equal(100f, finished.scoreLesson);
            Assert.False(finished.LockAndStar.transform.GetChild(1).gameObject.activeSelf);
            Home.listLesson[1].GetComponent<Home_Lesson>().OnClickLesson();
            Loop.RunFor(1);
            Assert.Single(UnityEngine.Object.FindObjectsOfType<PanelPopUpThongBaoUnLock>(), p => p.popUp1.activeSelf);
            finished.OnClickLesson();
            Wait(() => Home.PanelPart.activeSelf);
        }

        [Fact]
        public void TheWeeklyLimitSchedulesTheStudyReminderOnce()
        {
            SignUp("device-home");
            PlayerPrefs.SetString("TimeStartUnlock", DateTime.Now.Date.ToString());
            LoadHome();
            Wait(() => Home.listLesson.Count > 0);
            for (int i = 0; i < 2; i++)
            {
                Home.listLesson[0].GetComponent<Home_Lesson>().OnClickLesson();
            }
            IGameNotification reminder = Assert.Single(GameNotificationsManager.Scheduled, n => n.Group == DemoSendNotify.StudyReminderChannelId);
            Assert.Equal(DayOfWeek.Monday, reminder.DeliveryTime.Value.DayOfWeek);
            Assert.InRange(reminder.DeliveryTime.Value, DateTime.Today.AddDays(1), DateTime.Today.AddDays(8));
        }
    }
}
