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
        Host.Spawn<SoundManager>("SoundManager", null, true, s => s.clipFx = new List<AudioClip>());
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
    /// "PanelGamePlay", its games, loading screen and pause button inside it.</summary>
    public static void GamePlayPanel(GameObject panel)
    {
        panel.tag = "PanelGamePlay";
        PrepareSource source = panel.GetComponent<PrepareSource>();
        source.Canvas = Child("Games", panel.transform);
        source.Loadding = Child("Loading", panel.transform).gameObject;
        source.buttonPause = Child("ButtonPause", panel.transform).gameObject;
        source.GameType = GameTypes();
    }

    /// <summary>The game screens indexed by platform code (null where none is built). Each is
    /// inactive, as the games' Awake reads the gameID the loader sets after Instantiate.</summary>
    public static List<GameObject> GameTypes()
    {
        var list = new List<GameObject>(new GameObject[14]);
        list[1] = PictureGame<Game_1_Demo.BindingDatasGame1, Game_1_Demo.Game1Form>("Game1", 4, (b, f) => b.form = f, (f, btn) => { f.btn = btn; f.image = Images(btn); f.questsCount = Scenes.Text("Count", f.gameObject); });
        list[2] = PictureGame<Game_2.BindingDatasGame2, Game_2.Game2Form>("Game2", 6, (b, f) => b.form = f, (f, btn) => { f.btn = btn; f.image = Images(btn); f.questsCount = Scenes.Text("Count", f.gameObject); });
        list[12] = PictureGame<BindingDatasGame12, Game12Form>("Game12", 4, (b, f) => b.form = f, (f, btn) =>
        {
            f.btn = btn;
            f.image = Images(btn);
            f.questsCount = Scenes.Text("Count", f.gameObject);
            f.fillbar = Host.Spawn<FillBar_12>("FillBar", f.transform, true, bar => bar.controller = f.GetComponent<BindingDatasGame12>());
        });
        list[4] = Game4();
        list[13] = Game13();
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

    static Transform Child(string name, Transform parent)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        return go.transform;
    }
}
