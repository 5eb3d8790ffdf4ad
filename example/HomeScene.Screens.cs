// Home's other screens, as the Home scene file and its prefabs would hold them: the lesson report,
// the parent gate, the parent area with its screens (learning results and sharing, activation
// code, profile, account settings, notifications, packages), the sticker book, the store
// (IAPManager), a part's star rating, the won sticker, the intro, the rating panel and the pause
// menu of the gameplay panel. Only what placeholders can't give is built: lists the
// code indexes, objects that start hidden, children the code walks or finds by name, and the
// parts of a prefab that each copy must have for itself.
using System.Collections.Generic;
using System.Linq;
using StandIns;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class HomeScene
{
    static void Screens(HomeManager home, GameObject canvas)
    {
        Host.Spawn<IAPManager>("IAPManager");
        home.LessonReportPrefab = LessonReport();
        home.ParentGatePrefab = ParentGate();
        home.InfoParentPrefab = AccountDetail();
        home.PanelSticker = StickerBook(canvas.transform);
        home.StarRatingPartPrefab = StarRatingPart();
        home.AddStickerPrefab = AddSticker();
        home.IntroPrefab = Host.Prefab("PanelIntro", g =>
        {
            PanelIntro intro = g.GetComponent<PanelIntro>();
            intro.step1 = Node("Step1", g.transform, 0).gameObject;
            intro.step2 = Off(Node("Step2", g.transform, 0));
        }, typeof(PanelIntro));
        home.RateAppPrefab = Host.Prefab("PanelRateApp", g =>
        {
            PanelRateApp rate = g.GetComponent<PanelRateApp>();
            rate.listStarEnable = Hidden(Node("Stars", g.transform, 5));
            rate.step1 = Node("Step1", g.transform, 0).gameObject;
            rate.step2 = Off(Node("Step2", g.transform, 0));
        }, typeof(PanelRateApp));
        // The pause menu that the gameplay panel's pause button opens.
        home.GamePlayPrefab.GetComponent<PrepareSource>().PanelQuitPrefab = Host.Prefab("PanelQuit", g =>
        {
            g.tag = "PanelQuit";
            PanelQuit quit = g.GetComponent<PanelQuit>();
            quit.btnContinue = Button("Continue", g.transform);
            quit.btnQuit = Button("Quit", g.transform);
            quit.btnRestart = Button("Restart", g.transform);
        }, typeof(PanelQuit));
    }

    /// <summary>The lesson report: its three stars, five per skill, the skill blocks (hidden until
    /// they have lines) and the line prefabs (content, point, and for speaking the reference
    /// pronunciation's button as child 3).</summary>
    static GameObject LessonReport()
    {
        return Host.Prefab("PanelLessonReport", g =>
        {
            PanelLessonReport report = g.GetComponent<PanelLessonReport>();
            report.listStar = Hidden(Node("Stars", g.transform, 3));
            report.listStarListen = Hidden(Node("StarsListen", g.transform, 5));
            report.listStarSpeak = Hidden(Node("StarsSpeak", g.transform, 5));
            report.listStarRead = Hidden(Node("StarsRead", g.transform, 5));
            report.listStarWrite = Hidden(Node("StarsWrite", g.transform, 5));
            report.Listen = Off(Node("Listen", g.transform, 0));
            report.ListenParent = Node("ListenParent", report.Listen.transform, 0).gameObject;
            report.Speaking = Off(Node("Speaking", g.transform, 0));
            report.Reading = Off(Node("Reading", g.transform, 0));
            report.ReadParent = Node("ReadParent", report.Reading.transform, 0).gameObject;
            report.Writing = Off(Node("Writing", g.transform, 0));
            report.WriteParent = Node("WriteParent", report.Writing.transform, 0).gameObject;
            report.LineListenReport = Host.Prefab("LineReport", null);
            report.LineSpeakReport = Host.Prefab("LineSpeakReport", null);
        }, typeof(PanelLessonReport));
    }

    /// <summary>The parent gate: the board it scales (child 0), the three entry slots, the keypad
    /// whose keys it finds by name, and its back button.</summary>
    static GameObject ParentGate()
    {
        return Host.Prefab("PanelBoMe", g =>
        {
            PanelBoMe gate = g.GetComponent<PanelBoMe>();
            Node("Board", g.transform, 0);
            gate.NUM = Enumerable.Range(0, 3).Select(i => Node("Num" + i, g.transform, 0).gameObject.AddComponent<Text>()).ToList();
            gate.Input = Node("Input", g.transform, 0).gameObject;
            foreach (string key in "0123456789".Select(c => c.ToString()).Concat(new[] { "Delete", "OK" }))
            {
                Button(key, gate.Input.transform);
            }
            gate.btnBack = Button("Back", g.transform);
        }, typeof(PanelBoMe));
    }

    /// <summary>The parent area and the screens it opens.</summary>
    static GameObject AccountDetail()
    {
        GameObject activeCode = ActiveCode();
        return Host.Prefab("PanelAccountDetail", g =>
        {
            PanelAccountDetail area = g.GetComponent<PanelAccountDetail>();
            area.NhapMaKichHoatPrefab = activeCode;
            area.KetQuaHocTapPrefab = Host.Prefab("PanelKetQuaHocTap", k =>
                k.GetComponent<PanelKetQuaHocTap>().PanelShare = Sub("PanelShare", k.transform, false, typeof(PanelShareKetQuaHocTap)),
                typeof(PanelKetQuaHocTap));
            area.profilePrefab = Host.Prefab("PanelProfile", p =>
            {
                EditForm form = p.GetComponent<EditForm>();
                form.showListProfile = Sub("ShowProfile", p.transform, true, typeof(ShowProfileForm)).GetComponent<ShowProfileForm>();
                form.editProfile = Sub("EditProfile", p.transform, false, typeof(EditProfileForm)).GetComponent<EditProfileForm>();
                form.editProfile.birthdayText = Birthday(form.editProfile.transform);
                // The gender buttons: girl, boy; each shows its mark (child 0) when chosen.
                form.editProfile.groupBtn = new List<Button> { Button("Girl", form.editProfile.transform), Button("Boy", form.editProfile.transform) };
                foreach (Button b in form.editProfile.groupBtn) Off(Node("Mark", b.transform, 0));
            }, typeof(EditForm));
            area.userConfigPrefab = Host.Prefab("PanelUserConfig", u =>
            {
                UserConfigForm config = u.GetComponent<UserConfigForm>();
                config.userInfoPanel = Off(Node("UserInfo", u.transform, 0));
                config.editInfoForm = Sub("EditUserInfo", u.transform, false, typeof(EditUserInfoForm)).GetComponent<EditUserInfoForm>();
                config.editPasswordForm = Sub("EditUserPassword", u.transform, false, typeof(EditUserPasswordForm)).GetComponent<EditUserPasswordForm>();
            }, typeof(UserConfigForm));
            area.notifyPanelPrefab = Host.Prefab("PanelNotify", n =>
            {
                NofifyForm form = n.GetComponent<NofifyForm>();
                form.root = (RectTransform)Node("Root", n.transform, 0);
                form.prefab = Host.Prefab("NotifyCard", c =>
                {
                    NotifyCardController card = c.GetComponent<NotifyCardController>();
                    card.icon = Node("Icon", c.transform, 0).gameObject.AddComponent<UnityEngine.UI.ProceduralImage.ProceduralImage>();
                    card.contentText = Node("Content", c.transform, 0).gameObject.AddComponent<TextMeshProUGUI>();
                    card.timeCountText = Node("Time", c.transform, 0).gameObject.AddComponent<TextMeshProUGUI>();
                }, typeof(NotifyCardController));
            }, typeof(NofifyForm));
            area.PanelDangKyMuaPrefab = Packages(activeCode);
        }, typeof(PanelAccountDetail));
    }

    /// <summary>The profile editor's birthday field: DateInput shows its ddMMyyyy digits as
    /// dd/MM/yyyy.</summary>
    static InputField Birthday(Transform parent)
    {
        return Host.Spawn("Birthday", parent, true, g =>
        {
            DateInput mask = g.GetComponent<DateInput>();
            mask.inputField = g.GetComponent<InputField>();
            mask.displayText = Node("Shown", g.transform, 0).gameObject.AddComponent<Text>();
        }, typeof(InputField), typeof(DateInput)).GetComponent<InputField>();
    }

    /// <summary>The activation code form: its success panel, the failure panel with the text
    /// that tells why, and the confirmation it opens (hidden until it asks).</summary>
    static GameObject ActiveCode()
    {
        return Host.Prefab("NhapMaKichHoat", g =>
        {
            ActiveCodeController form = g.GetComponent<ActiveCodeController>();
            form.successPanel = Sub("Success", g.transform, false, typeof(ActiveCodeSuccessPanel)).GetComponent<ActiveCodeSuccessPanel>();
            form.activeFail = Off(Node("ActiveFail", g.transform, 0));
            Node("Reason", form.activeFail.transform, 0).gameObject.AddComponent<Text>();
            form.ConfirmInfoPrefab = Host.Prefab("ConfirmInfomation", c =>
            {
                FirstScene.Confirm(c.GetComponent<ConfirmInfomation>());
                c.SetActive(false);
            }, typeof(ConfirmInfomation));
        }, typeof(ActiveCodeController));
    }

    /// <summary>The package panel: step 1 lists the package cards (image as child 0, name, price,
    /// the best-saving badge, the button), step 2 the chosen package and the ways to pay, step 3
    /// cash on delivery, step 4 bank transfer; the result popup (icon, title, text) and its
    /// icons; the iOS restore button.</summary>
    static GameObject Packages(GameObject activeCode)
    {
        return Host.Prefab("PanelThanhToan", g =>
        {
            PanelThanhToan pay = g.GetComponent<PanelThanhToan>();
            pay.Step1 = Node("Step1", g.transform, 0).gameObject;
            pay.GoiCuocParent = Node("GoiCuocParent", pay.Step1.transform, 0).gameObject;
            pay.Step2 = Sub("Step2", g.transform, false);
            pay.listGoiStep2 = new[] { Sub("GoiStep2", pay.Step2.transform, true) };
            pay.Step3 = Off(Node("Step3", g.transform, 0));
            pay.Step4 = Off(Node("Step4", g.transform, 0));
            pay.listIconThanhToan = new[] { Icon("Fail"), Icon("Success") };
            pay.PopUpThanhToanPrefab = Host.Prefab("PopUpThanhToan", p =>
            {
                PopUpThanhToan popup = p.GetComponent<PopUpThanhToan>();
                popup.Icon = Node("Icon", p.transform, 0).gameObject.AddComponent<Image>();
                popup.textTilte = Node("Title", p.transform, 0).gameObject.AddComponent<Text>();
                popup.textContent = Node("Content", p.transform, 0).gameObject.AddComponent<Text>();
            }, typeof(PopUpThanhToan));
            pay.NhapMaKichHoatPrefab = activeCode;
            pay.btnGoiCuocPrefab = Host.Prefab("GoiCuoc", c =>
            {
                GoiCuoc card = c.GetComponent<GoiCuoc>();
                Node("Image", c.transform, 0).gameObject.AddComponent<Image>();
                card.Title = Node("Title", c.transform, 0).gameObject.AddComponent<Text>();
                card.Price = Node("Price", c.transform, 0).gameObject.AddComponent<Text>();
                card.TietKiemNhat = Off(Node("TietKiemNhat", c.transform, 0));
                card.btnGoiCuoc = Button("Button", c.transform);
            }, typeof(GoiCuoc));
            Node("RestorePurchases", g.transform, 0).gameObject.AddComponent<RestorePurchases>();
        }, typeof(PanelThanhToan));
    }

    /// <summary>The sticker book (hidden until opened): a unit with its two characters and their
    /// girl and boy pictures, and a sticker with its image and sound that opens the sticker's
    /// detail.</summary>
    static GameObject StickerBook(Transform canvas)
    {
        return Host.Spawn("PanelSticker", canvas, false, book =>
        {
            Host.Spawn("StickerUnit", book.transform, true, g =>
            {
                StickerUnit unit = g.GetComponent<StickerUnit>();
                unit.listCharacter = Enumerable.Range(0, 2).Select(i => Node("Character" + i, g.transform, 0).gameObject).ToArray();
                foreach (GameObject c in unit.listCharacter) c.AddComponent<Image>();
                unit.listGirl = new[] { Icon("Girl0"), Icon("Girl1") };
                unit.listBoy = new[] { Icon("Boy0"), Icon("Boy1") };
                Host.Spawn("Sticker", g.transform, true, s =>
                {
                    StickerDetail sticker = s.GetComponent<StickerDetail>();
                    sticker.urlImg = "/media/blank.png";
                    sticker.urlAudio = "/media/tone.mp3";
                    sticker.audioSource = s.AddComponent<AudioSource>();
                    sticker.StikerDetailPrefab = Host.Prefab("StickerDetail", d =>
                    {
                        d.GetComponent<StickerDetail>().Image = Node("Image", d.transform, 1).gameObject;
                        d.GetComponent<StickerDetail>().Image.AddComponent<Image>();
                    }, typeof(StickerDetail));
                }, typeof(StickerDetail), typeof(Image), typeof(Button));
            }, typeof(StickerUnit));
        }, typeof(PanelSticker));
    }

    /// <summary>A part's star rating: the board sliding in to its place (RatingPart) with the
    /// stars (starFxController) and the text, the character (shown once the stars are in), and
    /// the confetti prefab with the point it starts from.</summary>
    static GameObject StarRatingPart()
    {
        return Host.Prefab("PanelStarRatingPart", g =>
        {
            AnimtionStarRatingPart rating = g.GetComponent<AnimtionStarRatingPart>();
            Transform board = Node("Board", g.transform, 0);
            board.localPosition = new Vector3(0f, -800f, 0f);
            RatingPart slide = board.gameObject.AddComponent<RatingPart>();
            slide.toObject = Node("BoardTo", g.transform, 0);
            slide.duration = 0.5f;
            rating.AnimationStar = Node("Stars", board, 3).gameObject;
            rating.AnimationStar.AddComponent<starFxController>();
            rating.textGoodJob = Node("TextGoodJob", board, 0).gameObject.AddComponent<Text>();
            rating.Character = Off(Node("Character", g.transform, 0));
            rating.PointSinhPhaoHoaGiay = Node("PointSinhPhaoHoaGiay", g.transform, 0);
            rating.PhaoHoaGiayPrefab = Host.Prefab("PhaoHoaGiay", null);
        }, typeof(AnimtionStarRatingPart));
    }

    /// <summary>The won sticker: the gift box and its lid, the character chooser, the pictures of
    /// the girl and the boy (three each), the local sticker and the downloaded one (each with
    /// its glow as child 0), and the sticker book's button it flies to.</summary>
    static GameObject AddSticker()
    {
        return Host.Prefab("PanelAddSticker", g =>
        {
            PanelAddSticker panel = g.GetComponent<PanelAddSticker>();
            panel.HopQua = Off(Node("HopQua", g.transform, 0));
            panel.Nap = Node("Nap", panel.HopQua.transform, 0).gameObject;
            panel.HopParrent = Node("HopParrent", panel.HopQua.transform, 0).gameObject;
            panel.GroupChon1 = Off(Node("GroupChon1", g.transform, 0));
            panel.ImageFake = Off(Node("ImageFake", g.transform, 1));
            panel.ImageFake.AddComponent<Image>();
            panel.ImageFake.AddComponent<Button>();
            Off(panel.ImageFake.transform.GetChild(0));
            panel.listGirl = new[] { Icon("Girl0"), Icon("Girl1"), Icon("Girl2") };
            panel.listBoy = new[] { Icon("Boy0"), Icon("Boy1"), Icon("Boy2") };
            panel.btnSticker = Off(Node("BtnSticker", g.transform, 0));
            panel.btnSticker.transform.position = new Vector3(-8f, 4f, 0f);
            panel.StickerPrefab = Host.Prefab("Sticker", s => Off(Node("Glow", s.transform, 0)), typeof(Sticker1), typeof(Image), typeof(Button));
        }, typeof(PanelAddSticker), typeof(AudioSource));
    }

    /// <summary>A child that, like a placeholder, grows the children and components asked of it
    /// (a prefab made a child), with the given components filled as a scene fills them.</summary>
    internal static GameObject Sub(string name, Transform parent, bool active, params System.Type[] types)
    {
        GameObject go = Host.Prefab(name, null, types);
        go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    static Button Button(string name, Transform parent)
    {
        return Node(name, parent, 0).gameObject.AddComponent<Button>();
    }

    static GameObject Off(Transform t)
    {
        t.gameObject.SetActive(false);
        return t.gameObject;
    }

    /// <summary>The children of t, hidden.</summary>
    static GameObject[] Hidden(Transform t)
    {
        return t.Cast<Transform>().Select(Off).ToArray();
    }

    static Sprite Icon(string name)
    {
        Sprite sprite = Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), Vector2.one / 2);
        sprite.name = name;
        return sprite;
    }
}
