// The host's scene builders: what the scene files would hold, built with the engine stand-in's
// Host API. The tests reuse them so that a test runs a job the way the program joins it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using StandIns;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Scenes
{
    /// <summary>The first scene's name; the game itself loads the others by name.</summary>
    public const string First = "Splash";

    /// <summary>Starts a fresh player on the given data folder, registers the scenes and loads
    /// the first one (it is built at the end of the first frame).</summary>
    public static void Start(string dataPath)
    {
        Host.Reset(dataPath);
        Host.RegisterScene(First, BuildSplash);
        Host.RegisterScene(FirstScene.Name, FirstScene.Build);
        Host.RegisterScene("Home", HomeScene.Build);
        Host.RegisterScene("GamePlay", GamePlayScene.Build);
        SceneManager.LoadScene(First);
    }

    /// <summary>An earlier session on the same data folder: APIRequest's call (a sign-up or a
    /// login) runs against the server, so that PlayerPrefs hold the saved login it leaves.</summary>
    public static void EarlierSession(string dataPath, Func<APIRequest, IEnumerator> call)
    {
        Host.Reset(dataPath);
        PlayerPrefs.DeleteKey(DataInfo.KEY_TOKEN);
        APIRequest api = Host.Spawn<APIRequest>("APIRequest");
        api.StartCoroutine(call(api));
        Loop.RunUntil(() => PlayerPrefs.HasKey(DataInfo.KEY_TOKEN), 30);
    }

    /// <summary>A trial sign-up (createNewUser) in an earlier session.</summary>
    public static void SignUpEarlier(string dataPath)
    {
        EarlierSession(dataPath, api => api.ApiCreateNewUser("2018-01-01", SystemInfo.deviceUniqueIdentifier, 1, SystemInfo.deviceModel, SystemInfo.operatingSystem, ok => { }));
    }

    /// <summary>The canvas tagged "PopupRoot" that every scene holds, with the two prefabs that
    /// WaitingCycle and PopupManager load under it.</summary>
    public static GameObject PopupRoot()
    {
        Host.SetResource("CircleLoading", Host.Prefab("CircleLoading", null, typeof(WaitingCycle)));
        Host.SetResource("PopupManager", Host.Prefab("PopupManager", g =>
        {
            var p = g.GetComponent<PopupManager>();
            p.dialogText = new[] { Text("Text0", g), Text("Text1", g) };
            p.dialogTitle = new[] { Text("Title0", g), Text("Title1", g) };
        }, typeof(PopupManager)));
        return Host.Spawn("PopupRoot", null, true, g => g.tag = "PopupRoot", typeof(Canvas));
    }

    /// <summary>SoundManager's effect clips: a blank clip under each name the code plays.</summary>
    public static List<AudioClip> FxClips()
    {
        return new[] { "right", "wrong", "open_gift", "zoom_in_sfx", "roadmap_onclick", "BoMeCungConMoKhoaBaiHoc", "ConChiHocDuocBaiNay", "ConHaySieuTapSticker", "ConHocNhanhQuaRoi" }
            .Select(n => AudioClip.Create(n, 4410, 1, 44100, false)).ToList();
    }

    /// <summary>A text object under the given parent, for the arrays that scene files fill.</summary>
    public static TMP_Text Text(string name, GameObject parent)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go.AddComponent<TextMeshProUGUI>();
    }

    /// <summary>The first scene: APIRequest and SplashController, whose PanelBanner prefab
    /// carries the PanelBanner component.</summary>
    static void BuildSplash()
    {
        GameObject canvas = PopupRoot();
        GameObject banner = Host.Prefab("PanelBanner", null, typeof(PanelBanner));
        Host.Spawn<APIRequest>("APIRequest");
        Host.Spawn<SplashController>("SplashController", null, true, s =>
        {
            s.PanelBanner = banner;
            s.CanvasTranform = canvas.transform;
        });
    }
}
