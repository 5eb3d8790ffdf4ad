/*
 * Drives Home's secondary screens end to end on the shared engine session. Each fact signs up, may
 * reshape the course JSON the server hands out, loads Home, then calls UI handlers directly and
 * waits or runs frames until panels appear. It asserts on panel texts, on the URLs and files
 * handed out, and on the requests the server recorded. Helpers build played-part uploads, pass the
 * parent gate by reading the digits it asks for, and open the parent area, results and lesson
 * report in the order the UI needs. Tests share static state such as PlayerPrefs,
 * NativeShare.Shared and Application.openedURLs, which is why the Engine collection runs them one
 * at a time.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    /// <summary>Home's other screens (HomeScene.Build on the server stand-in): the lesson report,
    /// learning results, a part's star rating, stickers, the intro, the parent area, profile,
    /// notifications, packages, rating and the pause menu.</summary>
    [Collection("Engine")]
    public class HomeScreensTests : Session
    {
        /// <summary>
        /// xunit builds a new instance for each fact, so this runs before every test: each starts
        /// with no shared files and no gallery pick queued.
        /// </summary>
        public HomeScreensTests()
        {
            NativeShare.Shared.Clear();
            NativeGallery.standInPickedPath = null;
        }

        /// <summary>
        /// Returns null when no active object of that type exists, so it can both find panels and
        /// check that they have closed.
        /// </summary>
        static T Find<T>() where T : Object { return Object.FindObjectOfType<T>(); }
        /// <summary>
        /// Holds the id stored at sign-up, or 0 when the key was never set.
        /// </summary>
        int ProfileId { get { return PlayerPrefs.GetInt(DataInfo.KEY_PROFILE_ID); } }
        /// <summary>
        /// Recorded requests read "/api/&lt;endpoint&gt; &lt;params&gt;". The trailing space stops
        /// one endpoint from matching a longer name that starts with it. The list is copied under
        /// its lock, so callers get a snapshot array.
        /// </summary>
        string[] Asked(string endpoint) { lock (server.Asked) return server.Asked.Where(a => a.StartsWith("/api/" + endpoint + " ")).ToArray(); }

        /// <summary>Signs up a trial user (profile "Bé", no phone, no VIP days) and loads Home on level 1.</summary>
        void SignUpAndLoadHome()
        {
            SignUp("device-screens");
            // Uses the same level id that Play sends as "24".
            PlayerPrefs.SetInt("LevelId", 24);
            LoadHome(withLevels: true);
        }

        /// <summary>Sends a part of lesson 101 as played: its point and each round (exercise, content, point).</summary>
        void Play(string part, int point, params (string exercise, string content, int point)[] rounds)
        {
            // Builds one entry per exercise id, with result rounds numbered from "1". Example:
            // ("601","cat",90) then ("601","cat",70) gives
            // {"601":{"point":90,"result":{"1":{cat,90},"2":{cat,70}}}}.
            var steps = new JObject();
            foreach (var r in rounds)
            {
                // Only the first round of an exercise creates its entry, so the exercise's own
                // "point" keeps that first round's value and later rounds reuse the entry.
                var step = (JObject)(steps[r.exercise] ?? (steps[r.exercise] = new JObject { ["point"] = r.point, ["result"] = new JObject() }));
                var result = (JObject)step["result"];
                // The key is Count+1, so rounds of one exercise are numbered 1, 2, 3… in the order
                // they were passed.
                result[(result.Count + 1).ToString()] = new JObject { ["content"] = r.content, ["point"] = r.point };
            }
            // This stays null until the callback runs, so Wait can tell "no answer yet" apart from
            // a rejected upload.
            bool? sent = null;
            // Sends the stored token and user id with the part id and its total point, all as
            // strings, with the steps as compact JSON.
            api.StartCoroutine(api.ApiUpPoint(ProfileId.ToString(), PlayerPrefs.GetString(DataInfo.KEY_TOKEN), "24", "11", "101", part, point.ToString(),
                steps.ToString(Newtonsoft.Json.Formatting.None), PlayerPrefs.GetInt(DataInfo.KEY_USER_ID).ToString(), (ok, message) => sent = ok));
            Wait(() => sent != null);
            // Fails the test here if the server rejected the upload, rather than later on a
            // missing result.
            Assert.True(sent);
        }

        /// <summary>
        /// A word's index is the digit it names; AnswerGate maps the gate's texts back to digits
        /// with Array.IndexOf.
        /// </summary>
        static readonly string[] Words = { "KHÔNG", "MỘT", "HAI", "BA", "BỐN", "NĂM", "SÁU", "BẢY", "TÁM", "CHÍN" };

        /// <summary>Types three digits on the open parent gate: the ones it asks for, or a wrong first one.</summary>
        static void AnswerGate(bool right)
        {
            PanelBoMe gate = Find<PanelBoMe>();
            // Reads the three words the gate shows and turns each into its digit. A text missing
            // from Words gives -1, and First below then throws.
            int[] asked = new[] { gate.TextNum_1, gate.TextNum_2, gate.TextNum_3 }.Select(t => Array.IndexOf(Words, t.text)).ToArray();
            // Shifts the first digit by one modulo 10, so it always differs from the asked one;
            // for example 9 becomes 0.
            if (!right) asked[0] = (asked[0] + 1) % 10;
            // Keypad buttons are children named by their digit, and invoking onClick stands for a
            // tap in the asked order.
            foreach (int digit in asked)
                gate.Input.transform.Cast<Transform>().First(k => k.name == digit.ToString()).GetComponent<Button>().onClick.Invoke();
        }

        /// <summary>Opens the parent area through the parent gate.</summary>
        static PanelAccountDetail ParentArea()
        {
            Home.OnClickInfoParent(0);
            AnswerGate(true);
            // Both conditions are needed: the area has to exist and the gate has to be gone before
            // the area is used.
            Wait(() => Find<PanelAccountDetail>() != null && Find<PanelBoMe>() == null);
            // Runs one more frame before handing the panel out.
            Loop.Frame();
            return Find<PanelAccountDetail>();
        }

        /// <summary>Opens the learning results from the parent area.</summary>
        static PanelKetQuaHocTap Results()
        {
            ParentArea().OnClickKetQuaHocTap();
            Loop.Frame();
            // The panel publishes itself through a static instance, which is read after a frame
            // has let it be created.
            return PanelKetQuaHocTap.instance;
        }

        /// <summary>Opens the report of the open lesson's part and closes it: its words learned.</summary>
        static string Learned(int part)
        {
            // The index counts PartReport components in the part list's order.
            Home.ContentPart.GetComponentsInChildren<PartReport>()[part].OnclickPartReport();
            Wait(() => Find<PanelLessonReport>() != null);
            Loop.Frame();
            // The text is read before closing, because the panel is gone after OnBackLessonReport
            // and a frame.
            string text = Find<PanelLessonReport>().textDaHoc.text;
            Find<PanelLessonReport>().OnBackLessonReport();
            Loop.Frame();
            return text;
        }

        /// <summary>The lessons at these positions of level 1 now hold one part each, a video
        /// (which plays to its end by itself).</summary>
        void OneVideoPart(params int[] lessons)
        {
            JToken list = server.Course["levels"][0]["units"][0]["lessons"];
            foreach (int i in lessons)
            {
                // Keeps only the lesson's first part.
                list[i]["parts"] = new JArray(list[i]["parts"][0]);
                // Gives that part the single game 516, which the summary above calls a video.
                list[i]["parts"][0]["games"] = new JArray(516);
            }
        }

        /// <summary>Taps the part and waits until it has played and its star rating shows.</summary>
        static AnimtionStarRatingPart Finish(Home_Part part)
        {
            part.OnclickPart();
            // Uses a longer wait limit of 60, because the part has to play through before the
            // rating appears.
            Wait(() => Find<AnimtionStarRatingPart>() != null, 60);
            return Find<AnimtionStarRatingPart>();
        }

        /// <summary>Opens lesson 101's part list and runs a frame.</summary>
        static Home_Part[] OpenLesson101()
        {
            OpenLesson1();
            Loop.Frame();
            return Home.ContentPart.GetComponentsInChildren<Home_Part>();
        }

        /// <summary>
        /// Turns each child named "Line…" into "label=value" from its first two Text children, for
        /// example "cat=80".
        /// </summary>
        static string[] Lines(GameObject parent)
        {
            return parent.transform.Cast<Transform>().Where(t => t.name.StartsWith("Line"))
                .Select(t => t.GetChild(0).GetComponent<Text>().text + "=" + t.GetChild(1).GetComponent<Text>().text).ToArray();
        }

        [Fact]
        public void LessonReportShowsPartStarsSkillsAndShares()
        {
            SignUpAndLoadHome();
            // Exercise 601 gets rounds of 90 and 70, so the report should show their mean,
            // (90+70)/2 = 80, as "cat=80".
            Play("1001", 90, ("601", "cat", 90), ("601", "cat", 70), ("604", "dog", 50), ("612", "I am Bin", 40), ("608", "hello", 85));
            // Home is reloaded so that it reads the points just uploaded.
            LoadHome(withLevels: true);
            Wait(() => Home.listLesson.Count > 0);
            Home_Part[] parts = OpenLesson101();

            // Part 1001 earned three stars: its report shows three, and each skill's lines.
            parts[0].GetComponent<PartReport>().OnclickPartReport();
            Wait(() => Find<PanelLessonReport>() != null);
            Loop.Frame();
            PanelLessonReport report = Find<PanelLessonReport>();
            // Part 1001 scored 90, and all its stars show.
            Assert.All(report.listStar, s => Assert.True(s.activeSelf));
            Assert.Equal(new[] { "cat=80" }, Lines(report.ListenParent));
            Assert.Equal(new[] { "dog=50" }, Lines(report.WriteParent));
            Assert.Equal(new[] { "I am Bin=40" }, Lines(report.ReadParent));
            Assert.Equal(new[] { "hello=85" }, Lines(report.Speaking));
            // The listening skill averages 80 and shows five stars; writing at 50 shows three.
            Assert.Equal(5, report.listStarListen.Count(s => s.activeSelf));
            Assert.Equal(3, report.listStarWrite.Count(s => s.activeSelf));
            // No words count yet, because lesson 101 still has unfinished parts.
            Assert.Equal("Đã học: 0/120", report.textDaHoc.text);

            // The speaking line plays the reference pronunciation.
            ButtonPhatAmChuan speaker = report.Speaking.transform.GetChild(report.Speaking.transform.childCount - 1).GetChild(3).GetComponent<ButtonPhatAmChuan>();
            Assert.Equal("/media/tone.mp3", speaker.urlAudio);
            speaker.GetComponent<Button>().onClick.Invoke();
            Wait(() => SoundManager.instance.musicSource.isPlaying);

            report.OnClickKhoeNgay();
            // The shared report link carries the profile id and lesson 101.
            Assert.Contains("https://app.lessonshare.example/lessonReport.html?profileid=" + ProfileId + "&lessonid=101", Application.openedURLs);
            report.OnBackLessonReport();
            Loop.Frame();

            // Part 1002 has no stars: its report shows none.
            parts[1].GetComponent<PartReport>().OnclickPartReport();
            Wait(() => Find<PanelLessonReport>() != null);
            Loop.Frame();
            Assert.All(Find<PanelLessonReport>().listStar, s => Assert.False(s.activeSelf));
        }

        [Fact]
        public void LearningResultsFromProfileInfoAreShared()
        {
            SignUpAndLoadHome();
            // Part 1001 gives listening 90 and writing 50; part 1002 below adds a reading round of
            // 70.
            Play("1001", 90, ("601", "cat", 90), ("604", "dog", 50));
            Play("1002", 70, ("612", "I am Bin", 70));
            LoadHome(withLevels: true);

            PanelKetQuaHocTap results = Results();
            // The week shows one lesson, eight words and two sentence patterns.
            Assert.Equal(new[] { "1", "8", "2" }, new[] { results.textDiemTuanBaiHoc, results.textDiemTuanTuVung, results.textDiemTuanMauCau }.Select(t => t.text));
            Assert.Equal("<b>1</b> Bài học", results.textDiemTongBaiHoc.text);
            Assert.Equal("<b>8</b> Từ vựng", results.textDiemTongTuVung.text);
            // A listening point of 90 fills the slider to 0.9 of its range, checked to three
            // decimals.
            Assert.Equal(0.9f, results.FillListen.GetComponent<Slider>().value, 3);
            Assert.Equal("Xuất sắc", results.textTrinhDoListen.text);
            Assert.Equal("Tốt", results.textTrinhDoWrite.text);
            Assert.Equal("Bé", results.textName.text);

            results.OnClickShareTrinhDo();
            PanelShareKetQuaHocTap share = results.PanelShare.GetComponent<PanelShareKetQuaHocTap>();
            Assert.Equal("<b>1</b> Bài học", share.textDiemTongBaiHoc.text);
            share.OnClickKhoeNgay();
            Wait(() => NativeShare.Shared.Count == 1);
            // The shared file's name is the profile id, a dash and eight digits, as a PNG.
            Assert.Matches("^https://static.example/share/lastweek/" + ProfileId + "-\\d{8}\\.png$", NativeShare.Shared[0]);
        }

        [Fact]
        public void LearningResultsRightAfterAPartCarryItsPointsAndAverage()
        {
            // Part 1001 was played in an earlier session (70); part 1002, a video (100), ends the
            // lesson in this one.
            server.Course["levels"][0]["units"][0]["lessons"][0]["parts"][1]["games"] = new JArray(516);
            SignUpAndLoadHome();
            Play("1001", 70, ("601", "cat", 70));
            LoadHome(withLevels: true);
            // Playing part 1002 in this session finishes lesson 101, so its eight words count.
            PlayPartOfLesson1(1);
            Assert.Equal("Đã học: 8/120", Learned(1));

            PanelKetQuaHocTap results = Results();
            // The week's figures are the server's, as read when Home started.
            Assert.Equal("0", results.textDiemTuanBaiHoc.text);
            Assert.Equal("<b>1</b> Bài học", results.textDiemTongBaiHoc.text);
            // The lesson's total is the mean of its parts' points.
            Assert.Equal("85", results.textDiemTrungBinh.text);
            results.OnClickShareTrinhDo();
            results.PanelShare.GetComponent<PanelShareKetQuaHocTap>().OnClickKhoeNgay();
            Wait(() => NativeShare.Shared.Count == 1);
        }

        [Fact]
        public void TheLessonReportCountsTheLessonOnceWhenItsLastNewPartEnds()
        {
            server.Course["levels"][0]["units"][0]["lessons"][0]["parts"][1]["games"] = new JArray(516);
            // Signs up straight onto level 1.
            SignUpOnLevel1("device-screens", new[] { 516 });
            // Lesson 101 holds 8 words: a new part that leaves the lesson unfinished counts none,
            // its last part counts them once however often its report is opened.
            PlayPartOfLesson1(0);
            // Part 0 leaves the lesson unfinished, so it counts no words.
            Assert.Equal("Đã học: 0/120", Learned(0));
            PlayPartOfLesson1(1);
            Assert.Equal("Đã học: 8/120", Learned(1));
            // Opening the same report again must not add the eight words a second time.
            Assert.Equal("Đã học: 8/120", Learned(1));
            PanelKetQuaHocTap results = Results();
            Assert.Equal("<b>1</b> Bài học", results.textDiemTongBaiHoc.text);
            Assert.Equal("<b>2</b> Mẫu câu", results.textDiemTongMauCau.text);
            // Both parts score 100 in this test, so their mean is 100.
            Assert.Equal("100", results.textDiemTrungBinh.text);
        }

        [Fact]
        public void StarRatingAfterAPart()
        {
            SignUpOnLevel1("device-screens", new[] { 516 });
            // The video counts 100: three stars, over the part list.
            AnimtionStarRatingPart rating = Finish(OpenLesson101()[0]);
            Assert.Equal(3, rating.NumberStar);
            Assert.True(Home.PanelPart.activeInHierarchy);
            // The character appears only after its animation has started, so the test waits for
            // it.
            Wait(() => rating.Character.activeSelf);
            Assert.Equal("Excellent!", rating.textGoodJob.text);

            // The lesson's other part is still to play: no sticker yet.
            Home.OnClickBackStarRating();
            Loop.Frame();
            // A destroyed Unity object only compares equal to null through Unity's own ==, so this
            // uses Assert.True rather than Assert.Null.
            Assert.True(rating == null);
            Assert.Null(Find<PanelAddSticker>());
        }

        [Fact]
        public void StickerWonForALessonAndStickerBook()
        {
            // Lessons 0 and 3 each become one video part, so one tap finishes each lesson.
            OneVideoPart(0, 3);
            SignUpAndLoadHome();
            OpenLevel1(openList: false);
            // The first lesson's last part, new: after its rating the first sticker, for which
            // the child picks the boy, saved and sent as the gender.
            Finish(OpenLesson101()[0]);
            Home.OnClickBackStarRating();
            PanelAddSticker panel = Find<PanelAddSticker>();
            // A frame runs before the panel's choice group is checked.
            Loop.Frame();
            Assert.True(panel.GroupChon1.activeSelf);
            // Choice 1 is the boy: it is saved in PlayerPrefs and sent to the server as gender 1.
            panel.ChooseCharacterSticker(1);
            Assert.Equal(1, PlayerPrefs.GetInt("ChooseCharacter"));
            Assert.Same(panel.listBoy[0], panel.ImageFake.GetComponent<Image>().sprite);
            Wait(() => api.userInfo.users[0].gender == 1);
            // Exactly one profile update must have been sent.
            Assert.Contains("gender=1", Asked("updateProfileInfo").Single());

            // Once out of its box the sticker is tapped and flies to the sticker book.
            Wait(() => panel.ImageFake.transform.GetChild(0).gameObject.activeSelf);
            panel.ImageFake.GetComponent<Button>().onClick.Invoke();
            // The panel destroys itself once the sticker has flown to the book.
            Wait(() => panel == null);
            Assert.True(Vector3.Distance(panel.btnSticker.transform.position, panel.ImageFake.transform.position) < 0.01f);
            Assert.True(Home.PanelSticker.activeSelf);

            // The book shows the boy's pictures, and its sticker its image; the detail plays its sound.
            StickerUnit unit = Home.PanelSticker.GetComponentInChildren<StickerUnit>();
            // The book shows the boy's pictures, the same set the panel picked.
            Assert.Equal(unit.listBoy, unit.listCharacter.Select(c => c.GetComponent<Image>().sprite));
            StickerDetail sticker = unit.GetComponentInChildren<StickerDetail>();
            // The sticker image loads after the book opens, so the detail is opened only once it
            // has a sprite.
            Wait(() => sticker.GetComponent<Image>().sprite != null);
            sticker.OnClickShowStickerDetail();
            Assert.Same(sticker.GetComponent<Image>().sprite, Home.PanelSticker.transform.GetChild(1).GetComponent<StickerDetail>().Image.GetComponent<Image>().sprite);
            Wait(() => sticker.audioSource.isPlaying);

            // The lesson at position 3 (after the three of the characters) wins the sticker the
            // server sends with it, which loads its image.
            Home.listLesson[3].GetComponent<Home_Lesson>().OnClickLesson();
            // The part list fills asynchronously; part 1005 is the one lesson 3 holds here.
            Wait(() => Home.ContentPart.GetComponentsInChildren<Home_Part>().Any(p => p.idPart == 1005));
            Finish(Home.ContentPart.GetComponentInChildren<Home_Part>());
            Home.OnClickBackStarRating();
            panel = Find<PanelAddSticker>();
            // The null-conditional keeps the wait polling until the box holds a Sticker1 whose
            // sprite has loaded.
            Wait(() => panel.HopParrent.GetComponentInChildren<Sticker1>()?.GetComponent<Image>().sprite != null);
            Assert.Equal("/media/blank.png", panel.HopParrent.GetComponentInChildren<Sticker1>().urlImg);
        }

        [Fact]
        public void IntroOnANewProfileOpensTheFirstLesson()
        {
            OneVideoPart(0);
            SignUpAndLoadHome();
            // A new profile sees the intro as Home loads.
            PanelIntro intro = Find<PanelIntro>();
            intro.OnclickStep1();
            Assert.True(intro.step2.activeSelf);
            // Step 2 opens the first lesson, so the lessons must be listed first.
            Wait(() => Home.listLesson.Count > 0);
            intro.OnClickStep2();
            Wait(() => Home.PanelPart.activeSelf && Home.ContentPart.GetComponentsInChildren<Home_Part>().Length > 0);
            Assert.True(intro == null);

            // Once the lesson is finished, Home opens without it.
            Finish(Home.ContentPart.GetComponentInChildren<Home_Part>());
            // After the lesson is finished, a fresh Home load skips the intro.
            LoadHome();
            Assert.Null(Find<PanelIntro>());
        }

        [Fact]
        public void ParentGateAccountAndActivationCode()
        {
            SignUpAndLoadHome();
            // A wrong digit closes the gate.
            Home.OnClickInfoParent(0);
            AnswerGate(false);
            // Gives the gate a second to close after the wrong digit.
            Loop.RunFor(1);
            Assert.Null(Find<PanelBoMe>());
            Assert.Null(Find<PanelAccountDetail>());

            PanelAccountDetail area = ParentArea();
            Assert.Equal("Tên phụ huynh", area.nameText.text);
            Assert.Equal(api.userInfo.info.id.ToString(), area.idText.text);
            // The trial user has no VIP days.
            Assert.Equal("0 ngày VIP", area.daysVipText.text);

            area.OnclikNhapMaKichHoat();
            ActiveCodeController code = area.GetComponentInChildren<ActiveCodeController>();
            code.activeCode.text = "NOPE1";
            code.OnClickXacNhan();
            Wait(() => code.activeFail.activeSelf);
            Assert.Equal("Mã kích hoạt không đúng", code.activeFail.GetComponentInChildren<Text>().text);
            // A rejected code leaves the VIP days at 0.
            Assert.Equal(0, HomeManager.vipDay);

            code.activeCode.text = "VIP30";
            code.OnClickXacNhan();
            Wait(() => code.successPanel.gameObject.activeSelf);
            // The accepted code adds 30 days, shown both in HomeManager and in the area's text.
            Assert.Equal(30, HomeManager.vipDay);
            Assert.True(Home.checkVipDay);
            Assert.Equal("30 ngày VIP", area.daysVipText.text);
            code.OnClickClosePanelKickHoatThanhCong();
            // Closing the success panel leads on to ConfirmInfomation, because this user has no
            // phone number.
            ConfirmInfomation ci = Find<ConfirmInfomation>();
            ci.panel_3rd.inputOTP.text = "1234";
            // The OTP field shows the typed code wrapped in a monospace tag.
            Assert.Equal("<mspace=140>1234</mspace>", ci.panel_3rd.inputOTP.GetComponent<OTPInput>().input.text);
        }

        [Fact]
        public void ProfileAndAccountEditsAreSent()
        {
            SignUpAndLoadHome();
            PanelAccountDetail area = ParentArea();
            area.OnClickShowProfile();
            Loop.Frame();
            EditForm profile = Find<EditForm>();
            Assert.Equal("Bé", profile.showListProfile.card.nameText.text);
            profile.showListProfile.card.OnEditButtonClicked();
            EditProfileForm edit = profile.editProfile;
            // The birthday is shown as day, month and year digits; it is saved as "2016-06-05"
            // from "05062016", as asserted below.
            Assert.Equal("01052017", edit.birthdayText.text);
            Assert.Equal(0, edit.ReturnGenderValue());

            edit.nameProfileText.text = "Bin";
            edit.birthdayText.text = "05062016";
            edit.SetValueGenderOnClick(1);
            string picked = Path.Combine(folder, "picked.png");
            // A 3×2 PNG is written so the loaded avatar can be recognised by its width.
            File.WriteAllBytes(picked, new Texture2D(3, 2).EncodeToPNG());
            // The gallery returns this path when the avatar is tapped.
            NativeGallery.standInPickedPath = picked;
            edit.OnAvatarClicked();
            Wait(() => edit.avatarImage.sprite != null && edit.avatarImage.sprite.texture.width == 3);
            profile.SaveProfile();
            Wait(() => !edit.gameObject.activeSelf);
            ProfileInfo saved = api.userInfo.users[0];
            Assert.Equal(("Bin", "2016-06-05", 1), (saved.profile_name, saved.birthday, saved.gender));
            Assert.Matches("/upload/avatar/" + ProfileId + "-\\d+\\.png$", saved.avatar);
            Assert.Equal("Bin", profile.showListProfile.card.nameText.text);

            area.ShowDirectUserConfig();
            UserConfigForm config = Find<UserConfigForm>();
            // Field 0 is the full name, as the assertions below show.
            config.OnClickEditInfo(0);
            config.editInfoForm.inputResult.text = "Nguyễn Văn An";
            config.editInfoForm.acceptBtn.onClick.Invoke();
            Wait(() => !config.editInfoForm.gameObject.activeSelf);
            Assert.Equal("Nguyễn Văn An", config.fullNameText.text);
            // Last is used because every edit sends its own updateUserInfo request.
            Assert.Contains("fullname=Nguyễn Văn An", Asked("updateUserInfo").Last());

            config.OnClickEditPassword();
            config.editPasswordForm.inputPasswordResult.text = "123";
            config.editPasswordForm.acceptBtn.onClick.Invoke();
            // A three-character password is refused with the minimum-length message.
            Wait(() => config.editPasswordForm.errorText.text == "Mật khẩu phải có ít nhất 6 ký tự");
            config.editPasswordForm.inputPasswordResult.text = "bin2016";
            config.editPasswordForm.acceptBtn.onClick.Invoke();
            Wait(() => !config.editPasswordForm.gameObject.activeSelf);
            Assert.Contains("password=bin2016", Asked("updateUserInfo").Last());
        }

        [Fact]
        public void NotificationsAreListedAndOpenTheirAddress()
        {
            SignUpAndLoadHome();
            ParentArea().OnClickNotifyBtn();
            NofifyForm form = Find<NofifyForm>();
            // The notifications the server sends, in order; one card is expected for each.
            JToken[] sent = server.Course["notifications"].ToArray();
            Wait(() => form.root.childCount == sent.Length);
            NotifyCardController[] cards = form.root.GetComponentsInChildren<NotifyCardController>();
            Assert.Equal(sent.Select(n => (string)n["content"]), cards.Select(c => c.contentText.text));
            // The icons load after the cards, so the tap waits for them.
            Wait(() => cards.All(c => c.icon.sprite != null));
            cards[1].OnBtnClicked();
            Assert.Equal((string)sent[1]["url"], Application.openedURLs.Last());
        }

        [Fact]
        public void PackagesCashOnDeliveryBankTransferAndUnpaidStore()
        {
            SignUpAndLoadHome();
            ParentArea().OnClickDangKyMua();
            PanelThanhToan pay = PanelThanhToan.instance;
            JToken[] packages = server.Course["packages"].ToArray();
            Wait(() => pay.GoiCuocParent.transform.childCount == packages.Length);
            GoiCuoc[] cards = pay.GoiCuocParent.GetComponentsInChildren<GoiCuoc>();
            // Each card reads "name price", with the price grouped by thousands as ToString("0,0")
            // formats it for the current culture.
            Assert.Equal(packages.Select(p => (string)p["name"] + " " + ((long)p["price"]).ToString("0,0") + "đ"), cards.Select(c => c.Title.text + " " + c.Price.text));
            Assert.True(cards[1].TietKiemNhat.activeSelf);
            Assert.False(pay.GetComponentInChildren<RestorePurchases>(true).gameObject.activeSelf);

            cards[0].btnGoiCuoc.onClick.Invoke();
            Assert.True(pay.Step2.activeSelf);
            // The first package gives three months of study.
            Assert.Equal("Thời gian học: 3 tháng", pay.TextGoi.text);

            // Cash on delivery: each missing field is asked for before the order goes.
            pay.OnClickPhuongThucThanhToan(1);
            Assert.True(pay.Step3.activeSelf);
            pay.OnClickXacNhanStep3();
            Assert.Equal("Vui lòng nhập họ tên", pay.textErrorStep3.text);
            pay.inputDangNhap.text = "Nguyễn Văn An";
            pay.OnClickXacNhanStep3();
            Assert.Equal("Vui lòng nhập số điện thoại", pay.textErrorStep3.text);
            pay.inputSoDienThoai.text = "0987654321";
            pay.OnClickXacNhanStep3();
            Assert.Equal("Vui lòng nhập địa chỉ", pay.textErrorStep3.text);
            // No order may be sent while any field is missing.
            Assert.Empty(Asked("orderPackage"));
            pay.inputDiaChi.text = "1 Tràng Tiền, Hà Nội";
            pay.OnClickXacNhanStep3();
            Wait(() => Find<PopUpThanhToan>() != null);
            Assert.Equal("Thành công", Find<PopUpThanhToan>().textTilte.text);
            string order = Asked("orderPackage").Single();
            // The order carries package 1 and payment type 1.
            Assert.Contains("packageid=1 type=1", order);
            Assert.Contains("address=1 Tràng Tiền, Hà Nội", order);

            // Bank transfer shows what to send.
            pay.OnClickPhuongThucThanhToan(2);
            Assert.True(pay.Step4.activeSelf);
            Assert.Equal("Chuyển " + cards[0].Price.text, pay.text1Step4.text);

            // In-app purchase: the store answers unpaid, so no order is sent.
            pay.OnClickPhuongThucThanhToan(3);
            // Method 3 goes through the store, which fails the purchase and logs it.
            Wait(() => Debug.lines.Any(l => l.StartsWith("OnPurchaseFailed: FAIL. Product: 'com.sollabex.babilala.6month'")));
            // A second of run time gives any late order the chance to appear before the count is
            // checked.
            Loop.RunFor(1);
            // The only order is still the cash-on-delivery one.
            Assert.Single(Asked("orderPackage"));
        }

        [Fact]
        public void UserFreePopupOpensThePackageLinkWithItsSource()
        {
            SignUpAndLoadHome();
            bool? config = null;
            // The config request must finish before the popup is shown.
            api.StartCoroutine(api.ApiGetConfig("device-screens", "0", "0", "LinuxPlayer", ok => config = ok));
            Wait(() => config != null);

            // The popup prefab is instantiated under canvas2.
            Object.Instantiate(Home.PanelPopUpUserFree, Home.canvas2.transform);
            Loop.Frame();
            Find<PanelPopUpUserFree>().OnClickMuaGoiCuoc();
            AnswerGate(true);
            Wait(() => Application.openedURLs.Count > 0);
            // The popup's purchase passes the parent gate and opens exactly one link.
            Assert.Equal("https://kid.example/goi-cuoc?utm_source=popup1button&utm_medium=0988888888", Application.openedURLs.Single());
            Loop.Frame();
            // The link opens outside the app, with no web-view panel left behind.
            Assert.Null(Find<PanelGoiCuocUniWebView>());
        }

        [Fact]
        public void RatingPanelFromHome()
        {
            SignUpAndLoadHome();
            // Four stars (index 3) go on to the store's page; two close the panel.
            Home.OnClickRateApp();
            PanelRateApp rate = Find<PanelRateApp>();
            // Index 3 lights four stars and moves on to step 2 after a short delay.
            rate.OnClickChooseStart(3);
            Loop.RunFor(0.5f);
            Assert.True(rate.step2.activeSelf);
            Assert.Equal(4, rate.listStarEnable.Count(s => s.activeSelf));
            rate.OnClickDanhGiaUngDung();
            // Step 2 opens the store page for this app's identifier.
            Assert.Equal("market://details?id=" + Application.identifier, Application.openedURLs.Single());
            Loop.Frame();
            Home.OnClickRateApp();
            rate = Find<PanelRateApp>();
            // Index 1, two stars, closes the panel instead.
            rate.OnClickChooseStart(1);
            Loop.RunFor(0.5f);
            Assert.True(rate == null);
            // No second URL has been opened.
            Assert.Single(Application.openedURLs);
        }

        [Fact]
        public void PauseMenuOfAPart()
        {
            // The pause button over a part's game opens the menu, frozen: continue, restart the
            // part, quit to Home.
            SignUpOnLevel1("device-screens", new[] { 601 });
            OpenLesson101()[0].OnclickPart();
            // The game panel is looked up each time, because a restart replaces it.
            Func<GameObject> gamePlay = () => GameObject.FindGameObjectWithTag("PanelGamePlay");
            // Waits until the game has loaded, then pauses. Pausing freezes time and puts the menu
            // inside the game panel.
            PanelQuit Pause()
            {
                Wait(() => PrepareSource.instance != null && PrepareSource.instance.listGame.Count > 0 && !PrepareSource.instance.Loadding.activeSelf);
                PrepareSource.instance.buttonPause.GetComponent<Button>().onClick.Invoke();
                Loop.Frame();
                Assert.Equal(0f, Time.timeScale);
                PanelQuit quit = Find<PanelQuit>();
                Assert.Same(gamePlay().transform, quit.transform.parent);
                return quit;
            }

            PanelQuit menu = Pause();
            menu.btnContinue.onClick.Invoke();
            Loop.Frame();
            Assert.True(menu == null);
            // Continue closes the menu and restores normal time.
            Assert.Equal(1f, Time.timeScale);

            // The current panel is kept so a restart can be seen as a new object.
            GameObject first = gamePlay();
            Pause().btnRestart.onClick.Invoke();
            Wait(() => gamePlay() != null && gamePlay() != first);
            Assert.Equal(1f, Time.timeScale);
            // A restart replays the same part, 1001.
            Assert.Equal("1001", HomeManager.idPart.ToString());

            Pause().btnQuit.onClick.Invoke();
            Loop.Frame();
            // Quitting removes the game panel and shows Home again.
            Assert.Null(gamePlay());
            Assert.True(Home.PanelHome.activeSelf);
        }
    }
}
