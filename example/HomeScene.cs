// The Home scene, as its scene file would hold it, built with the engine stand-in's Host API: the
// canvas with HomeManager, Loadding and FullScreen, the repeating background, the level list with
// its three level buttons and its detail rows, the map's contents, and the prefabs that Home
// instantiates with their own components and the children their code indexes. Placeholders stand
// for everything else.
using System.Collections.Generic;
using StandIns;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class HomeScene
{
    /// <summary>The server's level ids behind the level list's three buttons (levels 1, 2, 3); 24 is the level Home opens when none is saved.</summary>
    public static readonly int[] LevelIds = { 24, 25, 26 };
    /// <summary>The lesson positions of a level's map (the course's level holds five lessons).</summary>
    public const int MapLessons = 5;

    public static void Build()
    {
        Scenes.PopupRoot();
        Host.Spawn<Utils>("Utils");
        Host.Spawn<SoundManager>("SoundManager", null, true, s => s.clipFx = Scenes.FxClips());
        Host.Spawn<DemoSendNotify>("DemoSendNotify");
        Host.Spawn("Canvas", null, true, canvas =>
        {
            HomeManager home = canvas.GetComponent<HomeManager>();
            home.PanelHome = Host.Spawn("PanelHome", canvas.transform, true, null);
            home.PanelUnit = Host.Spawn("PanelUnit", home.PanelHome.transform, true, null);
            home.ContentUnit = Host.Spawn("ContentUnit", home.PanelUnit.transform, true, null).transform;
            home.PanelPart = Host.Spawn("PanelPart", home.PanelHome.transform, false, null);
            home.ContentPart = Host.Spawn("ContentPart", home.PanelPart.transform, true, null).transform;
            home.PanelLevel = Host.Spawn("PanelLevel", home.PanelHome.transform, false, g =>
            {
                GameObject[] buttons = new GameObject[LevelIds.Length];
                for (int i = 0; i < buttons.Length; i++)
                {
                    buttons[i] = LevelButton(g.transform, i + 1, LevelIds[i]);
                }
                g.GetComponent<PanelLevel>().listbuttonLevel = buttons;
                g.GetComponent<PanelLevel>().PanelLevelDetail = LevelDetail(g.transform);
            }, typeof(PanelLevel));
            home.BGRepeat = Host.Spawn("BGRepeat", canvas.transform, true, null, typeof(BackGroundRepeat));

            home.PanelPopUpPanelThongBao = PopUpThongBao();
            home.PanelPopUpUserFree = Host.Prefab("PanelPopUpUserFree", null, typeof(PanelPopUpUserFree));
            home.UnitPrefab = UnitPrefab();
            home.LessonPrefab = LessonPrefab(home.PanelPopUpPanelThongBao);
            home.PartPrefab = PartPrefab(home.PanelPopUpPanelThongBao);
            home.GamePlayPrefab = Host.Prefab("PanelGamePlay", GamePlayScene.GamePlayPanel, typeof(PrepareSource), typeof(PanelLoading));
            Screens(home, canvas);
            home.PopUpFullPrefab = Host.Prefab("PopUpFull", null, typeof(PopUpFull));
            home.GoiCuocPrefab = Host.Prefab("PanelGoiCuocUniWebView", null, typeof(PanelGoiCuocUniWebView));

            canvas.GetComponent<Loadding>().PanelHome = home.PanelHome;
            canvas.GetComponent<FullScreen>().mCanvasScaler = canvas.GetComponent<CanvasScaler>();
        }, typeof(Canvas), typeof(CanvasScaler), typeof(FullScreen), typeof(HomeManager), typeof(Loadding));
    }

    /// <summary>A level button: Home_Level, and the label PanelLevel copies from child 3's child 0.</summary>
    static GameObject LevelButton(Transform parent, int level, int id)
    {
        return Host.Spawn("Level" + level, parent, true, g =>
        {
            Home_Level button = g.GetComponent<Home_Level>();
            button.levelId = level;
            button.id = id;
            for (int i = 0; i < 4; i++)
            {
                Node("Child" + i, g.transform, i == 3 ? 1 : 0);
            }
            g.transform.GetChild(3).GetChild(0).gameObject.AddComponent<TextMeshProUGUI>().text = "Level " + level;
        }, typeof(Home_Level));
    }

    /// <summary>PanelLevel's detail view: a row (ItemLevel, its title and text) per lesson
    /// position of the map, in order; a tap on a row opens the lesson at its position.</summary>
    static GameObject LevelDetail(Transform parent)
    {
        return Host.Spawn("PanelLevelDetail", parent, true, detail =>
        {
            for (int i = 0; i < MapLessons; i++)
            {
                Host.Spawn<ItemLevel>("ItemLevel" + i, detail.transform, true, row =>
                {
                    row.textTitle = Scenes.Text("Title", row.gameObject);
                    row.textContent = Scenes.Text("Content", row.gameObject);
                    row.gameObject.AddComponent<Button>().onClick.AddListener(row.OnClickItemLevel);
                });
            }
        });
    }

    /// <summary>The unlock popup: popUp1 with its action button (child 2, its label as child 0) and
    /// text, popUp2 and its button.</summary>
    static GameObject PopUpThongBao()
    {
        return Host.Prefab("PanelPopUpThongBao", g =>
        {
            PanelPopUpThongBaoUnLock popup = g.GetComponent<PanelPopUpThongBaoUnLock>();
            popup.popUp1 = Node("PopUp1", g.transform, 3).gameObject;
            popup.popUp1.SetActive(false);
            Transform action = popup.popUp1.transform.GetChild(2);
            action.gameObject.AddComponent<Button>();
            Node("Label", action, 0).gameObject.AddComponent<Text>();
            popup.textPopUp1 = Node("Text", popup.popUp1.transform, 0).gameObject.AddComponent<Text>();
            popup.popUp2 = Node("PopUp2", g.transform, 0).gameObject;
            popup.popUp2.SetActive(false);
            popup.buttonPopUp2 = Node("ButtonPopUp2", popup.popUp2.transform, 0).gameObject.AddComponent<Button>();
        }, typeof(PanelPopUpThongBaoUnLock), typeof(Button));
    }

    /// <summary>A unit block: a path line first (the lessons' Start shows or hides it), then its
    /// name and description; the lessons are added after them.</summary>
    static GameObject UnitPrefab()
    {
        return Host.Prefab("Unit", g =>
        {
            Home_Unit unit = g.GetComponent<Home_Unit>();
            Node("Line", g.transform, 0);
            unit.Name = Node("Name", g.transform, 0).gameObject.AddComponent<Text>();
            unit.Des = Node("Des", g.transform, 0).gameObject.AddComponent<Text>();
        }, typeof(Home_Unit));
    }

    /// <summary>A lesson button with its own texts, lock-and-star (star, lock; hidden until the
    /// lesson is played), three stars (off until earned) and a sticker, whose image's address the
    /// map sets.</summary>
    static GameObject LessonPrefab(GameObject popup)
    {
        return Host.Prefab("Lesson", g =>
        {
            Home_Lesson lesson = g.GetComponent<Home_Lesson>();
            lesson.nameLesson = Node("Name", g.transform, 0).gameObject.AddComponent<Text>();
            lesson.DesLesson = Node("Des", g.transform, 0).gameObject.AddComponent<Text>();
            lesson.LockAndStar = Off(Node("LockAndStar", g.transform, 2));
            lesson.StarEnable = Node("StarEnable", g.transform, 3).gameObject;
            Hidden(lesson.StarEnable.transform);
            lesson.Sticker = Node("Sticker", g.transform, 1).gameObject;
            lesson.Sticker.AddComponent<StickerDetail>().urlImg = "";
            lesson.Sticker.AddComponent<Image>();
            lesson.Sticker.AddComponent<Button>();
            lesson.PanelPopUpPanelThongBao = popup;
        }, typeof(Home_Lesson));
    }

    /// <summary>A part button: its texts, the Button as child 2 (Home_Part reads it there), the
    /// stars (child 1 holds three, off until earned), the completed mark and the lock, and the
    /// PartReport that opens the lesson report.</summary>
    static GameObject PartPrefab(GameObject popup)
    {
        return Host.Prefab("Part", g =>
        {
            Home_Part part = g.GetComponent<Home_Part>();
            part.Name = Node("Name", g.transform, 0).gameObject.AddComponent<Text>();
            part.textNumber = Node("Number", g.transform, 0).gameObject.AddComponent<Text>();
            part.btnPart = Node("Button", g.transform, 0).gameObject.AddComponent<Button>();
            part.Star = Node("Star", g.transform, 1).gameObject;
            foreach (Transform star in Node("Stars", part.Star.transform, 3)) star.gameObject.SetActive(false);
            part.ImgComplete = Node("ImgComplete", g.transform, 0).gameObject;
            part.ImgComplete.SetActive(false);
            part.PartVisible = Node("PartVisible", g.transform, 0).gameObject;
            part.PanelPopUpPanelThongBao = popup;
            // The part's report button shares its stars.
            PartReport report = g.GetComponent<PartReport>();
            report.Star = part.Star;
            report.textNumber = part.textNumber;
            report.btnVisible = part.PartVisible;
            report.imgComplete = part.ImgComplete;
            report.PanelPopUpPanelThongBao = popup;
        }, typeof(Home_Part), typeof(PartReport));
    }

    /// <summary>A child object with the given number of blank children of its own.</summary>
    static Transform Node(string name, Transform parent, int children)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        for (int i = 0; i < children; i++)
        {
            Node(name + i, go.transform, 0);
        }
        return go.transform;
    }
}
