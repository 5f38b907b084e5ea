// The start: does the engine's part for the scripts in src/ on the engine stand-in in stubs/. It
// builds LogoScene and GameScene as the scripts look their objects up (art and sound are blank: a
// sprite is a size, a clip a name), runs frames, turns typed commands into keys, touches and
// presses, and prints the screen as text.
using System;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Drives the game scripts from typed text. Main can set the screen size from two arguments, then
/// loads LogoScene and prints it. It then passes each input line to Run and prints the reply until
/// input ends. Start registers both scene builders before loading, because Engine.LoadScene and any
/// later load request look scenes up by name. Run turns a command into held keys, a held touch, a
/// button press or a pause-and-return, runs Engine frames, and always clears the input afterwards.
/// Show reads the active scene back as a character grid, status lines, the visible UI and the
/// drained Engine.log.
/// </summary>
public static class Game {

    /// <summary>
    /// Run returns this for an unknown or empty command and for a missing or unparsable number. N
    /// always counts Engine frames of 0.02 s each.
    /// </summary>
    public const string Help = "commands: frames N | left N | right N | touch X N | press BUTTON | away";
    /// <summary>
    /// The power-up kinds in the order the store rows are made. They build clip names such as
    /// Boost3, the lower-case PlayerScript field names and the keys passed to StoreButtonPressed.
    /// </summary>
    private static readonly string[] kinds = { "Magnet", "Multiplier", "Boost", "Invisibility" };
    /// <summary>
    /// Order matters: Show picks a sprite's grid mark from "#oMXBI" at its tag's index here. So
    /// ObstacleTag is '#', GoldenCubeTag 'o', MagnetCubeTag 'M', MultiplierCubeTag 'X',
    /// BoostCubeTag 'B' and InvisibilityCubeTag 'I'.
    /// </summary>
    private static readonly string[] tags = { "ObstacleTag", "GoldenCubeTag", "MagnetCubeTag", "MultiplierCubeTag", "BoostCubeTag", "InvisibilityCubeTag" };

    public static void Main(string[] args) {
        // With exactly two arguments, they become the screen width and height in pixels. Touches,
        // button positions and the shown view width are measured against these; any other count
        // keeps 1080×1920.
        if (args.Length == 2) {
            Screen.width = int.Parse(args[0]);
            Screen.height = int.Parse(args[1]);
        }
        Start("LogoScene");
        Console.WriteLine(Show());
        string line;
        // ReadLine gives null at end of input, which ends the loop and the program.
        while ((line = Console.ReadLine()) != null) {
            Console.WriteLine(Run(line));
        }
    }

    /// <summary>
    /// Registers the two scenes and loads one, as the player does at launch.
    /// </summary>
    public static void Start(string scene) {
        Engine.AddScene("LogoScene", BuildLogoScene);
        Engine.AddScene("GameScene", BuildGameScene);
        // Loads at once rather than at the end of a frame, so the scene's objects have had Awake
        // before Main prints the first screen. Start only reaches them on the first Frame.
        Engine.LoadScene(scene);
    }

    /// <summary>
    /// Runs one typed command and returns the screen after it.
    /// </summary>
    public static string Run(string command) {
        // Empty entries are dropped, so extra spaces do no harm. An empty line has no first word
        // and falls to the default case.
        string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try {
            switch (words.FirstOrDefault()) {
                case "frames":
                    Frames(int.Parse(words[1]));
                    break;
                case "left":
                case "right":
                    // The key stays held for all N frames and is released in the finally block.
                    // The scripts read it through the static Input set.
                    Input.keys.Add(words[0] == "left" ? KeyCode.LeftArrow : KeyCode.RightArrow);
                    Frames(int.Parse(words[1]));
                    break;
                case "touch":
                    // X is a screen x in pixels and y is 0. On a 1080-wide screen, touch 200 lands
                    // in the left half and touch 900 in the right half.
                    Input.mousePosition = new Vector3(float.Parse(words[1]), 0);
                    Input.mouse = true;
                    Frames(int.Parse(words[2]));
                    break;
                case "press":
                    Press(words[1]);
                    break;
                case "away":
                    // The pause and the return each get their own frame, so one full frame runs
                    // while the game is paused.
                    Engine.SendToAll("OnApplicationPause", true);
                    Engine.Frame();
                    Engine.SendToAll("OnApplicationPause", false);
                    Engine.Frame();
                    break;
                default:
                    return Help;
            }
        }
        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException) {
            return Help;
        }
        finally {
            // Runs on every path, including the help returns, so a held key or touch never carries
            // over into the next command.
            Input.keys.Clear();
            Input.mouse = false;
        }
        return Show();
    }

    private static void Frames(int count) {
        for (int i = 0; i < count; i++) {
            Engine.Frame();
        }
    }

    /// <summary>
    /// A touch on the button: pointer down, a frame, then pointer up and the Button's click.
    /// </summary>
    private static void Press(string name) {
        // Finds the first active object, in creation order, that has a Button and a name matching
        // without regard to case. So "press play" finds Play, but buttons inside hidden panels are
        // not found.
        GameObject button = Engine.Scene().FirstOrDefault(o => o.GetComponent<Button>() != null && o.name.Equals(name, StringComparison.OrdinalIgnoreCase));
        if (button == null) {
            Engine.log.Add("no button " + name + " on screen");
            return;
        }
        // The button's anchored position serves as the touch point, so anything reading
        // Input.mousePosition during the held frame sees the button's place.
        Vector2 at = button.GetComponent<RectTransform>().anchoredPosition;
        Input.mousePosition = new Vector3(at.x, at.y);
        Input.mouse = true;
        button.GetComponent<IPointerDownHandler>().OnPointerDown(new PointerEventData());
        Engine.Frame();
        Input.mouse = false;
        button.GetComponent<IPointerUpHandler>().OnPointerUp(new PointerEventData());
        // Fires onClick only when the Button is interactable, which UIButton sets only for
        // Continue.
        button.GetComponent<Button>().OnPointerClick(new PointerEventData());
        // A second frame lets whatever the click started run once before the screen is shown.
        Engine.Frame();
    }

    /// <summary>
    /// The view as a grid of one character a world unit, the texts and buttons on screen, the
    /// player's state and what played since the last screen.
    /// </summary>
    public static string Show() {
        var screen = new StringBuilder();
        Camera camera = Camera.main;
        if (camera != null) {
            SpriteRenderer[] sprites = Engine.Scene().Select(o => o.GetComponent<SpriteRenderer>()).Where(s => s != null).ToArray();
            // Rows run from the top of the view downward, one per world unit. Cell (x, y) covers x
            // to x+1 and y-1 to y. With the camera at y 6 and orthographicSize 6, top is 12 and
            // rows 12 down to 1 give 12 rows; a size of 0 gives no rows.
            int top = (int) (camera.transform.position.y + camera.orthographicSize);
            for (int y = top; y > top - 2 * camera.orthographicSize; y--) {
                screen.Append('|');
                // Always 12 columns, world x 0 to 12, whatever the screen's aspect.
                for (int x = 0; x < 12; x++) {
                    char mark = '.';
                    foreach (SpriteRenderer sprite in sprites) {
                        Bounds bounds = sprite.bounds;
                        // Overlap is strict, so a sprite that only touches a cell's edge does not
                        // mark it. For example, the player at (5, 2) with size 2 marks columns 5
                        // and 6 in rows 4 and 3. A P is never replaced; otherwise the last
                        // overlapping sprite in scene order wins.
                        if (mark != 'P' && bounds.min.x < x + 1 && bounds.max.x > x && bounds.min.y < y && bounds.max.y > y - 1) {
                            // Any sprite not named Player and not on ObstaclesTop must carry one
                            // of the six tags. Otherwise IndexOf gives -1 and indexing the string
                            // throws.
                            mark = sprite.name == "Player" ? 'P' : sprite.sortingLayerName == "ObstaclesTop" ? '=' : "#oMXBI"[Array.IndexOf(tags, sprite.gameObject.tag)];
                        }
                    }
                    screen.Append(mark);
                }
                screen.AppendLine("|");
            }
            // The view width is 2 × orthographicSize × width / height, for example 6.75 for size 6
            // on 1080×1920. Saturation shows 1 unless an image effect drew this frame, since the
            // Engine clears blit every frame. A SceneManager object must exist whenever a camera
            // does.
            screen.AppendLine($"view {2 * camera.orthographicSize * Screen.width / Screen.height:0.00} wide, music {(GameObject.Find("SceneManager").GetComponent<AudioSource>().enabled ? "on" : "off")}, saturation {(Engine.blit == null ? 1 : Engine.blit.GetFloat("_Saturation")):0.00}");
        }
        // With no active object named Player, as in LogoScene, this is null and the player line is
        // skipped.
        PlayerScript player = GameObject.Find("Player")?.GetComponent<PlayerScript>();
        if (player != null) {
            screen.Append($"player x {player.transform.position.x:0.00} y {player.transform.position.y:0.00} speed {player.speed:0.00} {(player.alive ? "alive" : "crashed")} {(player.manual ? "play" : "menu")}");
            foreach (var (on, word) in new[] { (player.paused, "paused"), (player.magnet, "magnet"), (player.multiplier, "multiplier"), (player.boost, "boost"), (player.invisibility, "invisibility"), (player.playingReviveAnimation, "reviving") }) {
                screen.Append(on ? " " + word : "");
            }
            screen.AppendLine();
        }
        // Lists active UI objects in creation order. A button shows as [Name], plus dim when its
        // Text alpha is below 1. The Button check comes first because every UIButton also has a
        // Text.
        foreach (GameObject o in Engine.Scene()) {
            Text text = o.GetComponent<Text>();
            if (o.GetComponent<Button>() != null) {
                screen.Append($"[{o.name}{(text.color.a < 1 ? " dim" : "")}] ");
            }
            else if (text != null) {
                screen.Append($"{o.name} \"{text.text}\" ");
            }
            else if (o.GetComponent<RectTransform>() != null) {
                // In the scenes built here, only the store's bar objects reach this case.
                screen.Append($"{o.name} {o.GetComponent<RectTransform>().sizeDelta.x} ");
            }
            else if (o.GetComponent<VerticalLayoutGroup>() != null) {
                // Menu is the only object built with this group, so this shows its spacing.
                screen.Append($"{o.name} spacing {o.GetComponent<VerticalLayoutGroup>().spacing:0.0} ");
            }
        }
        screen.AppendLine().Append(string.Join(", ", Engine.log));
        Engine.log.Clear();
        return screen.ToString();
    }

    private static void BuildLogoScene() {
        GameObject logo = Make("Logo");
        logo.AddComponent<LogoSceneScript>();
        // A 2 s clip with a single SetGameScene event at its end; it is set as the logo's default
        // clip below.
        AnimationClip clip = Clip(logo, "LogoAnimation", 2, (2, "SetGameScene"));
        logo.GetComponent<Animation>().clip = clip;
    }

    private static void BuildGameScene() {
        GameObject sceneManager = Make("SceneManager");
        sceneManager.AddComponent<SceneManagerScript>();
        // Show reports this AudioSource's enabled flag as music on or off.
        sceneManager.AddComponent<AudioSource>().clip = new AudioClip { name = "music" };

        GameObject camera = Make("MainCamera", null, 6);
        // Camera.main finds the camera only through this tag, and Show draws no grid without it.
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.AddComponent<MainCameraScript>();
        // Starts disabled, and the Engine loop sends OnRenderImage only to enabled behaviours. So
        // Engine.blit stays null and saturation reads 1 until the effect is switched on.
        camera.AddComponent<RenderImage>().enabled = false;

        GameObject player = Sprite("Player", null, 5, 2, 2, "Player", "Player");
        PlayerScript playerScript = player.AddComponent<PlayerScript>();
        playerScript.speed = 5;
        // The Engine loop tests overlaps only from colliders on objects with a Rigidbody2D. This
        // body is what makes trigger messages pass between the player and obstacles or cubes.
        player.AddComponent<Rigidbody2D>();
        // These children sit at the player's own position and move with it, since a child's
        // position is its parent's plus its local offset.
        Make("MagnetLook", player);
        Make("MultiplierLook", player);
        // Builds 20 clips, Magnet1 to Invisibility5. Each lasts 2 + 2 × level seconds (4 s at
        // level 1, 12 s at level 5) and takes the kind's PlayerScript field from 1 to 0; Boost
        // also takes boostSpeed from 4 to 0.
        for (int level = 1; level <= 5; level++) {
            foreach (string kind in kinds) {
                AnimationClip clip = Clip(player, kind + level, 2 + 2 * level);
                Curve(clip, "", typeof(PlayerScript), kind.ToLower(), 1, 0);
                if (kind == "Boost") {
                    Curve(clip, "", typeof(PlayerScript), "boostSpeed", 4, 0);
                }
            }
        }
        Curve(Clip(player, "ReviveAnimation", 2), "", typeof(PlayerScript), "playingReviveAnimation", 1, 0);

        LevelManagerScript levelManager = Make("LevelManager").AddComponent<LevelManagerScript>();
        // Each string lists 2×2 obstacles by bottom-left corner within a 12-wide layer. Each play
        // layer has exactly one "=" obstacle on ObstaclesTop, drawn as = by Show; the menu layers
        // have none.
        levelManager.menuObstacleLayers = new[] { Layer("6,6 2,14 6,22"), Layer("2,6 6,14 2,22") };
        levelManager.playObstacleLayers = new[] { Layer("0,6 2,6 8,6 10,6 =4,14 6,14 8,14 0,22 2,22 4,22"), Layer("4,6 6,6 0,14 2,14 =4,14 8,22 10,22"), Layer("2,6 8,6 =6,14 0,22 4,22 6,22 10,22") };
        // Cube prefabs are 0.8 units square at the origin, each with its own tag and layer. Only
        // the golden cube gets MiniCubeScript, added after Prefab removed it from the scene;
        // copies made by Instantiate still carry it.
        levelManager.goldenCube = Engine.Prefab(Sprite("GoldenCube", null, 0, 0, 0.8f, "GoldenCubeTag", "GoldenCubesBack"));
        levelManager.goldenCube.AddComponent<MiniCubeScript>();
        levelManager.magnetCube = Engine.Prefab(Sprite("MagnetCube", null, 0, 0, 0.8f, "MagnetCubeTag", "PowerUps"));
        levelManager.multiplierCube = Engine.Prefab(Sprite("MultiplierCube", null, 0, 0, 0.8f, "MultiplierCubeTag", "PowerUps"));
        levelManager.boostCube = Engine.Prefab(Sprite("BoostCube", null, 0, 0, 0.8f, "BoostCubeTag", "PowerUps"));
        levelManager.invisibilityCube = Engine.Prefab(Sprite("InvisibilityCube", null, 0, 0, 0.8f, "InvisibilityCubeTag", "PowerUps"));

        // Level2 starts 26 units above Level1, one layer's height, and each finds the other
        // through otherLevel.
        LevelScript level1 = Make("Level1").AddComponent<LevelScript>(), level2 = Make("Level2", null, 0, 26).AddComponent<LevelScript>();
        level1.otherLevel = level2;
        level2.otherLevel = level1;

        GameObject canvas = Make("Canvas");
        UI_Manager ui = canvas.AddComponent<UI_Manager>();
        SoundManagerScript sounds = canvas.AddComponent<SoundManagerScript>();
        canvas.AddComponent<AudioSource>();
        // Every public AudioClip field of SoundManagerScript gets a clip named after the field, so
        // a sound entry in the log carries that field's name.
        foreach (FieldInfo field in typeof(SoundManagerScript).GetFields().Where(f => f.FieldType == typeof(AudioClip))) {
            field.SetValue(sounds, new AudioClip { name = field.Name });
        }

        // Menu starts active. HowToPlay, Hud, Paused and GameOver are inactive panels until a
        // click or a clip turns them on.
        GameObject menu = Make("Menu", canvas), howToPlay = Panel("HowToPlay", canvas), hud = Panel("Hud", canvas), paused = Panel("Paused", canvas), gameOver = Panel("GameOver", canvas);
        menu.AddComponent<VerticalLayoutGroup>();
        menu.AddComponent<PanelVerticalSizeHandler>();
        ui.settingsPanel = Panel("Settings", canvas);
        ui.storePanel = Panel("Store", canvas);
        // Each click lambda does the button's work and plays its sound. Play sits at (540, 1000),
        // the middle column of a 1080-wide screen, and Press touches exactly there.
        UIButton("Play", menu, 540, 1000, () => {
            ui.HowToPlayPanelEvent();
            sounds.playButtonSound();
            menu.SetActive(false);
            hud.SetActive(true);
        });
        UIButton("Settings", menu, 200, 400, () => {
            ui.settingsPanel.SetActive(!ui.settingsPanel.activeSelf);
            sounds.playButtonSound();
        });
        UIButton("Store", menu, 540, 400, () => {
            ui.storePanel.SetActive(!ui.storePanel.activeSelf);
            ui.SetStorePanel();
            sounds.playButtonSound();
        });
        // The cast turns the method group into a UnityAction so that + builds one delegate,
        // calling RateButtonPressed and then playButtonSound.
        UIButton("Rate", menu, 880, 400, (UnityAction) ui.RateButtonPressed + sounds.playButtonSound);
        Label("Tutorial", howToPlay, "touch the left or right half to steer");

        playerScript.distanceText = Label("Distance", hud, "0");
        playerScript.nrOfGoldenCubesText = Label("Cubes", hud, "x0");
        // PlayerScript keeps the pause button's ButtonAnimation component, not its GameObject.
        playerScript.pauseButton = UIButton("Pause", hud, 1000, 1850, () => {
            ui.PlayAnimation("PauseButtonAnimation");
            sounds.playPauseButtonSound();
        }).GetComponent<ButtonAnimation>();
        UIButton("Resume", paused, 540, 960, () => {
            ui.PlayAnimation("ResumeAnimation");
            sounds.playButtonSound();
        });

        ui.distanceTextGameOver = Label("DistanceGameOver", gameOver, "").gameObject;
        ui.bestPanel = Make("BestPanel", gameOver);
        ui.bestTextGameOver = Label("BestGameOver", ui.bestPanel, "").gameObject;
        ui.newBest = Label("NewBest", gameOver, "new best").gameObject;
        ui.newBest.SetActive(false);
        UIButton("Restart", gameOver, 300, 700, (UnityAction) ui.RestartEvent + sounds.playButtonSound);
        UIButton("Home", gameOver, 780, 700, () => {
            ui.PlayAnimation("HomeAnimation");
            sounds.playButtonSound();
        });
        // Continue is the only interactable button and the only one with ContinueButtonAnimation.
        // It starts hidden inside GameOver.
        GameObject continueButton = UIButton("Continue", gameOver, 540, 1000, (UnityAction) ui.ShowAd + sounds.playButtonSound, true);
        continueButton.SetActive(false);
        ui.continueButton = continueButton.GetComponent<Button>();
        GameObject timer = Make("Timer", continueButton);
        timer.AddComponent<Text>();
        timer.AddComponent<ContinueButtonTimerScript>();
        // Over the 5 s clip, Timer's timerTime goes from 5 to 0 and the button's own active flag
        // from 1 to 0. An empty path names the clip's own object.
        AnimationClip countdown = Clip(continueButton, "TimerAnimation", 5);
        Curve(countdown, "Timer", typeof(ContinueButtonTimerScript), "timerTime", 5, 0);
        Curve(countdown, "", typeof(GameObject), "m_IsActive", 1, 0);

        ui.soundsButton = UIButton("Sounds", ui.settingsPanel, 540, 1200, (UnityAction) ui.SoundsButtonPressed + sounds.playButtonSound);
        ui.musicButton = UIButton("Music", ui.settingsPanel, 540, 960, (UnityAction) ui.MusicButtonPressed + sounds.playButtonSound);
        UIButton("Reset", ui.settingsPanel, 540, 720, (UnityAction) ui.ResetButtonPressed + sounds.playButtonSound);

        ui.numberOfGoldenCubesStore = Label("StoreCubes", ui.storePanel, "").gameObject;
        GameObject[] items = kinds.Select((kind, i) => {
            // Rows step down by 250 from 1400: Magnet 1400, Multiplier 1150, Boost 900,
            // Invisibility 650. The click passes the lower-case kind, such as "boost".
            GameObject item = UIButton(kind, ui.storePanel, 540, 1400 - 250 * i, () => ui.StoreButtonPressed(kind.ToLower()));
            Make(kind + "Icon", item);
            GameObject level = Make(kind + "Level", item);
            // This RectTransform is what Show prints, with its sizeDelta.x as the bar's width.
            Make(kind + "Bar", level).AddComponent<RectTransform>();
            Make(kind + "Frame", level);
            Label(kind + "Price", level, "");
            return item;
        }).ToArray();
        // items keeps the order of kinds, so these indexes match it.
        ui.magnet = items[0];
        ui.multiplier = items[1];
        ui.boost = items[2];
        ui.invisibility = items[3];

        Type active = typeof(GameObject);
        // IntroAnimation is the canvas's default clip: 0.1 s, with RestartIntroAnimationEvent at
        // its start.
        AnimationClip intro = Clip(canvas, "IntroAnimation", 0.1f, (0, "RestartIntroAnimationEvent"));
        canvas.GetComponent<Animation>().clip = intro;
        AnimationClip restart = Clip(canvas, "RestartIntroAnimation", 1, (1, "ActivateManualPlayer"));
        // For 1 s, Menu is held off and Hud on, then ActivateManualPlayer fires at the end.
        Curve(restart, "Menu", active, "m_IsActive", 0, 0);
        Curve(restart, "Hud", active, "m_IsActive", 1, 1);
        // HowToPlay shows for 3 s while its active curve falls from 1 to 0, then
        // ActivateManualPlayer fires.
        Curve(Clip(canvas, "HowToPlayAnimation", 3, (3, "ActivateManualPlayer")), "HowToPlay", active, "m_IsActive", 1, 0);
        // The pause clip fires PausePlayer at once and shows Paused. The resume clip hides Paused
        // and fires ResumePlayer after 0.2 s.
        Curve(Clip(canvas, "PauseButtonAnimation", 0.2f, (0, "PausePlayer")), "Paused", active, "m_IsActive", 1, 1);
        Curve(Clip(canvas, "ResumeAnimation", 0.2f, (0.2f, "ResumePlayer")), "Paused", active, "m_IsActive", 0, 0);
        // On game over, ActivateSaturation fires at 0 s and saturationAmount falls from 1 to 0
        // over 1 s, with GameOver on and Hud off. RevivePlayerAnimation does the reverse and also
        // hides Continue.
        AnimationClip over = Clip(canvas, "GameOverAnimation", 1, (0, "ActivateSaturation"));
        Curve(over, "", typeof(UI_Manager), "saturationAmount", 1, 0);
        Curve(over, "GameOver", active, "m_IsActive", 1, 1);
        Curve(over, "Hud", active, "m_IsActive", 0, 0);
        AnimationClip revive = Clip(canvas, "RevivePlayerAnimation", 1, (1, "DeactivateSaturation"));
        Curve(revive, "", typeof(UI_Manager), "saturationAmount", 0, 1);
        Curve(revive, "GameOver", active, "m_IsActive", 0, 0);
        // Paths below the canvas are names joined by '/', so this one is Continue inside GameOver.
        Curve(revive, "GameOver/Continue", active, "m_IsActive", 0, 0);
        Curve(revive, "Hud", active, "m_IsActive", 1, 1);
        // Home has no curves, only NewSceneEvent after 0.2 s.
        Clip(canvas, "HomeAnimation", 0.2f, (0.2f, "NewSceneEvent"));
    }

    /// <summary>
    /// x and y are offsets from the parent: SetParent keeps the new object at the world origin,
    /// then localPosition is set. With no parent, they are world coordinates.
    /// </summary>
    private static GameObject Make(string name, GameObject parent = null, float x = 0, float y = 0) {
        var o = new GameObject(name);
        o.transform.SetParent(parent?.transform);
        o.transform.localPosition = new Vector3(x, y);
        return o;
    }

    private static GameObject Panel(string name, GameObject parent) {
        GameObject panel = Make(name, parent);
        // Inactive from the start, so its whole subtree is left out of Engine.Scene, Find and Show
        // until it is turned on.
        panel.SetActive(false);
        return panel;
    }

    private static Text Label(string name, GameObject parent, string text) {
        Text label = Make(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    /// <summary>
    /// A square sprite with a collider of the same size.
    /// </summary>
    private static GameObject Sprite(string name, GameObject parent, float x, float y, float size, string tag, string layer) {
        // The box's bottom-left corner is (x, y). For example, a GoldenCube at the origin with
        // size 0.8 spans 0 to 0.8 both ways.
        GameObject o = Make(name, parent, x, y);
        o.tag = tag;
        SpriteRenderer sprite = o.AddComponent<SpriteRenderer>();
        sprite.size = new Vector2(size, size);
        sprite.sortingLayerName = layer;
        o.AddComponent<Collider2D>().size = sprite.size;
        return o;
    }

    /// <summary>
    /// A 26-unit obstacle layer prefab from "x,y" corners of 2×2 obstacles, "=" marking ObstaclesTop.
    /// </summary>
    private static GameObject Layer(string obstacles) {
        GameObject layer = Make("Obstacles");
        // Corners must be separated by single spaces. "=4,14" trims to 4 and 14 and, starting with
        // '=', goes on ObstaclesTop; "6,14" goes on ObstaclesBack.
        foreach (string obstacle in obstacles.Split(' ')) {
            string[] xy = obstacle.TrimStart('=').Split(',');
            Sprite("Obstacle", layer, int.Parse(xy[0]), int.Parse(xy[1]), 2, "ObstacleTag", obstacle[0] == '=' ? "ObstaclesTop" : "ObstaclesBack").AddComponent<ObstacleScript>();
        }
        // Takes the layer and all its obstacles out of the scene, leaving them only as a template
        // to copy.
        return Engine.Prefab(layer);
    }

    /// <summary>
    /// ButtonAnimation fires onClick itself, so its Button is not interactable; the Continue button
    /// has ContinueButtonAnimation and its Button fires onClick.
    /// </summary>
    private static GameObject UIButton(string name, GameObject parent, float x, float y, UnityAction click, bool continues = false) {
        GameObject o = Make(name, parent);
        // The anchored position is the point Press touches, and the Text colour's alpha is what
        // Show reads for dim.
        o.AddComponent<RectTransform>().anchoredPosition = new Vector2(x, y);
        o.AddComponent<Text>().text = name;
        Button button = o.AddComponent<Button>();
        button.interactable = continues;
        button.onClick.AddListener(click);
        if (continues) {
            o.AddComponent<ContinueButtonAnimation>();
        }
        else {
            o.AddComponent<ButtonAnimation>();
        }
        return o;
    }

    private static AnimationClip Clip(GameObject o, string name, float length, params (float time, string function)[] events) {
        // One Animation per object holds all of its clips, added on first use.
        Animation animation = o.GetComponent<Animation>() ?? o.AddComponent<Animation>();
        var clip = new AnimationClip { length = length };
        foreach (var (time, function) in events) {
            clip.AddEvent(new AnimationEvent { time = time, functionName = function });
        }
        animation.AddClip(clip, name);
        return clip;
    }

    /// <summary>
    /// A linear curve over the whole clip.
    /// </summary>
    private static void Curve(AnimationClip clip, string path, Type type, string field, float from, float to) {
        // from is set at time 0 and to at the clip's length, so the clip's length must already be
        // set, as Clip does.
        clip.SetCurve(path, type, field, new AnimationCurve(new Keyframe(0, from), new Keyframe(clip.length, to)));
    }

}
