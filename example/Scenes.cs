// The engine's part of the game: builds the MainMenu, LevelSelection and Level scenes in code, wired
// as the scene files wire them, and carries out what the player does.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using Stubs;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Each builder runs inside Engine.Load after the previous scene's objects are destroyed. It makes
/// the GameObjects the scripts expect and sets their public fields by hand. Command, Press, Wait
/// and Screen then drive and read the live scene through the stub engine.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// This must run before any Engine.Load of these three names, because Load looks the builder up
    /// by name and an unknown name throws.
    /// </summary>
    public static void Register()
    {
        Engine.Register("MainMenu", MainMenu);
        Engine.Register("LevelSelection", LevelSelection);
        Engine.Register("Level", Level);
    }

    /// <summary>
    /// The GameObject constructor already puts the object in the loaded scene. A null parent leaves
    /// it a root object.
    /// </summary>
    static GameObject Make(string name, Transform parent = null)
    {
        GameObject g = new GameObject(name);
        g.transform.parent = parent;
        return g;
    }

    /// <summary>
    /// Each call makes a new GameObject just for this one component, and the component takes the
    /// object's name.
    /// </summary>
    static T Add<T>(string name, Transform parent = null) where T : Component, new() => Make(name, parent).AddComponent<T>();

    /// <summary>
    /// The listener passes the button's own name to the handler, so one handler such as
    /// MainMenuButtonEvents or ButtonEvents can tell all its buttons apart by name.
    /// </summary>
    static Button Btn(string name, Transform parent, Action<string> click)
    {
        Button b = Add<Button>(name, parent);
        b.onClick.AddListener(() => click(name));
        return b;
    }

    // The ads script, the loading panel with its bar and the menu's audio.
    static LevelSelection Menu()
    {
        Add<GoogleMobileAdsDemoScript>("Ads");
        LevelSelection ls = Add<LevelSelection>("LevelSelection");
        // The out argument fills LoadingPanel in the same statement that sets LoadingSlider, so
        // both are set before the first frame runs Awake.
        ls.LoadingSlider = Loading(out ls.LoadingPanel);
        ls.audioSource = Add<AudioSource>("Audio");
        ls.btnClickSnd = new AudioClip { name = "click" };
        return ls;
    }

    /// <summary>
    /// The bar is a child of the panel. While the panel is hidden, the bar is not
    /// activeInHierarchy, so FindObjectsOfType and Screen skip it. The bar runs from 0 to 3.
    /// </summary>
    static Slider Loading(out GameObject panel)
    {
        panel = Make("LoadingPanel");
        Slider bar = Add<Slider>("LoadingBar", panel.transform);
        bar.maxValue = 3;
        panel.SetActive(false);
        return bar;
    }

    static void MainMenu()
    {
        LevelSelection ls = Menu();
        foreach (string n in new[] { "Play", "Share", "More", "privacy", "Exit" })
        {
            Btn(n, null, ls.MainMenuButtonEvents);
        }
        // Yes and No are children of pExit, so hiding pExit also hides them from Press, Shown and
        // Screen.
        ls.pExit = Make("pExit");
        Btn("Yes", ls.pExit.transform, ls.MainMenuButtonEvents);
        Btn("No", ls.pExit.transform, ls.MainMenuButtonEvents);
        ls.pExit.SetActive(false);
        // Neither sound handler uses the button's name. soundOn's click calls OnSoundOff, and
        // soundOff's click calls OnSoundOn.
        ls.soundOn = Btn("soundOn", null, n => ls.OnSoundOff()).gameObject;
        ls.soundOff = Btn("soundOff", null, n => ls.OnSoundOn()).gameObject;
        ls.scrollBar = Add<Scrollbar>("ScrollView");
        ls.shareLink = "https://example.com/share";
        ls.moreLink = "https://example.com/more";
        ls.privacylink = "https://example.com/privacy";
    }

    /// <summary>
    /// Screen treats any button within 1 unit of this local position as the centred card.
    /// LevelSelection copies its x and y into center.
    /// </summary>
    static readonly Vector3 centreSlot = new Vector3(-142, 5, 0);

    static void LevelSelection()
    {
        LevelSelection ls = Menu();
        // The cards wait off to the right of the centre slot.
        ls.levels = Enumerable.Range(1, 6).Select(i => Btn(i.ToString(), null, ls.ButtonEvents)).ToArray();
        foreach (Button card in ls.levels)
        {
            // The cards have no parent, so localPosition and position are the same. At x 600 they
            // are about 742 units from centreSlot, so no card counts as centred until a script
            // moves one.
            card.transform.localPosition = new Vector3(600, 0, 0);
        }
        ls.btnLeft = Btn("Left", null, ls.ButtonEvents).gameObject;
        ls.btnRight = Btn("Right", null, ls.ButtonEvents).gameObject;
        Btn("Back", null, ls.ButtonEvents);
        // Only anchoredPosition is set, taking centreSlot's x and y and dropping its z. Adding a
        // RectTransform replaces the object's plain Transform.
        ls.center = Make("Center").AddComponent<RectTransform>();
        ls.center.anchoredPosition = new Vector2(centreSlot.x, centreSlot.y);
    }

    static void Level()
    {
        Add<GoogleMobileAdsDemoScript>("Ads");
        GameManager gm = Add<GameManager>("GameManager");
        // The order fixes the panel indices that GameManager and the tests use. Index 0 has
        // Resume, 1 has Next, 2 has Yes and No, 3 is the play overlay with Pause, and 4 is the
        // intro with Start.
        string[][] panels =
        {
            new[] { "Resume", "Restart", "MainMenu" },
            new[] { "Next", "Restart", "MainMenu" },
            new[] { "Yes", "No", "Restart", "MainMenu" },
            new[] { "Pause" },
            new[] { "Start" },
        };
        // The lambda uses only the index, giving empty objects Panel0 to Panel4. The loop below
        // then parents each panel's buttons to it, so hiding a panel hides its buttons.
        gm.panels = panels.Select((buttons, i) => Make("Panel" + i)).ToArray();
        for (int i = 0; i < panels.Length; i++)
        {
            foreach (string n in panels[i])
            {
                Btn(n, gm.panels[i].transform, gm.ClickEvents);
            }
        }
        // Every control, text, the radar and the health bar hang under panel 3. They are found
        // only while that overlay is active.
        Transform overlay = gm.panels[3].transform;
        // The RectTransform is added before the parent is set, so the transform that gets the
        // overlay parent is the one the object keeps. Every control gets a Button and is listed by
        // Screen, but only Fire gets a listener.
        RectTransform Control(string name)
        {
            GameObject g = Make(name);
            RectTransform r = g.AddComponent<RectTransform>();
            r.parent = overlay;
            g.AddComponent<Button>();
            return r;
        }
        gm.btnFire = Control("Fire");
        gm.btnFire.GetComponent<Button>().onClick.AddListener(Fire);
        gm.btnRun = Control("Run");
        gm.btnJump = Control("Jump");
        gm.btnCrouch = Control("Crouch");
        gm.btnCrawl = Control("Crawl");
        gm.btnClimb = Control("Climb");
        gm.btnPickup = Control("Pickup");
        gm.lookPad = Control("LookPad");
        gm.jsWalk = Control("WalkStick");
        gm.timeText = Add<Text>("Time", overlay);
        // The star and bottle texts sit inside StarBox and BottleBox holders. The level tests
        // judge which goals a level shows by those holders' active state.
        gm.starText = Add<Text>("Stars", Make("StarBox", overlay).transform);
        gm.bottleText = Add<Text>("Bottles", Make("BottleBox", overlay).transform);
        gm.insText = Add<Text>("Instruction", gm.panels[4].transform);
        gm.radar = Add<Radar>("Radar", overlay);
        gm.healthSlider = Add<Slider>("Health", overlay);

        GameObject fade = Add<LevelLoadFade>("LevelLoadFade").gameObject;
        // Index i of players, levels and bottles belongs to the level whose lvlIndex is i. Players
        // all share one fade object.
        gm.players = new GameObject[6];
        gm.levels = new GameObject[6];
        gm.bottles = new GameObject[6];
        for (int i = 0; i < 6; i++)
        {
            FPSPlayer player = Add<FPSPlayer>("FPS Player");
            player.levelLoadFadeObj = fade;
            gm.players[i] = player.gameObject;
            gm.levels[i] = Make("Level" + (i + 1));
            gm.bottles[i] = Add<BreakableObject>("Bottle" + (i + 1)).gameObject;
            // Fire and Screen find bottles by the Glass tag. The search returns the first active
            // one in creation order, so which bottles are hidden decides which one is on view.
            gm.bottles[i].tag = "Glass";
        }
        // Levels 4 to 6 warn of mines; each has one, 30 units ahead of where the player starts.
        for (int i = 3; i < 6; i++)
        {
            // The level objects sit at the origin, so local (0, 0, 30) is also world (0, 0, 30).
            // For example, walk 0 0 16 leaves the player 14 units from the mine.
            GameObject mine = Make("Mine", gm.levels[i].transform);
            mine.transform.localPosition = new Vector3(0, 0, 30);
            mine.AddComponent<AudioSource>();
            mine.AddComponent<MineBeepBehavior>();
        }
        gm.healthLowWarninigsnd = Make("HealthWarning");
        gm.healthLowWarninigsnd.AddComponent<AudioSource>();
        // Level gets its own hidden loading panel and bar, filled when Restart, MainMenu or Next
        // loads a scene.
        gm.LoadingSlider = Loading(out gm.LoadingPanel);
        gm.audioSource = Add<AudioSource>("Audio");
    }

    // Fire shoots the bottle on view: it is counted and handed to GameManager, which breaks it.
    static void Fire()
    {
        // Inactive bottles are skipped, so only a bottle on view can be hit. With none on view,
        // the press does nothing.
        GameObject bottle = GameObject.FindGameObjectWithTag("Glass");
        if (bottle)
        {
            // The bottle is not touched here. It disappears only on the frames after the press,
            // which is why the test waits 0.1 s after Fire.
            GameManager.instance.bottleCounter++;
            GameManager.instance.bottle = bottle;
        }
    }

    const string Usage = "commands: press NAME, wait SECONDS, drag (on the main menu), star, hurt N, walk X Y Z (in a level)\n";

    // Carries out one typed command, then runs a frame; wait runs its own frames. Returns what the
    // command has to say.
    public static string Command(string line)
    {
        // RemoveEmptyEntries makes repeated spaces harmless. A blank line gives an empty array,
        // whose FirstOrDefault is null, so it falls to default and returns Usage.
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        GameManager gm = GameManager.instance;
        // The Unity bool conversion treats a destroyed GameManager still held in instance as
        // absent. After leaving a level, star, hurt and walk therefore fall to default.
        bool inLevel = gm && gm.fpsPlayer;
        string said = "";
        try
        {
            // A missing argument, as in "press" alone, throws IndexOutOfRangeException. So does
            // "drag" with no active LevelSelection. A word that is not a number throws
            // FormatException. Both are caught below and return Usage without running a frame.
            switch (w.FirstOrDefault())
            {
                case "press":
                    said = Press(w[1]) ? "" : "no button " + w[1] + " on screen\n";
                    break;
                case "wait":
                    // Returning here skips the trailing Frame, so "wait 1" runs exactly 60 frames,
                    // not 61.
                    Wait(Number(w[1]));
                    return "";
                case "drag" when Application.loadedLevelName == "MainMenu":
                    Object.FindObjectsOfType<LevelSelection>()[0].OnPointerDrag();
                    break;
                case "star" when inLevel:
                    gm.starsNum++;
                    break;
                case "hurt" when inLevel:
                    // The hit points are lowered with no floor, and nothing reacts until the
                    // scripts run on later frames.
                    gm.fpsPlayer.hitPoints -= Number(w[1]);
                    break;
                case "walk" when inLevel:
                    gm.fpsPlayer.transform.position = new Vector3(Number(w[1]), Number(w[2]), Number(w[3]));
                    break;
                default:
                    return Usage;
            }
        }
        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
        {
            return Usage;
        }
        // Every accepted command runs one frame, even a press that found no button, so the scripts
        // react before Screen reads the scene.
        Engine.Frame();
        return said;
    }

    /// <summary>
    /// InvariantCulture makes "0.5" parse the same whatever the machine's locale.
    /// </summary>
    static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    // A click on the named button, when it is on screen and interactable.
    public static bool Press(string name)
    {
        // Only buttons in the active hierarchy are searched, and locked ones are skipped. So
        // "press 4" on a locked card replies that there is no button. Restart and MainMenu exist
        // on panels 0 to 2, and the one on the visible panel is the one found.
        Button b = Object.FindObjectsOfType<Button>().FirstOrDefault(x => x.name == name && x.interactable);
        b?.onClick.Invoke();
        return b != null;
    }

    public static void Wait(float seconds)
    {
        // The loop counts frames, not seconds: 1.9 s gives 114 frames and 0.1 s gives 6. With
        // Time.timeScale at 0, the frames still run but engine time does not advance.
        for (int f = 0; f < Math.Round(seconds * 60); f++)
        {
            Engine.Frame();
        }
    }

    public static string Screen()
    {
        // Every line below lists only objects in the active hierarchy, in creation order. A button
        // that is not interactable is marked "(locked)".
        StringBuilder s = new StringBuilder("scene: " + Application.loadedLevelName + "\n");
        foreach (Text t in Object.FindObjectsOfType<Text>())
        {
            s.AppendLine(t.name + ": " + t.text);
        }
        s.AppendLine("buttons: " + string.Join(", ", Object.FindObjectsOfType<Button>().Select(b => b.interactable ? b.name : b.name + " (locked)")));
        foreach (Slider bar in Object.FindObjectsOfType<Slider>())
        {
            s.AppendLine(bar.name + ": " + bar.value.ToString("0.00") + " of " + bar.maxValue);
        }
        foreach (Scrollbar bar in Object.FindObjectsOfType<Scrollbar>())
        {
            s.AppendLine(bar.name + ": " + bar.value.ToString("0.0"));
        }
        if (Application.loadedLevelName == "LevelSelection")
        {
            // A card still sliding towards the slot is more than 1 unit away, so the line reads
            // none until it arrives.
            Button card = Object.FindObjectsOfType<Button>().FirstOrDefault(b => Vector3.Distance(b.transform.localPosition, centreSlot) < 1);
            s.AppendLine("centre: " + (card ? "card " + card.name : "none"));
        }
        foreach (AudioSource a in Object.FindObjectsOfType<AudioSource>())
        {
            s.AppendLine("audio " + a.name + ": volume " + a.volume + (a.mute ? ", muted" : ""));
        }
        GameManager gm = GameManager.instance;
        if (gm && gm.fpsPlayer)
        {
            FPSPlayer p = gm.fpsPlayer;
            GameObject bottle = GameObject.FindGameObjectWithTag("Glass");
            // IndexOf gives the player's 0-based index in players, so the printed number runs 1 to
            // 6. It reads 0 if the player is not in that array.
            s.AppendLine("player " + (Array.IndexOf(gm.players, p.gameObject) + 1) + ": hit points " + p.hitPoints + ", hunger " + p.hungerPoints
                + ", thirst " + p.thirstPoints + ", at " + p.transform.position);
            // The line shows the active level objects, then radar if the radar is shown, then the
            // bottle that Fire would hit.
            s.AppendLine("world: " + string.Join(", ", gm.levels.Where(l => l.activeSelf).Select(l => l.name))
                + (gm.radar.gameObject.activeSelf ? ", radar" : "") + (bottle ? ", " + bottle.name + " on view" : ""));
        }
        return s.ToString();
    }
}
