// The engine's part: loads the scenes, runs frames and turns typed commands into input.
using System;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
    static void Main()
    {
        EngineHost.Reset();
        // Seeding from the tick count gives a different random sequence each run.
        UnityEngine.Random.InitState(Environment.TickCount);
        EngineHost.PersistentDataPath = Path.Combine(Environment.GetFolderPath(
            Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "arcade-example");
        Directory.CreateDirectory(EngineHost.PersistentDataPath);
        MainScene.Register();
        EngineHost.LoadScene("Splash");
        // Gives the splash scene a second of frames; if no UIManager or StatePersister exists yet,
        // Status prints "loading".
        EngineHost.Run(1f);
        Status();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Only the first two words count: the command and an optional argument.
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                continue;
            }
            if (words[0] == "quit")
            {
                break;
            }
            if (Command(words[0], words.Length > 1 ? words[1] : string.Empty))
            {
                Status();
            }
        }
        EngineHost.Quit();
    }

    public static bool Command(string name, string arg)
    {
        float number;
        // The argument is parsed with the invariant culture, so "0.5" works in any locale.
        // Commands needing a number fall to the help text when it doesn't parse.
        bool hasNumber = float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out number);
        switch (name)
        {
            case "left": Swipe(-1, 0); break;
            case "right": Swipe(1, 0); break;
            case "up": Swipe(0, 1); break;
            case "down": Swipe(0, -1); break;
            case "tap": Tap(arg); break;
            case "back": EngineHost.PressKey(KeyCode.Escape); break;
            case "drag" when hasNumber: Drag(number); break;
            // Wait runs exactly the asked time and skips the extra 0.6 seconds the other commands
            // get.
            case "wait" when hasNumber: EngineHost.Run(number); return true;
            case "focus":
                EngineHost.Focus(false);
                EngineHost.Frame();
                EngineHost.Focus(true);
                break;
            default:
                Console.WriteLine("commands: left, right, up, down, tap NAME, back, drag DX, wait SECONDS, focus, quit");
                // False means no status line is printed after the help text.
                return false;
        }
        EngineHost.Run(0.6f);
        return true;
    }

    // A press at the screen centre dragged a tenth of the screen height toward the lane.
    public static void Swipe(float x, float y)
    {
        // The finger moves in four frames to 2.5, 5, 7.5 and 10 percent of screen height from the
        // centre; on a 1920-high screen that is 48, 96, 144 and 192 pixels.
        var centre = new Vector2(Screen.width / 2f, Screen.height / 2f);
        EngineHost.MouseDown(centre);
        EngineHost.Frame();
        for (int i = 1; i <= 4; i++)
        {
            EngineHost.MouseMove(centre + new Vector2(x, y) * (Screen.height * 0.1f * i / 4));
            EngineHost.Frame();
        }
        EngineHost.MouseUp();
    }

    public static void Tap(string name)
    {
        GameObject go = EngineHost.Find(name);
        Button button = go == null ? null : go.GetComponent<Button>();
        // Missing objects, objects without a Button, and non-interactable buttons all just print a
        // message.
        if (button == null || !button.interactable)
        {
            Console.WriteLine(name + " is not there");
            return;
        }
        button.onClick.Invoke();
    }

    // The shop carousel's drag events, as the event system sends them, ending slowly so it settles.
    public static void Drag(float dx)
    {
        var scroll = UnityEngine.Object.FindObjectOfType<ScrollControllerNew>();
        // The drag is split into frames of at most 30 pixels: dx 100 gives 4 frames of 25, and dx
        // 0 still gives one frame.
        int frames = Math.Max(1, (int)Math.Ceiling(Math.Abs(dx) / 30));
        scroll.OnBeginDrag(Pointer(0));
        for (int i = 0; i < frames; i++)
        {
            scroll.OnDrag(Pointer(dx / frames));
            EngineHost.Frame();
        }
        scroll.OnEndDrug(Pointer(1));
    }

    static PointerEventData Pointer(float dx)
    {
        return new PointerEventData(null) { delta = new Vector2(dx, 0) };
    }

    // One line read from the scene: screen, score, best, coins, bar, char, overlays, enemies.
    static void Status()
    {
        // Screen names are indexed by the UI Animator's integer UIState: 0 start, 1 gameplay, 2
        // end.
        var ui = UnityEngine.Object.FindObjectOfType<UIManager>();
        var sp = UnityEngine.Object.FindObjectOfType<StatePersister>();
        if (ui == null || sp == null)
        {
            Console.WriteLine("loading");
            return;
        }
        var gm = ui.gameManager;
        Animator anim = ui.uiAnimator;
        string[] screens = { "start", "gameplay", "end" };
        var line = new StringBuilder();
        line.AppendFormat(CultureInfo.InvariantCulture, "{0}: score {1}, best {2}, coins {3}, bar {4:0.00}, char {5}",
            screens[anim.GetInteger("UIState")], gm.currentScore, sp.BestScore, sp.TotalCoins,
            ui.barController.progressImage.fillAmount, sp.GetCurrentCharInfo().name);
        if (anim.GetBool("ShopToggle"))
        {
            line.Append(", shop open");
        }
        if (anim.GetBool("UpgradeToggle"))
        {
            line.Append(", upgrade open");
        }
        if (ui.settButtonController.panel.activeSelf)
        {
            line.Append(", settings open");
        }
        foreach (GameObject enemy in GameObject.FindGameObjectsWithTag("Enemy"))
        {
            // Distance is rounded to whole steps: an enemy at (64, 0) with step size 16 reads as
            // 4.
            float steps = Vector3.Distance(enemy.transform.position, gm.playerStartPoint.position) / gm.stepSize;
            // The lane word is the direction name after its first six characters, lower-cased.
            string lane = enemy.GetComponent<EnemyController>().EnemyDir.ToString().Substring(6).ToLowerInvariant();
            line.Append(", enemy ").Append(lane).Append(' ').Append((int)Math.Round(steps));
        }
        Console.WriteLine(line);
    }
}
