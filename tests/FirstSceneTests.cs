using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using StandIns;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

namespace Tests
{
    /// <summary>The jobs of FirstScene, each started the way the program starts (Splash, then
    /// FirstScene as nothing is saved) on the server stand-in, with input typed into the forms
    /// and the buttons' handlers called as their onClick would.</summary>
    [Collection("Engine")]
    public class FirstSceneTests : IDisposable
    {
        /// <summary>The account that course.json seeds on the server stand-in.</summary>
        const string DemoUser = "demo", DemoPassword = "123456", DemoPhone = "0912345678";

        /// <summary>
        /// Started once when the class is first used and shared by all its tests; accounts and
        /// codes added by one test stay there for the next.
        /// </summary>
        static readonly GameServer server = StartServer();
        static readonly System.Random random = new System.Random();

        /// <summary>
        /// xUnit makes a new instance per test, so each test gets its own folder under the temp
        /// path.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "firstscene-" + Guid.NewGuid().ToString("N"));
        RegisterLoginController controller;
        RegisterLoginForm form;

        /// <summary>One server for these tests, and stubs/ on PATH for the CHROME.EXE stand-in.</summary>
        static GameServer StartServer()
        {
            // Walks up from the app's base directory until a folder holds stubs/Stubs.csproj;
            // passing the root leaves null and fails the assert below.
            string stubs = AppContext.BaseDirectory;
            while (stubs != null && !File.Exists(Path.Combine(stubs, "stubs", "Stubs.csproj"))) stubs = Path.GetDirectoryName(stubs);
            Assert.NotNull(stubs);
            // Putting stubs/ first on PATH makes its programs win over any installed ones of the
            // same name.
            Environment.SetEnvironmentVariable("PATH", Path.Combine(stubs, "stubs") + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
            return GameServer.Start();
        }

        public void Dispose()
        {
            // A missing folder throws DirectoryNotFoundException, which is an IOException, so it
            // is ignored just like a folder still in use.
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }

        /// <summary>Starts the game on a fresh data folder and runs it until FirstScene is up.</summary>
        void Open()
        {
            Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.BaseUrl);
            // An empty data folder means no saved login, which sends Splash on to FirstScene.
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
            // Cleared under the same lock Logged takes, so log checks only see this launch's
            // lines.
            lock (Debug.lines) Debug.lines.Clear();
            Scenes.Start(dir);
            // Waits up to 30 seconds for both the scene name and a RegisterLoginController in it.
            Assert.True(Loop.RunUntil(() => Scene == FirstScene.Name && Object.FindObjectOfType<RegisterLoginController>() != null, 30));
            controller = Object.FindObjectOfType<RegisterLoginController>();
            form = controller.form;
            Loop.Frame();
        }

        static string Scene { get { return SceneManager.GetActiveScene().name; } }
        static bool Logged(string text) { lock (Debug.lines) return Debug.lines.Any(l => l.Contains(text)); }
        static bool ReachesHome() { return Loop.RunUntil(() => Scene == "Home", 30); }
        /// <summary>Runs a few seconds of frames and tells whether the game is still in FirstScene.</summary>
        static bool StaysInFirstScene() { Loop.RunFor(2); return Scene == FirstScene.Name; }
        /// <summary>
        /// Gives 09 followed by eight digits from 20000000 to 99999998, e.g. 0920000000; those
        /// digits are never 12345678, so it can't equal DemoPhone, though two calls may repeat a
        /// number.
        /// </summary>
        static string NewPhone() { lock (random) return "09" + random.Next(20000000, 99999999); }
        /// <summary>
        /// Any OTP other than 0000 becomes 0000, and 0000 becomes 1111, so the result always
        /// differs from the real one.
        /// </summary>
        static string WrongOtp(string otp) { return otp == "0000" ? "1111" : "0000"; }

        /// <summary>An activation code of the server's course data, new for this test.</summary>
        static string NewCode(string phone)
        {
            // T plus ten uppercased hex digits of a new Guid, an 11-character code; the entry
            // below gives it 30 days and no voucher, and ties it to the phone, which may be empty.
            string code = "T" + Guid.NewGuid().ToString("N").Substring(0, 10).ToUpperInvariant();
            ((JArray)server.Course["codes"]).Add(new JObject { ["code"] = code, ["days"] = 30, ["voucher"] = false, ["phone"] = phone });
            return code;
        }

        static void AssertSavedLogin()
        {
            // Compares the in-memory login with PlayerPrefs: user id, first profile id and first
            // token, which must also be non-empty.
            UserInfo user = APIRequest.instance.userInfo;
            Assert.Equal(user.info.id, PlayerPrefs.GetInt(DataInfo.KEY_USER_ID, -1));
            Assert.Equal(user.users[0].id, PlayerPrefs.GetInt(DataInfo.KEY_PROFILE_ID, -1));
            Assert.Equal(user.access_token[0].token, PlayerPrefs.GetString(DataInfo.KEY_TOKEN, ""));
            Assert.NotEqual("", user.access_token[0].token);
        }

        [Fact]
        public void OnboardingPagesOnLaunchesTheSpeechProxyAndTagsThePurchase()
        {
            string chromeLog = Path.Combine(Path.GetTempPath(), "chrome-" + Guid.NewGuid().ToString("N") + ".log");
            Environment.SetEnvironmentVariable("CHROME_STANDIN_LOG", chromeLog);
            // source_banner is static and survives earlier tests; nulling it makes the later
            // onboarding check prove that the purchase click set it.
            APIRequest.source_banner = null;
            Open();
            OnBoardingForm onBoarding = form.onBoarding;
            Assert.True(onBoarding.btnTiepTheo.activeSelf);
            Assert.False(onBoarding.btnHocThuMienPhi.activeSelf);

            onBoarding.TiepTheo();
            onBoarding.TiepTheo();
            Assert.Equal(2, onBoarding.HScr.CurrentPage);
            // Reaching page 2 starts the speech setup, seen through its log lines.
            Assert.True(Loop.RunUntil(() => Logged("set speech DONE"), 5));
            Assert.True(Logged("Speech proxy: launch requested"));
            var clock = Stopwatch.StartNew();
            while (!(File.Exists(chromeLog) && File.ReadAllText(chromeLog).Contains("http://localhost:5000")) && clock.Elapsed.TotalSeconds < 10)
                System.Threading.Thread.Sleep(50);
            Assert.Contains("http://localhost:5000", File.ReadAllText(chromeLog));
            File.Delete(chromeLog);
            Environment.SetEnvironmentVariable("CHROME_STANDIN_LOG", null);

            onBoarding.HScr.NextScreen();
            onBoarding.DragTiepTheo();
            Assert.Equal(3, onBoarding.HScr.CurrentPage);
            Assert.False(onBoarding.btnHocThuMienPhi.activeSelf);
            onBoarding.TiepTheo();
            Assert.Equal(4, onBoarding.HScr.CurrentPage);
            // Only the last page, 4, swaps the next button for the free-trial button.
            Assert.True(onBoarding.btnHocThuMienPhi.activeSelf);
            Assert.False(onBoarding.btnTiepTheo.activeSelf);
            // TakeLast keeps only the newest five OnboardingView steps, so events recorded earlier
            // by other tests don't matter.
            Assert.Equal(new[] { "step1", "step2", "step3", "step4", "step5" },
                UsingFirebaseAnalytic.Events.Where(e => e.Name == "OnboardingView").Select(e => (string)e.Args[0]).TakeLast(5));

            controller.ShowPanelPackage();
            Assert.True(form.package.gameObject.activeInHierarchy);
            Assert.False(onBoarding.gameObject.activeSelf);
            form.package.OnClickDangKyMua();
            Assert.Equal("onboarding", APIRequest.source_banner);
            // The opened purchase URL carries utm_source=onboarding, taken from source_banner.
            Assert.True(Loop.RunUntil(() => Application.openedURLs.Any(u => u.Contains("utm_source=onboarding")), 5));
        }

        [Fact]
        public void TrialSignUpKeepsTheChosenBirthdayAndLevelAndThePhone()
        {
            // A new number: the trial user keeps it and Home loads.
            Open();
            ProfileForm profile = SignUpUpToThePhoneStep();
            int trialUser = PlayerPrefs.GetInt(DataInfo.KEY_USER_ID, -1);
            string phone = NewPhone();
            // A number from NewPhone has no account, so no OTP step comes and the trial user keeps
            // the number.
            profile.phone.inputPhone.text = phone;
            controller.GetPhoneNumbers();
            // The trial user's id, saved during sign-up, stays the same after the phone is added.
            Assert.True(ReachesHome());
            Assert.Equal(trialUser, APIRequest.instance.userInfo.info.id);
            Assert.Equal(phone, APIRequest.instance.userInfo.info.phone);
            AssertSavedLogin();
            // Held returns the server's stored record, which must keep the birthday and level
            // chosen in SignUpUpToThePhoneStep.
            JObject held = server.Held(trialUser);
            Assert.Equal("2019-11-23", (string)held["users"][0]["birthday"]);
            Assert.Equal("2", (string)held["info"]["level"]);
        }

        [Fact]
        public void TrialSignUpAsksForAnOtpWhenTheNumberIsTaken()
        {
            // A number that has an account: an OTP is asked; a wrong one shows the server's error,
            // the one the server texted signs in to that account.
            Open();
            ProfileForm profile = SignUpUpToThePhoneStep();
            int trialUser = PlayerPrefs.GetInt(DataInfo.KEY_USER_ID, -1);
            profile.phone.inputPhone.text = DemoPhone;
            controller.GetPhoneNumbers();
            // DemoPhone already belongs to the seeded account, so a yes/no popup appears instead
            // of sign-up finishing.
            Assert.True(Loop.RunUntil(() => PopupManager.Instance.noLabel.text == "Xác thực", 10));
            Assert.True(PopupManager.Instance.yesNoDialogObject.activeSelf);
            Assert.Contains("đã đăng ký", PopupManager.Instance.dialogText[0].text);
            PopupManager.Instance.DismissDialog(false); // "Xác thực"
            Assert.True(Loop.RunUntil(() => profile.phone.step2.activeSelf, 10));
            string otp = server.LastOtp(DemoPhone);
            Assert.NotNull(otp);

            profile.phone.inputOTP.text = WrongOtp(otp);
            controller.AuthenticatePhoneNumbers();
            Assert.True(Loop.RunUntil(() => profile.phone.errorOTP.gameObject.activeSelf, 10));
            Assert.Equal("Mã xác thực không đúng", profile.phone.errorOTP.text);
            Assert.True(StaysInFirstScene());

            profile.phone.inputOTP.text = otp;
            controller.AuthenticatePhoneNumbers();
            Assert.True(ReachesHome());
            Assert.Equal(DemoPhone, APIRequest.instance.userInfo.info.phone);
            // The OTP signs in to DemoPhone's account, not to the trial user made during sign-up.
            Assert.NotEqual(trialUser, APIRequest.instance.userInfo.info.id);
            AssertSavedLogin();
        }

        [Fact]
        public void SkippingThePhoneShowsTheLevelRecommendationWhichGoesOnToHome()
        {
            Open();
            ProfileForm profile = SignUpUpToThePhoneStep();
            controller.OnClickNotNow();
            Assert.True(form.recommend.gameObject.activeSelf);
            Assert.False(profile.gameObject.activeSelf);
            // Of the three level entries only the middle one shows, after GetLevel(2) during
            // sign-up.
            Assert.Equal(new[] { false, true, false }, form.recommend.bottom.level.Select(l => l.gameObject.activeSelf));
            // Skipping the phone doesn't leave the scene on its own; NextToSceneHome does.
            Assert.True(StaysInFirstScene());
            controller.NextToSceneHome();
            Assert.True(ReachesHome());
            AssertSavedLogin();
        }

        /// <summary>Package screen, "Học thử miễn phí" (a new user), a birthday, a level.</summary>
        ProfileForm SignUpUpToThePhoneStep()
        {
            ProfileForm profile = form.profile;
            controller.ShowPanelPackage();
            controller.ShowRegister();
            Assert.True(profile.gameObject.activeInHierarchy);
            Assert.True(profile.date.gameObject.activeSelf);

            // Setting the date and calling ChangeSprite enables the choose-date button, as picking
            // a day would.
            profile.date.calendar.SetDate(2019, 11, 23);
            profile.date.ChangeSprite();
            Assert.True(profile.date.btnChooseDate.GetComponent<UnityEngine.UI.Button>().enabled);
            controller.GetBirthday();
            Assert.True(Logged("2019-11-23"));
            Assert.False(profile.date.gameObject.activeSelf);
            Assert.True(profile.level.gameObject.activeSelf);

            // No user exists until a level is chosen: GetLevel creates the trial account and saves
            // its id and token before the phone step shows.
            Assert.Equal(-1, PlayerPrefs.GetInt(DataInfo.KEY_USER_ID, -1));
            controller.GetLevel(2);
            Assert.True(Loop.RunUntil(() => profile.phone.gameObject.activeInHierarchy, 10));
            Assert.True(PlayerPrefs.GetInt(DataInfo.KEY_USER_ID, -1) > 0);
            Assert.NotEqual("", PlayerPrefs.GetString(DataInfo.KEY_TOKEN, ""));
            Assert.False(profile.level.gameObject.activeSelf);
            Assert.True(profile.phone.step1.activeInHierarchy);
            Loop.Frame();
            return profile;
        }

        [Fact]
        public void LoginWithUserNameAndPassword()
        {
            Open();
            controller.ShowPanelPackage();
            controller.ShowLogin();
            controller.ShowLoginType_1();
            Loop.Frame();
            UserNameAndPasswordController type1 = form.login.type_1;
            Assert.True(type1.gameObject.activeInHierarchy);

            // A blank username is rejected at once, without a server call, since the error is
            // checked without running any frames.
            type1.username.text = "  ";
            type1.password.text = DemoPassword;
            controller.LoginByUserNameAndPassword();
            Assert.True(type1.errror.gameObject.activeSelf);
            Assert.Equal("Tài khoản không đúng", type1.errror.text);

            type1.errror.gameObject.SetActive(false);
            type1.username.text = DemoUser;
            type1.password.text = "wrong-password";
            controller.LoginByUserNameAndPassword();
            // A wrong password needs the server's reply, so frames run until the error shows.
            Assert.True(Loop.RunUntil(() => type1.errror.gameObject.activeSelf, 10));
            Assert.Equal("Tên đăng nhập hoặc mật khẩu không đúng", type1.errror.text);
            Assert.True(StaysInFirstScene());
            Assert.Equal(-1, PlayerPrefs.GetInt(DataInfo.KEY_USER_ID, -1));

            // Spaces around the username are accepted, and the login goes through to Home.
            type1.username.text = " " + DemoUser + " ";
            type1.password.text = DemoPassword;
            controller.LoginByUserNameAndPassword();
            Assert.True(ReachesHome());
            Assert.Equal(DemoPhone, APIRequest.instance.userInfo.info.phone);
            AssertSavedLogin();
        }

        [Fact]
        public void LoginWithPhoneAndOtp()
        {
            Open();
            controller.ShowPanelPackage();
            controller.ShowLogin();
            controller.ShowLoginType_2(1);
            Loop.Frame();
            PhoneNumbersController type2 = form.login.type_2;
            Assert.True(type2.gameObject.activeInHierarchy);
            // Opening the phone login must not log an exception.
            Assert.False(Logged("[exception]"));

            type2.inputPhone.text = DemoPhone;
            // GetNumbers makes the server text DemoPhone an OTP, read below with LastOtp.
            controller.GetNumbers();
            Assert.True(Loop.RunUntil(() => type2.panel_2.activeSelf, 10));
            string otp = server.LastOtp(DemoPhone);
            Assert.NotNull(otp);

            type2.otp.text = WrongOtp(otp);
            controller.AuthToLogin();
            Assert.True(Loop.RunUntil(() => type2.errorOTP.gameObject.activeSelf, 10));
            Assert.True(StaysInFirstScene());

            type2.otp.text = otp;
            controller.AuthToLogin();
            Assert.True(ReachesHome());
            Assert.Equal(DemoPhone, APIRequest.instance.userInfo.info.phone);
            AssertSavedLogin();
        }

        [Fact]
        public void LoginWithActivationCodeConfirmsThePhone()
        {
            // The code comes with a number no account holds: the user accepts it, no OTP.
            string phone = NewPhone();
            Open();
            // The first code is tied to a fresh number no account holds, so only the accept button
            // shows.
            ConfirmInfomation confirm = ActivateUpToTheConfirmPanel(NewCode(phone));
            Assert.True(confirm.panel_1st.accept.gameObject.activeSelf);
            Assert.False(confirm.panel_1st.verify.gameObject.activeSelf);
            controller.AcceptNow();
            Assert.True(ReachesHome());
            Assert.True(Logged("Active update:"));
            Assert.Equal(phone, APIRequest.instance.userInfo.info.phone);
            AssertSavedLogin();
            int firstAccount = APIRequest.instance.userInfo.info.id;

            // The code comes with the number that account now holds: it must be verified by OTP.
            Open();
            // A second code tied to the same number, which the first account now holds, shows the
            // verify button and needs an OTP.
            confirm = ActivateUpToTheConfirmPanel(NewCode(phone));
            Assert.True(confirm.panel_1st.verify.gameObject.activeSelf);
            Assert.False(confirm.panel_1st.accept.gameObject.activeSelf);
            controller.VerifyPhoneNow();
            // Verifying sends an OTP, and panel_3rd takes it.
            Assert.True(Loop.RunUntil(() => confirm.panel_3rd.gameObject.activeSelf, 10));
            string otp = server.LastOtp(phone);
            Assert.NotNull(otp);

            confirm.panel_3rd.inputOTP.text = WrongOtp(otp);
            controller.Auth_ActiveCode();
            Assert.True(Loop.RunUntil(() => confirm.panel_3rd.errorOTP.gameObject.activeSelf, 10));
            Assert.Equal("Mã xác thực không đúng", confirm.panel_3rd.errorOTP.text);
            Assert.True(StaysInFirstScene());

            confirm.panel_3rd.inputOTP.text = otp;
            controller.Auth_ActiveCode();
            Assert.True(ReachesHome());
            Assert.Equal(phone, APIRequest.instance.userInfo.info.phone);
            // The verified login ends on an account other than the first one.
            Assert.NotEqual(firstAccount, APIRequest.instance.userInfo.info.id);
            AssertSavedLogin();
        }

        /// <summary>Login screen, activation code typed, success panel, its button.</summary>
        ConfirmInfomation ActivateUpToTheConfirmPanel(string code)
        {
            controller.ShowPanelPackage();
            controller.OnClickPackage_ActiveCode();
            Loop.Frame();
            ActiveCodeController type3 = form.login.type_3;
            Assert.True(type3.gameObject.activeInHierarchy);

            // A blank code fails at once, without waiting.
            type3.activeCode.text = "  ";
            controller.LoginByActiveCode();
            Assert.True(type3.activeFail.activeSelf);
            type3.activeFail.SetActive(false);

            type3.activeCode.text = code;
            controller.LoginByActiveCode();
            Assert.True(Loop.RunUntil(() => type3.successPanel.gameObject.activeInHierarchy, 10));
            Assert.False(type3.activeFail.activeSelf);

            // Moves from the success panel to the confirm panel, which replaces the code form.
            controller.GoToConfirmUserPanel();
            ConfirmInfomation confirm = form.login.confirm;
            Assert.True(confirm.gameObject.activeInHierarchy);
            Assert.False(type3.gameObject.activeSelf);
            Assert.True(confirm.panel_1st.close.gameObject.activeSelf);
            Loop.Frame();
            return confirm;
        }

        [Fact]
        public void PcLoginWithPassword()
        {
            Open();
            // The PC login controller lives in the same FirstScene with its own form.
            PCRegisterLogin pc = Object.FindObjectOfType<PCRegisterLogin>();
            PCForm pcForm = pc.form;
            pcForm.login._inputUsername.text = DemoUser;
            // An empty password shows the error at once, without a server call.
            pcForm.login._inputPassword.text = "";
            pc.PCLoginByUserNameAndPassword();
            Assert.True(pcForm.login._errorObj.activeSelf);
            pcForm.login._inputPassword.text = DemoPassword;
            pc.PCLoginByUserNameAndPassword();
            Assert.True(ReachesHome());
            Assert.Equal(DemoPhone, APIRequest.instance.userInfo.info.phone);
            AssertSavedLogin();
        }

        [Fact]
        public void PcActivationCodeConfirmSavesTheNameAndAddress()
        {
            Open();
            PCRegisterLogin pc = Object.FindObjectOfType<PCRegisterLogin>();
            PCForm pcForm = pc.form;
            pc.PCShowActiveCode();
            Assert.True(pcForm.activeCode.gameObject.activeInHierarchy);
            // A code with an empty phone, so the user types the number on the confirm form.
            pcForm.activeCode._code.text = NewCode("");
            pc.PCLoginByActiveCode();
            Assert.True(Loop.RunUntil(() => pcForm.activeCode._panelSuccess.activeSelf, 10));
            // GoToConfirmPanel opens the PC confirm form once the code is accepted.
            pc.GoToConfirmPanel();
            Assert.True(pcForm.confirmInfo.gameObject.activeInHierarchy);

            string phone = NewPhone();
            pcForm.confirmInfo._fullName.text = "Nguyễn Văn An";
            // Padded with spaces; the phone saved on the account must match the bare number.
            pcForm.confirmInfo._phone.text = " " + phone + " ";
            pcForm.confirmInfo._address.text = "Hà Nội";
            pc.ConfirmUserInfo();
            Assert.True(ReachesHome());
            Assert.Equal(phone, APIRequest.instance.userInfo.info.phone);
            AssertSavedLogin();
            JObject held = server.Held(APIRequest.instance.userInfo.info.id);
            // The server's record must hold the typed full name and address.
            Assert.Equal(("Nguyễn Văn An", "Hà Nội"), ((string)held["info"]["full_name"], (string)held["info"]["address"]));
        }
    }
}
