using System;
using System.IO;
using Newtonsoft.Json.Linq;
using StandIns;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    /// <summary>A test on the server stand-in: a fresh data folder, the server, the Home and
    /// GamePlay scenes, and the first scene's APIRequest, which lives on into Home.</summary>
    public abstract class Session : IDisposable
    {
        protected readonly string folder;
        protected readonly GameServer server;
        protected readonly APIRequest api;

        protected Session()
        {
            folder = Path.Combine(Path.GetTempPath(), GetType().Name + "-" + Guid.NewGuid().ToString("N"));
            Host.Reset(folder);
            server = GameServer.Start();
            Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.BaseUrl);
            Host.RegisterScene("Home", HomeScene.Build);
            Host.RegisterScene("GamePlay", GamePlayScene.Build);
            api = Host.Spawn<APIRequest>("APIRequest");
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
            server.Stop();
            try { Directory.Delete(folder, true); } catch (IOException) { }
        }

        /// <summary>Runs frames until done, failing after the given simulated seconds.</summary>
        protected static void Wait(Func<bool> done, float seconds = 30)
        {
            Assert.True(Loop.RunUntil(done, seconds), "not done within " + seconds + " s");
        }

        protected static HomeManager Home { get { return HomeManager.instance; } }

        /// <summary>Runs the given simulated seconds offline, then one online; returns how many
        /// lost-connection popups show.</summary>
        protected static int Offline(float seconds)
        {
            Application.internetReachability = NetworkReachability.NotReachable;
            try { Loop.RunFor(seconds); }
            finally { Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork; }
            Loop.RunFor(1);
            return UnityEngine.Object.FindObjectsOfType<PanelPopUpThongBaoUnLock>().Length;
        }

        /// <summary>Signs up a trial user (free, no VIP days), as the first scene does.</summary>
        protected void SignUp(string device)
        {
            bool? created = null;
            api.StartCoroutine(api.ApiCreateNewUser("2017-05-01", device, 1, "test-model", "Linux", ok => created = ok));
            Wait(() => created != null);
            Assert.True(created);
        }

        /// <summary>Loads Home and waits until Loadding has shown PanelHome with the profile (and
        /// the level list, if asked).</summary>
        protected void LoadHome(bool withLevels = false)
        {
            // Objects made in the last frame start first, while the profile is still there.
            Loop.Frame();
            api.profileUser = null;
            if (withLevels) api.dataHome = null;
            SceneManager.LoadScene("Home");
            Wait(() => Home != null && api.profileUser != null && Home.PanelHome.activeSelf && (!withLevels || api.dataHome != null));
        }

        /// <summary>Taps level 1 (on the level list opened first, if asked); waits for its map.</summary>
        protected static void OpenLevel1(bool openList = true)
        {
            if (openList) Home.PanelLevel.SetActive(true);
            Home.PanelLevel.GetComponent<PanelLevel>().listbuttonLevel[0].GetComponent<Home_Level>().OnClickButtonLevel();
            Assert.False(Home.PanelLevel.activeSelf);
            Wait(() => !Home.Loadding2.activeSelf && Home.listLesson.Count > 0);
        }

        /// <summary>Taps the first lesson and waits for its part list.</summary>
        protected static Home_Part[] OpenLesson1()
        {
            Home.listLesson[0].GetComponent<Home_Lesson>().OnClickLesson();
            Wait(() => Home.PanelPart.activeSelf && Home.ContentPart.GetComponentsInChildren<Home_Part>().Length > 0);
            return Home.ContentPart.GetComponentsInChildren<Home_Part>();
        }

        /// <summary>Taps the first lesson (once its map is there) and the given part of it; waits
        /// until the part is played and Home is back.</summary>
        protected static void PlayPartOfLesson1(int part)
        {
            Wait(() => Home.listLesson.Count > 0);
            OpenLesson1()[part].OnclickPart();
            Wait(() => GameObject.FindGameObjectWithTag("PanelGamePlay") != null);
            Wait(() => GameObject.FindGameObjectWithTag("PanelGamePlay") == null && Home.PanelHome.activeSelf, 60);
        }

        /// <summary>The first part of level 1's first lesson now holds the given games; a trial
        /// user signs up, loads Home and taps level 1.</summary>
        protected void SignUpOnLevel1(string device, int[] games)
        {
            server.Course["levels"][0]["units"][0]["lessons"][0]["parts"][0]["games"] = new JArray(games);
            SignUp(device);
            LoadHome();
            OpenLevel1(openList: false);
        }
    }
}
