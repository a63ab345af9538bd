/*
 * Builds in code the objects a Unity scene would hold, all under one root kept inactive until the
 * end and then switched on at once. Buttons are recorded by object name so Host can click them,
 * and the four panels made by Panel get a CanvasGroup whose alpha says whether they are seen.
 * Ball, explosion and stage templates are made apart from the root, inactive, and handed to
 * ObjectPool, which copies them by name. Build resets Player and the button table first, so it can
 * run again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Builds what the Unity scene would hold: camera, managers, pool with its prefabs, and the UI.
/// </summary>
public static class Scene
{
    /// <summary>
    /// Keyed by object name, which Host's click command looks up. A later button with the same name
    /// would replace the earlier one, and the settings panel's back button is registered as close.
    /// </summary>
    public static readonly Dictionary<string, Button> buttons = new Dictionary<string, Button>();

    public static void Build()
    {
        Player.Reset();
        // Cleared so that buttons from an earlier Build stay unreachable after a rebuild.
        buttons.Clear();
        // Everything waits under an inactive root, so every Awake runs before any Start.
        GameObject root = new GameObject("Scene");
        root.SetActive(false);
        GameObject camera = Make("Main Camera", root, new Vector3(0, 3, -10));
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        Make("Main", root, Vector3.zero).AddComponent<Main>();
        GameObject battle = Make("BattleManager", root, Vector3.zero);
        battle.AddComponent<BattleManager>().audio = battle.AddComponent<AudioSource>();
        Make("TimerSystem", root, Vector3.zero).AddComponent<TimerSystem>();
        ObjectPool pool = Make("ObjectPool", root, Vector3.zero).AddComponent<ObjectPool>();
        // These templates stay outside the root and inactive. ObjectPool.Spawn finds them by these
        // exact names and copies them.
        pool.prefabs.AddRange(new[] { Ball("Ball"), Ball("Ball_Joker"), Ball("Ball_Shuffle"), Explode(), Changjing() });
        Make("EventSystem", root, Vector3.zero).AddComponent<EventSystem>();

        GameObject canvas = Make("Canvas", root, Vector3.zero);
        UIManager ui = canvas.AddComponent<UIManager>();
        GamePanel game = Panel<GamePanel>("GamePanel", canvas, 1);
        GameObject g = game.gameObject;
        game.setBtn = Ui<Button>("setBtn", g);
        game.startAgainBtn = Ui<Button>("startAgainBtn", g);
        game.leftProp = Ui<Button>("leftProp", g);
        game.rightProp = Ui<Button>("rightProp", g);
        game.score = Ui<Text>("score", g);
        game.bestScore = Ui<Text>("bestScore", g);
        game.progressBar = Ui<Image>("progressBar", g);
        game.leftLevel = Ui<Text>("leftLevel", g);
        game.rightLevel = Ui<Text>("rightLevel", g);
        game.gold = Ui<Text>("gold", g);
        // The prop labels and ad icons live under their prop buttons, so deactivating a button
        // hides them too.
        game.leftPropText = Ui<Text>("leftPropText", game.leftProp.gameObject);
        game.rightPropText = Ui<Text>("rightPropText", game.rightProp.gameObject);
        game.leftPropAd = Ui<Image>("leftPropAd", game.leftProp.gameObject);
        game.rightPropAd = Ui<Image>("rightPropAd", game.rightProp.gameObject);
        // ReopenPanel gets no CanvasGroup and is hidden by deactivating it, unlike the other
        // panels.
        GameObject reopen = Make("ReopenPanel", g, Vector3.zero);
        reopen.SetActive(false);
        game.ReopenPanel = reopen.transform;
        game.confirm = Ui<Button>("confirm", reopen);
        game.backBtn = Ui<Button>("backBtn", reopen);
        ui.GamePanel = game;

        OverPanel over = Panel<OverPanel>("OverPanel", canvas, 0);
        GameObject o = over.gameObject;
        over.bg = Ui<Button>("bg", o);
        over.failure = Make("failure", o, Vector3.zero).transform;
        over.victory = Make("victory", o, Vector3.zero).transform;
        over.hint = Make("hint", o, Vector3.zero).transform;
        over.adBtn = Ui<Button>("adBtn", o);
        over.giveUp = Ui<Button>("giveUp", o);
        ui.OverPanel = over;

        ExitPanel exit = Panel<ExitPanel>("ExitPanel", canvas, 0);
        exit.yes = Ui<Button>("yes", exit.gameObject);
        exit.no = Ui<Button>("no", exit.gameObject);
        ui.ExitPanel = exit;

        SetPanel set = Panel<SetPanel>("SetPanel", canvas, 0);
        set.backBtn = Ui<Button>("close", set.gameObject);
        ui.SetPanel = set;

        root.SetActive(true);
    }

    private static GameObject Make(string name, GameObject parent, Vector3 localPosition)
    {
        GameObject go = new GameObject(name);
        // The parent is set before the local position, so the position is measured from the
        // parent.
        go.transform.parent = parent.transform;
        go.transform.localPosition = localPosition;
        return go;
    }

    private static T Ui<T>(string name, GameObject parent) where T : Component
    {
        T item = Make(name, parent, Vector3.zero).AddComponent<T>();
        if (item is Button button)
        {
            buttons[name] = button;
        }
        return item;
    }

    // Panels other than the game panel start hidden (alpha 0, no raycasts) but active.
    private static T Panel<T>(string name, GameObject canvas, float alpha) where T : Component
    {
        T panel = Make(name, canvas, Vector3.zero).AddComponent<T>();
        CanvasGroup group = panel.gameObject.AddComponent<CanvasGroup>();
        group.alpha = alpha;
        group.blocksRaycasts = alpha > 0;
        return panel;
    }

    private static MeshRenderer TwoMaterials(GameObject go)
    {
        MeshRenderer renderer = go.AddComponent<MeshRenderer>();
        // Balls and the display cube both get two materials. Renderer.material gives the first,
        // number, whose texture Host reports.
        renderer.materials = new[] { new Material { name = "number" }, new Material { name = "colour" } };
        return renderer;
    }

    // A held ball is a still trigger until it is dropped.
    private static GameObject Ball(string name)
    {
        // Made outside the root and kept inactive, so it stays out of play and only its copies are
        // used.
        GameObject ball = new GameObject(name) { tag = "Cube", layer = LayerMask.NameToLayer("Ball") };
        ball.SetActive(false);
        Rigidbody body = ball.AddComponent<Rigidbody>();
        body.isKinematic = true;
        body.useGravity = false;
        ball.AddComponent<SphereCollider>().isTrigger = true;
        TwoMaterials(ball);
        ball.AddComponent<Cube>();
        return ball;
    }

    private static GameObject Explode()
    {
        GameObject explode = new GameObject("Explode");
        explode.SetActive(false);
        explode.AddComponent<DestroyMe>();
        Make("flash", explode, Vector3.zero);
        Make("ring", explode, Vector3.zero).AddComponent<SpriteRenderer>();
        return explode;
    }

    private static BoxCollider Wall(string name, GameObject parent, Vector3 localPosition, Vector3 size)
    {
        GameObject wall = Make(name, parent, localPosition);
        // Every wall, both planks and the lid share the Changjing tag with the stage root.
        wall.tag = "Changjing";
        BoxCollider box = wall.AddComponent<BoxCollider>();
        box.size = size;
        return box;
    }

    // One stage, 12.8 tall: walls with inner faces at x = ±2, the barrier floor near the bottom,
    // the spawn point and the lid near the top.
    private static GameObject Changjing()
    {
        GameObject scene = new GameObject("Changjing") { tag = "Changjing" };
        scene.SetActive(false);
        SceneObjItem item = scene.AddComponent<SceneObjItem>();
        // Centred at x ±2.5 with width 1, the walls span 2 to 3 on each side. Centred at y 3 with
        // height 12.8, they run from -3.4 to 9.4.
        Wall("wallLeft", scene, new Vector3(-2.5f, 3, 0), new Vector3(1, 12.8f, 1));
        Wall("wallRight", scene, new Vector3(2.5f, 3, 0), new Vector3(1, 12.8f, 1));

        GameObject planks = Make("Planks", scene, new Vector3(0, -3, 0));
        planks.AddComponent<Animator>();
        item.plank = planks.AddComponent<Planks>();
        // The two planks are each 2 wide, at x -1 and x 1, so together they close the floor from
        // -2 to 2 at y -3. Host calls a barrier open when box's collider is off.
        item.plank.box = Wall("box", planks, new Vector3(-1, 0, 0), new Vector3(2, 0.4f, 1));
        item.plank.box.gameObject.AddComponent<PlanksItem>();
        item.plank.box2 = Wall("box2", planks, new Vector3(1, 0, 0), new Vector3(2, 0.4f, 1));
        item.plank.box2.gameObject.AddComponent<PlanksItem>();
        // The display cube sits 0.8 below the planks, at y -3.8 in the stage.
        GameObject display = Make("Cube", planks, new Vector3(0, -0.8f, 0));
        TwoMaterials(display);
        item.plank.cube = display.AddComponent<Cube>();

        // Spawn point at y 8; Host treats a kinematic ball at this height as held.
        item.origin = Make("origin", scene, new Vector3(0, 8, 0)).transform;
        item.indicate = Make("indicate", scene, new Vector3(0, 3, 0)).transform;
        item.indicate.gameObject.SetActive(false);
        // The lid lies at y 9.2, just under the wall tops at 9.4, with its sprite and the inactive
        // aisle at the same height.
        item.upWall = Wall("upWall", scene, new Vector3(0, 9.2f, 0), new Vector3(4, 0.4f, 1)).transform;
        item.upWallSprite = Make("upWallSprite", scene, new Vector3(0, 9.2f, 0)).transform;
        item.upAisle = Make("upAisle", scene, new Vector3(0, 9.2f, 0)).transform;
        item.upAisle.gameObject.SetActive(false);
        return scene;
    }
}
