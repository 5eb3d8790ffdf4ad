// Stand-in for the game's Firebase wrappers (UsingFirebaseAnalytic, UsingFirebaseAuth), the only
// way the scripts reach Firebase. They only record: each analytics event is added to
// UsingFirebaseAnalytic.Events (its name and arguments) and logged; UsingFirebaseAuth holds the
// game id handed in by the host or a test (-1, none, by default). Firebase itself is not here.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UsingFirebaseAnalytic
{
    public sealed class LoggedEvent
    {
        public string Name { get; }
        public object[] Args { get; }
        internal LoggedEvent(string name, object[] args) { Name = name; Args = args; }
        public override string ToString() { return Name + "(" + string.Join(", ", Args.Select(a => a?.ToString() ?? "null")) + ")"; }
    }

    public static readonly UsingFirebaseAnalytic instance = new UsingFirebaseAnalytic();
    /// <summary>The events logged so far, oldest first.</summary>
    public static readonly List<LoggedEvent> Events = new List<LoggedEvent>();

    static void Record(string name, params object[] args)
    {
        var e = new LoggedEvent(name, args);
        Events.Add(e);
        Debug.Log("Analytics: " + e);
    }

    public void ActivedCode(string scene) { Record("ActivedCode", scene); }
    public void BeginCheckoutStep_1() { Record("BeginCheckoutStep_1"); }
    public void BeginCheckoutStep_2(string name, string currency, string price) { Record("BeginCheckoutStep_2", name, currency, price); }
    public void BeginCheckoutStep_3(string name, string currency, string price, string paymentType) { Record("BeginCheckoutStep_3", name, currency, price, paymentType); }
    public void CompletedRegistration() { Record("CompletedRegistration"); }
    public void CreatAccountStep_2() { Record("CreatAccountStep_2"); }
    public void FB_Actived() { Record("FB_Actived"); }
    public void FB_CompletedRegistration() { Record("FB_CompletedRegistration"); }
    public void ForgetPassword() { Record("ForgetPassword"); }
    public void GenerateLead(string paymentType, string name, string currency, string price) { Record("GenerateLead", paymentType, name, currency, price); }
    public void LessonReportShare(string lesson) { Record("LessonReportShare", lesson); }
    public void LoginAccountSuccess() { Record("LoginAccountSuccess"); }
    public void LoginPhone(string step) { Record("LoginPhone", step); }
    public void LoginScreenView() { Record("LoginScreenView"); }
    public void LoginSuccess(string method) { Record("LoginSuccess", method); }
    public void OnboardingView(string step) { Record("OnboardingView", step); }
    public void PartLoadDone(string partCode, string loadTime) { Record("PartLoadDone", partCode, loadTime); }
    public void PartRetry(string partCode) { Record("PartRetry", partCode); }
    public void PartStart(string partCode) { Record("PartStart", partCode); }
    public void SkipRegistration(string step) { Record("SkipRegistration", step); }
    public void StatisticalShare(string level, int lessonsDone, double averagePoint) { Record("StatisticalShare", level, lessonsDone, averagePoint); }
    public void TrialAccountView() { Record("TrialAccountView"); }
    public void UnlockPopupClick() { Record("UnlockPopupClick"); }
    public void UnlockPopupOpen() { Record("UnlockPopupOpen"); }
}

public class UsingFirebaseAuth
{
    public static readonly UsingFirebaseAuth instance = new UsingFirebaseAuth();
    /// <summary>The game id handed in by the host or a test; -1 means none.</summary>
    public int mTypeGameID = -1;
}
