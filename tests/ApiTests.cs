using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>APIRequest's calls, run through the frame loop against the server stand-in.</summary>
    [Collection("Engine")]
    public class ApiTests : Session
    {
        /// <summary>Starts an account call and returns its callback's (success, message).</summary>
        (bool ok, string message) Call(Func<Action<bool, string>, System.Collections.IEnumerator> start)
        {
            (bool, string)? result = null;
            api.StartCoroutine(start((ok, message) => result = (ok, message)));
            // Returns once the callback has stored its tuple; the callback never stores null, so
            // result.Value below always holds a value.
            Wait(() => result != null);
            return result.Value;
        }

        static (int user, int profile, string token) Saved()
        {
            // Defaults of -1 and an empty token let tests tell a missing save from a saved one.
            return (PlayerPrefs.GetInt(DataInfo.KEY_USER_ID, -1), PlayerPrefs.GetInt(DataInfo.KEY_PROFILE_ID, -1),
                PlayerPrefs.GetString(DataInfo.KEY_TOKEN, ""));
        }

        [Fact]
        public void CreatingOrLoggingInSavesUserProfileAndToken()
        {
            bool? created = null;
            api.StartCoroutine(api.ApiCreateNewUser("2018-03-04", "device-1", 1, "test-model", "Linux", ok => created = ok));
            Wait(() => created != null);
            Assert.True(created);
            var trial = Saved();
            Assert.Equal(api.userInfo.info.id, trial.user);
            Assert.Equal(api.userInfo.users[0].id, trial.profile);
            Assert.False(string.IsNullOrEmpty(trial.token));

            Assert.True(Call(cb => api.ApiValidateToken(trial.user, trial.token, cb)).ok);

            var login = Call(cb => api.ApiLoginByUserNameAndPassword("demo", "123456", "device-1", cb));
            Assert.True(login.ok);
            var demo = Saved();
            // The demo login replaces the trial account's saved id and token rather than keeping
            // both.
            Assert.NotEqual(trial.user, demo.user);
            Assert.Equal(api.userInfo.info.id, demo.user);
            Assert.Equal(api.userInfo.users[0].id, demo.profile);
            Assert.NotEqual(trial.token, demo.token);
            Assert.True(api.userInfo.info.days_vip > 0);

            // Points sent with uppoint come back in profile/info.
            var up = Call(cb => api.ApiUpPoint(demo.profile.ToString(), demo.token, "24", "11", "101", "1001", "80",
                "{\"601\":{\"point\":80,\"result\":{\"1\":{\"content\":\"cat\",\"point\":80}}}}", demo.user.ToString(), cb));
            Assert.True(up.ok);
            bool? profile = null;
            api.StartCoroutine(api.ApiProfileUser(demo.profile.ToString(), demo.token, ok => profile = ok));
            Wait(() => profile != null);
            // The uppoint call above sent 80 for level 24, part 1001; the profile must report that
            // value back.
            Assert.Equal(80f, api.profileUser.data.levelInfos["24"].partPoints["1001"]);
        }

        [Fact]
        public void FailuresReachTheCallbacks()
        {
            // resultCode other than 1: the server's message, nothing saved.
            var wrong = Call(cb => api.ApiLoginByUserNameAndPassword("demo", "wrong", "device-1", cb));
            Assert.False(wrong.ok);
            Assert.False(string.IsNullOrEmpty(wrong.message));
            // No account was created before this login in this test, so -1 shows the failed login
            // saved nothing.
            Assert.Equal(-1, Saved().user);

            // phoneVip: "1" when the phone belongs to another account, 0 when the reply has none.
            bool? created = null;
            api.StartCoroutine(api.ApiCreateNewUser("2018-03-04", "device-2", 1, "m", "Linux", ok => created = ok));
            // Waits for true rather than any result, so the phone calls below have a saved user
            // and token.
            Wait(() => created == true);
            var me = Saved();
            (bool ok, string message, int vip)? phone = null;
            api.StartCoroutine(api.ApiUpdateUserPhone(me.user, "0912345678", me.token, "Linux", "1.0", 0, (ok, m, v) => phone = (ok, m, v)));
            Wait(() => phone != null);
            Assert.False(phone.Value.ok);
            Assert.Equal(1, phone.Value.vip);
            phone = null;
            api.StartCoroutine(api.ApiUpdateUserPhone(me.user, "0987654321", "not-a-token", "Linux", "1.0", 0, (ok, m, v) => phone = (ok, m, v)));
            Wait(() => phone != null);
            Assert.False(phone.Value.ok);
            Assert.Equal(0, phone.Value.vip);

            // A "{}" level list is no data: the callback is not called.
            server.Course["levels"] = new JArray();
            // Only log lines after this count are searched, so an earlier identical line cannot
            // end the wait.
            int before = Debug.lines.Count;
            bool? levels = null;
            api.StartCoroutine(api.ApiGetListLevel("0", "0", "LinuxPlayer", ok => levels = ok));
            Wait(() => Debug.lines.Skip(before).Contains("DU LIEU TRANG"));
            Assert.Null(levels);

            // An HTTP error gives false.
            string address = LocalPathUtils.API_LIST_LEVEL;
            // The endpoint is static, so finally restores it even when an assert fails, keeping
            // later calls on the real address.
            try
            {
                LocalPathUtils.API_LIST_LEVEL = LocalPathUtils.mainURL + "no-such-endpoint";
                api.StartCoroutine(api.ApiGetListLevel("0", "0", "LinuxPlayer", ok => levels = ok));
                Wait(() => levels != null);
                Assert.False(levels);
            }
            finally { LocalPathUtils.API_LIST_LEVEL = address; }

            // So does a server that is gone.
            server.Stop();
            var offline = Call(cb => api.ApiGetOTP("0912345678", cb));
            Assert.False(offline.ok);
            // With the server stopped the call still reports back, with false and an empty
            // message.
            Assert.Equal("", offline.message);
        }
    }
}
