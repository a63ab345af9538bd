using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Plays the engine's part: runs typed commands as input and frames, and prints the screen.
/// </summary>
public static class Host
{
    /// <summary>
    /// Set from Application.quitting. Main checks it before reading each line and wait checks it
    /// before each frame, so a quit during a long wait drops the remaining frames.
    /// </summary>
    public static bool quit;

    static Host()
    {
        Application.quitting += () => quit = true;
    }

    public static void Main()
    {
        Scene.Build();
        string line;
        while (!quit && (line = Console.ReadLine()) != null)
        {
            string output = Do(line);
            if (output.Length > 0)
            {
                Console.WriteLine(output);
            }
        }
    }

    // Commands: press X, drag X, release, click NAME, key escape, wait SECONDS, show.
    public static string Do(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string command = words.Length > 0 ? words[0] : "";
        switch (command)
        {
            case "press":
            case "drag":
                // press and drag do the same thing: x comes from the word, y and z are 0, and the
                // button is held. A frame sees a press only if the button was up when Input last
                // ended a frame; otherwise it sees a drag.
                Input.mousePosition = new Vector3(float.Parse(words[1], CultureInfo.InvariantCulture), 0, 0);
                Input.SetMouseButton(true);
                Frame(false);
                return "";
            case "release":
                Input.SetMouseButton(false);
                Frame(false);
                return "";
            case "click":
                Button button;
                if (!Scene.buttons.TryGetValue(words[1], out button))
                {
                    return "no button " + words[1];
                }
                // Set before Click so listeners run with the pointer over the UI; Frame(true)
                // keeps it so for the frame that follows.
                EventSystem.current.pointerOverUI = true;
                bool clicked = button.Click();
                Frame(true);
                return clicked ? "" : words[1] + " takes no click now";
            case "key":
                // Any word after key presses Escape; the key counts as down until Input.EndFrame
                // clears it.
                Input.PressKey(KeyCode.Escape);
                Frame(false);
                return "";
            case "wait":
                // Seconds become whole frames, rounded to the nearest. At a frame time of 0.02,
                // wait 1 runs 50 frames, and a wait shorter than half a frame runs none.
                int frames = (int)Math.Round(float.Parse(words[1], CultureInfo.InvariantCulture) / Player.FrameTime);
                for (int i = 0; i < frames && !quit; i++)
                {
                    Frame(false);
                }
                return "";
            case "show":
                return Show();
            case "":
                return "";
            default:
                return "commands: press X, drag X, release, click NAME, key escape, wait SECONDS, show";
        }
    }

    /// <summary>
    /// Panels with a CanvasGroup are hidden by alpha 0 while staying active, so both tests are
    /// needed. ReopenPanel has no CanvasGroup, which is why Frame and Show test it by activity
    /// alone.
    /// </summary>
    private static bool Shown(Component panel)
    {
        return panel.gameObject.activeInHierarchy && panel.GetComponent<CanvasGroup>().alpha > 0;
    }

    // The pointer lies over the UI on a click, and while a panel's background covers the game.
    private static void Frame(bool overUi)
    {
        // The flag is worked out afresh each frame, so the true from a click lasts only that one
        // frame.
        UIManager ui = UIManager.Instance;
        EventSystem.current.pointerOverUI = overUi || Shown(ui.OverPanel) || Shown(ui.ExitPanel) || Shown(ui.SetPanel)
            || ui.GamePanel.ReopenPanel.gameObject.activeInHierarchy;
        Player.Step();
    }

    private static string Show()
    {
        UIManager ui = UIManager.Instance;
        GamePanel game = ui.GamePanel;
        StringBuilder s = new StringBuilder();
        s.AppendLine(string.Format(CultureInfo.InvariantCulture, "score {0}  best {1}  grade {2} -> {3}  bar {4:F2}  gold {5}",
            game.score.text, game.bestScore.text, game.leftLevel.text, game.rightLevel.text, game.progressBar.fillAmount, game.gold.text));
        s.AppendLine("smoke " + (game.leftPropAd.gameObject.activeSelf ? "AD" : game.leftPropText.text)
            + "  heavy " + (game.rightPropAd.gameObject.activeSelf ? "AD" : game.rightPropText.text));
        string panels = string.Join(", ", new Component[] { game, ui.OverPanel, ui.ExitPanel, ui.SetPanel }.Where(Shown).Select(p => p.name));
        if (game.ReopenPanel.gameObject.activeInHierarchy)
        {
            panels += ", ReopenPanel";
        }
        if (Shown(ui.OverPanel))
        {
            Transform[] parts = { ui.OverPanel.failure, ui.OverPanel.victory, ui.OverPanel.hint, ui.OverPanel.adBtn.transform, ui.OverPanel.giveUp.transform };
            panels += " (" + string.Join(", ", parts.Where(p => p.gameObject.activeSelf).Select(p => p.name)) + ")";
        }
        s.AppendLine("panels: " + panels);
        BattleManager battle = MonoSingleton<BattleManager>.Instance;
        if (battle.indicate.gameObject.activeInHierarchy)
        {
            s.AppendLine(string.Format(CultureInfo.InvariantCulture, "marker at x {0:F2}", battle.indicate.position.x));
        }
        foreach (Cube cube in UnityEngine.Object.FindObjectsOfType<Cube>())
        {
            string texture = cube.GetComponent<MeshRenderer>().material.mainTexture?.name ?? "no texture";
            // Only the display cube under Planks has a parent; balls from the pool have none. A
            // barrier counts as closed while the plank collider named box is enabled.
            if (cube.transform.parent != null)
            {
                string open = cube.GetComponentInParent<Planks>().box.enabled ? "closed" : "open";
                s.AppendLine(string.Format("barrier: level {0} {1} {2} at {3}", cube.levelNum, texture, open, cube.transform.position));
                continue;
            }
            string kind = cube.isSmokeBall ? "joker" : cube.isShuffleBall ? "shuffle ball" : "ball";
            // A ball counts as held while it is kinematic and within 0.001 of the spawn point's
            // height; Scene builds balls kinematic until they are dropped.
            bool held = cube.rbody.isKinematic && Math.Abs(cube.transform.position.y - battle.map1.origin.position.y) < 0.001f;
            s.AppendLine(string.Format("{0}{1}: level {2} {3} at {4}", held ? "held " : "", kind, cube.levelNum, texture, cube.transform.position));
        }
        s.Append(string.Format(CultureInfo.InvariantCulture, "camera y {0:F2}", Camera.main.transform.position.y));
        return s.ToString();
    }
}
