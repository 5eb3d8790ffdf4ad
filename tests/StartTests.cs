using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using StandIns;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    /// <summary>The start, as `dotnet run --project example` runs it: the Splash scene on the
    /// server stand-in.</summary>
    [Collection("Engine")]
    public class StartTests : IDisposable
    {
        /// <summary>
        /// A unique path per instance, used as the game's data folder; Dispose removes it and
        /// ignores an IOException.
        /// </summary>
        readonly string folder = Path.Combine(Path.GetTempPath(), "start-tests-" + Guid.NewGuid().ToString("N"));
        readonly GameServer server = GameServer.Start();

        public StartTests()
        {
            // xUnit builds a new instance for each test, so every start reads the URL of that
            // test's own server.
            Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.BaseUrl);
            // A static lives as long as the process; each test is a fresh start of the game.
            SplashController.isDoneBanner = false;
        }

        public void Dispose()
        {
            server.Stop();
            try { Directory.Delete(folder, true); } catch (IOException) { }
        }

        bool Asked(string path, string with = "")
        {
            // Each entry starts with the request path and a space, so "/api/getConfig" cannot
            // match a longer path that begins with it; the default empty with is contained in any
            // entry.
            lock (server.Asked) return server.Asked.Any(a => a.StartsWith(path + " ") && a.Contains(with));
        }

        static bool SceneIs(string name) { return SceneManager.GetActiveScene().name == name; }

        /// <summary>Starts again on the saved login with these banners (closing after 1 s) in the
        /// server's config; true when the banner stayed its second before Home opened.</summary>
        bool BannerShown(params (int context, long start, long end)[] entries)
        {
            // Every entry closes after 1 s, so a banner that is really shown keeps Home away for
            // at least that second.
            server.Course["banners"] = new JArray(entries.Select(e => new JObject { ["context"] = e.context, ["startTime"] = e.start, ["endTime"] = e.end, ["closeTime"] = 1 }));
            // Cleared again on each call, so the banner can show on this repeated start and not
            // only on the first.
            SplashController.isDoneBanner = false;
            Scenes.Start(folder);
            // A PanelBanner is expected on every start; the result depends only on how long it
            // stays before Home.
            Assert.True(Loop.RunUntil(() => Object.FindObjectOfType<PanelBanner>() != null, 30));
            float shown = Time.time;
            Assert.True(Loop.RunUntil(() => SceneIs("Home"), 30));
            // The time is taken from the first frame the banner is found. A gap under 1 s means it
            // left without its wait.
            return Time.time - shown >= 1f;
        }

        [Fact]
        public void FirstStartAsksForTheConfigAndOpensFirstScene()
        {
            Scenes.Start(folder);
            Assert.True(Loop.RunUntil(() => SceneIs(FirstScene.Name), 30));
            Assert.True(Asked("/api/getConfig", "deviceid=" + SystemInfo.deviceUniqueIdentifier));
            Assert.False(Asked("/api/validateToken"));
        }

        [Fact]
        public void SavedLoginIsValidatedAndHomeOpensOnceTheBannerCloses()
        {
            Scenes.SignUpEarlier(folder);
            Scenes.Start(folder);
            Assert.True(Loop.RunUntil(() => Object.FindObjectOfType<PanelBanner>() != null, 30));
            Assert.True(Asked("/api/validateToken", "token=" + PlayerPrefs.GetString(DataInfo.KEY_TOKEN)));
            float shown = Time.time;
            Assert.True(Loop.RunUntil(() => SceneIs("Home"), 30));
            // Home must come no sooner than 5 simulated seconds after the banner first appears.
            Assert.True(Time.time - shown >= 5f);
        }

        [Fact]
        public void RefusedSavedLoginLeavesSplashForFirstScene()
        {
            Scenes.SignUpEarlier(folder);
            PlayerPrefs.SetString(DataInfo.KEY_TOKEN, "expired");
            Scenes.Start(folder);
            Assert.True(Loop.RunUntil(() => SceneIs(FirstScene.Name), 30));
            Assert.True(Asked("/api/validateToken", "token=expired"));
        }

        [Fact]
        public void BannerIsShownInItsWindowWhereverItStandsInTheList()
        {
            // hours6 is 21,600,000 ms, so the windows below have already ended, span the present,
            // or lie in the future.
            long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), hours6 = 6 * 3600 * 1000L;
            Scenes.SignUpEarlier(folder);
            Assert.False(BannerShown((1, 0, now - hours6)));
            Assert.True(BannerShown((1, now - hours6, now + hours6)));
            Assert.False(BannerShown((1, now + hours6, now + 2 * hours6)));
            // A live context-2 entry before a live context-1 entry still shows the banner, while a
            // context-2 entry alone does not.
            Assert.True(BannerShown((2, now - hours6, now + hours6), (1, now - hours6, now + hours6)));
            Assert.False(BannerShown((2, now - hours6, now + hours6)));
        }

        [Fact]
        public void BannerLoadsItsMediaAndLeadsToThePackagesButNotForVip()
        {
            Scenes.SignUpEarlier(folder);
            Scenes.Start(folder);
            Assert.True(Loop.RunUntil(() => Object.FindObjectOfType<PanelBanner>() != null, 30));
            PanelBanner banner = Object.FindObjectOfType<PanelBanner>();
            Assert.True(Loop.RunUntil(() => banner.Sound.clip != null, 10));
            Assert.True(banner.Sound.clip.samples > 0);
            Assert.True(Asked("/media/blank.png"));
            Assert.True(banner.transform.GetChild(0).gameObject.activeSelf);
            banner.onclickTimHieuThem();
            Assert.True(Loop.RunUntil(() => SceneIs("Home"), 5));
            Assert.True(APIRequest.instance.isShowPanelThanhToan);

            // Cleared so that the counts and checks below cover only the second start.
            server.Asked.Clear();
            SplashController.isDoneBanner = false;
            // The second start reuses a session made by logging in with a user name and password
            // instead of signing up a trial user.
            Scenes.EarlierSession(folder, api => api.ApiLoginByUserNameAndPassword("demo", "123456", SystemInfo.deviceUniqueIdentifier, (ok, m) => { }));
            Scenes.Start(folder);
            Assert.True(Loop.RunUntil(() => SceneIs("Home"), 30));
            Assert.True(Asked("/api/validateToken", "token=" + PlayerPrefs.GetString(DataInfo.KEY_TOKEN)));
            // The config is requested exactly once on this start, and the banner image is never
            // fetched.
            Assert.Equal(1, server.Asked.Count(a => a.StartsWith("/api/getConfig ")));
            Assert.False(Asked("/media/blank.png"));
        }
    }
}
