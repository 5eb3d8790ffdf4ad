// The host's FirstScene: what the scene file holds for onboarding, the trial sign-up and the
// logins (RegisterLoginController with its forms) and for the PC login (PCRegisterLogin), built
// with the engine stand-in's Host API. SplashController loads it when nothing is saved; the tests
// reuse it. Panels that the code switches on and off are built where the scene keeps them; leaf
// texts, inputs and buttons are left to the placeholders.
using System;
using System.Collections.Generic;
using StandIns;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using UnityEngine.UI.Extensions.Examples;
using UnityEngine.UI.ProceduralImage;

public static class FirstScene
{
    public const string Name = "FirstScene";
    /// <summary>The onboarding carousel's pages; OnBoardingForm takes page 4 as the last.</summary>
    public const int OnboardingPages = 5;
    /// <summary>The levels offered on the sign-up's level step and the recommendation screen.</summary>
    public const int Levels = 3;

    public static void Build()
    {
        Scenes.PopupRoot();
        GameObject canvas = Host.Spawn("Canvas", null, true, null, typeof(Canvas));
        Host.Spawn<RegisterLoginController>("RegisterLoginController", canvas.transform, true, c =>
            c.form = Host.Spawn<RegisterLoginForm>("RegisterLoginForm", c.transform, true, f =>
            {
                f.onBoarding = OnBoarding(f.transform);
                f.package = Package(f.transform);
                f.profile = Profile(f.transform);
                f.recommend = Recommend(f.transform);
                f.login = Login(f.transform);
            }));
        Host.Spawn<PCRegisterLogin>("PCRegisterLogin", canvas.transform, true, c => c.form = PC(c.transform));
    }

    static GameObject Obj(string name, Transform parent, bool active, params Type[] types)
    {
        return Host.Spawn(name, parent, active, null, types);
    }

    /// <summary>The carousel: a ScrollRect whose content holds the pages, paged by the snapper.</summary>
    static OnBoardingForm OnBoarding(Transform parent)
    {
        return Host.Spawn<OnBoardingForm>("OnBoardingForm", parent, true, f =>
        {
            f.HScr = Host.Spawn("Carousel", f.transform, true, g =>
            {
                GameObject content = Obj("Content", g.transform, true);
                for (int i = 1; i <= OnboardingPages; i++) Obj("Page" + i, content.transform, true);
                g.GetComponent<ScrollRect>().content = (RectTransform)content.transform;
            }, typeof(ScrollRect), typeof(HorizontalScrollSnap)).GetComponent<HorizontalScrollSnap>();
            f.btnHocThuMienPhi = Obj("BtnHocThuMienPhi", f.transform, false, typeof(Button));
            f.btnLogin = Obj("BtnLogin", f.transform, true, typeof(Button));
            f.btnTiepTheo = Obj("BtnTiepTheo", f.transform, true, typeof(Button));
        });
    }

    /// <summary>The package screen; "Đăng ký mua" opens the subscription panel, which opens the
    /// package link tagged with the purchase source.</summary>
    static SelectPackageForm Package(Transform parent)
    {
        return Host.Spawn<SelectPackageForm>("SelectPackageForm", parent, false, p =>
            p.PanelDangKyMuaPrefab = Host.Prefab("PanelDangKyMua", null, typeof(PanelGoiCuocUniWebView)));
    }

    /// <summary>The sign-up steps: birthday, then level, then phone (number, then OTP).</summary>
    static ProfileForm Profile(Transform parent)
    {
        return Host.Spawn<ProfileForm>("ProfileForm", parent, false, p =>
        {
            p.top = Host.Spawn<TopController>("TopController", p.transform);
            p.date = Host.Spawn<DateController>("DateController", p.transform, true, d =>
            {
                d.calendar = Host.Spawn<ScrollingCalendar>("ScrollingCalendar", d.transform);
                d.btnChooseDate = Host.Spawn("BtnChooseDate", d.transform, true, g =>
                {
                    Obj("Active", g.transform, false);
                    g.GetComponent<Button>().enabled = false;
                }, typeof(Button));
            });
            p.level = Host.Spawn<LevelController>("LevelController", p.transform, false, l =>
            {
                l.buttons = new List<Button>();
                for (int i = 1; i <= Levels; i++) l.buttons.Add(Obj("BtnLevel" + i, l.transform, true, typeof(Button)).GetComponent<Button>());
            });
            p.phone = Host.Spawn<PhoneForm>("PhoneForm", p.transform, false, ph =>
            {
                ph.step1 = Obj("Step1", ph.transform, true);
                ph.step2 = Obj("Step2", ph.transform, false);
                ph.inputOTP = Otp(ph.step2.transform);
            });
        });
    }

    /// <summary>The level recommendation shown when the phone step is skipped.</summary>
    static ShowLevelForm Recommend(Transform parent)
    {
        return Host.Spawn<ShowLevelForm>("ShowLevelForm", parent, false, s =>
            s.bottom = Host.Spawn<BottomForm>("BottomForm", s.transform, true, b =>
            {
                b.label = new List<ProceduralImage>();
                b.level = new List<Image>();
                for (int i = 1; i <= Levels; i++)
                {
                    b.label.Add(Obj("Label" + i, b.transform, true, typeof(ProceduralImage)).GetComponent<ProceduralImage>());
                    b.level.Add(Obj("Line" + i, b.transform, true, typeof(Image)).GetComponent<Image>());
                }
            }));
    }

    /// <summary>The three ways to log in and the confirmation that follows an activation code.</summary>
    static LoginForm Login(Transform parent)
    {
        return Host.Spawn<LoginForm>("LoginForm", parent, false, l =>
        {
            l.type_1 = Host.Spawn<UserNameAndPasswordController>("UserNameAndPassword", l.transform, false);
            l.type_2 = Host.Spawn<PhoneNumbersController>("PhoneNumbers", l.transform, false, c =>
            {
                c.panel_1 = Obj("Panel1", c.transform, true);
                c.panel_2 = Obj("Panel2", c.transform, false);
                c.otp = Otp(c.panel_2.transform);
                c.panelConfirmResend = Obj("PanelConfirmResend", c.transform, false);
            });
            l.type_3 = Host.Spawn<ActiveCodeController>("ActiveCode", l.transform, false, c =>
            {
                c.successPanel = Host.Spawn<ActiveCodeSuccessPanel>("ActiveCodeSuccessPanel", c.transform, false);
                c.activeFail = Obj("ActiveFail", c.transform, false);
            });
            l.confirm = Host.Spawn<ConfirmInfomation>("ConfirmInfomation", l.transform, false, Confirm);
        });
    }

    /// <summary>The confirmation's panels: the linked number, a new number, its OTP, and the
    /// question before leaving. Home's activation code builds its ConfirmInfomation prefab alike.</summary>
    public static void Confirm(ConfirmInfomation c)
    {
        c.panel_1st = Host.Spawn<ConfirmPanel1st>("ConfirmPanel1st", c.transform);
        c.panel_2nd = Host.Spawn<ConfirmPanel2nd>("ConfirmPanel2nd", c.transform, false);
        c.panel_3rd = Host.Spawn<ConfirmPanel3rd>("ConfirmPanel3rd", c.transform, false, p => p.inputOTP = Otp(p.transform));
        c.cancelConfirmPhone = Host.Spawn<ConfirmPanel4th>("ConfirmPanel4th", c.transform, false);
    }

    /// <summary>An OTP field whose OTPInput shows the typed digits on its own text (a listener the
    /// scene file holds, so copies of a prefab keep it).</summary>
    static TMP_InputField Otp(Transform parent)
    {
        return Host.Spawn("OTP", parent, true, g =>
        {
            OTPInput digits = g.GetComponent<OTPInput>();
            digits.input = Scenes.Text("Digits", g);
            Host.AddPersistentListener(g.GetComponent<TMP_InputField>().onValueChanged, digits.OnValueChanged);
        }, typeof(TMP_InputField), typeof(OTPInput)).GetComponent<TMP_InputField>();
    }

    /// <summary>The PC login: user name and password, or an activation code followed by the
    /// user's details. The error objects carry their own text.</summary>
    static PCForm PC(Transform parent)
    {
        return Host.Spawn<PCForm>("PCForm", parent, true, f =>
        {
            f.login = Host.Spawn<PCLoginForm>("PCLoginForm", f.transform, true, l =>
                l._errorObj = Obj("Error", l.transform, false, typeof(TextMeshProUGUI)));
            f.activeCode = Host.Spawn<PCActiveCodeForm>("PCActiveCodeForm", f.transform, false, a =>
            {
                a._error = Obj("Error", a.transform, false, typeof(TextMeshProUGUI));
                a._panelSuccess = Obj("PanelSuccess", a.transform, false);
            });
            f.confirmInfo = Host.Spawn<PCConfirmUserInfo>("PCConfirmUserInfo", f.transform, false);
            f.forgotPass = Obj("ForgotPassword", f.transform, false);
        });
    }
}
