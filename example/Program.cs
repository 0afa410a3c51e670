// The example: plays the engine's part for the level scene. It builds the scene as the scene file
// would lay it out, runs frames of the stand-in player loop, and passes on what the player does,
// one command a line from standard input (README.md lists them). "android" as an argument plays
// on Android.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Command and Show are public so tests drive the level the way Main does; Show lists nothing until
/// a level load has run BuildLevelScene.
/// </summary>
public static class Program
{
    /// <summary>
    /// Build index with a registered builder; loading any other index leaves an empty scene, and
    /// Show prints only its number.
    /// </summary>
    public const int LevelScene = 2;
    /// <summary>
    /// Seconds per simulated frame: "wait 2" runs 16 frames, and "wait 0.1" runs one, since the
    /// loop tests time &lt; 0.1 before the first frame.
    /// </summary>
    const float FrameLength = 0.125f;
    // The panels, controls and sounds whose state the screen shows.
    static readonly List<GameObject> screen = new List<GameObject>();

    /// <summary>
    /// Runs before any Program member is first used, so the builder is registered before a command
    /// from Main or a test loads the scene.
    /// </summary>
    static Program()
    {
        PlayerLoop.Scenes[LevelScene] = BuildLevelScene;
    }

    public static void Main(string[] args)
    {
        if (args.Contains("android")) Application.platform = RuntimePlatform.Android;
        for (string line; (line = System.Console.ReadLine()) != null;)
        {
            try
            {
                Command(line);
                System.Console.WriteLine(Show());
            }
            catch (System.Exception e)
            {
                // Reflection wraps a thrown exception in TargetInvocationException, so the inner
                // one carries the method's own message; parse errors and a missing argument arrive
                // unwrapped.
                System.Console.WriteLine("error: " + (e.InnerException ?? e).Message);
            }
        }
    }

    public static void Command(string line)
    {
        string[] words = line.Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        // Null when no level scene is loaded, so objective and button commands then fail with an
        // error.
        LevelManager level = Object.FindObjectOfType<LevelManager>();
        switch (words[0])
        {
            case "level":
                // As the level menu does.
                GameManager.Instance.CurrentLevel = int.Parse(words[1]);
                // Loading clears the object and timer lists and rebuilds the scene, so earlier
                // objects drop out of every find.
                Application.LoadLevel(LevelScene);
                break;
            case "wait":
                // Each frame moves time on by 0.125 s times Time.timeScale, so at timeScale 0
                // Update still runs but nothing timed comes due.
                for (float time = 0; time < float.Parse(words[1]); time += FrameLength) PlayerLoop.Frame(FrameLength);
                break;
            case "hit":
                Collider hurdle = new GameObject(words[1]) { tag = words[1] }.AddComponent<Collider>();
                // Goes to the first active object tagged bike; when none is active the lookup
                // gives null and this throws.
                GameObject.FindGameObjectWithTag("bike").SendMessage("OnTriggerEnter", hurdle);
                break;
            case "objective":
                // As the level's spot triggers do.
                level.Objectives--;
                // Example on level 1 (3 objectives): the first two objective commands leave 2 and
                // then 1 and call ShowInstruction; the third reaches 0 and runs OnLevelCheck.
                if (level.Objectives > 0) level.ShowInstruction();
                else level.OnLevelCheck();
                break;
            case "back":
                // Escape is held for exactly one frame, so an Update polling Input.GetKey sees one
                // press.
                Input.held.Add(KeyCode.Escape);
                PlayerLoop.Frame(FrameLength);
                Input.held.Remove(KeyCode.Escape);
                break;
            default:
                // A button of LevelManager, by its method's name.
                MethodInfo button = typeof(LevelManager).GetMethod(words[0], BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (button == null) throw new System.ArgumentException("unknown command " + words[0]);
                button.Invoke(level, null);
                break;
        }
    }

    public static string Show()
    {
        if (Application.loadedLevel != LevelScene) return "scene " + Application.loadedLevel;
        LevelManager level = Object.FindObjectOfType<LevelManager>();
        // Null on levels with no active bike, since finds see active objects only; the health part
        // is then left out.
        Hurdlegetter bike = Object.FindObjectOfType<Hurdlegetter>();
        Game_Dialogues dialogues = level.Game_Elements;
        // The fill prints with up to three decimals, so 89/90 shows as 0.989.
        return $"level {GameManager.Instance.CurrentLevel} (unlocked {Preferences.Instance.Level}), status {GameManager.Instance.GameStatus ?? "playing"}, "
            + $"objectives {level.Objectives}, chances {level.totalHurdle}, timeScale {Time.timeScale}, audio paused {AudioListener.pause}\n"
            + "on: " + string.Join(", ", screen.Where(o => o.activeSelf).Select(o => o.name)) + "\n"
            + $"timer {dialogues.Timer_txt.text} fill {level.TimeFill2.fillAmount:0.###}"
            + (bike == null ? "" : $", health {bike.HealthFill.fillAmount} \"{bike.hurdletext.text}\"") + "\n"
            + $"ObjectiveInfoText: {level.ObjectiveInfoText.text}\ninstructionsText: {level.instructionsText.text}\ninstruction panel: {dialogues.InstructionText.text}";
    }

    static void BuildLevelScene()
    {
        screen.Clear();
        GameObject Shown(string name, bool on)
        {
            GameObject shown = new GameObject(name);
            shown.SetActive(on);
            screen.Add(shown);
            return shown;
        }
        // Off objects aren't listed on screen; Load skips scripts on inactive objects, so a bike's
        // Hurdlegetter gets Awake and Start only when that bike is switched on.
        GameObject Off(string name)
        {
            GameObject off = new GameObject(name);
            off.SetActive(false);
            return off;
        }
        Text Label(string name) => new GameObject(name).AddComponent<Text>();
        AudioSource Sound(string name, bool on) => Shown(name, on).AddComponent<AudioSource>();

        GameObject camera = new GameObject("Main Camera Bike");
        camera.AddComponent<BikeCamera>();
        new GameObject("MiniMap").AddComponent<bl_MiniMap>();

        SpotList spots = new GameObject("SpotListController").AddComponent<SpotList>();
        spots.BikeCamera = camera;
        spots.pelvis = new[] { new GameObject("Rider1"), new GameObject("Rider2"), new GameObject("Rider3") };
        spots.level3spots = new[] { Off("Level3Spot1") };
        spots.level6spots = new[] { Off("Level6Spot1") };
        spots.level9spots = new[] { Off("Level9Spot1") };
        spots.level10spots = new[] { Off("Level10Spot1") };

        // Shared by all three bikes, so Show reads the same text and fill whichever bike is
        // active.
        Text hurdleText = Label("HurdleText");
        GameObject hurdleDialog = Shown("HurdleDialog", false);
        Image healthFill = new GameObject("HealthFill").AddComponent<Image>();

        LevelManager level = new GameObject("GameController").AddComponent<LevelManager>();
        level.Vehicles = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            GameObject bike = Off("Bike" + (i + 1));
            bike.tag = "bike";
            bike.AddComponent<Rigidbody>();
            bike.AddComponent<AudioSource>();
            Hurdlegetter hurdles = bike.AddComponent<Hurdlegetter>();
            hurdles.hurdletext = hurdleText;
            hurdles.hurdleDialog = hurdleDialog;
            hurdles.HealthFill = healthFill;
            level.Vehicles[i] = bike;
        }
        level.Game_Elements = new Game_Dialogues
        {
            Timer = Shown("Timer", true), Timer_txt = Label("TimerText"), InstructionText = Label("InstructionText"),
            Instruction_Panel = Shown("Instruction_Panel", false), LevelFailed = Shown("LevelFailed", false),
            LevelComplete = Shown("LevelComplete", false), FinalComplete = Shown("FinalComplete", false),
            LoadingScreen = Shown("LoadingScreen", false), GameExit = Shown("GameExit", false)
        };
        level.SFX_Elements = new SFX_Objects
        {
            Background_SFX = Sound("Background_SFX", true).gameObject, CoundDownSFX = Sound("CoundDownSFX", false).gameObject,
            FXAudioSource = new GameObject("FXAudioSource").AddComponent<AudioSource>(),
            LevelCompleteSFX = new AudioClip { name = "LevelCompleteSFX" }, LevelFailedSFX = new AudioClip { name = "LevelFailedSFX" }
        };
        level.TimeFill2 = new GameObject("TimeFill").AddComponent<Image>();
        level.instructionsText = Label("instructionsText");
        level.ObjectiveInfoText = Label("ObjectiveInfoText");
        level.TruckAnimControls = new[] { Shown("CraneControls", false) };
        level.BikeControls = new[] { Shown("BikeControls", true) };

        // Odd levels are time-based. Objectives fit ShowInstruction's cases.
        int[] objectives = { 3, 3, 2, 3, 3, 4, 3, 4, 2, 4 };
        // Index i is level i + 1: i % 2 == 0 makes levels 1, 3, 5, 7 and 9 time-based, and level 5
        // spawns at (40, 0, 5).
        level.Levels = new Level_Data[10];
        for (int i = 0; i < 10; i++)
        {
            Transform spawn = new GameObject("SpawnPoint" + (i + 1)).transform;
            spawn.position = new Vector3 { x = 10 * i, z = 5 };
            level.Levels[i] = new Level_Data
            {
                isTimeBased = i % 2 == 0, SpawnPoint = spawn, LevelObject = Off("Level" + (i + 1)),
                Objective = objectives[i], LevelTime = 90, Instruction = "Level " + (i + 1) + ": park every bike on its spot"
            };
        }
    }
}
