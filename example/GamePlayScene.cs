// The "GamePlay" scene, where LoadSingleGame loads one exercise alone (the id UsingFirebaseAuth
// hands in), and the game screens both loaders instantiate by platform code: the GameType list of
// PrepareSource (Home's gameplay panel) and of LoadSingleGame. Built with the engine stand-in's
// Host API; placeholders stand for everything the code doesn't index or build under.
using System;
using System.Collections.Generic;
using System.Linq;
using StandIns;
using UnityEngine;
using UnityEngine.UI;

public static class GamePlayScene
{
    public static void Build()
    {
        Scenes.PopupRoot();
        Host.Spawn<Utils>("Utils");
        Host.Spawn<SoundManager>("SoundManager", null, true, s => s.clipFx = Scenes.FxClips());
        Host.Spawn("Canvas", null, true, canvas =>
        {
            LoadSingleGame loader = canvas.GetComponent<LoadSingleGame>();
            loader.gameRoot = Child("Games", canvas.transform);
            loader.Loadding = Host.Spawn("Loading", canvas.transform, true, null, typeof(PanelLoading));
            loader.buttonPause = Child("ButtonPause", canvas.transform).gameObject;
            loader.GameType = GameTypes();
        }, typeof(Canvas), typeof(LoadSingleGame));
    }

    /// <summary>Home's gameplay panel (the prefab HomeManager instantiates): tagged
    /// "PanelGamePlay", its games, loading screen and pause button (which opens the pause menu)
    /// inside it.</summary>
    public static void GamePlayPanel(GameObject panel)
    {
        panel.tag = "PanelGamePlay";
        PrepareSource source = panel.GetComponent<PrepareSource>();
        source.Canvas = Child("Games", panel.transform);
        source.Loadding = Child("Loading", panel.transform).gameObject;
        source.buttonPause = Child("ButtonPause", panel.transform).gameObject;
        Host.AddPersistentListener(source.buttonPause.AddComponent<Button>().onClick, source.OnClickPause);
        source.GameType = GameTypes();
        // The characters' prefabs in CharacterID.TypeChar's order: the girl, the first apple (Spine figures).
        source.listCharacter = new List<GameObject> { Host.Prefab("girl", null, typeof(Spine.Unity.SkeletonGraphic), typeof(CanvasGroup)), Host.Prefab("apple_1", null, typeof(Spine.Unity.SkeletonGraphic), typeof(CanvasGroup)) };
        LoadingPieces(panel.GetComponent<PanelLoading>(), source.Loadding.transform);
    }

    /// <summary>The loading screen's own pieces, which PanelLoading and PrepareSource move: the
    /// fill (child 0, an Image), the slider and its label, the owl (its Spine figure as child 0)
    /// and the ship (its flame as child 0).</summary>
    static void LoadingPieces(PanelLoading loading, Transform screen)
    {
        loading.FillFake = Child("Fill", screen).gameObject;
        loading.FillFake.AddComponent<Image>();
        loading._slider = Child("Slider", screen).gameObject.AddComponent<Slider>();
        loading.textLoading = Child("Label", screen).gameObject.AddComponent<Text>();
        loading.Owl = Child("Owl", screen).gameObject;
        Child("Figure", loading.Owl.transform).gameObject.AddComponent<Spine.Unity.SkeletonAnimation>();
        loading.PhiThuyen = Child("Ship", screen).gameObject;
        Child("Flame", loading.PhiThuyen.transform);
    }

    /// <summary>The game screens indexed by platform code (null where none is built). Each is
    /// inactive, as the games' Awake reads the gameID the loader sets after Instantiate.</summary>
    public static List<GameObject> GameTypes()
    {
        var list = new List<GameObject>(new GameObject[14]);
        list[1] = PictureGame<Game_1_Demo.BindingDatasGame1, Game_1_Demo.Game1Form>("Game1", 4, (b, f) => b.form = f, (f, btn) => { f.btn = btn; f.image = Images(btn); f.questsCount = Scenes.Text("Count", f.gameObject); });
        list[2] = PictureGame<Game_2.BindingDatasGame2, Game_2.Game2Form>("Game2", 6, (b, f) => b.form = f, (f, btn) =>
        {
            f.btn = btn;
            f.image = Images(btn);
            f.questsCount = Scenes.Text("Count", f.gameObject);
            // The progress bar shows only when a round's countdown ends.
            f.fillbar = Host.Spawn<FillBar>("FillBar", f.transform, true, bar => bar.progress = Host.Spawn("Progress", bar.transform, false, null));
        });
        list[12] = PictureGame<BindingDatasGame12, Game12Form>("Game12", 4, (b, f) => b.form = f, (f, btn) =>
        {
            f.btn = btn;
            f.image = Images(btn);
            f.questsCount = Scenes.Text("Count", f.gameObject);
            f.fillbar = Host.Spawn<FillBar_12>("FillBar", f.transform, true, bar => bar.controller = f.GetComponent<BindingDatasGame12>());
        });
        list[4] = Game4();
        list[13] = Game13();
        list[3] = DragAndDrop();
        list[10] = DragAndDropNew();
        list[6] = LetterTracing();
        list[7] = Host.Spawn("VideoGame", null, false, g =>
        {
            g.tag = "Video";
            g.GetComponent<VideoGame>().videoPlayer = g.GetComponent<UnityEngine.Video.VideoPlayer>();
        }, typeof(VideoGame), typeof(UnityEngine.Video.VideoPlayer));
        list[8] = list[11] = Speaking();
        return list;
    }

    /// <summary>A picture game (1, 2, 12): the binder and its form on one object, with the answer
    /// pictures as its children, each its own Button with an Animator and the right-answer mark
    /// as child 0.</summary>
    static GameObject PictureGame<TBinder, TForm>(string name, int answers, Action<TBinder, TForm> bind, Action<TForm, List<Button>> fill)
        where TBinder : Component where TForm : Component
    {
        return Host.Spawn(name, null, false, g =>
        {
            TForm form = g.GetComponent<TForm>();
            bind(g.GetComponent<TBinder>(), form);
            var buttons = new List<Button>();
            for (int i = 0; i < answers; i++)
            {
                buttons.Add(Host.Spawn("Answer" + i, g.transform, true, a => Child("Right", a.transform), typeof(Image), typeof(Button), typeof(Animator)).GetComponent<Button>());
            }
            fill(form, buttons);
        }, typeof(TBinder), typeof(TForm));
    }

    static List<Image> Images(List<Button> buttons)
    {
        return buttons.Select(b => b.GetComponent<Image>()).ToList();
    }

    /// <summary>Game 4: the piece tray and the slots' root inside the game, the piece prefab
    /// (an Image whose PrefControl names its letter child) and the slot prefab.</summary>
    static GameObject Game4()
    {
        return Host.Spawn("Game4", null, false, g =>
        {
            Game_4.Game4Form form = g.GetComponent<Game_4.Game4Form>();
            g.GetComponent<Game_4.BindingDatasGame4>().form = form;
            form.rootPre = Host.Spawn<Game_4.RootPre>("RootPre", g.transform);
            form.rootRes = Host.Spawn<Game_4.RootRes>("RootRes", g.transform);
            form.fillbar = Host.Spawn<FillBar_4>("FillBar", g.transform);
            form.prefabPre = Host.Prefab("Piece", p => p.GetComponent<PrefControl>().partLetter = Host.Spawn("Letter", p.transform, true, null, typeof(Image)), typeof(Image), typeof(PrefControl));
            form.prefabRes = Host.Prefab("Slot", null, typeof(Image));
        }, typeof(Game_4.BindingDatasGame4), typeof(Game_4.Game4Form));
    }

    /// <summary>Game 13: the roots of its items, characters and selections inside the game, the
    /// item prefab (a Button with its answer flag) and the right and wrong sounds.</summary>
    static GameObject Game13()
    {
        return Host.Spawn<Game2NewController>("Game13", null, false, game =>
        {
            game.ItemTranform = Child("Items", game.transform);
            game.CharacterTransform = Child("Characters", game.transform);
            game.SlectionTranform = Child("Selections", game.transform);
            game.Item = Host.Prefab("Item", null, typeof(Image), typeof(Button), typeof(ItemGame2New));
            game.SoundRight = AudioClip.Create("right", 4410, 1, 44100, false);
            game.SoundWrong = AudioClip.Create("wrong", 4410, 1, 44100, false);
        }).gameObject;
    }

    /// <summary>Game 3: the answers' root, the drop place (PlaceDropGameKeoTha) inside the game,
    /// the item prefab (an Image with its value text as child 0) and the right and wrong sounds.</summary>
    static GameObject DragAndDrop()
    {
        return Host.Spawn<GameKeoThaController>("Game3", null, false, game =>
        {
            game.transformAns = Child("Answers", game.transform);
            game.PlaceVungChon = Child("Place", game.transform);
            game.PlaceVungChon.gameObject.AddComponent<Image>();
            game.PlaceVungChon.gameObject.AddComponent<PlaceDropGameKeoTha>();
            game.ItemGameKeoThaPrefab = Host.Prefab("Item", g => Child("Value", g.transform).gameObject.AddComponent<Text>(),
                typeof(Image), typeof(CanvasGroup), typeof(ItemDragDropGameKeoTha));
            game.RightWrong = new[] { AudioClip.Create("right", 4410, 1, 44100, false), AudioClip.Create("wrong", 4410, 1, 44100, false) };
        }).gameObject;
    }

    /// <summary>Game 10: the items' root and the place inside the game, and the item prefab (an
    /// Image with a text child).</summary>
    static GameObject DragAndDropNew()
    {
        return Host.Spawn<GameKeoThaNewController>("Game10", null, false, game =>
        {
            game.transformItem = Child("Items", game.transform);
            game.PlaceVungChon = Child("Place", game.transform);
            game.PlaceVungChon.gameObject.AddComponent<Image>();
            game.ItemPrefab = Host.Prefab("Item", g => Child("Text", g.transform).gameObject.AddComponent<Text>(), typeof(Image));
        }).gameObject;
    }

    /// <summary>The guide points of the letter "a" (local positions): its bowl, then its stem.</summary>
    static readonly Vector3[][] StrokesOfA =
    {
        new[] { new Vector3(40, 40), new Vector3(0, 60), new Vector3(-40, 30), new Vector3(-40, -30), new Vector3(0, -60), new Vector3(40, -40) },
        new[] { new Vector3(40, 60), new Vector3(40, 0), new Vector3(40, -60) },
    };

    /// <summary>A placeholder letter's one straight stroke, top to bottom.</summary>
    static readonly Vector3[][] StraightStroke = { new[] { new Vector3(0, 60), new Vector3(0, 0), new Vector3(0, -60) } };

    /// <summary>The letters in NumberController's order of listObjectWordPrefab.</summary>
    const string Letters = "abABcCdDeEfFgGhHiIjJkKlLmMnNpPqQrRsStTuUvVwWxXyYzZoO";

    /// <summary>Game 6: child 0 under which the characters go, a letter prefab for each index
    /// ("a" with its own strokes, the others a straight stroke) and the dot that marks a traced path.</summary>
    static GameObject LetterTracing()
    {
        return Host.Spawn<NumberController>("Game6", null, false, game =>
        {
            Child("Background", game.transform);
            game.listObjectWordPrefab = Letters.Select(c => Letter(c, c == 'a' ? StrokesOfA : StraightStroke)).ToList();
            game.DotPrefab = Host.Prefab("Dot", null, typeof(Image));
        }).gameObject;
    }

    /// <summary>A letter as NumberController reads it, with the StrokeTracer on it: child 0 the
    /// letter's image (the strokes' arrows, then the traced lines), child 1 the strokes (each a
    /// row of guide points), child 2 their guides, child 3 their outlines; the first stroke shows.</summary>
    static GameObject Letter(char letter, Vector3[][] strokeList)
    {
        return Host.Prefab("Letter_" + letter, g =>
        {
            Transform image = Child("Letter", g.transform);
            image.gameObject.AddComponent<Image>();
            Transform arrows = Child("Arrows", image), strokes = Child("Strokes", g.transform);
            Child("Lines", image);
            Transform guides = Child("Guides", g.transform), outlines = Child("Outlines", g.transform);
            for (int s = 0; s < strokeList.Length; s++)
            {
                Transform stroke = Child("Stroke" + s, strokes);
                for (int p = 0; p < strokeList[s].Length; p++)
                {
                    Transform point = Child("Point" + p, stroke);
                    point.gameObject.AddComponent<Image>();
                    point.localPosition = strokeList[s][p];
                }
                foreach (Transform part in new[] { Child("Arrow" + s, arrows), stroke, Child("Guide" + s, guides), Child("Outline" + s, outlines) })
                {
                    part.gameObject.SetActive(s == 0);
                }
            }
        }, typeof(StrokeTracer));
    }

    /// <summary>Games 8 and 11 (one screen, ISpeakLoai1 set by the loader), each copy with its own
    /// UI: the background and its video (off at first), the picture, the round, point, result and
    /// read-aloud texts, the voice wave and button, the overlay shown while it listens (off at
    /// first), the 100-point panel (off at first; child 0 the stars' anchor, then the mark and the
    /// owl) with the owl's target and the confetti's point, and its feedback sounds.</summary>
    static GameObject Speaking()
    {
        return Host.Spawn<GameSpeechController>("GameSpeech", null, false, game =>
        {
            Transform t = game.transform;
            game.BG = Child("BG", t).gameObject.AddComponent<RawImage>();
            game.Video = HomeScene.Sub("Video", t, false);
            game.item = Child("Item", t).gameObject.AddComponent<Image>();
            game.Round = Child("Round", t).gameObject.AddComponent<Text>();
            game.Diem = Child("Diem", t).gameObject.AddComponent<Text>();
            game.resultText = Child("Result", t).gameObject.AddComponent<Text>();
            game.ConHayDocTo = Child("ConHayDocTo", t).gameObject;
            game.ConHayDocTo.AddComponent<Text>();
            game.ConHayDocTo.SetActive(false);
            game.Voice = HomeScene.Sub("Voice", t, true);
            game.btnVoice = HomeScene.Sub("BtnVoice", t, true, typeof(Button)).GetComponent<Button>();
            game.Panel100Diem = Child("Panel100Diem", t).gameObject;
            Child("StarPoint", game.Panel100Diem.transform);
            game.Obj100d = HomeScene.Sub("Obj100d", game.Panel100Diem.transform, true).transform;
            game.ObjOwl = Child("Owl", game.Panel100Diem.transform);
            game.Panel100Diem.SetActive(false);
            game.pointMoveToOwl = Child("OwlPoint", t);
            game.PointPhaoHoaGiay = Child("ConfettiPoint", t);
            game.LopPhu = Child("LopPhu", t).gameObject;
            game.LopPhu.SetActive(false);
            game.ConHayManhDanDocToVaRoRangHonNhe = AudioClip.Create("read-louder", 4410, 1, 44100, false);
            game.AudioRight = AudioClip.Create("right", 4410, 1, 44100, false);
            game.audioGood = AudioClip.Create("good", 4410, 1, 44100, false);
            game.audioPerfect = AudioClip.Create("perfect", 4410, 1, 44100, false);
            game.audioExcellent = AudioClip.Create("excellent", 4410, 1, 44100, false);
            game.audioNotBad = AudioClip.Create("not-bad", 4410, 1, 44100, false);
        }).gameObject;
    }

    static Transform Child(string name, Transform parent)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        return go.transform;
    }
}
